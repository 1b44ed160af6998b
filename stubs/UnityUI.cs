// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): graphics,
// buttons and events, and a small event system that sends a press to the topmost UI element
// under the pointer, or else OnMouseDown to the nearest collider under the cursor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg);

    /// <summary>A call set in the editor: a method of a target object, kept by Instantiate.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>Wires a method as the editor does: "Method" or "Method:argument".</summary>
        public void AddPersistentListener(Object target, string method)
        {
            var parts = method.Split(':');
            persistentCalls.Add(new PersistentCall { target = target, methodName = parts[0], argument = parts.Length > 1 ? parts[1] : null });
        }

        protected void InvokePersistent()
        {
            foreach (var c in persistentCalls.ToList())
            {
                if (c.target == null) continue;
                var m = c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(x => x.Name == c.methodName);
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, c.argument)
                    : Convert.ChangeType(c.argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                try { m.Invoke(c.target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            InvokePersistent();
            foreach (var l in listeners.ToList()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg)
        {
            InvokePersistent();
            foreach (var l in listeners.ToList()) l(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
    }

    /// <summary>The pointer: a press goes to the topmost raycast-target UI element under it, else
    /// OnMouseDown to the nearest collider's scripts; a release over the pressed button clicks it.</summary>
    public static class EventSystem
    {
        static GameObject pressed;

        /// <summary>The topmost active graphic that takes raycasts at a screen point.</summary>
        public static Graphic RaycastUI(Vector2 p)
        {
            Graphic top = null;
            foreach (var root in PlayerLoop.SceneObjects().Where(g => g.transform.parent == null && g.GetComponent<Canvas>() != null && g.activeInHierarchy))
                Walk(root.transform, p, ref top);
            return top;
        }

        static void Walk(Transform t, Vector2 p, ref Graphic top)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var g = t.GetComponent<Graphic>();
            if (g != null && g.enabled && g.raycastTarget && t is RectTransform rt && rt.ScreenRect().Contains(p)) top = g;
            foreach (Transform c in t) Walk(c, p, ref top);
        }

        static T Up<T>(GameObject go) where T : class
        {
            for (var t = go?.transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null && (!(c is Behaviour b) || b.enabled)) return c;
            }
            return null;
        }

        internal static void PointerDown(Vector2 p)
        {
            var g = RaycastUI(p);
            pressed = g?.gameObject;
            if (g != null)
            {
                var data = new PointerEventData { position = p };
                for (var t = g.transform; t != null; t = t.parent)
                {
                    var handlers = t.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled && (m is IPointerDownHandler || m is EventTrigger)).ToList();
                    if (handlers.Count == 0) continue;
                    foreach (var h in handlers)
                    {
                        if (h is IPointerDownHandler pd) pd.OnPointerDown(data);
                        if (h is EventTrigger et)
                            foreach (var e in et.triggers.ToList()) if (e.eventID == EventTriggerType.PointerDown) e.callback.Invoke(data);
                    }
                    break;
                }
                return;
            }
            var cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(p), out var hit))
            {
                // In this stub OnMouseDown goes out only when no UI element takes the press,
                // unlike Unity, where UI under the pointer does not stop OnMouseDown from its
                // collider raycast.
                foreach (var m in hit.collider.gameObject.components.OfType<MonoBehaviour>().ToList()) Messages.Send(m, "OnMouseDown");
            }
        }

        internal static void PointerUp(Vector2 p)
        {
            var g = RaycastUI(p);
            var button = Up<Button>(pressed);
            if (button != null && g != null && Up<Button>(g.gameObject) == button && button.interactable) button.onClick.Invoke();
            pressed = null;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { public float scaleFactor = 1; }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;
        /// <summary>
        /// When no material is set, this getter creates and keeps a new Material, unlike Unity,
        /// whose Graphic.material then returns the graphic's default material.
        /// </summary>
        public Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        /// <summary>
        /// SetNativeSize does nothing in this stub, unlike Unity, where it sizes the RectTransform
        /// to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic { public Texture texture; }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : EventSystems.UIBehaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class CanvasScaler : Behaviour { public float matchWidthOrHeight; }
    /// <summary>
    /// Setting verticalNormalizedPosition here only stores the number, unlike Unity, where it moves
    /// the scroll content.
    /// </summary>
    public class ScrollRect : EventSystems.UIBehaviour { public float verticalNormalizedPosition; }
    public class AspectRatioFitter : EventSystems.UIBehaviour { public float aspectRatio = 1; }
}
