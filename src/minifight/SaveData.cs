/*
 * Holds the player's persistent state (heroes, pets, equipment, attribute-shop purchases, three
 * item slots, floor progress and two currencies) and stores it in PlayerPrefs as JSON under
 * separate keys. LoadPlayer is the entry point: it parses the player record or seeds a new
 * profile, then calls LoadEquip and LoadAttributeShop. Every load appends to the lists and none
 * clears them, so loading must happen once, before the lists are used. Currency changes go through
 * the Add/Minus methods, which refresh AccountPanel and call SavePlayer. Equipment and shop
 * changes write only their own keys. GameManager's itempay flag decides whether pets are saved and
 * loaded and whether daily counters are updated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

namespace minifight
{
    public class SaveData
    {
        /// <summary>
        /// Three item slots. This array stays null until EatItem(ItemType) first creates it with
        /// every slot None, and LoadPlayer does not fill it.
        /// </summary>
        public ItemType[] items;
        public List<PetSave> petlist = new List<PetSave>();
        public List<HeroSave> herolist = new List<HeroSave>();
        public List<EquipSave> equiplist = new List<EquipSave>();
        public List<AttributeShopSave> attributeShopSaveList = new List<AttributeShopSave>();
        /// <summary>
        /// GetFloorUse combines floor and floor50, which counts blocks of 50 floors. For example,
        /// floor50 = 2 and floor = 7 give 2 * 50 + 7 = 107.
        /// </summary>
        public int floor = 1;
        public int floor50=0;
        public int maxfloor;
        /// <summary>
        /// Written and read back as a plain string by SavePlayer and LoadPlayer. It is empty for a
        /// new profile.
        /// </summary>
        public string deadtime = string.Empty;

        private int _coin;
        /// <summary>
        /// The property only wraps _coin, so UseCoin's direct read of _coin sees the same value.
        /// </summary>
        public int coin
        {
            get { return _coin; }
            set { _coin = value; }
        }

        private int _gold;
        public int gold
        {
            get { return _gold; }
            set { _gold = value; }
        }
        public int GetFloorUse()
        {
            return floor50 * 50 + floor;
        }

        /// <summary>
        /// Only heroes with lv above 0 are counted. BuyHero creates heroes at lv 1, so a stored
        /// entry with lv 0 is skipped.
        /// </summary>
        public int getHeroCount()
        {
            int ret = 0;
            for (int i = 0; i < herolist.Count; i++)
            {
                if (herolist[i].lv > 0) ret++;
            }
            return ret;
        }

        /// <summary>
        /// 增加金币
        /// </summary>
        /// <param name="value"></param>
        public void AddCoin(int value, bool normalGet = true)
        {
            // When itempay is set and the coins come from a normal source, value is added to a
            // per-day counter. Its key is "miniCoin" plus year * 1000 + day of year, so each
            // calendar day gets its own key and the count starts at 0.
            if (GameManager.GetInstance().itempay && normalGet)
				PlayerPrefs.SetInt("miniCoin" + (System.DateTime.Now.Year * 1000 + System.DateTime.Now.DayOfYear), PlayerPrefs.GetInt("miniCoin" + (System.DateTime.Now.Year * 1000 + System.DateTime.Now.DayOfYear), 0) + value);
            coin += value;
            // The new balance is tested against the prices of herolist[1] and herolist[2] in
            // localdata. A push for hero 2 or 3 shows only while its guide flag is still 0, or at
            // any time when itempay is set. The two checks are independent, so one call can show
            // both pushes.
            if (coin >= GameManager.GetInstance().localdata.herolist[1].price)
            {
                if (PlayerPrefs.GetInt("mini_guideHero2", 0) == 0 || GameManager.GetInstance().itempay)
                {
                    UIManager.GetInstance().ShowHeroPush(2, false, false);
                }
			}
            if (coin >= GameManager.GetInstance().localdata.herolist[2].price)
            {
                if (PlayerPrefs.GetInt("mini_guideHero3", 0) == 0 || GameManager.GetInstance().itempay)
                {
                    UIManager.GetInstance().ShowHeroPush(3, false, false);
                }
            }
            // The display is refreshed first, then the whole player record is rewritten.
            AccountPanel.GetInstance().RefreshCoin();
            SavePlayer();
        }

        /// <summary>
        /// 减少金币
        /// </summary>
        /// <param name="value"></param>
        public void MinusCoin(int value)
        {
            // No balance check happens here. Callers that must not overdraw go through UseCoin,
            // which checks the balance before calling this.
            coin -= value;
            AccountPanel.GetInstance().RefreshCoin();

            SavePlayer();
        }

        /// <summary>
        /// Increments the all-time eaten count for this item id, then refreshes the UI entry at
        /// index itemId. This method does not call SavePlayer.
        /// </summary>
        public void EatItem(int itemId)
        {
            PlayerPrefs.SetInt("miniItemNum" + itemId, PlayerPrefs.GetInt("miniItemNum" + itemId, 0) + 1);
            UIManager.GetInstance().itemlist[itemId].RefreshItemNum(false);

            //减少次日道具任务的道具条数
            PlayerPrefs.SetInt("tempItemNum" + itemId, PlayerPrefs.GetInt("tempItemNum" + itemId, 0) - 1);
            if (PlayerPrefs.GetInt("tempItemNum" + itemId, 0) < 0)
            {
                PlayerPrefs.SetInt("tempItemNum" + itemId, 0);
            }
        }

        /// <summary>
        /// 增加钻石
        /// </summary>
        /// <param name="value"></param>
        public void AddGold(int value, bool normalGet = true, bool isTask = false, bool showText = false)
        {
            // This branch runs for normal gains while itempay is set, or for any task reward. It
            // subtracts value from the "mini_temp_gold" counter. For example, a counter of 30 and
            // value 50 give -20, which is reset to 0 with an error logged. Gold is credited below
            // in every case.
            if ((GameManager.GetInstance().itempay && normalGet) || isTask)
            {
                PlayerPrefs.SetInt("mini_temp_gold", PlayerPrefs.GetInt("mini_temp_gold") - value);
                if (PlayerPrefs.GetInt("mini_temp_gold") < 0)
                {
                    PlayerPrefs.SetInt("mini_temp_gold", 0);
                    Debug.LogError("临时金币错误");
                }
            }
            gold += value;
            // Spawns the "mini/Money" prefab from Resources and hands value to its MoneyText for
            // display.
            if (showText)
                GameObject.Instantiate(Resources.Load<GameObject>("mini/Money")).GetComponent<MoneyText>().Refresh(value);
            AccountPanel.GetInstance().RefreshGold();

            SavePlayer();
        }

        /// <summary>
        /// 减少钻石
        /// </summary>
        /// <param name="value"></param>
        public void MinusGold(int value)
        {
            // Like MinusCoin, this does not check the balance. UseGold is the checked path.
            gold -= value;
            AccountPanel.GetInstance().RefreshGold();
            SavePlayer();
        }

        /// <summary>
        /// 根据ID获取英雄数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public HeroSave GetHeroSave(int id)
        {
            // Linear search that returns the first hero whose id matches, or null when there is
            // none.
            for (int i = 0; i < herolist.Count; i++)
            {
                if (herolist[i].id == id) return herolist[i];
            }
            return null;
        }

        /// <summary>
        /// 获取宠物数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public PetSave GetPetSave(int id)
        {
            // Linear search over petlist that returns the first match, or null.
            for (int i = 0; i < petlist.Count; i++)
            {
                if (petlist[i].id == id) return petlist[i];
            }
            return null;
        }

        /// <summary>
        /// 宠物升级
        /// </summary>
        /// <param name="petIndex"></param>
        public void PetLevelUp(int petIndex)
        {
            // The pet must already exist, or GetPetSave returns null and this line throws. Attack
            // is rebuilt from the base value rather than increased step by step. For example, base
            // att 10 and attPotential 3 at new lv 4 give 10 + 3 * 3 = 19. Nothing is saved here.
            GetPetSave(petIndex).lv += 1;
            GetPetSave(petIndex).att = GameManager.GetInstance().localdata.GetPetInfo(petIndex).att + (GetPetSave(petIndex).lv - 1) * GameManager.GetInstance().localdata.GetPetInfo(petIndex).attPotential;

        }

        /// <summary>
        /// 购买宠物
        /// </summary>
        /// <param name="petIndex"></param>
        public void BuyPet(int petIndex)
        {
            PetInfo petinfo = GameManager.GetInstance().localdata.GetPetInfo(petIndex);
            // Creates a level 1 pet with 0 exp and its base attack, then saves. No duplicate check
            // is made: a second call with the same id adds another entry, and GetPetSave returns
            // only the first.
            PetSave petsave = new PetSave();
            petsave.id = petIndex;
            petsave.lv = 1;
            petsave.exp = 0;
            petsave.att = petinfo.att;
            petlist.Add(petsave);
            SavePlayer();
        }

        /// <summary>
        /// 添加英雄
        /// </summary>
        /// <param name="id"></param>
        public HeroSave BuyHero(int id)
        {
            HeroInfo hero = GameManager.GetInstance().localdata.GetHeroInfo(id);
            HeroSave herosave = new HeroSave();
            herosave.id = id;
            herosave.lv = 1;
            // Starting hp is the sum of the info's hp and originalhp.
            herosave.hp = hero.hp + hero.originalhp;
            // The first two skills start at level 1 and the rest start at 0. For example, four
            // skills give [1, 1, 0, 0].
            for (int j = 0; j < hero.skilllist.Count; j++)
            {
                if (j <= 1)
                {
                    herosave.skilllvlist.Add(1);
                }
                else
                {
                    herosave.skilllvlist.Add(0);
                }
            }
            // The hero is added without a duplicate check and without saving. The instance is
            // returned so the caller can adjust it before the next SavePlayer.
            herolist.Add(herosave);

            return herosave;
        }

        /// <summary>
        /// 存储数据
        /// </summary>
        /// <param name="attribute"></param>
        public void UpdateHeroSave(Attribute attribute)
        {
            // Copies hp, level, exp and skill levels into every entry whose id matches. Nothing is
            // persisted until the next save.
            for (int i = 0; i < herolist.Count; i++)
            {
                if (herolist[i].id == attribute.id)
                {
                    herolist[i].hp = attribute.hp;
                    herolist[i].lv = attribute.lv;
                    herolist[i].exp = attribute.exp;
                    herolist[i].skilllvlist = attribute.skilllvlist;
                }
            }
        }

        /// <summary>
        /// 扣除金币
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool UseCoin(int value)
        {
            // Spends coins only when the balance covers them. For example, 100 coins and value 100
            // give true and leave 0, while value 101 returns false and leaves the balance
            // unchanged. On success, MinusCoin refreshes the display and saves.
            if (_coin >= value)
            {
                MinusCoin(value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 扣除钻石
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool UseGold(int value)
        {
            // Same rule as UseCoin, applied to gold through MinusGold.
            if (_gold >= value)
            {
                MinusGold(value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据ID获取装备保存的信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public EquipSave GetEquipSave(int id)
        {
            // Returns the first equipment entry with this id, or null. AddEquipSave uses the null
            // result as its check for "not owned yet".
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].id == id) return equiplist[i];
            }
            return null;
        }

        /// <summary>
        /// 根据作用域获取装备列表
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public List<EquipSave> GetEquipListSaveByTarget(int target)
        {
            // Filters by the Target field of each entry's EquipInfo. The result is a new list,
            // empty when nothing matches, but it holds the same EquipSave objects, so changing one
            // changes equiplist.
            List<EquipSave> retList = new List<EquipSave>();
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].GetInfo().Target == target) retList.Add(equiplist[i]);
            }
            return retList;
        }

        /// <summary>
        /// 根据类型获取装备列表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<EquipSave> GetEquipListSaveByType(int type)
        {
            // Same filter as by target, keyed on the EquipInfo's equipType.
            List<EquipSave> retList = new List<EquipSave>();
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].GetInfo().equipType == type) retList.Add(equiplist[i]);
            }
            return retList;
        }

        /// <summary>
        /// 添加装备信息到保存中，如果已有了，则返回false
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool AddEquipSave(int id, int lv)
        {
            Debug.Log("添加装备：" + id);
            // Returns false when localdata has no info for the id or the id is already owned. Only
            // a new id is appended, and then the equipment key is written.
            EquipInfo info = GameManager.GetInstance().localdata.GetEquipInfo(id);
            if (info == null) return false;
            EquipSave save = new EquipSave();
            save.Init(id, lv);
            if (GetEquipSave(id) == null)
            {
                equiplist.Add(save);
                SaveEquip();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加装备信息到保存中，如果已有了，则返回false
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool AddEquipSave(int id)
        {
            // Adds equipment at level 1.
            return AddEquipSave(id, 1);
        }

        /// <summary>
        /// 升级相应装备
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lv"></param>
        public void UpLvEquipSave(int id, int lv)
        {
            // Adds lv to the current level, so it is relative. For example, level 3 with lv 2
            // becomes 5. An unknown id is ignored and nothing is saved.
            EquipSave save = GetEquipSave(id);
            if (save != null)
            {
                save.lv += lv;
                Debug.Log("升级装备 id：" + id + "  lv:" + save.lv);
                SaveEquip();
            }
        }

        /// <summary>
        /// 升级相应装备
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lv"></param>
        public void ChangeLvEquipSave(int id, int lv)
        {
            // Unlike UpLvEquipSave, this sets the level to lv outright. An unknown id is ignored.
            EquipSave save = GetEquipSave(id);
            if (save != null)
            {
                save.lv = lv;
                Debug.Log("升级装备 id：" + id + "  lv:" + save.lv);
                SaveEquip();
            }
        }



        /// <summary>
        /// Finds the entry for one target and attribute pair, or returns null.
        /// </summary>
        public AttributeShopSave GetAttributeShopSave(int tar, Addition type)
        {
            foreach (var shopSave in attributeShopSaveList)
            {
                if (shopSave.Target == tar && shopSave.Attribute == type)
                {
                    return shopSave;
                }
            }
            return null;
        }

        public void AddAttributeShopSave(int tar, Addition type)
        {
            // An existing pair gets one more purchase. A new pair starts at 1. The shop key is
            // saved in both cases.
            var save = GetAttributeShopSave(tar, type);
            if (save != null)
            {
                save.BuyTimes++;
                SaveAttributeShop();
            }
            else
            {
                AttributeShopSave newSave = new AttributeShopSave();
                newSave.Target = tar;
                newSave.Attribute = type;
                newSave.BuyTimes = 1;
                attributeShopSaveList.Add(newSave);
                SaveAttributeShop();
            }

        }



        /// <summary>
        /// 保存道具
        /// </summary>
        public void SaveItem(int index, int itemType)
        {
            Debug.Log("吃到物品");
            // Stores the item type as an int under the slot index and flushes PlayerPrefs at once.
            PlayerPrefs.SetInt("mini_Item" + index, itemType);
            PlayerPrefs.Save();
        }

        public void SaveAttributeShop()
        {
            // Nothing is written when the list is empty, so any stored value stays as it is. The
            // Addition enum is stored as its int value.
            if (attributeShopSaveList.Count > 0)
            {
                JsonData jsonData = new JsonData();

                for (int i = 0; i < attributeShopSaveList.Count; i++)
                {
                    JsonData json = new JsonData();
                    json["Target"] = attributeShopSaveList[i].Target;
                    json["Attribute"] = (int)attributeShopSaveList[i].Attribute;
                    json["BuyTimes"] =  attributeShopSaveList[i].BuyTimes;
                    jsonData.Add(json);
                }

                Debug.Log("属性购买;"+jsonData.ToJson());
                PlayerPrefs.SetString("test_attributeshop", jsonData.ToJson());
                PlayerPrefs.Save();
            }
        }

        public void LoadAttributeShop()
        {
            // When stored data exists, each array entry is parsed back, with Attribute cast from
            // its stored int.
            string playerinfoStr = PlayerPrefs.GetString("test_attributeshop", string.Empty);
            if (playerinfoStr != string.Empty)
            {
                JsonData jsonData = JsonMapper.ToObject(playerinfoStr);
                for (int i = 0; i < jsonData.Count; i++)
                {
                    AttributeShopSave save = new AttributeShopSave();
                    save.Target = int.Parse(jsonData[i]["Target"].ToString());
                    save.Attribute = (Addition)int.Parse(jsonData[i]["Attribute"].ToString());
                    save.BuyTimes = int.Parse(jsonData[i]["BuyTimes"].ToString());
                    attributeShopSaveList.Add(save);
                }
            }
            else
            {
                // With no stored data, the list is seeded with a 3 x 3 grid of targets 1 to 3 and
                // Addition values 1 to 3, all with zero purchases. This makes 9 entries, so
                // AddAttributeShopSave later finds these pairs rather than creating them.
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        AttributeShopSave save = new AttributeShopSave();
                        save.Target = i + 1;
                        save.Attribute = (Addition)j + 1;
                        save.BuyTimes = 0;
                        attributeShopSaveList.Add(save);
                    }
                }
            }
        }

        /// <summary>
        /// 保存装备
        /// </summary>
        public void SaveEquip()
        {
            // Rewrites the whole equipment list as an array of id and lv objects.
            JsonData jsonData = new JsonData();
            for (int i = 0; i < equiplist.Count; i++)
            {
                JsonData json = new JsonData();
                json["id"] = equiplist[i].id;
                json["lv"] = equiplist[i].lv;
                jsonData.Add(json);
            }
            Debug.Log("保存装备信息:" + jsonData.ToJson());
            PlayerPrefs.SetString("test_equipinfo", jsonData.ToJson());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 读取装备信息
        /// </summary>
        public void LoadEquip()
        {
            // Each stored entry is rebuilt through Init with its saved id and level. When the key
            // is absent, equiplist keeps whatever it already holds.
            string playerinfoStr = PlayerPrefs.GetString("test_equipinfo", string.Empty);
            if (playerinfoStr != string.Empty)
            {
                JsonData jsonData = JsonMapper.ToObject(playerinfoStr);
                Debug.Log("读取装备信息:" + jsonData.ToJson());
                for (int i = 0; i < jsonData.Count; i++)
                {
                    EquipSave save = new EquipSave();
                    save.id = int.Parse(jsonData[i]["id"].ToString());
                    save.lv = int.Parse(jsonData[i]["lv"].ToString());
                    save.Init(save.id, save.lv);
                    equiplist.Add(save);
                }
            }
        }

        /// <summary>
        /// 保存玩家信息
        /// </summary>
        public void SavePlayer()
        {
            // Rewrites the full player record: scalars first, then heroes, then pets when itempay
            // is set.
            JsonData jsonData = new JsonData();
            jsonData["floor"] = floor;
            jsonData["floor50"] = floor50;
            jsonData["maxfloor"] = maxfloor;
            jsonData["coin"] = coin;
            jsonData["gold"] = gold;
            jsonData["deadtime"] = deadtime;
            jsonData["hero"] = new JsonData();
            for (int i = 0; i < herolist.Count; i++)
            {
                JsonData json = new JsonData();
                json["id"] = herolist[i].id;
                json["lv"] = herolist[i].lv;
                json["exp"] = herolist[i].exp;
                json["hp"] = herolist[i].hp;
                json["awake"] = herolist[i].awake;
                string skillstring = string.Empty;
                // Skill levels are joined as "level," pieces and the final comma is removed. For
                // example, [1, 1, 0] becomes "1,1,0". Each hero needs at least one skill level
                // here, because Remove on an empty string throws ArgumentOutOfRangeException.
                for (int j = 0; j < herolist[i].skilllvlist.Count; j++)
                {
                    skillstring = skillstring + herolist[i].skilllvlist[j] + ",";
                }
                skillstring = skillstring.Remove(skillstring.Length - 1);
                json["skill"] = skillstring;
                jsonData["hero"].Add(json);
            }
            // Pets are written only while itempay is set. LoadPlayer reads the "pet" key under the
            // same flag.
            if (GameManager.GetInstance().itempay)
            {
                jsonData["pet"] = new JsonData();
                for (int i = 0; i < petlist.Count; i++)
                {
                    JsonData json = new JsonData();
                    json["id"] = petlist[i].id;
                    json["lv"] = petlist[i].lv;
                    json["exp"] = petlist[i].exp;
                    json["att"] = petlist[i].att;
                    jsonData["pet"].Add(json);
                }
            }
            PlayerPrefs.SetString("test_playerinfo", jsonData.ToJson());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 吃到物品
        /// </summary>
        public void EatItem(ItemType itemType)
        {
            Debug.Log("EatItem");
            // The item is shown even when it cannot be stored.
            UIManager.GetInstance().ShowItem(itemType);
            if (items == null)
            {
                items = new ItemType[3];
                items[0] = ItemType.None;
                items[1] = ItemType.None;
                items[2] = ItemType.None;
            }
            // The item goes into the first empty slot, which is saved and refreshed. When all
            // three slots are full, the item is not stored.
            for (int i = 0; i < 3; i++)
            {
                if (items[i] == ItemType.None)
                {
                    items[i] = itemType;
                    SaveItem(i, (int)itemType);
                    UIManager.GetInstance().itemlist[i].RefreshItem(itemType);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns 0 when the key is absent, so records without floor50 load with floor50 = 0.
        /// </summary>
        private int GetJsonInt(JsonData data, string param)
        {
            if (data.Keys.Contains(param))
            {
                return int.Parse(data[param].ToString());
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Rebuilds each pet from its saved id, level, exp and attack.
        /// </summary>
        public void LoadPet(JsonData jsonData)
        {
            JsonData petJson = jsonData["pet"];
            for (int i = 0; i < petJson.Count; i++)
            {
                PetSave petSave = new PetSave();
                petSave.id = int.Parse(petJson[i]["id"].ToString());
                petSave.lv = int.Parse(petJson[i]["lv"].ToString());
                petSave.exp = int.Parse(petJson[i]["exp"].ToString());
                petSave.att = int.Parse(petJson[i]["att"].ToString());
                petlist.Add(petSave);
            }
        }

        /// <summary>
        /// 加载玩家信息
        /// </summary>
        public void LoadPlayer()
        {
            // When the player key exists, the record is parsed. Otherwise the else branch creates
            // a new profile.
            string playerinfoStr = PlayerPrefs.GetString("test_playerinfo", string.Empty);
            if (playerinfoStr != string.Empty)
            {
                JsonData jsonData = JsonMapper.ToObject(playerinfoStr);
                Debug.Log("玩家读取信息" + jsonData.ToJson());
                floor = int.Parse(jsonData["floor"].ToString());
                floor50 = GetJsonInt(jsonData, "floor50");
                maxfloor = int.Parse(jsonData["maxfloor"].ToString());
                coin = int.Parse(jsonData["coin"].ToString());
                // Gold falls back to 0 on any exception, such as a missing key or unparsable text.
                // The other scalar fields have no such fallback.
                try
                {
                    gold = int.Parse(jsonData["gold"].ToString());
                }
                catch (Exception)
                {
                    gold = 0;
                }
                deadtime = jsonData["deadtime"].ToString();
                JsonData heroJson = jsonData["hero"];
                for (int i = 0; i < heroJson.Count; i++)
                {
                    HeroSave herosave = new HeroSave();
                    herosave.id = int.Parse(heroJson[i]["id"].ToString());
                    herosave.lv = int.Parse(heroJson[i]["lv"].ToString());
                    herosave.exp = int.Parse(heroJson[i]["exp"].ToString());
                    herosave.hp = int.Parse(heroJson[i]["hp"].ToString());
                    herosave.awake = bool.Parse(heroJson[i]["awake"].ToString());
                    string skillstring = heroJson[i]["skill"].ToString();
                    // Splits the comma string written by SavePlayer back into skill levels in the
                    // same order.
                    string[] skillstringarray = skillstring.Split(',');
                    for (int j = 0; j < skillstringarray.Length; j++)
                    {
                        herosave.skilllvlist.Add(int.Parse(skillstringarray[j]));
                    }
                    herolist.Add(herosave);
                }
                if (GameManager.GetInstance().itempay)
                {
                    LoadPet(jsonData);
                }
            }
            else
            {
                // Seeds a new profile with hero 1, zero currencies, floor 1 and pets 1 to 5.
                // BuyHero does not save, but each BuyPet calls SavePlayer, so the new record, hero
                // included, is written before this method returns.
                Debug.Log("初始化新数据");
                BuyHero(1);
                coin = 0;
                gold = 0;
                floor = 1;
                BuyPet(1);
                BuyPet(2);
                BuyPet(3);
                BuyPet(4);
                BuyPet(5);
            }

            // Equipment and shop data load in both branches, after the player record.
            LoadEquip();
            LoadAttributeShop();
        }
    }
}
