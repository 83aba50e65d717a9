using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>After the title: the intro, a floor, its battles, skills, items and boss (jobs J1, J3-J8).</summary>
    public class FloorTests
    {
        const string Named = "s\tmininame\t勇者\ns\tGuideZero\ttrue\ni\tmini_new_guide\t11\n";
        static string Heroes(int floor, params string[] lvHp) => $"s\ttest_playerinfo\t{{\"floor\":{floor},\"floor50\":0,\"maxfloor\":{floor},\"coin\":0,\"gold\":0,\"deadtime\":\"\",\"hero\":["
            + string.Join(",", lvHp.Select((h, i) => $"{{\"id\":{i + 1},\"lv\":{h.Split(' ')[0]},\"exp\":0,\"hp\":{h.Split(' ')[1]},\"awake\":false,\"skill\":\"1,1,0,0\"}}")) + "],\"pet\":[]}\n";

        static Game Saved(string prefs, int itempay = 1)
        {
            var g = new Game(itempay);
            File.WriteAllText(g.Prefs, prefs);
            g.Start();
            return g;
        }
        static string Until(Game g, Func<string, bool> seen, float seconds = 40)
        {
            for (float t = 0; t < seconds; t += 0.5f) { g.Do("wait 0.5"); string l = g.Look(); if (seen(l)) return l; }
            throw new Xunit.Sdk.XunitException("not seen in " + seconds + " s:\n" + g.Look());
        }
        static string[] Field(string look) => look.Split('\n').First(l => l.StartsWith("field: ")).Substring(7).Split(" | ");
        static string Actor(string look, string name) => Field(look).FirstOrDefault(a => a.StartsWith(name + " ")) ?? "";
        static float X(string actor) => float.Parse(actor.Split(' ')[1].Substring(1), CultureInfo.InvariantCulture);
        static int Hp(string actor) => int.Parse(actor.Split(" hp ")[1].Split('/')[0]);
        static float Bar(string look) => float.Parse(look.Split('\n').First(l => l.StartsWith("Canvas/battleui/Process/Slider:")).Split(' ').Last(), CultureInfo.InvariantCulture);

        [Fact]
        public void J1_a_new_name_leads_to_the_intro_and_a_watched_intro_to_main()
        {
            using var g = Saved("");
            g.Do("ok", "type 勇者", "down");
            Assert.Equal("[scene worldguide]", g.Do("ok"));
            PlayerPrefs.SetString("GuideZero", "true");
            PlayerPrefs.Save();
            g.Start();
            Assert.Equal("[scene main]", g.Do("ok"));
        }

        [Fact]
        public void J3_the_intro_talks_pauses_on_back_resumes_skips_and_ends_in_main()
        {
            using var g = Saved("s\tmininame\t勇者\n");
            g.Do("ok");
            string look = Until(g, l => l.Contains("TalkObj"));
            Assert.Contains("focus: none", look);
            g.Do("back");
            look = g.Look();
            Assert.Contains("focus: Canvas/SkipPanel/Button", look);
            g.Do("wait 5");
            Assert.Equal(look, g.Look());                     // paused: the same line stays
            g.Do("right", "ok");
            Assert.Contains("focus: none", g.Look());
            string line = look.Split('\n').First(l => l.StartsWith("Canvas/TalkObj"));
            Until(g, l => l.Contains("Canvas/TalkObj") && !l.Contains(line), 5);   // resumed: the next line comes
            g.Do("back", "left");
            Assert.Equal("[scene main]", g.Do("ok"));
            Assert.Equal("true", PlayerPrefs.GetString("GuideZero"));

            PlayerPrefs.DeleteKey("GuideZero");
            PlayerPrefs.Save();
            g.Start();
            g.Do("ok");
            var lines = new System.Collections.Generic.HashSet<string>();
            string scene = "";
            for (int s = 0; s < 90 && scene == ""; s++)
            {
                scene = g.Do("wait 1");
                foreach (var l in g.Look().Split('\n').Where(l => l.StartsWith("Canvas/TalkObj"))) lines.Add(l.Split(": ")[1]);
            }
            Assert.Equal("[scene main]", scene);
            Assert.Contains("又是和平的一天啊~", lines);
            Assert.Contains("可恶的魔兽，看我不一巴掌抡晕你们！", lines);
            Assert.True(lines.Count >= 12);
        }

        [Theory, InlineData(1), InlineData(0)]
        public void J4_floor_1_loads_its_monsters_in_slots_the_heroes_run_and_the_bar_follows(int itempay)
        {
            using var g = Saved(Named, itempay);
            Assert.Equal("[scene main]", g.Do("ok"));
            string look = Until(g, l => l.Contains("Canvas/loadingfloor/Text: 第 1 关"));
            Assert.Contains("LevelText: 1关", look);
            var x = Field(look).Where(a => a.Contains("(Clone)")).Select(X).ToList();
            foreach (float slot in new[] { 16.4f, 32.8f, 49.2f, 65.6f, 82f, 92f })   // 5 groups at (i+1)*82/5, the boss at 92
                Assert.Contains(x, v => Math.Abs(v - slot) < 0.05f);
            Assert.All(x, v => Assert.True(v >= 16.4f && v <= 92f));
            look = Until(g, l => Actor(l, "Player1").Contains(" Run"));
            float x0 = X(Actor(look, "Player1"));
            Assert.Equal(0, Bar(look));
            g.Do("wait 0.5");
            Assert.True(X(Actor(g.Look(), "Player1")) > x0 + 3);
            look = Until(g, l => Bar(l) > 0);
            Assert.Equal(1, PlayerPrefs.GetInt("mini_monsterStartIndex"));
            Assert.True(X(Actor(look, "Player1")) > 16.4f);
        }

        [Fact]
        public void J5_heroes_monsters_and_pet_trade_blows_and_the_kills_count_on_a_normal_floor()
        {
            using var g = Saved(Named + "i\tmini_pet\t0\n");
            g.Do("ok");
            bool heroHurt = false, monsterHurt = false, petHit = false, hpBar = false;
            Until(g, l =>
            {
                heroHurt |= Hp(Actor(l, "Player1")) < 440;
                monsterHurt |= Field(l).Any(a => a.Contains("(Clone)") && a.Contains(" hp ") && Hp(a) < 70);
                petHit |= l.Contains("Canvas/battleui/damage(Clone): 17\n");   // pet 1: att 20 - def 3
                hpBar |= l.Split('\n').Any(s => s.StartsWith("Canvas/battleui/hp(Clone): slider 0."));
                return PlayerPrefs.GetInt("mini_monsterStartIndex") == 1;
            });
            Assert.True(heroHurt && monsterHurt && petHit && hpBar);
            Assert.True(PlayerPrefs.GetInt("minikillonce") >= 1);
            Assert.True(PlayerPrefs.GetInt("miniExp") >= 2);
            Assert.Equal(0, PlayerPrefs.GetInt("specialkillonce"));
            Assert.Equal(0, PlayerPrefs.GetInt("mini_monsterStartIndexSpecial"));
            Until(g, l => Actor(l, "Player1").Contains(" Run") && X(Actor(l, "Player1")) > 19, 10);
        }

        [Fact]
        public void J6_a_skill_waits_for_battle_then_cools_down_a_dead_hero_is_tipped_an_absent_one_offered()
        {
            using var g = Saved(Named + Heroes(1, "1 440", "1 0"));
            g.Do("ok");
            Until(g, l => l.Contains("focus: Canvas/battleui/skill/Button1") && Actor(l, "Player1").Contains(" Run"));
            var wait = GameObject.Find("Canvas/battleui/waitUse");
            g.Do("ok");
            Assert.True(wait.activeSelf);
            string look = Until(g, l => Actor(l, "Player1").Contains(" Skill") && l.Contains("Button1/cd: "), 10);
            Assert.False(wait.activeSelf);
            int cd = int.Parse(look.Split("Button1/cd: ")[1].Split('\n')[0]);
            Assert.InRange(cd, 1, 10);
            g.Do("right");
            Assert.Contains("Button2/choose/Tips: <color=#de16ff>游侠</color>阵亡无法使用", g.Look());
            g.Do("right", "ok");
            Assert.Contains("Canvas/heroPush/FaShi/price: ", g.Look());
            Assert.Contains("focus: Canvas/heroPush/Button", g.Look());
        }

        [Theory, InlineData(1), InlineData(0)]
        public void J7_stun_shield_and_bomb_work_in_battle_and_an_empty_slot_asks_to_buy_or_does_nothing(int itempay)
        {
            string stock = itempay == 1 ? "i\tminiItemNum0\t1\ni\tminiItemNum1\t1\ni\tminiItemNum2\t1\n" : "i\tmini_Item0\t1\ni\tmini_Item1\t2\ni\tmini_Item2\t3\n";
            using var g = Saved(Named + stock + "i\tmini_monsterStartIndex\t5\n", itempay);
            g.Do("ok");
            Until(g, l => l.Contains("BossBg/BossName: 树精长老") && l.Contains("focus: Canvas/battleui/skill/Button1"));
            g.Do("right", "right", "right", "right", "ok");
            Until(g, l => Actor(l, "16(Clone)").Contains(" stunned"), 3);
            g.Do("right", "ok");
            Until(g, l => Actor(l, "Player1").Contains(" shield"), 3);
            g.Do("left", "left", "ok");
            Until(g, l => l.Split('\n').Any(s => s.StartsWith("Canvas/battleui/damage(Clone): ") && int.Parse(s.Split(": ")[1]) >= 80), 3);   // 2 x att 46 - def
            Assert.Equal(0, PlayerPrefs.GetInt(itempay == 1 ? "miniItemNum0" : "mini_Item0"));
            g.Do("ok");
            if (itempay == 1) Assert.Contains("Canvas/buyNotice/Des: 卷轴不足！", g.Look());
            else Assert.DoesNotContain("buyNotice", g.Look());
        }

        [Fact]
        public void J8_floor_5_boss_talks_fights_with_its_bar_and_leaves_a_chest()
        {
            using var g = Saved(Named + Heroes(5, "10 800") + "i\tmini_monsterStartIndex\t5\n");
            g.Do("ok");
            Until(g, l => l.Contains("Canvas/loadingfloor/Text: 第 5 关"));
            Until(g, l => l.Contains("Canvas/talk/bossTalk: 站住！这片森林是我的领地！"));
            Until(g, l => l.Contains("Canvas/talk/playerTalk: 让开，我们要继续前进！"));
            Until(g, l => l.Contains("BossBg/BossName: 哥布林酋长") && l.Contains("BossBg/Slider: slider 0."));
            Until(g, l => Field(l).Any(a => a.StartsWith("box(Clone)")));
            Assert.Equal(1, PlayerPrefs.GetInt("mini_Boss5"));
        }
    }
}
