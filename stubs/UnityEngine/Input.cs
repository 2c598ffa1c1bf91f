// Stand-in for the Unity engine's Input, KeyCode and EventSystem: the state is set by the host, and
// mouse messages (OnMouseEnter, OnMouseExit, OnMouseUpAsButton) go to the object under the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return,
        Escape
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp, typed;
        static Collider hovered, pressed;

        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false here, while Unity reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown || typed; } }

        // Host-facing: what the player does in the coming frame.
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void Typed() { typed = true; }

        public static void PressMouse()
        {
            mouseHeld = true;
            mouseDown = true;
        }

        public static void ReleaseMouse()
        {
            mouseHeld = false;
            mouseUp = true;
        }

        /// <summary>
        /// Sends only OnMouseEnter, OnMouseExit and OnMouseUpAsButton, while Unity also sends
        /// OnMouseOver, OnMouseDown, OnMouseDrag and OnMouseUp.
        /// </summary>
        internal static void MouseEvents()
        {
            Camera cam = Camera.First;
            Collider under = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit hit, float.MaxValue))
                under = hit.collider;
            if (hovered != under)
            {
                if (hovered != null)
                    Send(hovered, "OnMouseExit");
                hovered = under;
                if (under != null)
                    Send(under, "OnMouseEnter");
            }
            if (mouseDown)
                pressed = under;
            if (mouseUp && under != null && pressed == under)
                Send(under, "OnMouseUpAsButton");
        }

        static void Send(Collider c, string message)
        {
            foreach (MonoBehaviour m in c.gameObject.GetComponents<MonoBehaviour>())
                Engine.Call(m, message);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
            mouseUp = false;
            typed = false;
        }

        internal static void Reset()
        {
            EndFrame();
            axes.Clear();
            mouseHeld = false;
            hovered = null;
            pressed = null;
            mousePosition = Vector3.zero;
            EventSystems.EventSystem.current.pointerOverUI = false;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Host-facing: whether the pointer is over a UI element.</summary>
        public bool pointerOverUI;

        public bool IsPointerOverGameObject() { return pointerOverUI; }
    }

    public class BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>Host-facing: sends a pointer event to the entries that listen for it.</summary>
        public void Send(EventTriggerType type)
        {
            foreach (Entry e in triggers.Where(t => t.eventID == type).ToList())
                e.callback.Invoke(new BaseEventData());
        }
    }
}
