// The host's part of input: each typed command acts on the scene as a user's touch or a scene's
// button would, then one second of frames runs and the screen is printed.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns one typed command into the input a user or a scene would give. Execute splits off the verb
/// and hands the rest to Click, Type, Drag or Call; each returns null when it acted, or a message
/// that ends the command without running frames. Click, Type and Drag go through Reachable, so they
/// act only on an object that shows and takes input, while Call finds its object without that
/// check. After an action, one second of frames runs and the screen text is returned.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one command line; returns the screen after it, a message when it can't be done, or
    /// null for quit.
    /// </summary>
    public static string Execute(string line)
    {
        // A limit of two words keeps the rest of the line whole, so "type Name John Smith" gives
        // "type" and "Name John Smith".
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line only prints the screen and runs no frames.
        if (words.Length == 0) return EngineHost.ScreenText();
        string rest = words.Length > 1 ? words[1] : "";
        string refused = null;
        switch (words[0])
        {
            case "click": refused = Click(rest); break;
            case "type": refused = Type(rest); break;
            case "drag": refused = Drag(rest); break;
            case "key":
                // An unknown key name returns at once, before any frames run.
                if (!Enum.TryParse(rest, out KeyCode key)) return "no key " + rest;
                EngineHost.PressKey(key);
                break;
            case "call": refused = Call(rest); break;
            // After the wait, control falls through to the one second below, so "wait 2" runs
            // three seconds in all.
            case "wait": EngineHost.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "screen": return EngineHost.ScreenText();
            case "quit": return null;
            default: return "commands: click PATH, type PATH TEXT, drag PATH X Y, key KEYCODE, call PATH METHOD [ARG...], wait SECONDS, screen, quit";
        }
        if (refused != null) return refused;
        EngineHost.Run(1f);
        return EngineHost.ScreenText();
    }

    static string Click(string path)
    {
        GameObject go = Reachable(path, out string refused);
        if (go == null) return refused;
        Button button = go.GetComponent<Button>();
        if (button == null) return path + " is not a button";
        button.onClick.Invoke();
        return null;
    }

    static string Type(string rest)
    {
        // Only the first space splits, so the text may hold spaces. With no text given, the field
        // is emptied.
        string[] words = rest.Split(' ', 2);
        GameObject go = Reachable(words[0], out string refused);
        if (go == null) return refused;
        InputField field = go.GetComponent<InputField>();
        if (field == null) return words[0] + " is not an input field";
        field.text = words.Length > 1 ? words[1] : "";
        return null;
    }

    static string Drag(string rest)
    {
        string[] words = rest.Split(' ');
        // Exactly three words are needed. The position is read in the invariant culture, as in
        // "drag Slider 10.5 20".
        GameObject go = words.Length == 3 ? Reachable(words[0], out string refused) : null;
        if (go == null) return words.Length == 3 ? "nothing to drag at " + words[0] : "drag PATH X Y";
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger == null) return words[0] + " has no drag handler";
        var data = new PointerEventData
        {
            position = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture))
        };
        // Begin, drag and end get the same event data in that order, so the handler sees a whole
        // drag at one position.
        trigger.OnBeginDrag(data);
        trigger.OnDrag(data);
        trigger.OnEndDrag(data);
        return null;
    }

    static string Call(string rest)
    {
        string[] words = rest.Split(' ');
        GameObject go = words.Length >= 2 ? EngineHost.Find(words[0]) : null;
        if (go == null) return words.Length >= 2 ? "no active object " + words[0] : "call PATH METHOD [ARG...]";
        // With no arguments, SendMessage calls the method by name on the object's scripts.
        if (words.Length == 2)
        {
            go.SendMessage(words[1]);
            return null;
        }
        // With arguments, the script's method is called as its caller would: the words converted to
        // the parameters' types, a Component given by its path, a delegate as a callback that prints.
        MonoBehaviour script = go.GetComponent<MonoBehaviour>();
        // The first public method with that name and at least as many parameters as given words is
        // taken. For example, "call Panel Rate 3" has one argument, so Rate(int, bool) matches and
        // its bool gets the default value.
        MethodInfo method = script?.GetType().GetMethods().FirstOrDefault(m => m.Name == words[1] && m.GetParameters().Length >= words.Length - 2);
        if (method == null) return words[0] + " has no " + words[1] + " for " + (words.Length - 2) + " arguments";
        Action back = () => Console.WriteLine("called back");
        try
        {
            // Parameter p takes word p.Position + 2, because words 0 and 1 hold the path and the
            // method name.
            object[] args = Array.ConvertAll(method.GetParameters(), p =>
                typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Delegate.CreateDelegate(p.ParameterType, back.Target, back.Method)
                : p.Position + 2 >= words.Length ? p.DefaultValue
                : typeof(Component).IsAssignableFrom(p.ParameterType)
                    ? typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(p.ParameterType).Invoke(EngineHost.Find(words[p.Position + 2]), null)
                : Convert.ChangeType(words[p.Position + 2], p.ParameterType, CultureInfo.InvariantCulture));
            // DoNotWrapExceptions lets the method's own exception reach the catch, so its own type
            // name and message are returned.
            method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e) { return e.GetType().Name + ": " + e.Message; }
        return null;
    }

    /// <summary>
    /// A touch reaches an object that shows on the screen and whose panels take input.
    /// </summary>
    static GameObject Reachable(string path, out string refused)
    {
        GameObject go = EngineHost.Find(path);
        refused = null;
        if (!EngineHost.IsVisible(go))
        {
            refused = "nothing visible at " + path;
            return null;
        }
        // The walk reaches the root, so a CanvasGroup on any ancestor that is not interactable or
        // does not block raycasts refuses the touch.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
            if (group != null && (!group.interactable || !group.blocksRaycasts))
            {
                refused = path + " does not take input now";
                return null;
            }
        }
        return go;
    }
}
