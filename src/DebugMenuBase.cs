/*
 * Declares a MonoBehaviour whose OnGUI callback draws nothing.
 */
using System;
using UnityEngine;


using Object = UnityEngine.Object;

public class DebugMenuBase : MonoBehaviour
{
    void OnGUI()
    {
    }
}
