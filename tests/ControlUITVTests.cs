/*
 * Checks how ControlUITV moves focus over a grid of TVBtn cells under remote keys: Panel builds a
 * fresh engine and a shown panel, Key sends one press and runs a frame, and the tests assert on
 * nowBtn and on the button names gathered in clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace tests
{
    /// <summary>The remote's focus rules the panels rest on.</summary>
    public class ControlUITVTests
    {
        /// <summary>
        /// onClick listeners append names here; xUnit makes a new instance for every test, so the
        /// list starts empty each time.
        /// </summary>
        readonly List<string> clicks = new List<string>();
        ControlUITV control;
        TVBtn[] cells;

        /// <summary>A panel with a 3 x 2 table of buttons, the shown one.</summary>
        void Panel(params string[] names)
        {
            Engine.Reset(System.IO.Path.GetTempFileName());
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            UIControl.GetInstance().Init(canvas.transform);
            var panel = new GameObject("panel");
            panel.transform.SetParent(canvas.transform);
            cells = new TVBtn[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var b = new GameObject(names[i]);
                b.transform.SetParent(panel.transform);
                // A local copy gives each listener its own name; capturing the shared loop
                // variable i would read it past the end once the loop is done.
                string n = names[i];
                b.AddComponent<Button>().onClick.AddListener(() => clicks.Add(n));
                cells[i] = b.AddComponent<TVBtn>();
            }
            control = panel.AddComponent<ControlUITV>();
            // Three columns by two rows: six names lay out as a b c over d e f, and three names
            // fill only the top row.
            control.refreshButtonsTable(cells, cells.Length, 3, 2);
            UIControl.GetInstance().changeUIImmediatly(panel);
            Engine.Step();
        }
        /// <summary>
        /// The stub Input hands out one queued key a frame, so each call delivers exactly one
        /// press.
        /// </summary>
        void Key(KeyCode k) { Engine.PressKey(k); Engine.Step(); }

        /// <summary>
        /// b is locked, so Right from a skips to c; Down gives f; Right at the edge stays on f;
        /// Return still clicks with timeScale 0.
        /// </summary>
        [Fact]
        public void Arrows_walk_the_grid_skipping_locked_buttons_and_ok_clicks_while_paused()
        {
            Panel("a", "b", "c", "d", "e", "f");
            cells[1].canchoose = false;
            Assert.Equal(1, control.nowBtn.btnIndex);
            Key(KeyCode.RightArrow);
            Assert.Equal("c", control.nowBtn.name);
            Key(KeyCode.DownArrow);
            Assert.Equal("f", control.nowBtn.name);
            Key(KeyCode.RightArrow);
            Assert.Equal("f", control.nowBtn.name);
            Time.timeScale = 0;
            Key(KeyCode.Return);
            Assert.Equal(new[] { "f" }, clicks);
        }

        [Fact]
        public void Closing_the_only_panel_leaves_none_shown_and_it_opens_again()
        {
            Panel("a", "b", "c");
            UIControl.GetInstance().closeUI(control.gameObject);
            Assert.Null(UIControl.NowShowControlUITV);
            UIControl.GetInstance().addUI(control.gameObject);
            Key(KeyCode.RightArrow);
            Assert.Equal("b", control.nowBtn.name);
        }

        /// <summary>
        /// Up from the top row hands the focused cell to upAction without moving; once a allows end
        /// to end, Left wraps to c; Escape hands c to backAction.
        /// </summary>
        [Fact]
        public void Edges_wrap_or_hand_over_and_back_runs_its_action()
        {
            Panel("a", "b", "c", "d", "e", "f");
            object up = null, back = null;
            control.upAction = o => up = o;
            control.backAction = o => back = o;
            Key(KeyCode.UpArrow);
            Assert.Same(cells[0], up);
            cells[0].canEndToEnd = true;
            Key(KeyCode.LeftArrow);
            Assert.Equal("c", control.nowBtn.name);
            Key(KeyCode.Escape);
            Assert.Same(cells[2], back);
        }

        /// <summary>
        /// Index 3 gives the third cell, so indexes are one-based; Return is ignored until
        /// Run(0.3f) has moved past the 0.2 delay.
        /// </summary>
        [Fact]
        public void Focus_by_index_is_one_based_and_a_fresh_panel_ignores_ok_for_its_delay()
        {
            Panel("a", "b", "c");
            control.ChangeChooseBtn(3);
            Assert.Equal("c", control.nowBtn.name);
            control.setOnOpenClickTime(0.2f);
            Key(KeyCode.Return);
            Assert.Empty(clicks);
            Engine.Run(0.3f);
            Key(KeyCode.Return);
            Assert.Equal(new[] { "c" }, clicks);
        }
    }
}
