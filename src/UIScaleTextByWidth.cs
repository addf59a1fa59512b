using UnityEngine;

/// <summary>
/// Marks a label whose text is scaled by width; UITextAutoScale goes after it on the same label.
/// </summary>
public class UIScaleTextByWidth : MonoBehaviour
{
}
