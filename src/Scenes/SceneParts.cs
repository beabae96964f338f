using UnityEngine;

/// <summary>
/// What the scene builders share: making an object by name under a parent, and the panels that
/// cover the screen.
/// </summary>
public static class SceneParts
{
    public static GameObject Make(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Make<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// A pop-up: inactive, covering the screen while shown, with its body as child(0).
    /// </summary>
    public static GameObject Popup(string name, Transform parent)
    {
        GameObject popup = Make(name, parent, false);
        Device.MarkCover(popup);
        Make("body", popup.transform);
        return popup;
    }

    public static Transform Body(GameObject popup)
    {
        return popup.transform.GetChild(0);
    }
}
