using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Lollipops shape list. A drag that begins on one of its shape buttons holds that button out
/// of the list and carries it with the pointer; any other drag scrolls the list. The held button
/// stays the selected object, so the form can tell which shape is dropped on it.
/// </summary>
public class ScrollRectEx : ScrollRect
{
    /// <summary>
    /// Static, so the view can read it: true while a shape button is held out of the list.
    /// </summary>
    public static bool itemHeld = false;
    private Transform held;
    private Vector3 startPos;
    private int siblingIndex;

    public override void OnBeginDrag(PointerEventData data)
    {
        GameObject pressed = data.selectedObject;
        // A shape locked by an ad or by the store stays in the list, which scrolls instead.
        if (pressed == null || pressed.transform.parent != content || LollipopsGameView.Instance.animating ||
            (pressed.transform.Find("imgAd") != null && pressed.transform.Find("imgAd").gameObject.activeSelf) ||
            (pressed.transform.Find("imgLock") != null && pressed.transform.Find("imgLock").gameObject.activeSelf))
        {
            base.OnBeginDrag(data);
            return;
        }
        held = pressed.transform;
        startPos = held.position;
        siblingIndex = held.GetSiblingIndex();
        held.GetComponent<Image>().raycastTarget = false;
        // Out of the list's mask while it is carried.
        held.SetParent(transform);
        EventSystem.current.SetSelectedGameObject(pressed);
        itemHeld = true;
    }

    public override void OnDrag(PointerEventData data)
    {
        if (held == null)
        {
            base.OnDrag(data);
            return;
        }
        Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 100f);
        held.position = Camera.main.ScreenToWorldPoint(mousePos);
    }

    public override void OnEndDrag(PointerEventData data)
    {
        if (held == null)
        {
            base.OnEndDrag(data);
            return;
        }
        itemHeld = false;
        Transform item = held;
        held = null;
        // A shape dropped on the form is taken by the view, which is animating by now; any other
        // drop sends it back into its place in the list.
        if (!LollipopsGameView.Instance.animating)
        {
            item.DOMove(startPos, 0.5f).OnComplete(() =>
            {
                item.GetComponent<Image>().raycastTarget = true;
                item.SetParent(content);
                item.SetSiblingIndex(siblingIndex);
            });
        }
    }
}
