/*
 * Covers the title and naming flow: "ok" opens the name panel, "back" asks before quitting, a
 * random name can be redrawn, and empty or refused names are turned away. An accepted name is
 * saved to mininame, and once it is saved the panel is skipped on the next start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace tests
{
    public class TitleTests
    {
        [Fact]
        public void J1_ok_opens_the_name_panel_and_back_asks_before_quitting()
        {
            using var g = new Game();
            g.Start();
            Assert.DoesNotContain("namePanel", g.Look());
            g.Do("ok");
            Assert.Contains("focus: Canvas/namePanel/Input", g.Look());
            // Leaving the panel and starting again puts the title back before the quit check.
            g.Do("back");
            g.Start();
            g.Do("back");
            Assert.Contains("是否要退出游戏？", g.Look());
            g.Do("ok");
            Assert.True(Engine.Quit);
        }

        [Fact]
        public void J2_name_is_drawn_checked_saved_and_not_asked_again()
        {
            using var g = new Game();
            g.Start();
            g.Do("ok");
            string first = InputText(g);
            Assert.False(string.IsNullOrEmpty(first));
            g.Do("right");
            Assert.Contains("focus: Canvas/namePanel/randButton", g.Look());
            bool changed = false;
            // Redraws up to 10 times until the name differs, since a draw can repeat the same
            // name.
            for (int i = 0; i < 10 && !changed; i++) { g.Do("ok"); changed = InputText(g) != first; }
            Assert.True(changed);

            // "type " with nothing after it empties the field.
            g.Do("left", "type ", "down", "ok");
            Assert.Contains("昵称不能为空!", g.Look());
            g.Do("ok", "up", "type 管理员小明", "down", "ok");
            Assert.Contains("包含非法字符!", g.Look());
            g.Do("ok", "up", "type 勇者", "down");
            g.Do("ok");
            Assert.Equal("勇者", PlayerPrefs.GetString("mininame"));
            // Saved so the next Start reads the name and skips the panel.
            PlayerPrefs.Save();

            g.Start();
            g.Do("ok");
            Assert.DoesNotContain("namePanel", g.Look());
        }

        [Fact]
        public void J2_after_a_refusal_the_name_is_typed_in_the_field_only_and_accepted()
        {
            using var g = new Game();
            g.Start();
            // After the refusal the field takes the name; "坏" is typed while focus is on the
            // button below, and the accepted name shows it never reached the field.
            g.Do("ok", "type ", "down", "ok", "ok", "up", "type 勇者", "down", "type 坏");
            Assert.Equal("[scene worldguide]", g.Do("ok"));
            Assert.Equal("勇者", PlayerPrefs.GetString("mininame"));
        }

        /// <summary>
        /// Takes the text between the first pair of brackets on the Input line of Look output.
        /// </summary>
        static string InputText(Game g) =>
            g.Look().Split('\n').First(l => l.StartsWith("Canvas/namePanel/Input: [")).Split('[', ']')[1];
    }
}
