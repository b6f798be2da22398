using UnityEngine;

/// <summary>
/// Collection of various extension methods.
/// </summary>
public static class GameObjectExtension {

    /// <summary>
    /// Extension method for getting a component from any component(or gameobject)
    /// or adding it if it does not exist. Nice for inheritance Animator and Animation Props.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject target) where T : Component
    {    
        T result = target.GetComponent<T>();
    
        // Unity overloads this comparison, so a component that has been destroyed also counts as
        // missing and a new one is added.
        if(result != null) {
            return result;
        } else {
            return target.AddComponent<T>();
        }
    }
}

/// <summary>
/// Needed to set read only property in inspector
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute {}

public static class SpriteRendererExtension
{

    /// <summary>
    /// Extension method for change color for sprite renderer including gameobjects with same script
    /// </summary>
    public static void SetColorWithChildren(this SpriteRenderer sRenderer, Color c)
    {
        // Passing true also recolours inactive children, and the search includes this renderer's
        // own GameObject.
        SpriteRenderer[] sR = sRenderer.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        foreach(SpriteRenderer sr in sR){
            sr.color = c;
        }
    }
}
