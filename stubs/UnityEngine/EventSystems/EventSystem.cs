// Stand-in for Unity's EventSystems: the pointer event data, the handler interfaces and the
// EventSystem's selection and raycast. The device stand-in sends the events. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        // The EventSystem's selection; the game may set it to null.
        public GameObject selectedObject
        {
            get { return EventSystem.current.currentSelectedGameObject; }
            set { EventSystem.current.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        /// <summary>
        /// Always null in this stub, while Unity gives the camera of the raycast that the press
        /// hit, which is null only for objects on a screen-space overlay canvas.
        /// </summary>
        public Camera pressEventCamera { get { return null; } }

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem instance;
        GameObject selected;

        // One event system serves every scene, as the scenes' own would.
        public static EventSystem current
        {
            // Unity gives null while no EventSystem exists in the scene; this stub builds one on
            // first use and keeps it across scene loads.
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<EventSystem>();
                }
                return instance;
            }
        }

        public GameObject currentSelectedGameObject { get { return selected == null ? null : selected; } }

        public void SetSelectedGameObject(GameObject go) { selected = go; }

        // The object under the pointer and its ancestors, front first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity lists only what its raycasters hit, sorted and with distance filled; this stub
            // lists the pointer target and every ancestor, with distance always 0.
            for (Transform t = Device.pointerTarget == null ? null : Device.pointerTarget.transform; t != null; t = t.parent)
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }
    }
}
