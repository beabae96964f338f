// Stand-in for the device: a touch screen read as commands on standard input (tap, drag, type,
// wait, screen, quit), sending Unity's pointer, drag and 2D trigger events to the scene's objects.
// Not Unity's code; it plays the part of the input module and of the 2D physics of a drag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Device
    {
        internal static Vector3 pointerPosition;
        internal static GameObject pointerTarget;
        static readonly List<GameObject> covers = new List<GameObject>();
        static readonly Dictionary<GameObject, Vector3> offScreen = new Dictionary<GameObject, Vector3>();

        // Marks a panel that covers the whole screen when shown: while it is the last one shown,
        // the pointer reaches only what is inside it.
        public static void MarkCover(GameObject panel) { covers.Add(panel); }

        // Marks what the game slides in from off-screen at its stage: out of reach while it still
        // stands where the scene left it.
        public static void MarkOffScreen(GameObject item) { offScreen[item] = item.transform.localPosition; }

        internal static void Reset()
        {
            covers.Clear();
            offScreen.Clear();
            pointerTarget = null;
            pointerPosition = Vector3.zero;
        }

        public static void Run(TextReader input)
        {
            PlayerLoop.Frame();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Execute(line);
            }
        }

        public static void Execute(string line)
        {
            // A name holding spaces ("New Game Object", as new GameObject() names it) is written in double quotes.
            string[] words = Regex.Matches(line.Trim(), "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            if (words.Length == 0) return;
            PlayerLoop.Print("> " + line.Trim());
            switch (words[0])
            {
                case "tap" when words.Length == 2: Tap(words[1]); break;
                case "drag" when words.Length == 3 || words.Length == 4:
                    Drag(words[1], words[2], words.Length == 4 ? int.Parse(words[3], CultureInfo.InvariantCulture) : 1);
                    break;
                case "type" when words.Length >= 2: Type(words[1], string.Join(" ", words.Skip(2))); break;
                case "wait" when words.Length == 2: PlayerLoop.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "screen": Screen(words.Length > 1 ? words[1] : null); break;
                default: PlayerLoop.Print("unknown command " + line.Trim()); break;
            }
        }

        // ---- finding objects ----

        // The first active object at PATH; for the pointer and the keyboard (reach), one on the
        // screen and inside the covering panel shown last, if one is shown.
        static GameObject Find(string path, bool reach = true)
        {
            GameObject cover = reach ? Engine.AllObjects().Where(go => covers.Contains(go) && go.activeInHierarchy).OrderBy(ShownAt).LastOrDefault() : null;
            string[] parts = path.Split('/');
            foreach (GameObject go in Engine.AllObjects())
                if (go.activeInHierarchy && Matches(go.transform, parts) && (cover == null || go.transform.IsChildOf(cover.transform)) && !(reach && OffScreen(go)))
                    return go;
            PlayerLoop.Print("no active object " + path);
            return null;
        }

        // The pointer presses an object through its graphics, as Unity's raycasts do: not under a
        // CanvasGroup that lets raycasts through, nor when all its graphics ignore raycasts. The
        // press then reaches nothing, as on the device.
        static GameObject Pressable(GameObject go)
        {
            if (go == null) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<CanvasGroup>().Any(g => !g.blocksRaycasts)) return null;
            Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
            return graphics.Length == 0 || graphics.Any(g => g.raycastTarget && g.enabled) ? go : null;
        }

        static bool OffScreen(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (offScreen.TryGetValue(t.gameObject, out Vector3 left) && t.localPosition == left) return true;
            return false;
        }

        static long ShownAt(GameObject go)
        {
            long shown = 0;
            for (Transform t = go.transform; t != null; t = t.parent) shown = Math.Max(shown, t.gameObject.shownAt);
            return shown;
        }

        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        // The first object from go up to the root with an active handler of T, as Unity's events go.
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            return go.components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }

        static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (T handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (Exception e) { Engine.Report(e); }
            }
        }

        // ---- commands ----

        static PointerEventData Press(GameObject go)
        {
            pointerTarget = go;
            pointerPosition = go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = pointerPosition };
            GameObject selectable = null;
            for (Transform t = go.transform; t != null && selectable == null; t = t.parent)
                if (t.gameObject.Find<Selectable>() != null) selectable = t.gameObject;
            EventSystem.current.SetSelectedGameObject(selectable);
            data.pointerPress = Handler<IPointerDownHandler>(go);
            Send<IPointerDownHandler>(data.pointerPress, h => h.OnPointerDown(data));
            Send<IInitializePotentialDragHandler>(Handler<IDragHandler>(go), h => h.OnInitializePotentialDrag(data));
            return data;
        }

        static void Tap(string path)
        {
            GameObject go = Pressable(Find(path));
            if (go == null) return;
            PointerEventData data = Press(go);
            Send<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(data));
        }

        static void Drag(string path, string targetPath, int enters)
        {
            GameObject go = Pressable(Find(path));
            if (go == null) return;
            GameObject target = targetPath == "-" ? null : Find(targetPath);
            if (target == null && targetPath != "-") return;
            PointerEventData data = Press(go);
            Vector3 start = pointerPosition;
            GameObject dragged = Handler<IDragHandler>(go) ?? Handler<IBeginDragHandler>(go);
            data.pointerDrag = dragged;
            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            // Dropped where nothing is: far off every object.
            pointerPosition = target == null ? new Vector3(100000f, 100000f, 0f) : target.transform.position;
            // The drop reaches the target only where a press there could; 2D triggers still touch it.
            GameObject reached = Pressable(target);
            pointerTarget = reached;
            data.position = pointerPosition;
            data.delta = pointerPosition - start;
            Dictionary<GameObject, Vector3> before = Engine.AllObjects().ToDictionary(o => o, o => o.transform.position);
            Send<IDragHandler>(dragged, h => h.OnDrag(data));
            for (int i = 0; i < enters && reached != null; i++)
            {
                if (i > 0) Send<IPointerExitHandler>(reached, h => h.OnPointerExit(data));
                data.pointerEnter = reached;
                Send<IPointerEnterHandler>(reached, h => h.OnPointerEnter(data));
            }
            if (target != null)
            {
                TriggerEnter(go, target);
                // What the game moved with the pointer in the pressed object's place enters too.
                foreach (KeyValuePair<GameObject, Vector3> other in before)
                    if (other.Key != go && other.Key != target && !other.Key.transform.IsChildOf(go.transform) && other.Key.transform.position != other.Value)
                        TriggerEnter(other.Key, target);
            }
            Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
        }

        static void TriggerEnter(GameObject go, GameObject target)
        {
            if (!go.activeInHierarchy || !target.activeInHierarchy) return;
            Collider2D mine = go.components.OfType<Collider2D>().FirstOrDefault(c => c.enabled);
            if (mine == null) return;
            Collider2D theirs = target.components.OfType<Collider2D>().FirstOrDefault() ?? target.AddComponent<Collider2D>();
            if (!theirs.enabled) return;
            foreach (MonoBehaviour b in Handlers<MonoBehaviour>(go)) Engine.Send(b, "OnTriggerEnter2D", theirs);
            foreach (MonoBehaviour b in Handlers<MonoBehaviour>(target)) Engine.Send(b, "OnTriggerEnter2D", mine);
        }

        static void Type(string path, string text)
        {
            GameObject go = Find(path);
            if (go == null) return;
            InputField field = go.GetComponentInParent<InputField>();
            if (field == null) PlayerLoop.Print("no input field " + path);
            else field.text = text;
        }

        static void Screen(string path)
        {
            if (path == null)
            {
                foreach (GameObject root in Engine.Roots()) Print(root, 0);
                return;
            }
            GameObject go = Find(path, false);
            if (go != null) Print(go, 0);
        }

        static void Print(GameObject go, int depth)
        {
            if (!go.activeInHierarchy) return;
            Text text = go.components.OfType<Text>().FirstOrDefault();
            PlayerLoop.Print(new string(' ', depth * 2) + go.name + (text == null ? "" : " \"" + text.text + "\""));
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
        }
    }
}
