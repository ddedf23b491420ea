/*
 * Runs one typed command line against the live scene, returning false only for quit so the caller
 * can stop its loop. The first word picks the action. Presses call a named public method on a
 * scene object through reflection. Taps and touches print a point and pass it to Engine.Touch,
 * type sets an InputField's text, and wait only moves ResumeAt forward. Show prints the objects
 * that are visible.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The player's touches, typed: press, tap, touch, type, key escape, wait, show, quit.</summary>
public static class Commands
{
    /// <summary>Game time at which the next command may run (set by wait).</summary>
    public static float ResumeAt;

    /// <summary>Carries out one command line; false when the player quits.</summary>
    public static bool Run(string line)
    {
        // The line is split at the first space only, so rest keeps every later space. Commands
        // that take free text cut it from rest rather than from args.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = words.Length > 1 ? words[1] : string.Empty;
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            // A third argument is cut from rest so it may contain spaces, for example "press Menu
            // ShowAMenu PlayMenu". Fewer than two arguments throw an index exception.
            case "press": Press(args[0], args[1], args.Length > 2 ? rest.Split(' ', 3)[2] : null); break;
            case "tap": Touch(Find(args[0]).transform.position); break;
            case "touch": Touch(new Vector2(Number(args[0]), Number(args[1]))); break;
            // "type nickInput my name" sets the text to "my name". With no text after the object
            // name, the field is cleared.
            case "type": Find(args[0]).GetComponent<InputField>().text = rest.Split(' ', 2).ElementAtOrDefault(1) ?? string.Empty; break;
            // Only "key escape" matches here. Any other key falls to the unknown-command branch.
            case "key" when rest == "escape": Engine.PressEscape(); break;
            case "wait": ResumeAt = Time.time + Number(args[0]); break;
            case "show": Show(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        return true;
    }

    /// <summary>
    /// The invariant culture parses "0.5" the same way whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Touch(Vector2 point)
    {
        Console.WriteLine("touch " + point);
        Engine.Touch(point);
    }

    static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);
    }

    /// <summary>What a UI button does: the public method of the object's component that has it.</summary>
    static void Press(string objectName, string method, string arg)
    {
        foreach (Component c in Find(objectName).components)
        {
            // The first component with a method of that name and 0 or 1 parameters wins, matching
            // whether an argument was given.
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The argument text is converted to the parameter's type, so "3" becomes an int 3 for
            // an int parameter.
            object[] values = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            m.Invoke(c, values);
            return;
        }
        throw new ArgumentException("nothing on " + objectName + " has a public " + method);
    }

    /// <summary>Each visible object with its position and text, then the floor tiles that carry a texture.</summary>
    public static void Show()
    {
        // A zero X scale skips panels that MenuShowHide has shrunk shut.
        foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy && g.transform.lossyScale.x != 0))
        {
            Renderer r = g.GetComponent<Renderer>();
            Text text = g.GetComponent<Text>();
            InputField input = g.GetComponent<InputField>();
            // An object is listed only if it has an enabled renderer, a Text, an Image or an
            // InputField.
            if ((r == null || !r.enabled) && text == null && g.GetComponent<Image>() == null && input == null) continue;
            string words = text != null ? " \"" + text.text + "\"" : input != null ? " [" + input.text + "]" : string.Empty;
            Console.WriteLine("  " + g.name + " " + (Vector2)g.transform.position + words);
            if (r is MeshRenderer mesh && r.enabled)
                foreach (Material m in mesh.materials.Where(m => m.mainTexture != null))
                    Console.WriteLine("    tile " + m.name.Split(' ')[0] + " " + m.mainTexture.name);
        }
    }
}
