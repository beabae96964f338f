/*
 * A list item inside a horizontal list that either passes a drag on to the enclosing scroll views
 * or is picked up and follows the pointer. OnBeginDrag chooses the mode from the first drag delta
 * and keeps it in routeToParent until OnEndDrag clears it. A picked-up item is reparented to the
 * shape panel, then tweened back and restored to its old parent and sibling index. The static
 * itemHeld flag tells other code that an item is in hand, and the animating flag on
 * CookingGameView blocks pickup during animations.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CookingScrollDrag : ScrollRect
{
    private bool routeToParent;
    private Vector3 startPos;
    private int siblingIndex;
    Transform listParent;
    public static bool itemHeld = false;
    
    void Start()
    {
        // Cached once, so OnEndDrag can tell a picked-up item from one still in the list by
        // comparing parents.
        listParent = transform.parent;
    }

    public override void OnInitializePotentialDrag(PointerEventData data)
    {
        DoForParents<IInitializePotentialDragHandler>((parent) => { parent.OnInitializePotentialDrag(data); });
        base.OnInitializePotentialDrag(data);
    }

    public override void OnDrag(PointerEventData data)
    {
        if (routeToParent == true)
        {
            DoForParents<IDragHandler>((parent) => { parent.OnDrag(data); });
        }

        else
        {
            // Items showing an active ad or lock overlay cannot be moved.
            if (transform.Find("imgAd") != null && transform.Find("imgAd").gameObject.activeSelf) { return; }
            if (transform.Find("imgLock") != null && transform.Find("imgLock").gameObject.activeSelf) { return; }
            if ((vertical == false) && (CookingGameView.Instance.animating == false))
            {
                Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
                // The z of 9 sets how far in front of the camera ScreenToWorldPoint places the
                // item.
                mousePos.z = 9f;
                transform.position = Camera.main.ScreenToWorldPoint(mousePos);
            }
        }
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        if (vertical == false)
        {
            // The drag goes to the parent when the vertical delta exceeds half the horizontal one:
            // delta (10, 6) gives 5 < 6, so the list scrolls; delta (10, 4) gives 5 < 4 false, so
            // the item is picked up.
            if (Mathf.Abs(data.delta.x / 2) < Mathf.Abs(data.delta.y))
            {
                routeToParent = true;
            }
            else
            {
                routeToParent = false;
            }
        }
        else
        {
            routeToParent = false;
        }

        if (routeToParent == true)
        {
            DoForParents<IBeginDragHandler>((parent) => { parent.OnBeginDrag(data); });
            // Raycasts are turned off while dragging so pointer events reach what lies beneath;
            // OnEndDrag and DragEndCoroutine turn them back on.
            GetComponent<Image>().raycastTarget = false;
        }

        else
        {
            if (transform.Find("imgAd") != null && transform.Find("imgAd").gameObject.activeSelf) { return; }
            if (transform.Find("imgLock") != null && transform.Find("imgLock").gameObject.activeSelf) { return; }
            if ((vertical == false) && (CookingGameView.Instance.animating == false))
            {
                CookingGameView.Instance.tipHand[10].SetActive(false);
                CookingGameView.Instance.tipArrow.SetActive(true);
                siblingIndex = transform.GetSiblingIndex();
                GetComponent<Image>().raycastTarget = false;
                startPos = transform.position;
                // Reparenting lifts the item out of the list so it can move freely; its sibling
                // index and start position are saved first so it can be returned.
                this.transform.SetParent(CookingGameView.Instance.shapePanel.transform);
                itemHeld = true;
            }
        }
    }

    public override void OnEndDrag(PointerEventData data)
    {
        if (routeToParent == true)
        {
            DoForParents<IEndDragHandler>((parent) => { parent.OnEndDrag(data); });
            GetComponent<Image>().raycastTarget = true;
        }
        else
        {
            if (transform.Find("imgAd") != null && transform.Find("imgAd").gameObject.activeSelf) { return; }
            if (transform.Find("imgLock") != null && transform.Find("imgLock").gameObject.activeSelf) { return; }
            // A changed parent means the item was picked up; a drag that was refused at begin
            // leaves the parent unchanged and nothing is restored.
            if ((vertical == false) && (transform.parent != listParent))
            {
                itemHeld = false;
                CookingGameView.Instance.tipArrow.SetActive(false);
                StartCoroutine(DragEndCoroutine());  
            }
        }
        // Cleared on every end drag so the next drag chooses its mode afresh.
        routeToParent = false;
    }
    private IEnumerator DragEndCoroutine()
    {
        // The return uses the view's bounce ease, and the item is reparented only after that tween
        // is killed, so it moves back in the shape panel's space.
        yield return transform.DOMove(startPos, 0.5f).SetEase(CookingGameView.Instance.bounce).WaitForKill();
        CookingGameView.Instance.tipHand[10].SetActive(true);
        GetComponent<Image>().raycastTarget = true;
        transform.SetParent(listParent);
        transform.SetSiblingIndex(siblingIndex);
    }

    /// <summary>
    /// Calls the action on every handler of type T on each parent, up to the root.
    /// </summary>
    private void DoForParents<T>(System.Action<T> action) where T : IEventSystemHandler
    {
        // Starts at the direct parent, so the item's own handlers are never called.
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            foreach (T handler in parent.GetComponents<T>())
            {
                action(handler);
            }
        }
    }
}
