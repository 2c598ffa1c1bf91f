/*
 * Drives the game from text commands. Start resets the engine, points PlayerPrefs at the given
 * file, registers the built scenes and loads BaseScene. Command is then called once per input line
 * and turns each command into input changes followed by Engine.Frame or Engine.RunSeconds calls.
 * UI commands find an active Button, Toggle or EventTrigger by object name or label text and raise
 * its events directly. World commands aim the mouse at a named collider through the first enabled
 * camera. The static hoveredUi ties Hover and Click together, so a click does not undo a hover the
 * player set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: loads the base scene, runs frames and turns a player's commands into input.
/// </summary>
public static class Host
{
    /// <summary>
    /// Mouse position far outside the screen area, used to take the pointer off world objects
    /// during UI clicks and world unhover.
    /// </summary>
    static readonly Vector3 offWorld = new Vector3(100000, 100000, 0);
    /// <summary>
    /// The EventTrigger the last hover command entered, or null. Click skips its PointerEnter and
    /// rebuilds pointerOverUI from it. Start clears it because static state outlives a run.
    /// </summary>
    static EventTrigger hoveredUi;

    public static void Start(string prefsPath)
    {
        // Registering comes before loading BaseScene, and the PlayerPrefs path is set before any
        // scene script runs. The closing frame gives the load a frame before the first command.
        Engine.Reset();
        hoveredUi = null;
        PlayerPrefs.path = prefsPath;
        Scenes.Register();
        SceneManager.LoadSceneAsync("BaseScene");
        Engine.Frame();
    }

    public static void Command(string line)
    {
        // Splits at the first space only, so the argument may hold spaces: "type good morning"
        // gives "type" and "good morning". A blank line gives one empty part and reaches the empty
        // case.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        switch (parts[0])
        {
            case "wait":
                Engine.RunSeconds(Number(arg));
                break;
            case "key":
                // The argument must be an exact KeyCode name; Enum.Parse here is case-sensitive
                // and throws on any other text.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                Engine.Frame();
                break;
            case "walk":
                // Expects horizontal, vertical and seconds, e.g. "walk 0 1 2" pushes forward for
                // two seconds. Both axes are zeroed afterwards so the push does not carry into
                // later commands.
                string[] axes = arg.Split(' ');
                Input.SetAxis("Horizontal", Number(axes[0]));
                Input.SetAxis("Vertical", Number(axes[1]));
                Engine.RunSeconds(Number(axes[2]));
                Input.SetAxis("Horizontal", 0);
                Input.SetAxis("Vertical", 0);
                Engine.Frame();
                break;
            case "click":
                Click(arg);
                break;
            case "hover":
                Hover(arg, true);
                break;
            case "unhover":
                Hover(arg, false);
                break;
            case "type":
                Type(arg);
                break;
            case "screen":
                Screen();
                break;
            case "where":
                // Matches object names only, not label text.
                GameObject found = Active().FirstOrDefault(o => o.name == arg);
                Console.WriteLine(found == null ? "nothing named " + arg : arg + " " + found.transform.position);
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    static float Number(string s)
    {
        // Invariant culture keeps "0.5" meaning one half whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static List<GameObject> Active()
    {
        return Engine.Objects.Where(o => o.activeInHierarchy).ToList();
    }

    static string Label(GameObject go)
    {
        // Searches the object and its children. A legacy Text wins over a TextMeshPro text, and
        // with neither present Named matches by object name alone.
        Text text = go.GetComponentInChildren<Text>();
        TextMeshProUGUI tmp = go.GetComponentInChildren<TextMeshProUGUI>();
        return text != null ? text.text : tmp != null ? tmp.text : null;
    }

    static bool Named(GameObject go, string name)
    {
        return go.name == name || Label(go) == name;
    }

    /// <summary>
    /// A button or toggle is pressed with the pointer over it and its parents; an object with a
    /// collider is clicked with the mouse.
    /// </summary>
    static void Click(string name)
    {
        // UI is tried first, so a matching Button or Toggle wins over a world object of the same
        // name.
        GameObject ui = Active().FirstOrDefault(o => (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null) && Named(o, name));
        if (ui != null)
        {
            Input.mousePosition = offWorld;
            // PointerEnter goes to every trigger on the element and its ancestors except the
            // hovered one, which already had its enter. A button inside the pause Menu thus also
            // enters the Menu's trigger.
            List<EventTrigger> entered = Triggers(ui).Where(t => t != hoveredUi).ToList();
            entered.ForEach(t => t.Send(EventTriggerType.PointerEnter));
            EventSystem.current.pointerOverUI = true;
            Input.PressMouse();
            Engine.Frame();
            Input.ReleaseMouse();
            // The press is applied after the press frame by flipping the toggle or invoking
            // onClick directly. A non-interactable element only prints a message.
            Selectable selectable = ui.GetComponent<Selectable>();
            if (!selectable.interactable)
                Console.WriteLine(name + " cannot be pressed now");
            else if (selectable is Toggle toggle)
                toggle.isOn = !toggle.isOn;
            else
                ((Button)selectable).onClick.Invoke();
            Engine.Frame();
            // Triggers destroyed by the click compare equal to null and are skipped. Only triggers
            // this click entered get PointerExit, so a hover set earlier stays in place.
            entered.Where(t => t != null).ToList().ForEach(t => t.Send(EventTriggerType.PointerExit));
            EventSystem.current.pointerOverUI = hoveredUi != null;
            return;
        }

        Collider target = WorldObject(name);
        if (target == null)
        {
            Console.WriteLine("nothing to click named " + name);
            return;
        }
        // One frame with the button down at the aimed point, then one after release.
        Input.mousePosition = Aim(target);
        Input.PressMouse();
        Engine.Frame();
        Input.ReleaseMouse();
        Engine.Frame();
    }

    static void Hover(string name, bool enter)
    {
        // Only objects with an EventTrigger count as hoverable UI.
        GameObject ui = Active().FirstOrDefault(o => o.GetComponent<EventTrigger>() != null && Named(o, name));
        if (ui != null)
        {
            EventTrigger trigger = ui.GetComponent<EventTrigger>();
            trigger.Send(enter ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit);
            hoveredUi = enter ? trigger : null;
            EventSystem.current.pointerOverUI = enter;
            Engine.Frame();
            return;
        }

        Collider target = WorldObject(name);
        if (target == null)
        {
            Console.WriteLine("nothing to hover named " + name);
            return;
        }
        // Unhovering a world object only moves the pointer away; no event is sent.
        Input.mousePosition = enter ? Aim(target) : offWorld;
        Engine.Frame();
    }

    static void Type(string text)
    {
        // The argument replaces the whole text of whichever field has focus; it does not name a
        // target.
        InputField field = InputField.focusedField;
        if (field == null || !field.gameObject.activeInHierarchy)
        {
            Console.WriteLine("no input field has the keyboard");
            return;
        }
        field.text = text;
        Input.Typed();
        Engine.Frame();
    }

    /// <summary>Each active text with its object's name, parents before children, then the cursor.</summary>
    static void Screen()
    {
        // Starts from active roots. Below them, Print can check activeSelf, because a child of an
        // active parent is active in the hierarchy exactly when it is active itself.
        foreach (GameObject root in Active().Where(o => o.transform.parent == null))
            Print(root.transform);
        Console.WriteLine("cursor: " + (Cursor.current == null ? "default" : Cursor.current.name));
    }

    static void Print(Transform t)
    {
        if (!t.gameObject.activeSelf)
            return;
        // On each object, legacy Text lines print before TextMeshPro ones, and empty texts are
        // skipped.
        foreach (Text text in t.GetComponents<Text>().Where(x => x.text.Length > 0))
            Console.WriteLine(t.name + ": " + text.text);
        foreach (TextMeshProUGUI text in t.GetComponents<TextMeshProUGUI>().Where(x => x.text.Length > 0))
            Console.WriteLine(t.name + ": " + text.text);
        foreach (Transform child in t)
            Print(child);
    }

    static IEnumerable<EventTrigger> Triggers(GameObject ui)
    {
        for (Transform t = ui.transform; t != null; t = t.parent)
        {
            EventTrigger trigger = t.GetComponent<EventTrigger>();
            if (trigger != null)
                yield return trigger;
        }
    }

    static Collider WorldObject(string name)
    {
        // Same-named objects without an enabled collider are passed over in favour of a later one
        // that has it.
        return Active().Where(o => o.name == name).Select(o => o.GetComponent<Collider>()).FirstOrDefault(c => c != null && c.enabled);
    }

    /// <summary>A screen point where the camera's ray meets this collider first.</summary>
    static Vector3 Aim(Collider target)
    {
        // First throws when no active object has an enabled camera.
        Camera cam = Active().Select(o => o.GetComponent<Camera>()).First(c => c != null && c.enabled);
        Bounds b = target.bounds;
        // Tries a 5 by 5 grid of offsets, centre first, then 45% and 90% of the half-size each
        // way. It keeps the first point whose ray's nearest hit is this collider. For the bench
        // (bounds centre x 4, z -4, extents x 0.75, z 0.5), the first candidate is (4, -4).
        float[] steps = { 0f, -0.45f, 0.45f, -0.9f, 0.9f };
        foreach (float dx in steps)
        {
            foreach (float dz in steps)
            {
                var point = new Vector3(b.center.x + b.extents.x * dx, b.center.z + b.extents.z * dz, 0);
                if (Physics.Raycast(cam.ScreenPointToRay(point), out RaycastHit hit, float.MaxValue) && hit.collider == target)
                    return point;
            }
        }
        // If no candidate hits the target first, the centre point is returned anyway.
        return new Vector3(b.center.x, b.center.z, 0);
    }
}
