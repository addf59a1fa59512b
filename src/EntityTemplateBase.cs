/*
 * Template component that EntityClass finds through the hash of its GameObject name, which Name
 * returns.
 */
using UnityEngine;
public class EntityTemplateBase : MonoBehaviour
{
    public string Name { get { return gameObject.name; } }

    public void Load()
    {
    }

    public void UnloadLoad()
    {
    }
}
