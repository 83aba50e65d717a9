/*
 * Tests the in-game menu and its panels by sending key commands through Game, then checks the
 * screen dump and the saved player JSON. Saved writes a floor-1 save with one hero, five pets and
 * the given coin and gold, then starts and waits 10 s. Has asserts that every expected line is in
 * one dump and prints the whole dump for the first line missing. Prices are checked through the
 * account/coin and gold lines, and Player reads the saved test_playerinfo so each test also proves
 * its changes were written. Tests with itempay 0 check the notices shown in place of buy prompts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>J20-J25: the in-game menu and the hero, skill, attribute, awakening and equipment panels, by remote keys.</summary>
    public class MenuTests
    {
        /// <summary>A saved game on floor 1 past the title, intro and new-player guide, with this money and hero 1.</summary>
        static Game Saved(int itempay, int coin, int gold, string skills = "1,1,0,0", int hp = 440, string extra = "")
        {
            // The itempay value goes into the config that Game writes, which switches between buy
            // prompts and plain notices.
            var g = new Game(itempay);
            // Five pets with ids 1 to 5, each at level 1 with att 20.
            string pets = string.Join(",", Enumerable.Range(1, 5).Select(i => "{\"id\":" + i + ",\"lv\":1,\"exp\":0,\"att\":20}"));
            // Coin, gold, hp and skill levels come from the arguments; hp defaults to 440.
            string player = "{\"floor\":1,\"floor50\":0,\"maxfloor\":0,\"coin\":" + coin + ",\"gold\":" + gold + ",\"deadtime\":\"\",\"hero\":[{\"id\":1,\"lv\":1,\"exp\":0,\"hp\":" + hp
                + ",\"awake\":false,\"skill\":\"" + skills + "\"}],\"pet\":[" + pets + "]}";
            // Extra is appended after the player line, so a test can add keys such as
            // test_equipinfo.
            File.WriteAllText(g.Prefs, "s\tmininame\t勇者\ns\tGuideZero\t1\ni\tmini_new_guide\t11\ns\ttest_playerinfo\t" + player + "\n" + extra);
            g.Start();
            g.Do("ok", "wait 10");   // the floor is loaded, no monster reached yet
            return g;
        }
        /// <summary>
        /// Read fresh on every use, so it always shows the latest saved JSON.
        /// </summary>
        static string Player => PlayerPrefs.GetString("test_playerinfo");
        /// <summary>
        /// Battle is the focus with no panel open; the tests expect it both before a menu is opened
        /// and after everything is closed.
        /// </summary>
        const string Focus = "focus: Canvas/", Battle = "focus: Canvas/battleui/skill/Button1";
        static void Has(Game g, params string[] lines) { string look = g.Look(); foreach (var l in lines) Assert.True(look.Contains(l), l + " NOT IN\n" + look); }

        [Fact]
        public void J20_up_down_or_the_menu_button_open_the_menu_paused_and_close_resumes()
        {
            using var g = Saved(1, 0, 0);
            Has(g, Battle, "account/close/Text: 菜单");
            // Each pass opens the menu with a different key, then closes it the matching way.
            foreach (var key in new[] { "up", "back" })   // back in battle clicks main/close
            {
                g.Do(key);
                Has(g, Focus + "menuDanDian/close", "account/close/Text: 返回");
                string paused = g.Look();
                g.Do("wait 3");
                Assert.Equal(paused, g.Look());   // nothing moves
                // A time scale of 0 is what keeps the dump unchanged across the wait.
                Assert.Equal(0, Time.timeScale);
                // Back closes from back, and ok presses the focused close button after up.
                g.Do(key == "back" ? "back" : "ok");
                Has(g, Battle, "account/close/Text: 菜单");
                // Closing the menu restores the time scale to 1.
                Assert.Equal(1, Time.timeScale);
            }
        }

        [Fact]
        public void J21_recruiting_takes_diamonds_and_adds_the_hero_too_few_opens_the_buy_prompt()
        {
            using var g = Saved(1, 250, 0);
            // Up opens the menu, and right with ok opens the hero panel.
            g.Do("up", "right", "ok");
            Has(g, "hero01/Name: 战士", "hero02/Name: 游侠", "hero03/Name: 法师", Focus + "heroDanDian/hero01/unlock/Button");
            // Right with ok on the locked hero 2 opens its offer at 200.
            g.Do("right", "ok");
            Has(g, "heroPush/YouXia/price: 200");
            g.Do("ok");
            // Recruiting takes 200 of the 250 coins, which leaves 50.
            Has(g, "Title: 招募成功", "notice/Text: 游侠加入队伍！", "account/coin: 50");
            Assert.Contains("{\"id\":2,\"lv\":1,\"exp\":0,\"hp\"", Player);
            g.Do("ok");
            // After the notice, focus moves to the new hero's skill button.
            Has(g, Focus + "heroDanDian/hero02/unlock/SkillButton");
            g.Do("right", "ok", "ok");
            // Hero 3 costs 400 with only 50 coins held, so the buy prompt opens; coins stay 50 and
            // no hero 3 is saved.
            Has(g, "heroPush/FaShi/price: 400", "buyNotice/Coin: X 500", Focus + "buyNotice/Button", "account/coin: 50");
            Assert.DoesNotContain("{\"id\":3,\"lv\":1,\"exp\":0,\"hp\"", Player);
        }

        [Fact]
        public void Without_itempay_a_refused_recruit_shows_its_notice_and_coins_reaching_the_price_bring_the_offer()
        {
            // With itempay 0 and 19 coins, the 20-coin recruit is refused.
            using var g = Saved(0, 19, 0);
            g.Do("up", "right", "ok", "right", "ok", "ok");
            Has(g, "Title: 招募失败", "notice/Text: 钻石不足！", Focus + "notice/Button");
            g.Do("ok");
            // Closing the notice returns focus to hero 2's price button.
            Has(g, Focus + "hero/hero02/priceButton");
            g.Do("back", "back");
            Has(g, Battle);
            // a coin as monsters drop it (at random) lies ahead of the hero: picking it up makes the 20th diamond
            var at = GameObject.Find("Player1").transform.position;
            // The coin is placed 6 units ahead of Player1 at the same height.
            var coin = (GameObject)Object.Instantiate(Resources.Load("mini/coin") as GameObject, new Vector3(at.x + 6, at.y, 0), Quaternion.identity);
            // It is added to the game's itemlist, which the tests read as the list of dropped
            // items.
            minifight.GameManager.GetInstance().itemlist.Add(coin);
            g.Do("wait 8");
            // Reaching 20 coins opens hero 2's offer at 20 by itself, with its button focused.
            Has(g, "heroPush/YouXia/price: 20", Focus + "heroPush/Button");
            Assert.DoesNotContain("account/coin: 19", g.Look());
        }

        [Fact]
        public void J22_skills_unlock_for_gold_upgrade_past_ten_for_diamonds_and_are_refused_without_money()
        {
            // The skill string starts at "1,1,10,0"; going by the assertions, its last three
            // numbers are the levels of Skill1 to Skill3.
            using (var g = Saved(1, 15, 150, "1,1,10,0"))
            {
                g.Do("up", "right", "ok", "down", "ok");
                Has(g, "herodetail/Text: 英雄技能", "Skill3/lv: <color=red>（未解锁）", "Skill3/price/Text: 100");
                g.Do("down", "down", "ok");
                // Unlocking Skill3 takes 100 gold, 150 down to 50, and sets it to level 1.
                Has(g, "Title: 解锁成功", "notice/Text: 恭喜解锁格挡!", "Skill3/lv: 等级 1", "gold: 50");
                g.Do("ok", "up", "ok");
                // Raising Skill2 from 10 to 11 costs 10 coins, 15 down to 5, while gold stays 50;
                // the save now reads "1,1,11,1".
                Has(g, "Title: 升级成功", "Skill2/lv: 等级 11", "account/coin: 5", "gold: 50");
                Assert.Contains("\"skill\":\"1,1,11,1\"", Player);
                g.Do("ok", "up", "ok");
                // Trying to raise Skill1 opens the gold buy prompt, and Skill1 stays at level 1.
                Has(g, "buyNotice/Gold: X 20000", "Skill1/lv: 等级 1");
            }
            using (var g = Saved(0, 3, 0))
            {
                g.Do("up", "right", "ok", "down", "ok", "ok");
                // With itempay 0 and 3 coins, Skill1 goes to level 2 for 2 coins, which leaves 1.
                Has(g, "Title: 升级成功", "Skill1/lv: 等级 2", "account/coin: 1");
                g.Do("ok", "ok");
                // The next raise is refused with a notice, and the level and coins stay the same.
                Has(g, "notice/Text: 钻石不足！", "Skill1/lv: 等级 2", "account/coin: 1");
            }
        }

        [Fact]
        public void J23_attributes_bought_raise_the_hero_and_are_saved()
        {
            using var g = Saved(1, 15, 1000);
            g.Do("up", "right", "ok", "ok");
            Has(g, "herodetail/Text: 属性提升", "Shop1/des: 永久提升50点生命力", "attribute/hpslider/hp: 440");
            g.Do("ok");
            // Life rises by 50 from 440 to 490, and gold falls from 1000 to 500.
            Has(g, "notice/Text: 生命力提升成功！", "Shop1/Already: 已增加50点", "attribute/hpslider/hp: 490", "gold: 500");
            g.Do("ok", "down", "down", "ok");
            // Defence rises to 12 for 10 coins, which leaves 5 of the 15.
            Has(g, "notice/Text: 防御力提升成功！", "Shop3/Already: 已增加2点", "attribute/def: 12", "account/coin: 5");
            g.Do("ok", "up", "ok");
            // Buying life again with 500 gold left opens the gold buy prompt.
            Has(g, "buyNotice/Gold: X 20000");
            string saved = PlayerPrefs.GetString("test_attributeshop");
            // Each purchase is saved as a target, attribute and buy count record in
            // test_attributeshop.
            Assert.Contains("{\"Target\":1,\"Attribute\":3,\"BuyTimes\":1}", saved);   // life
            Assert.Contains("{\"Target\":1,\"Attribute\":2,\"BuyTimes\":1}", saved);   // defence
        }

        [Fact]
        public void J24_awakening_costs_500_heals_and_counts_up_the_gains_too_few_opens_the_prompt()
        {
            // 600 coins and only 100 hp, so the save shows whether awakening restores hp.
            using (var g = Saved(1, 600, 0, hp: 100))
            {
                g.Do("up", "right", "ok", "down", "down", "ok");
                Has(g, "awakePanel/after/afterText: 战士觉醒", Focus + "awakePanel/Button");
                // Awakening takes 500 of the 600 coins, leaving the 100 checked below.
                g.Do("ok");
                Assert.DoesNotContain("GetAwakePanel/hp: 740", g.Look());   // still counting up
                g.Do("wait 2");
                // After 2 s the counted-up values have reached their final figures.
                Has(g, "GetAwakePanel/hp: 740", "GetAwakePanel/att: 76", "GetAwakePanel/def: 20", Focus + "GetAwakePanel/Button", "account/coin: 100");
                // The save holds the raised hp together with the awake flag.
                Assert.Contains("\"hp\":740,\"awake\":true", Player);
                g.Do("ok");
                Has(g, Battle);
                Assert.Equal(1, Time.timeScale);
            }
            // Log lines are captured in a list, so the refused awakening can be checked for
            // exceptions.
            var log = new List<string>();
            var keep = Engine.Log;
            Engine.Log = log.Add;
            using (var g = Saved(0, 120, 0))
            {
                g.Do("up", "right", "ok", "down", "down", "ok", "ok");
                // The logger is restored once the commands have run, so the list holds only what
                // start-up and those commands logged.
                Engine.Log = keep;
                // With itempay 0 and 120 coins, awakening is refused with a notice and the coins
                // stay 120.
                Has(g, "buyNotice/Des: 钻石不足", Focus + "buyNotice/Button", "account/coin: 120");
                Assert.DoesNotContain(log, l => l.Contains("Exception"));
            }
        }

        [Fact]
        public void J25_equipment_tabs_list_owned_and_unknown_equipment_and_back_leaves_list_then_panel()
        {
            // Two owned items are saved: id 1 at level 3 and id 5 at level 1.
            using var g = Saved(1, 0, 0, extra: "s\ttest_equipinfo\t[{\"id\":1,\"lv\":3},{\"id\":5,\"lv\":1}]\n");
            g.Do("up", "right", "right", "ok");
            // A saved level of 3 is shown on the icon as +2.
            Has(g, Focus + "equip/wuqi", "equip/ListUI/equipIcon_1/lv: +2");
            g.Do("ok");
            // Ok moves into the list; the first icon shows the owned item with its attack bonus.
            Has(g, Focus + "equip/ListUI/equipIcon_1", "Name: 铁剑", "des: 攻击力+<color=#10B911FF>7</color>");
            g.Do("right");
            // The next icon is not owned, so its name is ??? and it shows its quality and how it
            // is obtained.
            Has(g, "Name: ???", "pinz/text: 罕见", "howgetdes: 闯关通过第5关后");
            g.Do("back");
            Has(g, Focus + "equip/wuqi");
            // The second tab's first icon shows id 5, the other owned item, as a defence item.
            g.Do("right", "ok", "left");
            Has(g, Focus + "equip/ListUI/equipIcon_1", "Name: 皮甲", "pinz/text: 普通", "des: 防御力+");
            // In the third tab, three steps right reach the fourth icon, which is unknown and of
            // the highest quality.
            g.Do("back", "right", "ok", "right", "right", "right");
            Has(g, Focus + "equip/ListUI/equipIcon_4", "Name: ???", "pinz/text: 极品", "闯关通过第50关后");
            // Each back climbs one level: list, then tab, then the menu's equipment button, then
            // battle.
            g.Do("back");
            Has(g, Focus + "equip/shipin");
            g.Do("back");
            Has(g, Focus + "menuDanDian/equipbtn");
            g.Do("back");
            Has(g, Battle);   // the list's fromUI (the tabs) kept the trips into the list off the stack
        }
    }
}
