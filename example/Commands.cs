/*
 * Runs one typed command per line: Run strips any '#' comment, splits the rest on whitespace and
 * hands the words to Execute. Execute switches on the first word and drives Host, UICamera or the
 * found object, printing any result to the writer given to the constructor. Errors become single
 * printed lines: CommandException carries its own text, a throwing property getter is reported as
 * "cannot read", and parse, argument or index errors become "bad command". The get command chains
 * Find, FindType, Member and Format to read and print a component value by reflection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

// The typed commands: one a line, '#' starts a comment. A bad command or path prints one line.
public class Commands {
    readonly TextWriter output;

    public Commands(TextWriter output) {
        this.output = output;
    }

    public void Run(string line) {
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        // A null separator splits on any whitespace, and empty entries are dropped, so "  key
        // Space # jump" becomes ["key", "Space"].
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        try {
            Execute(w);
        } catch (CommandException e) {
            output.WriteLine(e.Message);
        } catch (TargetInvocationException e) {
            // Reflection wraps an exception thrown inside a property getter, so the inner
            // exception's message is the one shown.
            output.WriteLine("cannot read: " + line.Trim() + " (" + e.InnerException.Message + ")");
        } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
            // A missing word (w[1] past the end), an unknown key name or an unparsable number all
            // end up here.
            output.WriteLine("bad command: " + line.Trim());
        }
    }

    void Execute(string[] w) {
        switch (w[0]) {
            case "wait": Host.Run(Number(w[1])); break;
            case "frame": Host.Frame(); break;
            case "key": Host.Press(Key(w[1])); Host.Frame(); Host.Frame(); break;   // down one frame, up the next
            case "hold": Host.Hold(Key(w[1])); break;
            case "release": Host.Release(Key(w[1])); break;
            // Only the first word is rewritten, so both calls reuse the same path words.
            case "dclick": w[0] = "click"; Execute(w); Execute(w); break;   // two clicks at once
            // The axis name is every word but the first and last, so "axis Mouse X 0.5" sets
            // "Mouse X" to 0.5.
            case "axis": Host.SetAxis(Rest(w, 1, 1), Number(w[w.Length - 1])); break;
            case "mouse":   // widgets have no place on the stand-in's screen, so the mouse is over none
                Host.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                UICamera.Hover(null);
                break;
            case "click": Host.StartPending(); UICamera.Click(Find(Rest(w, 1, 0))); break;
            case "hover": UICamera.Hover(Find(Rest(w, 1, 0))); break;
            case "pick": Host.StartPending(); Host.Pick(Find(Rest(w, 1, 0))); break;
            case "send":
                // Here the object path is the single word w[1], the message name is w[2], and
                // Argument reads everything from the fourth word on.
                if (w.Length > 3) Find(w[1]).SendMessage(w[2], Argument(w, 3));
                else Find(w[1]).SendMessage(w[2]);
                break;
            case "show":
                // Passing false returns only active labels, including one on the found object
                // itself.
                foreach (UILabel label in Find(Rest(w, 1, 0)).GetComponentsInChildren<UILabel>(false)) {
                    output.WriteLine(label.name + ": " + label.text);
                }
                break;
            // The path is every word but the last, and the member spec is the last word, so the
            // spec cannot contain spaces.
            case "get": output.WriteLine(w[w.Length - 1] + " = " + Format(Get(Find(Rest(w, 1, 1)), w[w.Length - 1]))); break;
            case "scene": Host.LoadScene(w[1]); break;
            case "quit": Host.quit = true; break;
            default: throw new CommandException("bad command: " + string.Join(" ", w));
        }
    }

    // The words from 'from' on, less the last 'less' of them: names and paths may hold spaces.
    static string Rest(string[] w, int from, int less) {
        // This check is needed because string.Join with a count of 0 returns "" instead of
        // throwing. For example, "click" alone gives 1 - 1 - 0 = 0, which throws and prints "bad
        // command".
        if (w.Length - from - less < 1) throw new IndexOutOfRangeException();
        return string.Join(" ", w, from, w.Length - from - less);
    }

    static float Number(string s) {
        // The invariant culture makes '.' the decimal point whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static KeyCode Key(string s) {
        // Parsing ignores case, so "space" gives KeyCode.Space.
        return (KeyCode)Enum.Parse(typeof(KeyCode), s, true);
    }

    static GameObject Find(string path) {
        GameObject go = Host.FindPath(path);
        if (go == null) throw new CommandException("no object at " + path);
        return go;
    }

    // A number, true/false, three numbers for a Vector3, or text.
    static object Argument(string[] w, int at) {
        float f;
        // Exactly three remaining words always form a Vector3, so "send Box Move 1 2 3" passes (1,
        // 2, 3). Three words that are not numbers throw a FormatException rather than falling back
        // to text.
        if (w.Length == at + 3) {
            return new Vector3(Number(w[at]), Number(w[at + 1]), Number(w[at + 2]));
        }
        string s = string.Join(" ", w, at, w.Length - at);
        int i;
        // The int test runs before the float test, so "5" arrives as an int and "5.5" as a float.
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        // Only the lowercase words are turned into bools; "True" stays text.
        if (s == "true" || s == "false") return s == "true";
        return s;
    }

    // "Component.member[.member]": a field or property of a component, as the inspector shows it.
    static object Get(GameObject go, string spec) {
        string[] parts = spec.Split('.');
        Type type = FindType(parts[0]);
        object value = type == typeof(GameObject) ? (object)go : go.transform.GetComponent(type);
        // A destroyed Unity object compares equal to null only through UnityEngine.Object's ==,
        // hence the cast.
        if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null)) {
            throw new CommandException("no " + parts[0] + " on " + go.name);
        }
        for (int i = 1; i < parts.Length; i++) {
            // A null partway along names the part that held it, e.g. "ragdollPrefab is null:
            // AIMind.ragdollPrefab.name".
            if (value == null) throw new CommandException(parts[i - 1] + " is null: " + spec);
            value = Member(value, parts[i]);
        }
        return value;
    }

    static Type FindType(string name) {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
            // The bare name is tried before the "UnityEngine." prefix, so "Transform" resolves,
            // and the first assembly that has the type wins.
            Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
            if (t != null) return t;
        }
        throw new CommandException("no component type " + name);
    }

    static object Member(object target, string name) {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        // GetField does not return private members declared on base classes, so the loop walks up
        // the base types itself. At each level a field is tried before a property.
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(name, flags);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(name, flags);
            // Indexers are skipped because they cannot be read without arguments.
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(target);
        }
        throw new CommandException("no member " + name + " on " + target.GetType().Name);
    }

    static string Format(object value) {
        if (value == null) return "null";
        if (value is UnityEngine.Object) return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name;
        // Strings are tested before IEnumerable so they are not printed as a list of characters.
        if (value is string) return (string)value;
        if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        // Dictionaries are tested before IEnumerable, which they also implement, and print
        // recursively as {a: 1, b: 2}.
        if (value is IDictionary) {
            string s = "";
            foreach (DictionaryEntry e in (IDictionary)value) s += (s.Length > 0 ? ", " : "") + Format(e.Key) + ": " + Format(e.Value);
            return "{" + s + "}";
        }
        if (value is IEnumerable) {
            string s = "";
            foreach (object o in (IEnumerable)value) s += (s.Length > 0 ? ", " : "") + Format(o);
            return "[" + s + "]";
        }
        return value.ToString();
    }

    /// <summary>
    /// The class is private, so only this class's own messages are printed verbatim by Run.
    /// </summary>
    class CommandException : Exception {
        public CommandException(string message) : base(message) { }
    }
}
