/*
 * Loads the game's static tables from a SQLite file in StreamingAssets into in-memory lists and
 * answers queries over them. Init reads each table in turn into the lists that the getters read.
 * When GameManager's itempay flag is set, heroes, skills, monsters, equipment, tips and floors
 * come from their alternate tables. The id lookups scan linearly and return the first match or
 * null. The small info classes each hold one row, and FloorInfo and SkillInfo also compute values
 * from it. FloorInfo calls back into GameManager's local and save data to pick bosses and
 * equipment.
 */
using LitJson;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace minifight
{
    public class LocalData
    {
        public List<HeroInfo> herolist = new List<HeroInfo>();
        public List<SkillInfo> skillist = new List<SkillInfo>();
        public List<MonsterInfo> monsterlist = new List<MonsterInfo>();
        public List<EquipInfo> equiplist = new List<EquipInfo>();
        public List<FloorInfo> floorlist = new List<FloorInfo>();
        /// <summary>
        /// Rows of FloorSpecial, searched by GetSpecialFloorInfo; floorlist holds the Floor or
        /// Floor2 rows searched by GetFloorInfo.
        /// </summary>
        public List<FloorInfo> floorSpecialList = new List<FloorInfo>();
        public List<Dialogue> dialogueList = new List<Dialogue>();
        /// <summary>
        /// One phrase per RandomTalk row, drawn by GetRandomTalk.
        /// </summary>
        public List<string> randomTalk = new List<string>();
        public List<Dialogue> dialogueSpecialList = new List<Dialogue>();
        /// <summary>
        /// tipslist skips tips whose text is "1", while descriptionlist gets a value from every
        /// row. Equal indices in the two lists therefore need not refer to the same row.
        /// </summary>
        public List<string> tipslist = new List<string>();
        public List<string> descriptionlist = new List<string>();
        public List<AttributeShopInfo> attributeShopInfoList = new List<AttributeShopInfo>();
        public List<PetInfo> petInfoList = new List<PetInfo>();

        /// <summary>
        /// Reads the whole database and appends to every list; nothing is cleared, so a second call
        /// adds duplicates. The WWW request is polled in a busy loop, so the calling thread blocks
        /// until the file is read. If no bytes arrive, the lists stay empty and an error is logged.
        /// </summary>
        public void Init(string filename)
        {
            SQLiteDB sql = new SQLiteDB();
            string assetname = Path.Combine(Application.streamingAssetsPath, filename);


            WWW www = new WWW(assetname);
            while (!www.isDone) { }
            if (www.bytes.Length > 0)
            {
                // The downloaded bytes are copied into a MemoryStream, which SQLiteDB opens under
                // the name stream2 instead of from a file path.
                MemoryStream stream = new MemoryStream();
                stream.Write(www.bytes, 0, www.bytes.Length);
                sql.OpenStream("stream2", stream);
                SQLiteQuery query;
                // itempay selects the Hero2 table, and only in that case are the three awake
                // columns read; otherwise those fields keep their zero defaults.
                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Hero2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Hero");
                }
                // Each Step moves to the next row and returns false after the last one. Release is
                // called before the next query reuses the variable.
                while (query.Step())
                {
                    HeroInfo heroinfo = new HeroInfo();
                    heroinfo.id = query.GetInteger("ID");
                    heroinfo.name = query.GetString("Name");
                    heroinfo.originalhp = query.GetInteger("OriginalHp");
                    heroinfo.originalatt = query.GetInteger("OriginalAtt");
                    heroinfo.originaldef = query.GetInteger("OriginalDef");
                    heroinfo.hp = query.GetInteger("Hp");
                    heroinfo.att = query.GetInteger("Att");
                    heroinfo.def = query.GetInteger("Def");
                    if (GameManager.GetInstance().itempay)
                    {
                        heroinfo.hpAwake = query.GetInteger("HpAwake");
                        heroinfo.attAwake = query.GetInteger("AttAwake");
                        heroinfo.defAwake = query.GetInteger("DefAwake");
                    }
                    heroinfo.price = query.GetInteger("Price");
                    heroinfo.attcd = (float)query.GetDouble("AttCD");
                    // Skill holds comma-separated skill ids, so "3,7" becomes [3, 7]. An empty or
                    // non-numeric part makes int.Parse throw, which aborts the rest of Init.
                    string temp = query.GetString("Skill");
                    string[] str = temp.Split(',');
                    for (int i = 0; i < str.Length; i++)
                    {
                        heroinfo.skilllist.Add(int.Parse(str[i]));
                    }
                    herolist.Add(heroinfo);
                }
                query.Release();
                query = new SQLiteQuery(sql, "SELECT * FROM Dialogue");
                while (query.Step())
                {
                    Dialogue dia = new Dialogue();
                    dia.level = query.GetInteger("level");
                    // boss0 and player0 are always added, and boss1 and player1 only when not
                    // empty. So each dialogue holds two to four lines in this order.
                    dia.dialogue.Add(query.GetString("boss0"));
                    dia.dialogue.Add(query.GetString("player0"));
                    if (!query.GetString("boss1").Equals(string.Empty))
                    {
                        dia.dialogue.Add(query.GetString("boss1"));
                    }
                    if (!query.GetString("player1").Equals(string.Empty))
                    {
                        dia.dialogue.Add(query.GetString("player1"));
                    }
                    dialogueList.Add(dia);
                }
                query.Release();
                query = new SQLiteQuery(sql, "SELECT * FROM RandomTalk");
                while (query.Step())
                {
                    randomTalk.Add(query.GetString("Talk"));
                }
                query.Release();
                query = new SQLiteQuery(sql, "SELECT * FROM DialogueSpecial");
                while (query.Step())
                {
                    Dialogue dia = new Dialogue();
                    dia.level = query.GetInteger("level");
                    dia.dialogue.Add(query.GetString("boss0"));
                    // Here an absent line is marked by the text "0" rather than an empty string,
                    // and player0 is optional too.
                    if (!query.GetString("player0").Equals("0"))
                    {
                        dia.dialogue.Add(query.GetString("player0"));
                    }
                    if (!query.GetString("boss1").Equals("0"))
                    {
                        dia.dialogue.Add(query.GetString("boss1"));
                    }
                    if (!query.GetString("player1").Equals("0"))
                    {
                        dia.dialogue.Add(query.GetString("player1"));
                    }
                    dialogueSpecialList.Add(dia);
                }
                query.Release();
                // Same itempay switch as for heroes; the same columns are read from either table.
                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Skill2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Skill");
                }
                while (query.Step())
                {
                    SkillInfo skillinfo = new SkillInfo();
                    skillinfo.id = query.GetInteger("ID");
                    skillinfo.name = query.GetString("Name");
                    skillinfo.des = query.GetString("Des");
                    skillinfo.type = (SkillType)query.GetInteger("Type");
                    skillinfo.skillNumType = (NumType)query.GetInteger("SkillNumType");
                    skillinfo.skillNumType2 = (NumType)query.GetInteger("SkillNumType2");
                    skillinfo.anim = query.GetString("Anim");
                    skillinfo.fx = query.GetString("Fx");
                    // Price, Att and Att2 are comma-separated per-level lists. Entry i serves
                    // level i + 1 in the SkillInfo getters.
                    string temp = query.GetString("Price");
                    string[] str = temp.Split(',');
                    for (int i = 0; i < str.Length; i++)
                    {
                        skillinfo.pricelist.Add(int.Parse(str[i]));
                    }
                    str = query.GetString("Att").Split(',');
                    for (int i = 0; i < str.Length; i++)
                    {
                        skillinfo.att.Add(float.Parse(str[i]));
                    }
                    str = query.GetString("Att2").Split(',');
                    for (int i = 0; i < str.Length; i++)
                    {
                        skillinfo.att2.Add(float.Parse(str[i]));
                    }
                    skillinfo.offsety = (float)query.GetDouble("OffsetY");
                    skillinfo.cd = (float)query.GetDouble("CD");
                    skillinfo.pic = query.GetString("Pic");
                    skillinfo.weapon = query.GetString("Weapon");
                    skillist.Add(skillinfo);
                }
                query.Release();
                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Monster2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Monster");
                }
                while (query.Step())
                {
                    MonsterInfo monsterinfo = new MonsterInfo();
                    monsterinfo.id = query.GetInteger("ID");
                    monsterinfo.name = query.GetString("Name");


                    monsterinfo.originalhp = query.GetInteger("OriginalHp");
                    monsterinfo.originalatt = query.GetInteger("OriginalAtt");
                    monsterinfo.originaldef = query.GetInteger("OriginalDef");

                    monsterinfo.hp = query.GetInteger("Hp");
                    monsterinfo.att = query.GetInteger("Att");
                    monsterinfo.def = query.GetInteger("Def");
                    monsterinfo.idle = query.GetString("Idle");
                    monsterinfo.die = query.GetString("Die");
                    monsterinfo.skill = query.GetInteger("Skill");
                    monsterinfo.attcd = (float)query.GetDouble("AttCD");
                    monsterinfo.exp = query.GetInteger("Exp");
                    monsterinfo.lvvalue = (float)query.GetDouble("lvValue");
                    monsterinfo.drop = query.GetInteger("Drop");
                    monsterinfo.boss = query.GetInteger("Boss");
                    monsterinfo.usePrefab = query.GetInteger("UsePrefab");
                    monsterlist.Add(monsterinfo);
                }
                query.Release();
                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Equip2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Equip");
                }
                while (query.Step())
                {
                    EquipInfo equipinfo = new EquipInfo();
                    equipinfo.id = query.GetInteger("ID");
                    equipinfo.quality = query.GetInteger("Quality");
                    equipinfo.name = query.GetString("Name");
                    equipinfo.des = query.GetString("Des");
                    equipinfo.equipType = query.GetInteger("EquipType");
                    equipinfo.effectType = query.GetInteger("EffectType");
                    equipinfo.lvValue = (float)query.GetDouble("LvValue");
                    equipinfo.pic = query.GetString("Pic");
                    equipinfo.GetWay = query.GetInteger("GetWay");
                    equipinfo.Target = query.GetInteger("Target");
                    equipinfo.Attack = query.GetInteger("Attack");
                    equipinfo.Defense = query.GetInteger("Defense");
                    equipinfo.Life = query.GetInteger("Life");
                    equipinfo.Skill = (float)query.GetDouble("Skill");
                    // Init derives the single bonus type and value from Attack, Defense, Life and
                    // Skill, so it has to follow the reads of those columns.
                    equipinfo.Init();
                    equiplist.Add(equipinfo);
                }
                query.Release();

                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Tips2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT * FROM Tips");
                }
                while (query.Step())
                {
                    // A tip whose text is "1" is left out of tipslist, but its Description is
                    // still stored.
                    string tip = query.GetString("tip");
                    if (!tip.Equals("1"))
                    {
                        tipslist.Add(tip);
                    }
                    string description = query.GetString("Description");
                    descriptionlist.Add(description);
                }
                query.Release();

                // FloorSpecial stores Floor as a plain integer. These rows also fill gold,
                // littleBoss and level, which the regular floor rows leave at zero.
                query = new SQLiteQuery(sql, "SELECT *  FROM FloorSpecial");
                while (query.Step())
                {
                    FloorInfo floorinfo = new FloorInfo();
                    floorinfo.floor = query.GetInteger("Floor");
                    string temp = query.GetString("Monster");
                    string[] str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.monsterlist.Add(int.Parse(s));
                    }
                    temp = query.GetString("MonsterCount");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.monstercount.Add(int.Parse(s));
                    }
                    temp = query.GetString("ItemCount");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.itemcount.Add(int.Parse(s));
                    }
                    temp = query.GetString("EquipQuality");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.equipquality.Add(int.Parse(s));
                    }
                    temp = query.GetString("EquipRand");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.equiprand.Add(int.Parse(s));
                    }
                    floorinfo.scene = query.GetInteger("Scene");
                    floorinfo.boss = query.GetInteger("Boss");
                    floorinfo.gold = query.GetInteger("Gold");
                    floorinfo.littleBoss = query.GetInteger("LittleBoss");
                    floorinfo.level = query.GetInteger("Level");
                    floorSpecialList.Add(floorinfo);
                }
                query.Release();
                if (GameManager.GetInstance().itempay)
                {
                    query = new SQLiteQuery(sql, "SELECT *  FROM Floor2");
                }
                else
                {
                    query = new SQLiteQuery(sql, "SELECT *  FROM Floor");
                }
                while (query.Step())
                {
                    FloorInfo floorinfo = new FloorInfo();
                    // Floor is a comma pair and only its second value is kept. "11,20" gives floor
                    // 20, which GetFloorInfo treats as the highest id the row serves.
                    string temp = query.GetString("Floor");
                    string[] str = temp.Split(',');
                    floorinfo.floor = int.Parse(str[1]);
                    temp = query.GetString("Monster");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.monsterlist.Add(int.Parse(s));
                    }
                    temp = query.GetString("MonsterCount");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.monstercount.Add(int.Parse(s));
                    }
                    temp = query.GetString("ItemCount");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.itemcount.Add(int.Parse(s));
                    }
                    temp = query.GetString("EquipQuality");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.equipquality.Add(int.Parse(s));
                    }
                    temp = query.GetString("EquipRand");
                    str = temp.Split(',');
                    foreach (string s in str)
                    {
                        floorinfo.equiprand.Add(int.Parse(s));
                    }
                    floorinfo.scene = query.GetInteger("Scene");
                    floorinfo.boss = query.GetInteger("Boss");
                    floorlist.Add(floorinfo);
                }
                query.Release();

                // Pets and the attribute shop are read from single tables regardless of itempay.
                query = new SQLiteQuery(sql, "SELECT * FROM Pet");
                while (query.Step())
                {
                    PetInfo petInfo = new PetInfo();
                    petInfo.petIndex = query.GetInteger("PetIndex");
                    petInfo.att = query.GetInteger("Att");
                    petInfo.attCD = query.GetInteger("AttCD");
                    petInfo.attPotential = query.GetInteger("AttPotential");
                    petInfo.exp = query.GetInteger("Exp");
                    petInfo.price = query.GetInteger("Price");
                    petInfo.name = query.GetString("Name");
                    petInfo.unlockLevel = query.GetInteger("UnlockLevel");
                    petInfo.skillNum = query.GetInteger("SkillNum");
                    petInfo.skillType = query.GetInteger("SkillType");
                    petInfo.skillDes = query.GetString("SkillDes");
                    petInfo.des = query.GetString("Des");
                    petInfo.attDes = query.GetString("AttDes");
                    petInfoList.Add(petInfo);
                }
                query.Release();
                query = new SQLiteQuery(sql, "SELECT * FROM AttributeShop");
                while (query.Step())
                {
                    AttributeShopInfo info = new AttributeShopInfo();
                    string temp = query.GetString("Attribute");
                    // Only att, def and life are mapped. Any other text leaves Attribute at the
                    // enum's default value, and the row is still added.
                    switch(temp)
                    {
                        case "att":
                            info.Attribute = Addition.Attack;
                            break;
                        case "def":
                            info.Attribute = Addition.Defense;
                            break;
                        case "life":
                            info.Attribute = Addition.Life;
                            break;
                    }
                    info.Value = query.GetInteger("Value");
                    info.PriceType = query.GetInteger("PriceType");
                    info.Price = query.GetInteger("Price");
                    attributeShopInfoList.Add(info);
                }
                query.Release();
                sql.Close();
            }
            else
            {
                Debug.LogError("没有找到data");
            }
            sql.Close();
        }

        /// <summary>
        /// Picks a uniform index; Random.Range's int overload excludes its upper bound, so every
        /// index from 0 to Count-1 can occur. With an empty list it returns 0 and the indexer
        /// throws.
        /// </summary>
        public string GetRandomTalk()
        {
            return randomTalk[UnityEngine.Random.Range(0, randomTalk.Count)];
        }

        /// <summary>
        /// Checks only the regular dialogue list, never the special one.
        /// </summary>
        public bool hasDialogue(int level)
        {
            foreach (Dialogue dia in dialogueList)
            {
                if (dia.level == level)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With SpecialIndex 1, regular dialogues are matched by level. Any other value searches
        /// the special list by comparing SpecialIndex with each row's level, and the level argument
        /// is not used. Each call returns the next line of that dialogue, or null when nothing
        /// matches or its lines are used up.
        /// </summary>
        public string GetDialogue(int level, int SpecialIndex)
        {
            if (SpecialIndex == 1)
            {
                foreach (Dialogue dia in dialogueList)
                {
                    if (dia.level == level)
                    {
                        return dia.GetDialogue();
                    }
                }
            }
            else
            {
                for (int i = 0; i < dialogueSpecialList.Count; i++)
                {
                    if (dialogueSpecialList[i].level == SpecialIndex)
                    {
                        return dialogueSpecialList[i].GetDialogue();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// For ids up to 25, returns the first special row whose floor is at least id; this relies
        /// on rows being in ascending floor order. With floors 5, 10 and 25, id 7 gives the row for
        /// 10. Above 25, randomNum is used directly as a list index and must be in range.
        /// </summary>
        public FloorInfo GetSpecialFloorInfo(int id, int randomNum)
        {
            if (id <= 25)
            {
                for (int i = 0; i < floorSpecialList.Count; i++)
                {
                    if (id <= floorSpecialList[i].floor)
                    {
                        return floorSpecialList[i];
                    }
                }
            }
            else
            {
                return floorSpecialList[randomNum];
            }
            Debug.LogError("没有关卡数据");
            return null;
        }

        /// <summary>
        /// Returns the first row whose floor is not below id. An id past the last row logs an error
        /// and returns null.
        /// </summary>
        public FloorInfo GetFloorInfo(int id)
        {
            for (int i = 0; i < floorlist.Count; i++)
            {
                if (id <= floorlist[i].floor)
                {
                    return floorlist[i];
                }
            }
            Debug.LogError("没有关卡数据");
            return null;
        }

        /// <summary>
        /// Linear scan by id; like the lookups below, it returns the first match or null when
        /// absent.
        /// </summary>
        public SkillInfo GetSkillInfo(int id)
        {
            for (int i = 0; i < skillist.Count; i++)
            {
                if (skillist[i].id == id)
                {
                    return skillist[i];
                }
            }
            return null;
        }

        public PetInfo GetPetInfo(int petIndex)
        {
            for (int i = 0; i < petInfoList.Count; i++)
            {
                if (petInfoList[i].petIndex == petIndex)
                {
                    return petInfoList[i];
                }
            }
            return null;
        }

        public HeroInfo GetHeroInfo(int id)
        {
            for (int i = 0; i < herolist.Count; i++)
            {
                if (herolist[i].id == id)
                {
                    return herolist[i];
                }
            }
            return null;
        }

        public MonsterInfo GetMonsterInfo(int id)
        {
            for (int i = 0; i < monsterlist.Count; i++)
            {
                if (monsterlist[i].id == id)
                {
                    return monsterlist[i];
                }
            }
            return null;
        }

        public EquipInfo GetEquipInfo(int id)
        {
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].id == id)
                {
                    return equiplist[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Returns a new list, so callers such as randEquip can remove items without changing
        /// equiplist.
        /// </summary>
        public List<EquipInfo> GetEquipListInfoByQuality(int qua)
        {
            List<EquipInfo> eil = new List<EquipInfo>();
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].quality == qua)
                {
                    eil.Add(equiplist[i]);
                }
            }
            return eil;
        }
        public List<EquipInfo> GetEquipListInfoByType(int type)
        {
            List<EquipInfo> eil = new List<EquipInfo>();
            for (int i = 0; i < equiplist.Count; i++)
            {
                if (equiplist[i].equipType == type)
                {
                    eil.Add(equiplist[i]);
                }
            }
            return eil;
        }
        public AttributeShopInfo GetAttributeShopInfo(Addition addtype)
        {
            foreach(AttributeShopInfo info in attributeShopInfoList)
            {
                if(info.Attribute == addtype)
                {
                    return info;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// One purchasable stat boost from the AttributeShop table, found by GetAttributeShopInfo
    /// through its Attribute.
    /// </summary>
    public class AttributeShopInfo
    {
        public Addition Attribute;
        public int Value;
        public int PriceType;
        public int Price;
    }

    /// <summary>
    /// One Pet table row, found by petIndex through GetPetInfo.
    /// </summary>
    public class PetInfo
    {
        public int petIndex;
        public int price;
        public int unlockLevel;
        public int att;
        public int attCD;
        public int attPotential;
        public int exp;
        public int skillNum;
        public int skillType;
        public string name;
        public string des;
        public string attDes;
        public string skillDes;
    }

    /// <summary>
    /// One equipment row, plus the bonus type and value that Init derives from its stat columns.
    /// </summary>
    public class EquipInfo
    {
        public int id;
        public int quality;
        public string name;
        public string des;
        public int equipType;
        public int effectType;
        public float lvValue;
        public string pic;
        public int GetWay;
        public int Target;
        public int Attack;
        public int Defense;
        public int Life;
        public float Skill;
        public Addition AddType;
        public float AddValue;
        /// <summary>
        /// Picks the first positive stat in the order Attack, Defense, Life, Skill as the bonus, so
        /// Attack 0 and Defense 12 give Defense with 12. With none positive, AddType and AddValue
        /// are left as they were.
        /// </summary>
        public void Init()
        {
            if (Attack > 0)
            {
                AddType = Addition.Attack;
                AddValue = Attack;
            }
            else if (Defense > 0)
            {
                AddType = Addition.Defense;
                AddValue = Defense;
            }
            else if (Life > 0)
            {
                AddType = Addition.Life;
                AddValue = Life;
            }
            else if (Skill > 0)
            {
                AddType = Addition.Skill;
                AddValue = Skill;
            }
        }
        /// <summary>
        /// Grows linearly with level from AddValue at level 1. AddValue 10, lvValue 2.5 and level 3
        /// give 10 + 2 * 2.5 = 15.
        /// </summary>
        public float GetAddValueForLv(int _lv)
        {
            return AddValue + (_lv - 1) * lvValue;
        }
    }

    public class HeroInfo
    {
        public int id;
        public int price;//购买价格

        public int hp;
        public int att;
        public int def;

        public int originalhp;
        public int originalatt;
        public int originaldef;

        /// <summary>
        /// Filled only when itempay selects Hero2; otherwise zero.
        /// </summary>
        public int hpAwake;
        public int attAwake;
        public int defAwake;
        public string name;
        public float attcd;

        //英雄技能
        public List<int> skilllist = new List<int>();
    }

    /// <summary>
    /// One monster row; usePrefab is what FloorInfo.GetBossPrefabId returns for a floor's boss ids.
    /// </summary>
    public class MonsterInfo
    {
        public int id;
        public string name;
        public int hp;
        public int att;
        public int def;

        public int originalhp;
        public int originalatt;
        public int originaldef;

        public float attcd;
        public string idle;
        public string die;
        public int skill;
        public int exp;
        public float lvvalue;
        public int drop;
        public int boss;
        public int usePrefab;
    }

    /// <summary>
    /// Lines of one dialogue, handed out one at a time. index is the read position shared by every
    /// caller holding this object.
    /// </summary>
    public class Dialogue
    {
        public int SpecialIndex;
        public int level;
        public List<string> dialogue = new List<string>();
        private int index;
        /// <summary>
        /// Returns the next line and advances. Past the end it resets and returns null once, so two
        /// lines give the first, the second, null, then the first again.
        /// </summary>
        public string GetDialogue()
        {
            if (index < dialogue.Count)
            {
                return dialogue[index++];
            }
            index = 0;
            return null;
        }
    }

    /// <summary>
    /// One skill row whose per-level lists att, att2 and pricelist are indexed by level minus one.
    /// </summary>
    public class SkillInfo
    {
        public int id;
        public string name; //名称
        public string des; //描述UI显示
        public SkillType type; //主动/被动
        public string anim; //动画
        public string fx;
        public NumType skillNumType;
        public NumType skillNumType2;

        public float offsety;
        public float cd;
        public string pic;

        public string weapon;
        public List<int> pricelist = new List<int>();
        public List<float> att = new List<float>();
        public List<float> att2 = new List<float>();


        /// <summary>
        /// Level 0 means not learned and gives 0; a level above the length of att throws.
        /// </summary>
        public float GetAttByLV(int lv)
        {

            if (lv == 0)
            {
                return 0;
            }
            return att[lv - 1];
        }

        /// <summary>
        /// Same lookup as a fraction: a stored 25 gives 0.25.
        /// </summary>
        public float GetHardAttByLV(int lv)
        {
            if (lv == 0)
            {
                return 0;
            }
            return att[lv - 1] / 100;
        }

        /// <summary>
        /// Scales damage by the level's percentage, so damage 200 with a stored 30 gives 60.
        /// </summary>
        public float GetAvoidByLV(float damage, int lv)
        {
            if (lv == 0)
            {
                return 0;
            }
            return damage * att[lv - 1] / 100;
        }

        /// <summary>
        /// Same as GetAttByLV but reads the second per-level list.
        /// </summary>
        public float GetAtt2ByLV(int lv)
        {
            if (lv == 0)
            {
                return 0;
            }
            return att2[lv - 1];
        }

        /*
      * 获取当前等级的技能描述
      */
        public string GetDesByLV(int lv)
        {
            // Level 0 is shown with level 1 values, so a skill not yet learned still describes its
            // first level.
            int index = lv;
            if (lv == 0)
            {
                index = 1;
            }
            float att1Value = GetAttByLV(index);
            float att2Value = GetAtt2ByLV(index);

            // des is a format string. A zero first att2 entry means only {0} is filled; otherwise
            // both values fill {0} and {1}, each wrapped in a red rich-text color tag.
            if (att2[0] == 0)
                return string.Format(des, "<color=#DA0000FF>" + att1Value + "</color>");
            else
                return string.Format(des, "<color=#DA0000FF>" + att1Value + "</color>", "<color=#DA0000FF>" + att2Value + "</color>");
        }
    }
   

    /// <summary>
    /// Spawn and reward settings of one floor row; the list fields hold the comma-separated columns
    /// in stored order.
    /// </summary>
    public class FloorInfo
    {
        public int floor;
        public List<int> monsterlist = new List<int>();
        public List<int> monstercount = new List<int>();
        public List<int> itemcount = new List<int>();
        public List<int> equipquality = new List<int>();
        public List<int> equiprand = new List<int>();
        public int scene;
        public int boss;
        public int littleBoss;

        public int gold;
        public int level;

        /// <summary>
        /// Looks up the big or little boss id in the monster table. An id missing from that table
        /// gives a null MonsterInfo, and the call throws.
        /// </summary>
        public int GetBossPrefabId(bool isBig)
        {
            if (isBig)
            {
                return GameManager.GetInstance().localdata.GetMonsterInfo(boss).usePrefab;
            }
            else
            {
                return GameManager.GetInstance().localdata.GetMonsterInfo(littleBoss).usePrefab;
            }
        }

        /// <summary>
        /// itemcount holds an inclusive min and max; one is added to the exclusive upper bound, so
        /// [2, 4] yields 2, 3 or 4.
        /// </summary>
        public int GetItemcount()
        {
            return UnityEngine.Random.Range(itemcount[0], itemcount[1] + 1);
        }
        /// <summary>
        /// Treats the two monstercount entries as separate counts and adds them, while
        /// GetMonsterCount uses the same pair as bounds.
        /// </summary>
        public int GetMonsterCountAll()
        {
            return monstercount[0] + monstercount[1];
        }
        public int GetMonsterCount1()
        {
            return monstercount[0];
        }

        public int GetMonsterCount2()
        {
            return monstercount[1];
        }

        /// <summary>
        /// Inclusive range like GetItemcount: [3, 5] gives 3, 4 or 5.
        /// </summary>
        public int GetMonsterCount()
        {
            return UnityEngine.Random.Range(monstercount[0], monstercount[1] + 1);
        }

        /// <summary>
        /// Returns a monster id chosen uniformly from the floor's list.
        /// </summary>
        public int RandMonster()
        {
            int index = UnityEngine.Random.Range(0, monsterlist.Count);
            return monsterlist[index];
        }

        /// <summary>
        /// Picks an equipment id by weighted quality. equiprand holds one weight per equipquality
        /// entry, and the weights are laid end to end as half-open intervals. A random number in
        /// [0, total) then selects one. Weights [60, 30, 10] give [0,60), [60,90) and [90,100), so
        /// 75 picks the second quality.
        /// </summary>
        public int randEquip()
        {
            int total = 0;
            int intervalStart = 0;
            List<Interval> intervallist = new List<Interval>();
            for (int i = 0; i < equipquality.Count; i++)
            {
                total += equiprand[i];
                intervallist.Add(new Interval(intervalStart, intervalStart + equiprand[i]));
                intervalStart += equiprand[i];
            }
            int random = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < intervallist.Count; i++)
            {
                if (intervallist[i].isInclude(random))
                {
                    Debug.Log("随机到了装备品质" + equipquality[i]);
                    List<EquipInfo> eil = GameManager.GetInstance().localdata.GetEquipListInfoByQuality(equipquality[i]);
                    // Drops items whose Target hero has no save entry. While floor plus 50 times
                    // floor50 is at most 100, it also drops quality 3 or 4 items of equipType 2.
                    // After each removal j is decremented, so the element that shifted into slot j
                    // is checked next.
                    for (int j = 0; j < eil.Count; j++)
                    {
                        if (GameManager.GetInstance().savedata.GetHeroSave(eil[j].Target) == null)
                        {
                            eil.RemoveAt(j);
                            j--;
                        }
                        else if (GameManager.GetInstance().savedata.floor + GameManager.GetInstance().savedata.floor50 * 50 <= 100)
                        {
                            if (eil[j].quality == 3 || eil[j].quality == 4)
                            {
                                if (eil[j].equipType == 2)
                                {
                                    eil.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                    }
                    // At least one candidate must remain, because on an empty list Range returns 0
                    // and the indexer throws.
                    int random1 = UnityEngine.Random.Range(0, eil.Count);
                    return eil[random1].id;
                }
            }
            // Reached only when no interval holds the number, as when every weight is 0: Range(0,
            // 0) returns 0 and no [0, 0) interval contains it.
            return 0;
        }
    }

    /// <summary>
    /// Half-open range [x1, x2) used by randEquip's weighted pick.
    /// </summary>
    public class Interval
    {
        public int x1;
        public int x2;
        public Interval(int x, int y)
        {
            x1 = x;
            x2 = y;
        }

        public bool isInclude(int num)
        {
            if (num >= x1 && num < x2)
            {
                return true;
            }
            return false;
        }
    }

    [System.Serializable]
    public class AttackInfo
    {
        public string anim;
        public string fx;

    }

    /// <summary>
    /// Serializable component holding four int arrays, which the second constructor assigns
    /// together.
    /// </summary>
    [System.Serializable]
    public class PetJsonConfig : MonoBehaviour
    {
        public PetJsonConfig()
        {

        }
        public PetJsonConfig(int[] unlockLevel, int[] att, int[] attCD, int[] attPotential)
        {
            this.unlockLevel = unlockLevel;
            this.att = att;
            this.attCD = attCD;
            this.attPotential = attPotential;
        }

        public int[] unlockLevel;



        public int[] att;//攻击力



        public int[] attCD;//CD



        public int[] attPotential;//水晶潜能值
    }
}
