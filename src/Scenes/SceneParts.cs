using UnityEngine;
using UnityEngine.UI;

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

    public static T Find<T>(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// The parents' question before a purchase: its question, the answer field holding the
    /// answer's Text, and Ok and Cancel.
    /// </summary>
    public static GameObject ConfirmPopup(Transform parent)
    {
        GameObject popup = Popup("pnlConfirm", parent);
        Transform body = Body(popup);
        Make<Text>("txtQuestion", body);
        Make<Text>("txtAnswer", Make<InputField>("inpAnswer", body).transform);
        Make<Button>("btnOk", body);
        Make<Button>("btnCancel", body);
        return popup;
    }

    /// <summary>
    /// A product for sale: its parent (the grey overlay Image, the shine named after it with a
    /// coloured sprite, its title Text) and the buy button with its price.
    /// </summary>
    public static Button Product(string name, string buttonName, Transform parent)
    {
        GameObject product = Make<Image>(name, parent).gameObject;
        Make<Image>(name + "*", product.transform).sprite = new Sprite { name = "bgBlue" };
        Make<Text>("txt" + name, product.transform);
        Button button = Make<Button>(buttonName, product.transform);
        Make<Text>("txtPrice", button.transform).gameObject.AddComponent<Outline>();
        Make<Image>("btnBuy*", button.transform).sprite = new Sprite { name = "btnGreen" };
        return button;
    }
}
