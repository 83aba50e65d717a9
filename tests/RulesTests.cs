/*
 * Checks core game rules by writing a preferences file, starting a Game, and then reading the
 * singleton GameManager's save data, local tables and live fighters. The profile helpers build
 * JSON with single quotes, and Q turns those into double quotes, so the same text can be fed in
 * and compared with what the save methods write back. Saved must write the file before Start,
 * because the game reads its keys on start. Each test holds its Game in a using declaration and
 * reads GM only after Saved returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using minifight;
using UnityEngine;
using Xunit;

namespace tests
{
    /// <summary>Rules the jobs rest on: saved profile, hero stats, floor data, chest, damage, buy prompts.</summary>
    public class RulesTests
    {
        static GameManager GM => GameManager.GetInstance();
        /// <summary>
        /// Swaps every single quote for a double quote, so an apostrophe inside a value would also
        /// become a quote.
        /// </summary>
        static string Q(string s) => s.Replace('\'', '"');
        /// <summary>
        /// Each argument is "lv exp att" split on spaces, and ids follow argument order from 1;
        /// Pets("1 0 20", "3 40 35") gives
        /// {'id':1,'lv':1,'exp':0,'att':20},{'id':2,'lv':3,'exp':40,'att':35}, and fewer than three
        /// parts throws.
        /// </summary>
        static string Pets(params string[] p) => string.Join(",", p.Select((s, i) => { var v = s.Split(' '); return $"{{'id':{i + 1},'lv':{v[0]},'exp':{v[1]},'att':{v[2]}}}"; }));
        /// <summary>
        /// awake goes in unquoted so it stays a JSON boolean, while skill is written as a quoted
        /// string.
        /// </summary>
        static string Hero(int id, int lv, int exp, int hp, string skill = "1,1,0,0", string awake = "false") =>
            $"{{'id':{id},'lv':{lv},'exp':{exp},'hp':{hp},'awake':{awake},'skill':'{skill}'}}";
        /// <summary>
        /// maxfloor is derived as floor + 50 * floor50, so Profile(60, ..., floor50: 1) saves
        /// maxfloor 110; with no pets the key is written as 'pet':[].
        /// </summary>
        static string Profile(int floor, string heroes, string pets = "", int floor50 = 0, int coin = 0, int gold = 0) =>
            $"{{'floor':{floor},'floor50':{floor50},'maxfloor':{floor + 50 * floor50},'coin':{coin},'gold':{gold},'deadtime':'','hero':[{heroes}],'pet':[{pets}]}}";
        /// <summary>A named player past the intro and the guide, on the floor, with these saved keys.</summary>
        static Game Saved(int itempay, params (string key, object value)[] prefs)
        {
            var g = new Game(itempay);
            // Each file row is type, tab, key, tab, value; int values are typed "i" and everything
            // else "s" with its quotes swapped by Q.
            File.WriteAllLines(g.Prefs, new[] { "s\tmininame\t勇者", "s\tGuideZero\ttrue", "i\tmini_new_guide\t11" }
                .Concat(prefs.Select(p => (p.value is int ? "i\t" : "s\t") + p.key + "\t" + Q(p.value.ToString()))));
            // Start and one "ok" leave the title, so the returned game is already on the floor.
            g.Start().Do("ok");
            return g;
        }

        [Fact]
        public void Saved_profile_reads_back_whole_and_stats_add_level_pet_equipment_passives_shop_awakening()
        {
            // Floor 60 with floor50 1, coin 77 and gold 12345; the first hero is awake with skill
            // "1,1,2,0".
            string player = Profile(60, Hero(1, 3, 7, 1030, "1,1,2,0", "true") + "," + Hero(3, 2, 1, 1, "2,1,0,3"), Pets("1 0 20", "3 40 35"), 1, 77, 12345);
            string equip = "[{'id':1,'lv':3},{'id':5,'lv':3},{'id':9,'lv':2},{'id':11,'lv':1},{'id':25,'lv':2}]";
            string shop = "[{'Target':1,'Attribute':1,'BuyTimes':2},{'Target':1,'Attribute':2,'BuyTimes':1},{'Target':1,'Attribute':3,'BuyTimes':1}]";
            // mini_pet is passed as an int, so it is written as an "i" row.
            using var g = Saved(1, ("test_playerinfo", player), ("test_equipinfo", equip), ("test_attributeshop", shop), ("mini_pet", 0));
            var h = GM.playerlist.Select(p => p.attribute).ToList();
            // lv 3: att 58 +5% pet (2) +7 sword lv 3 +2*5 shop +30 awake; def 14 +3 +2 +10; hp 520 +60 ring +100 passive +50 +300
            Assert.Equal((107, 29, 1030, 10f), (h[0].att, h[0].def, h[0].maxhp, h[0].skillAddPer));
            Assert.Equal((82, 12, 312), (h[2].att, h[2].def, h[2].maxhp));   // lv 2: att 73 +3 pet +6 staff; def 6 +6 passive
            // All three saves write back to the same test_ keys the game was loaded from, so the
            // next assert proves a full round trip.
            GM.savedata.SavePlayer(); GM.savedata.SaveEquip(); GM.savedata.SaveAttributeShop();
            // The expected texts go through Q because the saved form uses double quotes; each key
            // is paired with its source by position.
            Assert.Equal(new[] { player, equip, shop }.Select(Q), new[] { "test_playerinfo", "test_equipinfo", "test_attributeshop" }.Select(k => PlayerPrefs.GetString(k)));

            // an older save lacks floor50 and gold; without itempay pets are neither read nor written
            string hero = Hero(1, 2, 0, 480);
            // The raw profile has no floor50 or gold, and maxfloor 6 sits below floor 7 on purpose
            // to show it is kept as given.
            using var g0 = Saved(0, ("test_playerinfo", "{'floor':7,'maxfloor':6,'coin':3,'deadtime':'','hero':[" + hero + "],'pet':[" + Pets("4 0 32") + "]}"));
            // The profile holds one pet, but with itempay 0 the list stays empty.
            Assert.Empty(GM.savedata.petlist);
            GM.savedata.SavePlayer();
            // The written profile gains floor50 0 and gold 0, drops the pet key entirely, and
            // keeps maxfloor 6.
            Assert.Equal(Q("{'floor':7,'floor50':0,'maxfloor':6,'coin':3,'gold':0,'deadtime':'','hero':[" + hero + "]}"), PlayerPrefs.GetString("test_playerinfo"));
        }

        /// <summary>
        /// Runs once per itempay value, so the floor tables are checked both with and without it.
        /// </summary>
        [Theory, InlineData(1), InlineData(0)]
        public void Each_floor_finds_the_row_holding_it_bosses_and_special_stages_their_monsters(int itempay)
        {
            using var g = Saved(itempay);
            var ld = GM.localdata;
            var rows = ld.floorlist;   // rows ascend by their last floor; each holds the floors after the row before
            // n carries across rows: each row must end at or past n, and every floor from n to its
            // end must map to that same row object; rows ending at 5 and 10 would send floors 1-5
            // to row 0 and 6-10 to row 1.
            for (int i = 0, n = 1; i < rows.Count; i++)
                for (Assert.True(rows[i].floor >= n); n <= rows[i].floor; n++) Assert.Same(rows[i], ld.GetFloorInfo(n));
            Assert.Equal(100, rows.Last().floor);   // floor 101 plays floor 51 (floor50 = 1)
            // On each floor from 1 to 100, every ordinary monster has boss 0; floor 1 and every
            // fifth floor have a boss whose boss value is 2.
            foreach (var f in Enumerable.Range(1, 100).Select(n => (n, info: ld.GetFloorInfo(n))))
            {
                Assert.All(f.info.monsterlist, m => Assert.Equal(0, ld.GetMonsterInfo(m).boss));
                if (f.n == 1 || f.n % 5 == 0) Assert.Equal(2, ld.GetMonsterInfo(f.info.boss).boss);
            }
            // special stages: floors up to 25 take the first row at or above them, later ones row 5..9 by a roll
            Assert.Equal(Enumerable.Range(1, 25).Select(n => (n + 4) / 5 * 5), Enumerable.Range(1, 25).Select(n => ld.GetSpecialFloorInfo(n, -1).floor));
            // On floor 60, each roll from 0 to 9 gives a stage whose littleBoss has boss 1 and
            // whose boss has boss 2; on the line above, floor 7 gives (7 + 4) / 5 * 5 = 10.
            Assert.All(Enumerable.Range(0, 10).Select(r => ld.GetSpecialFloorInfo(60, r)), f => Assert.Equal((1, 2), (ld.GetMonsterInfo(f.littleBoss).boss, ld.GetMonsterInfo(f.boss).boss)));
        }

        [Fact]
        public void Chest_draws_owned_heroes_equipment_by_quality_weights_armour_3_4_only_past_floor_100()
        {
            using var g = Saved(1, ("test_playerinfo", Profile(60, Hero(1, 5, 0, 600))));
            // Takes 400 draws of equipment ids from the floor's randEquip and resolves each to its
            // EquipInfo; that count makes all four qualities near certain to appear.
            List<EquipInfo> Draws(int floor) => Enumerable.Range(0, 400).Select(_ => GM.localdata.GetEquipInfo(GM.localdata.GetFloorInfo(floor).randEquip())).ToList();
            var d = Draws(60);   // qualities 1-4 weighted 30,35,25,10
            Assert.All(d, e => Assert.Equal(1, e.Target));
            Assert.Equal(new[] { 1, 2, 3, 4 }, d.Select(e => e.quality).Distinct().OrderBy(x => x));
            // Weight 10 of 100 is about 40 of 400, and even odds would give 100; the range 15-70
            // tells the two apart.
            Assert.InRange(d.Count(e => e.quality == 4), 15, 70);   // about 40, or 100 if drawn evenly
            Assert.DoesNotContain(d, e => e.equipType == 2 && e.quality >= 3);
            Assert.All(Draws(1), e => Assert.Equal(1, e.quality));
            // With floor 60 still saved, floor50 1 makes this floor 110, which is past 100.
            GM.savedata.floor50 = 1;   // floor 110
            // Owning hero 3 adds its equipment to the draws, so targets become 1 and 3.
            GM.savedata.BuyHero(3);
            d = Draws(60);
            Assert.Contains(d, e => e.equipType == 2 && e.quality >= 3);
            Assert.Equal(new[] { 1, 3 }, d.Select(e => e.Target).Distinct().OrderBy(x => x));
        }

        [Fact]
        public void Damage_is_attack_less_defence_at_least_1_crit_truncated_shield_and_block_cut_stun_lasts_its_level()
        {
            using var g = Saved(1, ("test_playerinfo", Profile(1, Hero(1, 10, 0, 800))));
            // Waits in steps of 0.2 s, at most 40 times (8 s), for monsters to spawn; with none,
            // Last below throws.
            for (int i = 0; i < 40 && GM.monsterlist.Count == 0; i++) g.Do("wait 0.2");
            var m = GM.monsterlist.Where(x => x.info.boss == 0).OrderBy(x => x.transform.position.x).Last();   // far from the heroes
            // The hit passes def + att, so attack minus defence equals att; it returns the hp
            // lost.
            int Hit(int att, float crit, int skill = 1, int lv = 1)
            {
                int before = m.attribute.hp;
                m.LoseHp(m.attribute.def + att, GM.localdata.GetSkillInfo(skill), lv, crit, null, false, false);
                return before - m.attribute.hp;
            }
            // 20 at crit 1 loses 20; 11 at crit 1.5 is 16.5, truncated to 16; 0 at crit 2 is
            // raised to the minimum of 1.
            Assert.Equal((20, 16, 1), (Hit(20, 1f), Hit(11, 1.5f), Hit(0, 2f)));
            Assert.DoesNotContain(" stunned", g.Look());
            Hit(3, 1f, 2, 16);   // 震地击 level 16 stuns 4 s
            // 3.5 s into a 4 s stun it still shows, and at 4.5 s it is gone.
            Assert.Contains(" stunned", g.Do("wait 3.5", "look"));
            Assert.DoesNotContain(" stunned", g.Do("wait 1", "look"));

            var p = GM.playerlist[0];   // def 28
            int Hurt(int att) { int before = p.attribute.hp; p.LoseHp(att, "hit04", 1f, null); return before - p.attribute.hp; }
            // 128 - 28 = 100, and 28 - 28 = 0, which is raised to 1.
            Assert.Equal((100, 1), (Hurt(128), Hurt(28)));
            p.ItemWudi();
            // With the shield up, the same 100 that got through drops to 20.
            Assert.Equal(20, Hurt(128));
            // The shield is cleared first so it does not mix with the block rolls.
            p.ClearWudi();
            p.attribute.skilllvlist[3] = 20;   // 格挡 level 20: half the hits lose 48% less
            // The unblocked hit is 53 - 28 = 25, and a block leaves 25 * 0.52 = 13; twenty hits
            // make both outcomes near certain.
            Assert.Equal(new[] { 13, 25 }, Enumerable.Range(0, 20).Select(_ => Hurt(53)).Distinct().OrderBy(x => x));
        }

        [Fact]
        public void Buy_prompt_offers_the_smallest_pack_covering_the_shortfall_and_ok_sends_that_pack()
        {
            var logs = new List<string>();
            // The original logger is kept and put back after each pack is sent.
            var keep = Engine.Log;
            // Type 0 is coin and type 1 gold; a shortfall of 230 shows X 230 and pack 2, while 231
            // moves up to X 500 and pack 3.
            foreach (var (type, cha, shown, pack) in new[] { (0, 100, "Coin: X 100", 1), (0, 230, "Coin: X 230", 2), (0, 231, "Coin: X 500", 3),
                (1, 20000, "Gold: X 20000", 4), (1, 50000, "Gold: X 50000", 5), (1, 50001, "Gold: X 120000", 6) })
            {
                using var g = Saved(1);   // a new run: the platform has not been asked yet
                BuyNoticePanel.GetInstance().Refresh("提示", 0, type, cha, true);
                Assert.Contains("buyNotice/" + shown + "\n", g.Look());
                // Logging is hooked only around the "ok", so only the payment request it sends is
                // captured.
                Engine.Log = logs.Add;
                g.Do("wait 0.5", "ok");
                Engine.Log = keep;
                // Exactly one onpay line is expected, ending in the pack number.
                Assert.Equal(new[] { "1.是onpay的propID吗" + pack }, logs.Where(l => l.Contains("onpay")));
                // Cleared so the next case starts with no lines.
                logs.Clear();
            }
        }
    }
}
