/*
 * Drives the game through Game with typed commands and checks the text dump that Look returns,
 * from name entry and the intro through floor battles, skills, items and the floor-5 boss. Each
 * test first writes a prefs file with Saved, using s lines for string keys and i lines for int
 * keys, so Start loads a chosen state. Until then steps the game half a second at a time until a
 * predicate accepts the dump. After, Field, Actor, X and Hp cut single values out of the dump's
 * field line, whose actor entries are separated by " | ". Some checks also read PlayerPrefs or
 * scene objects directly once the game has run.
 */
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
        /// <summary>
        /// Name saves only a player name. Named adds GuideZero and mini_new_guide, so tests built
        /// on it open in main, not the intro; J1 shows that GuideZero set to true leads to main.
        /// </summary>
        const string Name = "s\tmininame\t勇者\n", Named = Name + "s\tGuideZero\ttrue\ni\tmini_new_guide\t11\n";
        /// <summary>
        /// Builds one int prefs line: I("mini_pet", 0) gives i, a tab, mini_pet, a tab, 0 and a
        /// newline.
        /// </summary>
        static string I(string key, int v) => $"i\t{key}\t{v}\n";
        /// <summary>A saved game on a floor with heroes 1.. given as "lv hp".</summary>
        static string Heroes(int floor, params string[] lvHp) => $"s\ttest_playerinfo\t{{\"floor\":{floor},\"maxfloor\":{floor},\"coin\":0,\"deadtime\":\"\",\"hero\":["
            + string.Join(",", lvHp.Select((h, i) => $"{{\"id\":{i + 1},\"lv\":{h.Split(' ')[0]},\"exp\":0,\"hp\":{h.Split(' ')[1]},\"awake\":false,\"skill\":\"1,1,0,0\"}}")) + "],\"pet\":[]}\n";
        /// <summary>
        /// The prefs file must be written before Start, because Start loads the game from it;
        /// itempay goes into the config file that the Game constructor writes.
        /// </summary>
        static Game Saved(string prefs, int itempay = 1) { var g = new Game(itempay); File.WriteAllText(g.Prefs, prefs); return g.Start(); }

        /// <summary>Runs the game until the screen shows what is looked for.</summary>
        static string Until(Game g, Func<string, bool> seen, float seconds = 40)
        {
            // Each pass advances the game by 0.5 s and then reads the dump, so the default 40 s
            // allows 80 passes. The matching dump is returned so callers read values from that
            // same moment.
            for (float t = 0; t < seconds; t += 0.5f) { g.Do("wait 0.5"); string l = g.Look(); if (seen(l)) return l; }
            // The failure message carries the last dump, so a failing test shows what was on
            // screen.
            throw new Xunit.Sdk.XunitException("not seen:\n" + g.Look());
        }
        /// <summary>
        /// Returns the rest of the first line after the first occurrence of start, or null when
        /// start is absent. After("a\nfield: x | y\n", "field: ") splits into "a\n" and "x | y\n",
        /// and keeps "x | y".
        /// </summary>
        static string After(string look, string start) => look.Split(start).Skip(1).FirstOrDefault()?.Split('\n')[0];
        /// <summary>
        /// The dump must contain a field line: otherwise After gives null and the Split call
        /// throws.
        /// </summary>
        static string[] Field(string look) => After(look, "field: ").Split(" | ");
        /// <summary>
        /// Matching the name plus a space keeps Player1 from also matching Player10; a missing
        /// actor gives an empty string, which callers then test with Contains.
        /// </summary>
        static string Actor(string look, string name) => Field(look).FirstOrDefault(a => a.StartsWith(name + " ")) ?? "";
        /// <summary>
        /// Invariant culture makes the dot the decimal separator whatever the machine's locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// Takes the second space-separated word of an actor entry and drops its first character
        /// before parsing it as the x position.
        /// </summary>
        static float X(string actor) => F(actor.Split(' ')[1].Substring(1));
        /// <summary>
        /// Reads the number between " hp " and the next slash, so an entry holding "hp 300/440"
        /// gives 300.
        /// </summary>
        static int Hp(string actor) => int.Parse(actor.Split(" hp ")[1].Split('/')[0]);
        static float Bar(string look) => F(After(look, "Process/Slider: slider "));

        [Fact]
        public void J1_a_new_name_goes_on_to_the_intro_a_seen_intro_to_main()
        {
            using var g = Saved("");
            g.Do("ok", "type 勇者", "down");
            // With no saved name, ok, typing a name, down and ok lead to the worldguide scene
            // rather than main.
            Assert.Equal("[scene worldguide]", g.Do("ok"));
            // The key is saved before the restart so the next Start reads it and skips the intro.
            PlayerPrefs.SetString("GuideZero", "true");
            PlayerPrefs.Save();
            g.Start();
            Assert.Equal("[scene main]", g.Do("ok"));
        }

        [Fact]
        public void J3_intro_talks_pauses_on_back_resumes_skips_or_ends_in_main()
        {
            using var g = Saved(Name);
            g.Do("ok");
            // Waits for a talk line with nothing focused, which means the intro is playing and not
            // paused.
            string look = Until(g, l => l.Contains("TalkObj") && l.Contains("focus: none"));
            // Back pauses the intro and opens the skip panel with its button focused.
            g.Do("back");
            look = g.Look();
            Assert.Contains("focus: Canvas/SkipPanel/Button", look);
            g.Do("wait 5");
            Assert.Equal(look, g.Look());   // paused: the same line stays
            // Right then ok picks the panel's other button, which closes it and lets the talk go
            // on.
            g.Do("right", "ok");
            // Keeps the talk line that was frozen while paused; seeing a different talk line
            // within 5 s proves the intro resumed.
            string line = "TalkObj" + After(look, "TalkObj");
            Until(g, l => l.Contains("TalkObj") && !l.Contains(line) && l.Contains("focus: none"), 5);   // resumed
            // Back reopens the panel, and left with ok chooses skip: the game goes to main and
            // stores GuideZero as true.
            g.Do("back", "left");
            Assert.Equal("[scene main]", g.Do("ok"));
            Assert.Equal("true", PlayerPrefs.GetString("GuideZero"));

            // Clearing GuideZero and restarting plays the intro again, this time left to run
            // without keys.
            PlayerPrefs.SetString("GuideZero", "");
            PlayerPrefs.Save();
            g.Start().Do("ok");
            var lines = new System.Collections.Generic.HashSet<string>();
            string scene = "";
            // Once a second, collects every talk line shown, for up to 90 s. The loop step stores
            // what wait 1 returns, which stays empty until a scene change is reported, so the loop
            // stops at the first scene.
            for (int s = 0; s < 90 && scene == ""; s++, scene = g.Do("wait 1"))
                lines.UnionWith(g.Look().Split('\n').Where(l => l.StartsWith("Canvas/TalkObj")));
            Assert.Equal("[scene main]", scene);   // the intro ends by itself
            Assert.Contains("Canvas/TalkObj2/Text: 又是和平的一天啊~", lines);
            Assert.Contains("Canvas/TalkObj1/Text: 可恶的魔兽，看我不一巴掌抡晕你们！", lines);
        }

        [Fact]
        public void J4_J5_floor_1_monsters_in_slots_heroes_run_trade_blows_with_monsters_and_pet_kills_count_bar_follows()
        {
            // Starts past the intro, with mini_pet saved as 0.
            using var g = Saved(Named + I("mini_pet", 0));
            Assert.Equal("[scene main]", g.Do("ok"));
            string look = Until(g, l => l.Contains("Canvas/loadingfloor/Text: 第 1 关"));
            Assert.Contains("LevelText: 1关", look);
            // Spawned objects carry "(Clone)" in their names; each of the six expected x positions
            // must have one of them within 0.05.
            var x = Field(look).Where(a => a.Contains("(Clone)")).Select(X).ToList();
            foreach (float slot in new[] { 16.4f, 32.8f, 49.2f, 65.6f, 82f, 92f })   // 5 groups at (i+1)*82/5, the boss at 92
                Assert.Contains(x, v => Math.Abs(v - slot) < 0.05f);
            look = Until(g, l => Actor(l, "Player1").Contains(" Run"));
            // The kill bar still reads 0 while the heroes first run.
            Assert.Equal(0, Bar(look));
            g.Do("wait 0.5");
            // Within half a second of running, Player1 must move forward more than 1.5 units.
            Assert.True(X(Actor(g.Look(), "Player1")) > X(Actor(look, "Player1")) + 1.5f);
            bool heroHurt = false, monsterHurt = false, petHit = false, hpBar = false, afloat = false;
            // The flags are collected over every dump seen, because each event may show only
            // briefly. The wait ends at the first dump where the bar rises above 0.
            look = Until(g, l =>
            {
                // Searches the scene roots for an active monster whose x is within 0.05 of the
                // first slot but which stands above y 0.5.
                afloat |= Engine.Roots().Any(r => r.activeSelf && Engine.Peek<minifight.Monster>(r) != null
                    && Math.Abs(r.transform.position.x - 16.4f) < 0.05f && r.transform.position.y > 0.5f);   // back in its slot after a knockback
                // Player1 counts as hurt once its hp falls below 440.
                heroHurt |= Hp(Actor(l, "Player1")) < 440;
                // A spawned monster counts as hurt once its hp falls below 70.
                monsterHurt |= Field(l).Any(a => a.Contains("(Clone)") && Hp(a) < 70);
                petHit |= l.Contains("damage(Clone): 17\n");   // pet 1: att 20 - def 3
                hpBar |= l.Contains("Canvas/battleui/hp(Clone): slider 0.");
                return Bar(l) > 0;
            });
            Assert.True(heroHurt && monsterHurt && petHit && hpBar && !afloat);
            // Once the first group is cleared, the saved start index has moved to 1.
            Assert.Equal(1, PlayerPrefs.GetInt("mini_monsterStartIndex"));
            Assert.True(X(Actor(look, "Player1")) > 15);   // at the first group
            Assert.True(PlayerPrefs.GetInt("minikillonce") >= 1 && PlayerPrefs.GetInt("miniExp") >= 2);
            // A zero sum means neither special-group key was written during the fight.
            Assert.Equal(0, PlayerPrefs.GetInt("specialkillonce") + PlayerPrefs.GetInt("mini_monsterStartIndexSpecial"));
            // After the fight the hero runs on past x 19, within 10 s.
            Until(g, l => Actor(l, "Player1").Contains(" Run") && X(Actor(l, "Player1")) > 19, 10);
        }

        [Fact]
        public void J6_skill_waits_for_battle_cools_down_dead_hero_tipped_absent_hero_offered()
        {
            // Hero 1 has 440 hp and hero 2 has 0, so hero 2 is dead from the start.
            using var g = Saved(Named + Heroes(1, "1 440", "1 0"));
            g.Do("ok");
            // Waits while Player1 is still running and the first skill button is focused, so that
            // the skill is pressed before any battle begins.
            Until(g, l => l.Contains("focus: Canvas/battleui/skill/Button1") && Actor(l, "Player1").Contains(" Run"));
            // The waitUse object is found before ok, so the same reference can be checked again
            // after the skill fires.
            var wait = GameObject.Find("Canvas/battleui/waitUse");
            g.Do("ok");
            // Pressing the skill outside battle queues it, and waitUse is shown.
            Assert.True(wait.activeSelf);
            string look = Until(g, l => l.Contains(" stunned") && l.Contains("Button1/cd: "), 20);   // the queued skill (a stun) is cast
            Assert.False(wait.activeSelf);
            // Right after the cast, the cooldown shown must lie between 1 and 10.
            Assert.InRange(int.Parse(After(look, "Button1/cd: ")), 1, 10);
            g.Do("right");
            // Button2 belongs to hero 2, who is dead, so its tip says it cannot be used.
            Assert.Contains("Button2/choose/Tips: <color=#de16ff>游侠</color>阵亡无法使用", g.Look());
            // Button3 belongs to a hero the save does not have, so ok opens that hero's offer with
            // a price.
            g.Do("right", "ok");
            Assert.Contains("Canvas/heroPush/FaShi/price: ", g.Look());
        }

        [Fact]
        public void J6_hero_3s_offer_shows_again_after_hero_2s()
        {
            using var g = Saved(Named + Heroes(1, "1 440"));
            g.Do("ok");
            Until(g, l => l.Contains("focus: Canvas/battleui/skill/Button1"));
            // Opens hero 3's offer, backs out, then opens hero 2's offer at 200.
            g.Do("right", "right", "ok", "back", "left", "ok");
            Assert.Contains("heroPush/YouXia/price: 200", g.Look());
            // Going back and opening hero 3's button again must show hero 3's offer at 400, not
            // hero 2's.
            g.Do("back", "right", "ok");
            Assert.Contains("heroPush/FaShi/price: 400", g.Look());
        }

        [Theory, InlineData(1), InlineData(0)]
        public void J7_stun_shield_bomb_in_battle_then_empty_asks_to_buy_or_does_nothing(int itempay)
        {
            string slot = itempay == 1 ? "miniItemNum" : "mini_Item";   // a stock of 1 each, or the slots hold bomb, stun, shield
            // With itempay 1, the three stock keys each hold 1. With 0, the three slot keys hold
            // 1, 2 and 3. Start index 5 begins the floor at the boss group.
            using var g = Saved(Named + I(slot + 0, 1) + I(slot + 1, itempay == 1 ? 1 : 2) + I(slot + 2, itempay == 1 ? 1 : 3) + I("mini_monsterStartIndex", 5), itempay);
            g.Do("ok");
            Until(g, l => l.Contains("BossBg/BossName: 树精长老") && l.Contains("focus: Canvas/battleui/skill/Button1"));
            // Four steps right from the first skill button reach the item button that stuns; ok
            // uses it on the boss.
            g.Do("right", "right", "right", "right", "ok");
            Until(g, l => Actor(l, "16(Clone)").Contains(" stunned"), 3);
            g.Do("right", "ok");
            Until(g, l => Actor(l, "Player1").Contains(" shield"), 3);
            // Two steps left from the shield button reach the bomb.
            g.Do("left", "left", "ok");
            Until(g, l => l.Split("damage(Clone): ").Skip(1).Any(d => int.Parse(d.Split('\n')[0]) >= 80), 3);   // bomb: 2 x att 46 - def
            // Slot or stock 0 is empty after its one use.
            Assert.Equal(0, PlayerPrefs.GetInt(slot + 0));
            // A second press on the empty slot opens the buy notice with itempay 1 and does
            // nothing with itempay 0.
            g.Do("ok");
            if (itempay == 1) Assert.Contains("Canvas/buyNotice/Des: 卷轴不足！", g.Look());
            else Assert.DoesNotContain("buyNotice", g.Look());
        }

        [Fact]
        public void J8_floor_5_boss_talks_fights_with_its_bar_and_leaves_a_chest()
        {
            // One level-10 hero with 800 hp on floor 5, starting at group 5, so the fight leads
            // straight to the boss.
            using var g = Saved(Named + Heroes(5, "10 800") + I("mini_monsterStartIndex", 5));
            g.Do("ok");
            Until(g, l => l.Contains("Canvas/loadingfloor/Text: 第 5 关"));
            Until(g, l => l.Contains("Canvas/talk/bossTalk: 站住！这片森林是我的领地！"));
            Until(g, l => l.Contains("Canvas/talk/playerTalk: 让开，我们要继续前进！"));
            // The boss's own name and bar must be shown together during the fight.
            Until(g, l => l.Contains("BossBg/BossName: 哥布林酋长") && l.Contains("BossBg/Slider: slider 0."));
            Until(g, l => Field(l).Any(a => a.StartsWith("box(Clone)")));
            // After the chest appears, the boss is recorded as beaten on floor 5.
            Assert.Equal(1, PlayerPrefs.GetInt("mini_Boss5"));
        }
    }
}
