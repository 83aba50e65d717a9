// The start program: plays the part of the Unity player. It registers the scene builders and the placeholder prefab and
// clip tables, loads the title scene and reads commands from standard input, one a line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace play
{
    public static class Program
    {
        public const string Help = "commands: up, down, left, right, ok, back, type TEXT, wait SECONDS, look, quit";

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string prefs = args.Length > 1 && args[0] == "--prefs" ? args[1] : Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
            Start(prefs);
            Console.WriteLine(Help);
            string line;
            while (!Engine.Quit && (line = Console.ReadLine()) != null)
            {
                string output = Command(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            PlayerPrefs.Save();
            Console.WriteLine("[quit]");
            return 0;
        }

        /// <summary>A fresh world with the scenes registered and the title scene loaded.</summary>
        public static void Start(string prefsFile, string resourcesDir = null)
        {
            Engine.Reset(prefsFile, resourcesDir);
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Title);
            Engine.Step();
        }

        /// <summary>Runs one command; returns what it prints.</summary>
        public static string Command(string line)
        {
            line = line.Trim();
            string word = line.Split(' ')[0].ToLowerInvariant();
            string rest = line.Length > word.Length ? line.Substring(word.Length + 1) : "";
            string scene = Engine.ActiveScene;
            switch (word)
            {
                case "up": Press(KeyCode.UpArrow); break;
                case "down": Press(KeyCode.DownArrow); break;
                case "left": Press(KeyCode.LeftArrow); break;
                case "right": Press(KeyCode.RightArrow); break;
                case "ok": Press(KeyCode.Return); break;
                case "back": Press(KeyCode.Escape); break;
                case "type": Engine.Type(rest); Engine.Step(); break;
                case "wait":
                    if (!float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s)) return "wait SECONDS";
                    Engine.Run(s); break;
                case "look": return Look();
                case "quit": Application.Quit(); return "";
                case "": return "";
                default: return Help;
            }
            return Engine.ActiveScene != scene ? "[scene " + Engine.ActiveScene + "]" : "";
        }

        /// <summary>A key press: the frame that reads it, then a third of a second for what it starts.</summary>
        static void Press(KeyCode k) { Engine.PressKey(k); Engine.Run(1f / 3f); }

        /// <summary>The text of every active Text and the value of every active Slider under the canvas, what stands on
        /// the field (heroes, pet, monsters, villagers, boxes and drops, left to right), and the focused button (when it is on screen).</summary>
        public static string Look()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var root in Engine.Roots().Where(r => r.activeSelf))
                Walk(root.transform, "", sb);
            Field(sb);
            var btn = UIControl.NowShowControlUITV ? UIControl.NowShowControlUITV.nowBtn : null;
            if (btn && !btn.gameObject.activeInHierarchy) btn = null;   // a hidden panel's button is not on screen
            sb.Append("focus: " + (btn ? PathOf(btn.transform) : "none"));
            return sb.ToString();
        }
        static void Walk(Transform t, string path, System.Text.StringBuilder sb)
        {
            path = path.Length == 0 ? t.name : path + "/" + t.name;
            var text = Engine.Peek<Text>(t.gameObject);
            if (text != null && text.enabled && text.text.Length > 0) sb.AppendLine(path + ": " + text.text.Replace("\n", " | "));
            var input = Engine.Peek<InputField>(t.gameObject);
            if (input != null) sb.AppendLine(path + ": [" + input.text + "]");
            var slider = Engine.Peek<Slider>(t.gameObject);
            if (slider != null) sb.AppendLine(path + ": slider " + slider.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            foreach (Transform c in t) if (c.gameObject.activeSelf) Walk(c, path, sb);
        }
        static void Field(System.Text.StringBuilder sb)
        {
            var seen = new System.Collections.Generic.List<GameObject>();
            foreach (var root in Engine.Roots().Where(r => r.activeSelf)) Actors(root.transform, seen);
            if (seen.Count > 0) sb.AppendLine("field: " + string.Join(" | ", seen.OrderBy(g => g.transform.position.x).Select(Thing)));
        }
        static void Actors(Transform t, System.Collections.Generic.List<GameObject> seen)
        {
            var g = t.gameObject;
            if (Engine.Peek<minifight.Player>(g) != null || Engine.Peek<minifight.Monster>(g) != null || Engine.Peek<minifight.Pet>(g) != null
                || Engine.Peek<minifight.Villager>(g) != null || Engine.Peek<minifight.Coin>(g) != null) seen.Add(g);
            foreach (Transform c in t) if (c.gameObject.activeSelf) Actors(c, seen);
        }
        static Animator AnimatorIn(Transform t)
        {
            var a = Engine.Peek<Animator>(t.gameObject);
            foreach (Transform c in t) if (a == null && c.gameObject.activeSelf) a = AnimatorIn(c);
            return a;
        }
        /// <summary>One thing on the field: name, x, animation state, and for heroes and monsters the name, hit points, a stun or a shield.</summary>
        static string Thing(GameObject g)
        {
            string s = g.name + " x" + g.transform.position.x.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
            var anim = AnimatorIn(g.transform);
            if (anim != null) s += " " + anim.CurrentState;
            var m = Engine.Peek<minifight.Monster>(g);
            var a = Engine.Peek<minifight.Player>(g)?.attribute ?? m?.attribute;
            if (m?.info != null) s += " " + m.info.name;
            if (a != null) s += " hp " + a.hp + "/" + a.maxhp;
            if (m != null && anim != null && anim.GetBool("Stunned")) s += " stunned";
            if (Engine.Peek<minifight.Player>(g) != null && g.transform.Cast<Transform>().Any(c => c.name == "Protect" && c.gameObject.activeSelf)) s += " shield";
            return s;
        }
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
