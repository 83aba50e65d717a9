/*
 * Tests progress that crosses floors and restarts: the boss chest, pickups, tasks, clearing a
 * floor and resuming. Saved writes a save that is named and past the guide. Each key=value becomes
 * an int line when the value parses as an int and a string line otherwise, with apostrophes turned
 * into double quotes, before the game starts and ok is pressed. Many tests quit, change
 * PlayerPrefs and Start again on the same Game to check what the save brings back. Player turns
 * double quotes back into apostrophes, so its assertions use the same quoting as Hero and Profile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using minifight;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>J9-J13: chest, pickups, task, clear, resume; each from a saved game that reaches the state quickly.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// Builds one hero object with apostrophes for quotes; Saved turns them into double quotes.
        /// </summary>
        static string Hero(int id, int lv, int exp, int hp) => $"{{'id':{id},'lv':{lv},'exp':{exp},'hp':{hp},'awake':false,'skill':'1,1,0,0'}}";
        /// <summary>
        /// Sets maxfloor to one below floor. When pets is true, five pets are added and pet 1
        /// starts with 45 experience; when it is false, the pet array is left out.
        /// </summary>
        static string Profile(int floor, string heroes, int coin = 0, int gold = 0, bool pets = true) =>
            $"test_playerinfo={{'floor':{floor},'floor50':0,'maxfloor':{floor - 1},'coin':{coin},'gold':{gold},'deadtime':'','hero':[{heroes}]" +
            (pets ? ",'pet':[" + string.Join(",", Enumerable.Range(1, 5).Select(i => $"{{'id':{i},'lv':1,'exp':{(i == 1 ? 45 : 0)},'att':20}}")) + "]}" : "}");
        static string Player => PlayerPrefs.GetString("test_playerinfo").Replace('"', '\'');

        /// <summary>A named player past the intro and the guide, with saved keys given as key=value (int when it parses, ' for ").</summary>
        static Game Saved(int itempay, params string[] prefs)
        {
            var g = new Game(itempay);
            File.WriteAllLines(g.Prefs, new[] { "s\tmininame\t勇者", "s\tGuideZero\ttrue", "i\tmini_new_guide\t20" }.Concat(prefs.Select(p =>
            {
                // Splits at the first equals sign only, so a value may contain more. "mini_pet=0"
                // gives an int line, and "test_equipinfo=[{'id':1,'lv':2}]" gives a string line
                // holding JSON.
                string k = p.Substring(0, p.IndexOf('=')), v = p.Substring(k.Length + 1).Replace('\'', '"');
                return (int.TryParse(v, out _) ? "i\t" : "s\t") + k + "\t" + v;
            })));
            // Starts the game and presses ok, so each test begins on its floor.
            g.Start().Do("ok");
            return g;
        }
        static string Until(Game g, string text, int seconds = 90)
        {
            // Do returns the output of its last command, here look, so each second costs one wait
            // and one check; the dump returned is taken again after the match.
            for (int i = 0; i < seconds; i++) if (g.Do("wait 1", "look").Contains(text)) return g.Look();
            throw new Xunit.Sdk.XunitException("not shown in " + seconds + " s: " + text + "\n" + g.Look());
        }

        [Fact]
        public void J9_the_boss_chest_adds_then_upgrades_equipment_and_the_heroes_run_on()
        {
            // Starting at group 5 leads straight to the floor-1 boss and its chest.
            using var g = Saved(1, "mini_monsterStartIndex=5");
            var look = Until(g, "focus: Canvas/getorupequip/Button");
            Assert.Contains("getorupequip/Name: 铁剑", look);
            Assert.Contains("getaction/Text: 攻击力+<color=#6DFF34FF>5</color>", look);
            // The first chest adds weapon id 1 at level 1 to the saved equipment.
            Assert.Equal("[{\"id\":1,\"lv\":1}]", PlayerPrefs.GetString("test_equipinfo"));
            g.Do("wait 3", "ok");   // the close button shows at the end of the popup's animation
            Assert.DoesNotContain("getorupequip", g.Look());
            // After the chest closes, the heroes go on to the floor's end panel.
            Until(g, "focus: Canvas/SmallTop/Button", 10);

            g.Do("quit");
            PlayerPrefs.SetInt("mini_Chest", 1);   // a chest left unopened comes back on the next start
            PlayerPrefs.Save();
            g.Start().Do("ok");
            Until(g, "focus: Canvas/getorupequip/Button", 20);
            look = g.Do("wait 3", "look");
            // The second opening upgrades the same weapon: its name gains a plus, the attack shown
            // goes from 5 to 6, and the saved level becomes 2.
            Assert.Contains("getorupequip/Name: 铁剑+", look);
            Assert.Contains("uplvaction/Text_3: <color=#6DFF34FF>6</color>", look);
            Assert.Equal("[{\"id\":1,\"lv\":2}]", PlayerPrefs.GetString("test_equipinfo"));
        }

        [Fact]
        public void J10_coins_potions_scrolls_and_gold_are_picked_up_and_counted()
        {
            // Three level-8 heroes, strong enough to clear floor 2 within the wait.
            string three = Hero(1, 8, 0, 900) + "," + Hero(2, 8, 0, 700) + "," + Hero(3, 8, 0, 600);
            // itempay=0: a kill may drop a coin, and one group a floor a potion or a scroll
            using (var g = Saved(0, Profile(2, three, pets: false)))
            {
                // The seed is set after start, before the first kill's drop is drawn.
                UnityEngine.Random.InitState(1);   // drops are drawn: a draw that drops a coin
                var look = Until(g, "focus: Canvas/SmallTop/Button", 120);
                // One item of the third kind has been picked up.
                Assert.Equal(1, PlayerPrefs.GetInt("miniItem2"));
                Assert.DoesNotContain(GameManager.GetInstance().itemlist, o => o && o.tag != "Untagged");   // all picked up
                // The coin count shown must be above 0 and must match the saved profile.
                int coin = int.Parse(Regex.Match(look, @"account/coin: (\d+)").Groups[1].Value);
                Assert.True(coin > 0);
                Assert.Contains("'coin':" + coin + ",", Player);
            }
            // itempay=1: on an escort stage the little boss's guards drop gold and the little boss a scroll
            using (var g = Saved(1, "mini_mod_level=1", "mini_monsterStartIndexSpecial=3", Profile(2, three)))
            {
                // The notice must name one of the three scroll kinds.
                Assert.Matches("notice/Text: 获得了1张(炎爆术|眩晕术|圣盾术)卷轴！", Until(g, "focus: Canvas/notice/Button", 60));
                // Exactly one scroll was added across the three stocks.
                Assert.Equal(1, PlayerPrefs.GetInt("miniItemNum0") + PlayerPrefs.GetInt("miniItemNum1") + PlayerPrefs.GetInt("miniItemNum2"));
                g.Do("ok");
                // The gold shows 84 once the notice is closed.
                Until(g, "GoldPanel/gold: 84", 15);
                Assert.Contains("'gold':84,", Player);
                // The temporary gold is 0 once the gold is in the profile.
                Assert.Equal(0, PlayerPrefs.GetInt("mini_temp_gold"));
            }
        }

        [Fact]
        public void J11_the_first_task_counts_the_boss_and_pays_its_gold_once()
        {
            // The same boss task runs once with each itempay setting.
            foreach (int itempay in new[] { 1, 0 })
            {
                using var g = Saved(itempay, "mini_monsterStartIndex=5");
                // The task starts at 0 of 1 leaders, with a reward of 1000.
                Assert.Contains("task/Count: 1000", Until(g, "task/TaskText: 任务:消灭 0/1 只头领", 10));
                Until(g, "TaskText: <color=green>任务：消灭 1/1 只首领</color>", 60);
                // itempay=1 quits once paid; itempay=0 while the reward, set aside, flies to the gold icon
                g.Do(itempay == 1 ? "wait 6" : "wait 2.5", "quit");
                // With itempay 1 the reward is already paid, so no temporary gold remains; with
                // itempay 0 the 1000 is still held as temporary gold.
                Assert.Equal(itempay == 1 ? 0 : 1000, PlayerPrefs.GetInt("mini_temp_gold"));
                // Two more start-and-quit rounds must settle any held reward.
                for (int i = 0; i < 2; i++) g.Start().Do("ok", "wait 2", "quit");
                // The profile has exactly 1000 gold, so the reward is paid once and not again on
                // each restart.
                Assert.Contains("'gold':1000,", Player);
                Assert.Equal(0, PlayerPrefs.GetInt("mini_temp_gold"));
            }
        }

        [Fact]
        public void Task_counts_kills()
        {
            // A saved kill task already at 18 of 20.
            using var g = Saved(1, "first_Task=1", "mini_task_type=1", "mini_task_num=18", Profile(2, Hero(1, 5, 0, 400)));
            Until(g, "TaskText: 任务:消灭 18/20 只小怪", 10);
            // Two more kills complete the task, and it pays 500.
            Until(g, "TaskText: <color=green>任务：消灭 20/20 只小怪</color>", 40);
            Until(g, "GoldPanel/gold: 500", 10);
        }

        [Fact]
        public void The_reach_a_floor_task_is_paid_on_its_floor_walked_from_the_start_and_a_new_task_follows()
        {
            // The task asks to pass floor 3 while the save is already on floor 3.
            using var g = Saved(1, "first_Task=1", "mini_task_type=0", "mini_task_level=3", Profile(3, Hero(1, 8, 0, 900)));
            Until(g, "TaskText: <color=green>任务:通过第 3 关</color>", 60);   // the bar fills before the door
            // The 800 reward is paid on this floor.
            Until(g, "GoldPanel/gold: 800", 10);
            Until(g, "focus: Canvas/SmallTop/Button", 20);
            g.Do("ok");
            Until(g, "focus: Canvas/win/continue", 10);
            g.Do("wait 4", "ok");
            Until(g, "loadingfloor/Text: 第 4 关", 10);
            Until(g, "task/TaskText: 任务:", 10);
            // After floor 4 loads, a task of a new type is saved, not the Max value.
            Assert.NotEqual((int)TaskType.Max, PlayerPrefs.GetInt("mini_task_type"));
        }

        [Fact]
        public void J12_the_door_shows_the_kill_ranking_then_experience_and_continue_loads_the_next_floor()
        {
            // The saved kill count of 7 and 1000 experience are shared out when the floor is
            // cleared.
            using var g = Saved(1, "mini_monsterStartIndex=5", "mini_Boss1=1", "misson1=1", "mini_pet=0", "minikillonce=7", "miniExp=1000",
                Profile(1, Hero(1, 1, 24, 400)));
            var look = Until(g, "focus: Canvas/SmallTop/Button", 20);
            Assert.Contains("SmallTop/Monster: 本次击杀：7", look);
            // The ranking lists three entries, one of them the player's name in colour.
            Assert.Equal(3, Regex.Matches(look, @"SmallTop/grid/\d/name: ").Count);
            Assert.Matches(@"SmallTop/grid/\d/name: <color=#B40104FF>勇者</color>", look);
            g.Do("ok");
            Until(g, "focus: Canvas/win/continue", 10);
            look = g.Do("wait 5", "look");
            // Hero 1 goes from level 1 to level 7, as the save checks below confirm.
            Assert.Contains("win/Content/hero1/lv:  等级 7", look);
            Assert.Contains("win/Content/petLevelUp/attribute/lv: 6", look);
            g.Do("ok");
            Until(g, "loadingfloor/Text: 第 2 关", 10);
            // Continuing saves floor 2 with maxfloor 1.
            Assert.Contains("'floor':2,'floor50':0,'maxfloor':1,", Player);
            Assert.Contains("{'id':1,'lv':7,'exp':274,", Player);   // 24 + 1000, less 25, 50, 75, 100, 150 and 350
            Assert.Contains("{'id':1,'lv':6,'exp':245,'att':", Player);   // the pet: 45 + 1000, less 50, 100, 150, 200 and 300
            // The 7 kills are added to the total kill count.
            Assert.Equal(7, PlayerPrefs.GetInt("minikill"));

            g.Do("quit");   // floor 100 is followed by 101 on floor 51's data (floor 100 is on world03, 51 on world02)
            // Moves the saved floor from 2 to 100 by editing the JSON.
            PlayerPrefs.SetString("test_playerinfo", PlayerPrefs.GetString("test_playerinfo").Replace("\"floor\":2,", "\"floor\":100,"));
            PlayerPrefs.SetInt("mini_monsterStartIndex", 8);
            PlayerPrefs.SetInt("mini_Boss100", 1);
            PlayerPrefs.Save();
            g.Start().Do("ok");
            Until(g, "focus: Canvas/SmallTop/Button", 20);
            g.Do("ok", "wait 5", "ok");
            Until(g, "loadingfloor/Text: 第 101 关", 10);
            // The next floor is saved as floor 51 with floor50 set to 1 and maxfloor 100, while
            // the loading text shows 101.
            Assert.Contains("'floor':51,'floor50':1,'maxfloor':100,", Player);
            Assert.Contains(Engine.Roots(), r => r.name == "world02");
            Assert.DoesNotContain(Engine.Roots(), r => r.name == "world03");
        }

        [Fact]
        public void Without_itempay_a_resumed_chest_is_reached_and_the_next_floor_is_fought_group_by_group()
        {
            // With Boss1 and Chest set and the start index at 6, the game resumes at the unopened
            // chest.
            using var g = Saved(0, "mini_monsterStartIndex=6", "mini_Boss1=1", "mini_Chest=1", Profile(1, Hero(1, 8, 0, 900), pets: false));
            Until(g, "focus: Canvas/getorupequip/Button", 20);   // the team stands in front of the chest
            g.Do("wait 3", "ok");
            Until(g, "focus: Canvas/SmallTop/Button", 20);
            g.Do("ok");
            Until(g, "focus: Canvas/win/continue", 10);
            g.Do("wait 5", "ok");
            Until(g, "loadingfloor/Text: 第 2 关", 10);
            // Waits up to 30 s for the start index to leave 0 on floor 2, meaning the first group
            // has been fought.
            for (int i = 0; i < 60 && PlayerPrefs.GetInt("mini_monsterStartIndex") == 0; i++) g.Do("wait 0.5");
            Assert.InRange(GameObject.Find("Player1").transform.position.x, 10, 20);   // the first group is fought where it stands
        }

        [Fact]
        public void J13_a_floor_quit_halfway_comes_back_as_it_was()
        {
            using var g = Saved(1, "mini_pet=0", "miniItemNum0=2", "test_equipinfo=[{'id':1,'lv':2}]",
                Profile(2, Hero(1, 2, 10, 300) + "," + Hero(2, 2, 5, 200), coin: 5, gold: 300));
            // Waits up to 60 s until at least two groups are cleared and the heroes can move, so
            // the quit comes in the middle of the floor.
            for (int i = 0; i < 120 && !(PlayerPrefs.GetInt("mini_monsterStartIndex") >= 2 && GameManager.GetInstance().canMove); i++) g.Do("wait 0.5");
            // Keeps the panel lines and the saved JSON from before the quit for comparison after
            // the restart.
            string shown = Shown(g.Look()), save = Player;
            Assert.Contains("LevelText: 2关", shown);
            Assert.Contains("heroContent/hero2/have/lv: 等级2", shown);
            // The two saved scrolls are shown in item slot 0.
            Assert.Contains("Item0/itemNum: <color=white>X2</color>", shown);
            g.Do("quit");
            g.Start().Do("ok");
            Until(g, "LevelText: 2关", 10);
            Assert.Equal(shown, Shown(g.Look()));   // floor, heroes, levels, hp, attack with equipment, money, items
            Assert.Equal(save, Player);
            // The bar comes back at 0.4 to three decimals, two of the five groups, the same groups
            // that stay cleared below.
            Assert.Equal(0.4f, GameObject.Find("Canvas/battleui/Process/Slider").GetComponent<UnityEngine.UI.Slider>().value, 3);
            // Dividing x by the 16.4 slot spacing and keeping only values within 0.01 of a whole
            // number leaves monsters standing in a slot. The boss at 92 gives about 5.61 and is
            // left out.
            var slots = GameManager.GetInstance().monsterlist.Select(m => m.transform.position.x / 16.4f)
                .Where(x => Math.Abs(x - Math.Round(x)) < 0.01).Select(x => (int)Math.Round(x)).OrderBy(x => x);
            Assert.Equal(new[] { 3, 4, 5 }, slots);   // groups 1 and 2 stay cleared
        }
        [Fact]
        public void Without_itempay_a_restart_gives_back_exactly_the_scrolls_held()
        {
            // With itempay 0, the slot keys mini_Item0 and mini_Item1 are saved as 0 and 2.
            using var g = Saved(0, "mini_Item0=0", "mini_Item1=2", Profile(2, Hero(1, 8, 0, 900), pets: false));
            g.Do("quit");
            g.Start().Do("ok", "quit");
            g.Start().Do("ok", "quit");
            // After two more start-and-quit rounds, the three keys must hold exactly 2, 0 and 0.
            Assert.Equal((2, 0, 0), (PlayerPrefs.GetInt("mini_Item0"), PlayerPrefs.GetInt("mini_Item1"), PlayerPrefs.GetInt("mini_Item2")));
        }
        /// <summary>
        /// Keeps only the floor, hero panel, account and item count lines, so the comparison leaves
        /// out actors that move.
        /// </summary>
        static string Shown(string look) => string.Join("\n", look.Split('\n').Where(l => Regex.IsMatch(l, "LevelText:|heroContent|account/|itemNum")));
    }
}
