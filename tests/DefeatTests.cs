/*
 * Drives whole game sessions through Game to check defeat, revive, the rest countdown, villager
 * stages, escort, defence and the mystery box. Saved writes a prefs file in the tab-separated
 * type, key, value form that PlayerPrefs.Load reads, putting one hero and one pet past the intro
 * and guide, and then starts the game. Tests send commands such as ok, back and wait N, then read
 * either g.Look(), the screen as text with the focused path, or the saved player JSON. Several
 * tests edit prefs, save them and call g.Start() again to come back later.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>J14-J19: defeat, revive, rest, villagers, escort and defence stages, mystery box.</summary>
    public class DefeatTests
    {
        /// <summary>A saved game past the intro and the guide: hero 1 on a floor, with diamonds, maybe dead since some time.</summary>
        static Game Saved(int floor, int lv, int hp, int coin, string dead = "", string more = "", int itempay = 1)
        {
            var g = new Game(itempay);
            // dead becomes the deadtime text: empty for a living team, else a DateTime string that
            // the tests shift to move the rest countdown; every line passed in more must end with
            // a newline.
            File.WriteAllText(g.Prefs, "s\tmininame\t勇者\ns\tGuideZero\t1\ni\tmini_new_guide\t11\ns\ttest_playerinfo\t{\"floor\":" + floor
                + ",\"floor50\":0,\"maxfloor\":" + floor + ",\"coin\":" + coin + ",\"gold\":0,\"deadtime\":\"" + dead + "\",\"hero\":[{\"id\":1,\"lv\":" + lv
                + ",\"exp\":0,\"hp\":" + hp + ",\"awake\":false,\"skill\":\"1,1,0,0\"}],\"pet\":[{\"id\":1,\"lv\":1,\"exp\":0,\"att\":20}]}\n" + more);
            g.Start().Do("ok");
            return g;
        }
        /// <summary>
        /// With 60 diamonds one 50-diamond revive fits and leaves the 10 that J14 and J15 check.
        /// </summary>
        static Game Weak(int coin, string more = "") => Saved(58, 1, 440, coin, "", more);   // floor 58 outmatches a level-1 hero
        static Game Strong(int floor, string more) => Saved(floor, 30, 1600, 0, "", more);
        /// <summary>
        /// PlayerPrefs is static, so this reads the value the running game last set, not the file.
        /// </summary>
        static string Info => PlayerPrefs.GetString("test_playerinfo");
        static Vector3 At(string name) => GameObject.Find(name).transform.position;
        static string Then(Game g, params string[] commands) { g.Do(commands); return g.Look(); }
        static void Shows(string text, params string[] parts) { foreach (var p in parts) Assert.Contains(p, text); }

        /// <summary>Plays on (closing results, win panel and popups) until the screen shows what is wanted; returns all it showed.</summary>
        static string Until(Game g, string wanted, int seconds, Action<string> each = null)
        {
            // seen keeps every look, so callers can search texts that have already left the
            // screen, such as a villager's line.
            string seen = "";
            for (int t = 0; t < seconds; t++)
            {
                string look = g.Look();
                seen += look + "\n";
                // wanted is tested before any action, so the look that holds it ends the log; each
                // sees only the looks before that one.
                if (look.Contains(wanted)) return seen;
                each?.Invoke(look);
                // Confirms only popups whose focused button is one of these four; any other screen
                // just waits.
                if (Regex.IsMatch(look, "focus: Canvas/(SmallTop/Button|win/continue|getorupequip/Button|notice/Button)")) g.Do("ok");
                g.Do("wait 1");
            }
            throw new Exception("never shown: " + wanted + "\n" + g.Look());
        }

        /// <summary>The last hero falls; Exit (back) on the revive panel, the fail screen, then the rest scene's countdown.</summary>
        static void Rest(Game g)
        {
            Until(g, "立即复活", 40);
            g.Do("back");
            // After back declines the revive, the rest screen's countdown must appear and read 00:
            // then a value below 60.
            Until(g, "relive/Waiting/time", 30);
            Assert.Matches("relive/Waiting/time: 00:[0-5][0-9]", g.Look());
        }

        /// <summary>
        /// 60 diamonds pay one revive: the team is back at full hp 440 with 10 left and deadtime
        /// cleared. At the next fall 10 is too few, so ok brings the shortage prompt while
        /// relivepanel still shows, and nothing is taken.
        /// </summary>
        [Fact]
        public void J14_revive_for_50_diamonds_else_the_buy_prompt()
        {
            using var g = Weak(60);
            Until(g, "relivepanel/Title: 立即复活", 40);
            Assert.DoesNotContain("relivepanel", Then(g, "ok"));
            Assert.Contains("account/coin: 10", g.Look());
            Shows(Info, "\"coin\":10,", "\"deadtime\":\"\"", "\"hp\":440,");   // full hp

            Until(g, "relivepanel/Title: 立即复活", 40);   // the fight went on, and the hero fell again
            Shows(Then(g, "ok"), "buyNotice/Des: 钻石不足", "relivepanel");
            Assert.Contains("\"coin\":10,", Info);
        }

        /// <summary>
        /// Player1's x when the revive panel shows must stay within one unit after ok.
        /// </summary>
        [Fact]
        public void J14_a_revived_team_stands_where_it_fell()
        {
            using var g = Weak(60, "i\tmini_monsterStartIndex\t2\n");
            Until(g, "relivepanel/Title: 立即复活", 40);
            float fell = At("Player1").x;
            g.Do("ok");
            Assert.InRange(At("Player1").x, fell - 1, fell + 1);
        }

        /// <summary>
        /// First rest, with the box shown: the paid skip takes 50 of the 60 diamonds, floor 58
        /// resumes and the stored wait is 60. Second rest: moving deadtime 61 seconds back ends the
        /// countdown, so focus lands on the free revive, which takes nothing, and the stored wait
        /// becomes 180.
        /// </summary>
        [Fact]
        public void J15_exit_rests_with_a_countdown_then_a_paid_or_free_revive()
        {
            using var g = Weak(60, "i\tmini_monsterStartIndex\t1\n");
            Rest(g);
            Assert.Contains("mysteryboxpanel", g.Look());
            g.Start().Do("ok", "wait 8");   // quit and start again: still resting
            Assert.Matches("relive/Waiting/time: 00:[0-5][0-9]", g.Look());
            Assert.Contains("focus: Canvas/main/relive/Waiting/rmbRelivebtn", g.Look());
            Assert.Contains("英雄已复活", Then(g, "ok"));   // the paid skip
            Assert.Contains("\"coin\":10,", Info);
            Assert.Contains("LevelText: 58关", Then(g, "wait 10"));
            Assert.Equal((1, 60), (PlayerPrefs.GetInt("mini_monsterStartIndex"), PlayerPrefs.GetInt("mini_relivetime")));

            Rest(g);
            string dead = Regex.Match(Info, "\"deadtime\":\"([^\"]+)\"").Groups[1].Value;
            PlayerPrefs.SetString("test_playerinfo", Info.Replace(dead, DateTime.Parse(dead).AddSeconds(-61).ToString()));
            // Save writes the edit to the file; the stub's PlayerPrefs.Load clears memory and
            // reads only that file, so an unsaved edit would be lost on a reload.
            PlayerPrefs.Save();
            g.Start().Do("ok", "wait 8");   // back after the countdown ran out
            Assert.Contains("focus: Canvas/main/relive/ReadyGo/relivebtn", g.Look());
            Assert.Contains("英雄已复活", Then(g, "ok"));
            Assert.Contains("LevelText: 58关", Then(g, "wait 10"));
            Shows(Info, "\"deadtime\":\"\"", "\"coin\":10,");   // free
            Assert.Equal(180, PlayerPrefs.GetInt("mini_relivetime"));
        }

        /// <summary>
        /// With itempay 0, hp 0 and a death 70 seconds ago against a 60-second wait, the free
        /// revive is ready at once and no box shows though mini_MysteryBox is 1; after the revive
        /// the wait is 90.
        /// </summary>
        [Fact]
        public void J15_without_itempay_no_paid_skip_nor_box_and_the_wait_grows_by_30()
        {
            using var g = Saved(58, 1, 0, 60, DateTime.Now.AddSeconds(-70).ToString(), "i\tmini_relivetime\t60\ni\tmini_MysteryBox\t1\n", 0);
            Assert.DoesNotContain("mysteryboxpanel", Then(g, "wait 8"));
            Assert.Contains("focus: Canvas/main/relive/ReadyGo/relivebtn", g.Look());
            Assert.Contains("LevelText: 58关", Then(g, "ok", "wait 10"));
            Assert.Equal(90, PlayerPrefs.GetInt("mini_relivetime"));
        }

        [Fact]
        public void J16_a_villager_talks_then_leads_to_its_stage_or_offer()
        {
            using var g = Strong(2, "i\tnpcType_first\t1\n");
            // Each row pairs a villager's line with what follows their talk: the escort or defence
            // loading text, the awake panel's button or the mystery box's buy button.
            string[,] npc = {
                { "勇士们，天快黑了，能护送我回家吗？", "loadingfloor/Text: 护送小女孩" },
                { "救命！怪物要来抓我了，请保护我！", "loadingfloor/Text: 保护小男孩" },
                { "我感受到你们体内沉睡的力量……", "focus: Canvas/awakePanel/Button" },
                { "我这里有一个神秘宝箱，要看看吗？", "focus: Canvas/mysteryboxpanel/ButtonBuy" } };
            string seen = Until(g, "talk/bossTalk: ", 200);   // by the 4th floor at the latest, before any boss talk
            // Single demands that exactly one of the four lines was shown.
            int i = Enumerable.Range(0, 4).Single(k => seen.Contains(npc[k, 0]));
            Assert.Contains("talk/playerTalk: ", Until(g, npc[i, 1], 20));
            // The escort stores stage mode 1, the defence 2, and the other two leave -1.
            Assert.Equal(i == 0 ? 1 : i == 1 ? 2 : -1, PlayerPrefs.GetInt("mini_mod_level"));
        }

        [Fact]
        public void J16_without_itempay_a_villager_leads_to_the_escort_never_the_defence()
        {
            using var g = Saved(2, 30, 1600, 0, itempay: 0);
            // A constant seed makes the villager draw repeat from run to run.
            UnityEngine.Random.InitState(1);   // a draw that gave the defence before
            string seen = Until(g, "talk/bossTalk: ", 200);
            Assert.Contains("talk/bossTalk: 勇士们，天快黑了，能护送我回家吗？", seen);
        }

        [Fact]
        public void J17_escort_to_the_boss_and_its_box_then_back_past_the_villager()
        {
            using var g = Strong(4, "i\tmini_mod_level\t1\ni\tmini_monsterStartIndex\t3\n");
            Vector3 girl = Vector3.zero;   // where she is when the boss speaks
            // girl is taken at the look where the boss's line appears, and must lie past x 25 and
            // near z 0.
            string seen = Until(g, "loadingfloor/Text: 第 4 关", 150, l => { if (l.Contains("先过我这关")) girl = At("villager"); });
            Shows(seen, "LevelText: 护送", "BossName: 哥布林队长", "talk/bossTalk: 想带走这个小女孩？先过我这关！", "BossName: 强盗头子", "getorupequip/Name");
            Assert.True(girl.x > 25 && Math.Abs(girl.z) < 1, "the girl walked to " + girl);
            Assert.Matches("\"id\":(2|6|10),", PlayerPrefs.GetString("test_equipinfo"));   // quality 2 (easy stage)
            g.Do("wait 4");
            // After the clear the stage mode is back to -1, while mini_monsterStartIndex keeps 3.
            Assert.Equal((-1, 3), (PlayerPrefs.GetInt("mini_mod_level"), PlayerPrefs.GetInt("mini_monsterStartIndex")));
            Assert.True(At("Player1").x > 40);
        }

        [Fact]
        public void J17_a_stage_boss_leaves_the_floors_own_boss_and_its_talk()
        {
            using var g = Strong(5, "i\tmini_mod_level\t1\ni\tmini_monsterStartIndexSpecial\t6\ni\tmini_monsterStartIndex\t5\n");
            Until(g, "loadingfloor/Text: 第 5 关", 100);
            // Loading floor 5 under the stage must leave mini_Boss5 at 0, and the floor's own boss
            // talk still follows.
            Assert.Equal(0, PlayerPrefs.GetInt("mini_Boss5"));
            Until(g, "talk/bossTalk: 站住！这片森林是我的领地！", 40);
        }

        [Fact]
        public void J18_defence_holds_the_line_until_the_boss_box_and_the_clear()
        {
            using var g = Strong(4, "i\tmini_mod_level\t2\n");
            // hero starts at 10, so it passes if never lowered; near starts at 99, so it fails
            // unless some monster came closer than 13.
            float near = 99, hero = 10;
            string seen = Until(g, "SmallTop/Monster: ", 150, l =>
            {
                if (l.Contains("LevelText: 防守")) hero = Math.Min(hero, At("Player1").x);
                // DefaultIfEmpty(99) keeps Min from throwing on a look with no monster.
                near = Math.Min(near, Engine.Roots().Where(r => r.activeSelf && Engine.Peek<minifight.Monster>(r) != null)
                    .Select(r => r.transform.position.x).DefaultIfEmpty(99).Min());
            });
            Shows(seen, "loadingfloor/Text: 保护小男孩", "LevelText: 防守", "talk/bossTalk: 把那个小男孩交出来！", "notice/Text: 获得了1张");
            Assert.True(hero > 8.5f && near < 13, "hero " + hero + ", monsters came to " + near);
            Assert.True(Enumerable.Range(0, 3).Sum(k => PlayerPrefs.GetInt("miniItemNum" + k)) >= 2);   // the little boss's scroll and the box's
            Assert.Equal(-1, PlayerPrefs.GetInt("mini_SpecialBox"));
        }

        /// <summary>
        /// Dead just now with 100 diamonds: ok on the box gives the shortage prompt and takes
        /// nothing. With 350 and the box flag set again, after saving and restarting, the price
        /// reads 300 and ok leaves 50.
        /// </summary>
        [Fact]
        public void J19_mystery_box_takes_its_price_and_grants_five_quality_4_draws()
        {
            using var g = Saved(58, 1, 0, 100, DateTime.Now.ToString(), "i\tmini_MysteryBox\t1\n");
            Assert.Contains("buyNotice/Des: 钻石不足", Then(g, "wait 8", "ok"));
            Assert.Contains("\"coin\":100,", Info);

            PlayerPrefs.SetString("test_playerinfo", Info.Replace("\"coin\":100,", "\"coin\":350,"));
            PlayerPrefs.SetInt("mini_MysteryBox", 1);
            PlayerPrefs.Save();
            Assert.Contains("mysteryboxpanel/Image (3)/PriceText: 300", Then(g.Start(), "ok", "wait 8"));
            g.Do("ok");
            Assert.Contains("\"coin\":50,", Info);
            Assert.Contains("getorupequip/pinz/Text: 极品", Until(g, "focus: Canvas/main/relive", 40));
            // Every id must be 4, 8 or 12, and the lv values must add up to 5, the five draws.
            var equip = Regex.Matches(PlayerPrefs.GetString("test_equipinfo"), "\"id\":(\\d+),\"lv\":(\\d+)").Cast<Match>().ToList();
            Assert.All(equip, m => Assert.Contains(m.Groups[1].Value, new[] { "4", "8", "12" }));
            Assert.Equal(5, equip.Sum(m => int.Parse(m.Groups[2].Value)));
        }
    }
}
