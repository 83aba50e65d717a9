// The scene builders: what the Unity scenes would hold that the code cannot find or make by itself (which root objects
// carry which of the project's scripts, in what order; the buttons each controller's table holds; objects that must start hidden).
// No art and no layout.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using minifight;

namespace play
{
    public static partial class Scenes
    {
        public const string Title = "start";

        public static void Register()
        {
            Engine.RegisterScene(Title, BuildTitle);
            RegisterMore();
        }
        static partial void RegisterMore();

        // ---------- helpers ----------
        public static GameObject Root(string name, params Type[] scripts)
        {
            var g = new GameObject(name);
            foreach (var s in scripts) g.AddComponent(s);
            return g;
        }
        public static Transform Child(Transform t, string path) => t.FindChild(path);
        public static GameObject Hidden(Transform t, string path) { var g = t.FindChild(path).gameObject; g.SetActive(false); return g; }
        /// <summary>A button the remote can reach: a Button with a TVBtn, at column x and row y of its controller's table.</summary>
        public static TVBtn Btn(Transform t, string path, int x = -1, int y = -1)
        {
            var g = t.FindChild(path).gameObject;
            g.GetComponent<Button>();
            var b = g.GetComponent<TVBtn>();
            if (x >= 0) { b.IndexX = x; b.IndexY = y; }
            return b;
        }
        /// <summary>The controller of a panel and the table of its buttons, as the scene's inspector would hold them.</summary>
        public static ControlUITV Control(Transform panel, params TVBtn[] buttons)
        {
            var c = panel.GetComponent<ControlUITV>();
            c.buttons = buttons;
            return c;
        }

        // ---------- the title scene (StartMenu) ----------
        static void BuildTitle()
        {
            Root("AudioManager", typeof(AudioManager));
            Root("Main Camera", typeof(Camera));
            var canvas = new GameObject("Canvas").transform;
            canvas.gameObject.AddComponent<Canvas>();
            canvas.gameObject.AddComponent<StartMenu>();   // script order: before the panels' ControlUITVs, so its Show(true) on a key does not unchoose the button they just chose
            Child(canvas, "choose");
            Child(canvas, "Nightmare").GetComponent<ControlUITV>();
            Child(canvas, "channel").GetComponent<Text>();
            Btn(canvas, "Button");
            var notice = Hidden(canvas, "notice").transform;
            Control(notice, Btn(notice, "Button", 0, 0), Btn(notice, "CancelButton", 1, 0));
            var name = Hidden(canvas, "namePanel").transform;
            var input = Btn(name, "Input", 0, 0);
            input.btntype = TVBtn.btnType.INPUT;
            input.GetComponent<InputField>();
            Control(name, input, Btn(name, "randButton", 1, 0), Btn(name, "Button", 0, 1));
        }
    }
}
