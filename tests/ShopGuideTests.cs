/*
 * Drives the menu, ranking, pets, shop, gift code, quit and guide flows by key commands sent to a
 * Game, and reads the screen through Look, whose text lists element paths with their values and
 * ends with the focused element. Write puts a prefs file in place with one hero, five pets and a
 * guide step. J31 calls it again mid-test so that the next Start loads the next floor. Until polls
 * the screen once a second, while Sees and Focus assert on Look output. The guide key rises by 2
 * per guide floor, from 3 after floor 1 to 11 when finished.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>J26-J31 by remote keys: ranking, pets, shop, gift code, quit from the menu, the new-player guide.</summary>
    public class ShopGuideTests
    {
        /// <summary>A saved game with one hero at a floor (guide: mini_new_guide, 11 = finished).</summary>
        static Game Saved(int floor, int maxfloor, int coin, int guide, string extra = "", int itempay = 1)
        {
            var g = new Game(itempay);
            Write(g, floor, maxfloor, coin, guide, extra);
            return g;
        }
        /// <summary>
        /// Pet att is 15 + 5 * id, so ids 1 to 5 get 20, 25, 30, 35 and 40; extra goes in before
        /// the profile row and must end in a newline.
        /// </summary>
        static void Write(Game g, int floor, int maxfloor, int coin, int guide, string extra = "") =>
            File.WriteAllText(g.Prefs, "s\tmininame\t勇者\ns\tGuideZero\t1\ni\tmini_new_guide\t" + guide + "\n" + extra +
                "s\ttest_playerinfo\t{\"floor\":" + floor + ",\"maxfloor\":" + maxfloor + ",\"coin\":" + coin + ",\"deadtime\":\"\"," +
                "\"hero\":[{\"id\":1,\"lv\":1,\"exp\":0,\"hp\":440,\"awake\":false,\"skill\":\"1,1,0,0\"}],\"pet\":[" +
                string.Join(",", Enumerable.Range(1, 5).Select(i => "{\"id\":" + i + ",\"lv\":1,\"exp\":0,\"att\":" + (15 + 5 * i) + "}")) + "]}\n");

        /// <summary>From the title to the floor, then up opens the menu on its n-th button.</summary>
        static void Menu(Game g, int n)
        {
            g.Start().Do("ok", "wait 8", "up", "up");
            // Each "right" moves focus one button along the menu, so n picks the button.
            for (int i = 0; i < n; i++) g.Do("right");
        }
        static List<string> Logs()
        {
            var logs = new List<string>();
            // Replaces Engine.Log for the rest of the test and also echoes each line to the
            // console; it is not restored.
            Engine.Log = s => { logs.Add(s); System.Console.WriteLine(s); };
            return logs;
        }
        static string Until(Game g, string text, int seconds = 20)
        {
            // Polls up to the given number of seconds and returns Look even if the text never
            // came, so callers still assert on it.
            for (int i = 0; i < seconds && !g.Look().Contains(text); i++) g.Do("wait 1");
            g.Do("wait 0.5");   // typing done, keys answer again
            return g.Look();
        }
        /// <summary>
        /// Uses EndsWith because the focus line is the last line of Look output.
        /// </summary>
        static void Focus(Game g, string path) => Assert.EndsWith("focus: Canvas/" + path, g.Look());
        static void Sees(Game g, params string[] texts) { string s = g.Look(); foreach (var t in texts) Assert.Contains(t, s); }
        /// <summary>Starts a guide floor and follows its first two notices (up opens the menu).</summary>
        static void Floor(Game g) { g.Start().Do("ok"); Until(g, "打开菜单！"); g.Do("up"); Until(g, "进入下一步！"); }
        /// <summary>
        /// Reads the floor's progress slider; an unchanged value shows the floor is paused during
        /// guide notices.
        /// </summary>
        static float Bar() => GameObject.Find("Canvas/battleui/Process/Slider").GetComponent<UnityEngine.UI.Slider>().value;

        [Fact]
        public void J26_ranking_places_the_player_by_floor_and_by_kills()
        {
            // Floor 12 and maxfloor 100 with 1000 kills added through the extra key.
            using var g = Saved(12, 100, 0, 11, "i\tminikill\t1000\n");
            Menu(g, 4);
            g.Do("ok", "ok");
            Sees(g, "top01/grid/0/name: 风之子", "top02/grid/9/num: 15", "top02/grid/9/name: 勇者", "top02/Type: 关卡数");
            g.Do("back", "right", "ok");
            // After switching the ranking type, the player's row shows a score equal to the saved
            // minikill of 1000.
            Sees(g, "top02/grid/9/num: 23", "top02/grid/9/score: 1000", "top02/Type: 击杀数");
            g.Do("back", "back");
            Focus(g, "menuDanDian/topbtn");
        }

        [Fact]
        public void J27_pets_are_bought_chosen_viewed_and_fight()
        {
            // 300 coin pays for one more pet after the free one.
            using var g = Saved(10, 10, 300, 11);
            Menu(g, 3);
            g.Do("ok", "ok");   // the first pet is free, and its notice ends with the guide's closing words
            Sees(g, "火焰龙宝宝已加入战斗", "account/coin: 300");
            g.Do("ok");
            Assert.Contains("你已经完成了本次引导", Until(g, "继续游戏吧！"));
            g.Do("ok", "up", "ok", "right", "ok");
            // The second pet costs 200, so 300 falls to 100 and its owned flag is saved below.
            Sees(g, "冰晶狐已加入战斗", "account/coin: 100");
            Assert.Equal(1, PlayerPrefs.GetInt("mini_pet_have2"));
            g.Do("ok", "left", "ok");   // choose the first again
            Sees(g, "火焰龙宝宝已加入战斗");
            // mini_pet keeps the chosen pet as a 0-based index.
            Assert.Equal(0, PlayerPrefs.GetInt("mini_pet"));
            g.Do("ok", "right", "down", "ok");
            Sees(g, "petDetail/attribute/name: 冰晶狐", "petDetail/attribute/att: 25");
            g.Do("back", "back", "back");
            Focus(g, "battleui/skill/Button1");
            Assert.Equal(1, GameObject.Find("petFather").GetComponentInChildren<minifight.petAtt>().petIndex);
            bool hit = false;   // the pet's attack event strikes a monster with the pet's effect
            // Polls for up to 60 s until a root object with the pet's effect name exists.
            for (int i = 0; i < 60 && !hit; i++) { g.Do("wait 1"); hit = Engine.Roots().Any(r => r.name == "pet01fx(Clone)"); }
            Assert.True(hit);
        }

        [Fact]
        public void J27_pet_1_is_locked_until_the_guides_pet_step_on_floor_5()
        {
            // Guide step 0 on floor 1 with no coin, so the first pet is still behind its floor-5
            // lock.
            using var g = Saved(1, 0, 0, 0);
            Menu(g, 3);
            g.Do("ok");
            Sees(g, "pet01/lockButton: 5关解锁");
            g.Do("ok");
            // Pressing the locked pet grants nothing and does not finish the guide.
            Assert.Equal(0, PlayerPrefs.GetInt("mini_pet_have1"));
            Assert.NotEqual(11, PlayerPrefs.GetInt("mini_new_guide"));
        }

        [Fact]
        public void J28_shop_lists_packs_and_buying_is_answered_unpaid()
        {
            using var g = Saved(1, 1, 0, 11);
            var logs = Logs();
            Menu(g, 5);
            g.Do("ok");
            Sees(g, "pack1/name: 100钻石", "pack1/price: 5元", "pack6/price: 20元", "pack9/name: 圣盾术卷轴x5");
            g.Do("right", "ok");
            Assert.Contains(logs, l => l.Contains("onpay的propID吗2"));   // GSDKpay.onpay: sent to the platform
            g.Do("wait 1", "back");
            // No payment answer comes back, so coin stays 0.
            Sees(g, "account/coin: 0");
            Focus(g, "menuDanDian/shopbtn");
            Assert.DoesNotContain(logs, l => l.Contains("Exception"));
        }

        [Fact]
        public void J29_gift_code_is_not_open_and_nothing_throws()
        {
            using var g = Saved(1, 1, 0, 11);
            var logs = Logs();
            Menu(g, 6);
            // Done twice to show the notice closes back to the gift button and opens again the
            // same way.
            for (int i = 0; i < 2; i++)
            {
                g.Do("ok");
                Sees(g, "notice/Text: 暂未开放");
                Assert.DoesNotContain("GiftCodePanel", g.Look());
                g.Do("ok");
                Focus(g, "menuDanDian/giftbtn");
            }
            Assert.DoesNotContain(logs, l => l.Contains("Exception"));
        }

        [Fact]
        public void J30_quit_from_the_menu_asks_first()
        {
            using var g = Saved(1, 1, 0, 11, itempay: 0);   // the menu without pets, shop and gift code
            // Without itempay the menu is shorter, so the fourth button along is quit.
            Menu(g, 4);
            g.Do("ok");
            Sees(g, "是否要退出游戏？");
            g.Do("right", "ok");
            // Choosing the right-hand answer returns focus to the quit button without quitting.
            Focus(g, "menu/quitbtn");
            Assert.False(Engine.Quit);
            g.Do("ok");
            // A notice pushed in while the question is up is shown, and the quit waits for one
            // more "ok" after it.
            minifight.NoticePanel.GetInstance().Refresh("恭喜", "获得了1张炎爆术卷轴！");   // comes while the question is open
            g.Do("ok");
            Sees(g, "获得了1张炎爆术卷轴！");
            Assert.False(Engine.Quit);
            g.Do("ok");
            Assert.True(Engine.Quit);
        }

        [Fact]
        public void J31_guide_steps_on_floors_1_to_5()
        {
            using var g = new Game();
            // No guide key is written, so the guide starts from its first step.
            File.WriteAllText(g.Prefs, "s\tmininame\t勇者\ns\tGuideZero\t1\n");
            g.Start().Do("ok");
            // Waits up to 80 s, since the first notice comes only after the floor has played a
            // while.
            Assert.Contains("使用道具会更加轻松。", Until(g, "轻松。", 80));
            float bar = Bar();
            g.Do("up", "wait 2");
            Focus(g, "guidePanel/guide/Button");
            // The bar is unchanged while the guide panel has focus, so the floor is paused.
            Assert.Equal(bar, Bar());
            g.Do("ok"); Until(g, "防御！</color>");
            g.Do("ok"); Until(g, "就会使用。");
            g.Do("ok");
            // The guide gives one each of items 0 and 2.
            Sees(g, "Item0/itemNum: <color=white>X1</color>", "Item2/itemNum: <color=white>X1</color>");
            Focus(g, "battleui/skill/Item0");
            g.Do("wait 3", "ok", "wait 1");
            Sees(g, "炎爆术");
            Assert.Equal(3, PlayerPrefs.GetInt("mini_new_guide"));

            // floor 2: recruit (the menu lets only the hero button be chosen)
            Write(g, 2, 1, 200, 3);
            Floor(g);
            bar = Bar();
            // Left and right cannot move off the hero button while the guide holds the menu.
            g.Do("ok", "left", "right");
            Focus(g, "menuDanDian/herobtn");
            g.Do("ok"); Until(g, "事半功倍！");
            Assert.Equal(5, PlayerPrefs.GetInt("mini_new_guide"));
            Assert.Equal(bar, Bar());
            g.Do("ok", "ok", "ok");
            Sees(g, "游侠加入队伍！");
            // Recruiting saves hero id 2 into the profile.
            Assert.Contains("\"id\":2", PlayerPrefs.GetString("test_playerinfo"));

            // floor 3: the first skill is free
            Write(g, 3, 2, 0, 5);
            Floor(g);
            g.Do("ok", "ok"); Until(g, "升级技能</color>。");
            g.Do("ok", "ok"); Until(g, "免费哦！");
            g.Do("ok");
            Sees(g, "Skill2/price/Text: 免费");
            g.Do("ok");
            Sees(g, "恭喜解锁坚韧体魄");
            // The free skill moves the guide key from 5 to 7.
            Assert.Equal(7, PlayerPrefs.GetInt("mini_new_guide"));

            // floor 4: the first attribute is free
            Write(g, 4, 3, 0, 7);
            Floor(g);
            g.Do("ok", "ok"); Until(g, "属性强化</color>。");
            g.Do("ok", "ok"); Until(g, "本次引导免费！");
            g.Do("ok", "ok");
            Sees(g, "生命力提升成功！");
            Assert.Equal(9, PlayerPrefs.GetInt("mini_new_guide"));
            // The free attribute is saved as one purchase in the attribute shop key.
            Assert.Contains("\"BuyTimes\":1", PlayerPrefs.GetString("test_attributeshop"));

            // floor 5: the first pet is free; then the game plays on
            Write(g, 5, 4, 0, 9);
            Floor(g);
            g.Do("ok", "left");
            Focus(g, "menuDanDian/petbtn");
            g.Do("ok"); Until(g, "增强你的英雄！");
            g.Do("ok"); Until(g, "赶快招募它吧！");
            g.Do("ok", "ok");
            Assert.Equal(11, PlayerPrefs.GetInt("mini_new_guide"));
            Assert.Equal(1, PlayerPrefs.GetInt("mini_pet_have1"));
            g.Do("ok"); Until(g, "继续游戏吧！");
            bar = Bar();
            g.Do("ok");
            // Polls for up to 20 s until the bar rises past its paused value, showing play has
            // resumed.
            for (int i = 0; i < 20 && Bar() <= bar; i++) g.Do("wait 1");
            Assert.True(Bar() > bar);
        }
    }
}
