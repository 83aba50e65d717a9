namespace minifight
{
    /// <summary>
    /// Kind of floor being played: Normal floors come from LoadLevel, Protect and Defense are the
    /// special floors of LoadSpecialLevel.
    /// </summary>
    public enum LevelType
    {
        Normal = 0,
        Protect = 1,
        Defense = 2,
    }

    /// <summary>
    /// Difficulty of a special floor, from the floor's level column (2 Normal, 3 Hard, else Easy).
    /// The number is stored in mini_SpecialBox and picks the reward box quality, so it starts at 1.
    /// </summary>
    public enum LevelHardType
    {
        Easy = 1,
        Normal = 2,
        Hard = 3,
    }

    /// <summary>
    /// Content of an item slot. The number is saved in mini_Item{slot}, where 0 means empty.
    /// Bomb, FreezeBomb and Protect are the three scrolls (pay ids 7 to 9); Skill marks a hero skill
    /// button and is never saved.
    /// </summary>
    public enum ItemType
    {
        None = 0,
        Bomb = 1,
        FreezeBomb = 2,
        Protect = 3,
        Skill = 4,
    }

    /// <summary>
    /// Who is talking. The number is the dialogue key: 1 (Boss) reads the floor's row of the
    /// Dialogue table; every other value reads the DialogueSpecial row whose level column equals it.
    /// Order (the database must match): None 0, Boss 1, Protect 2, Defense 3, Wake 4, Chest 5,
    /// Attribute 6, ProtectTalk 7, DefenseTalk 8.
    /// </summary>
    public enum NpcType
    {
        None = 0,
        Boss = 1,
        Protect = 2,
        Defense = 3,
        Wake = 4,
        Chest = 5,
        Attribute = 6,
        ProtectTalk = 7,
        DefenseTalk = 8,
    }

    /// <summary>
    /// Random task kind; the number indexes TaskPanel's award tables. Max means no task, and is
    /// what mini_task_type holds then.
    /// </summary>
    public enum TaskType
    {
        Level = 0,
        Monster = 1,
        BossOne = 2,
        Max = 3,
    }

    /// <summary>
    /// Effect of a skill, from the Type column of the Skill tables (0 to 8 in this order): NORMAL
    /// damage, STUN damage and stun, HEALTH heal; the rest are passives: DEF01 flat defence, DEF02
    /// damage reduction, ATT flat attack, ATTSPEED attack speed, HP flat max life, CRITAL critical
    /// hits.
    /// </summary>
    public enum SkillType
    {
        NORMAL = 0,
        STUN = 1,
        HEALTH = 2,
        DEF01 = 3,
        DEF02 = 4,
        ATT = 5,
        ATTSPEED = 6,
        HP = 7,
        CRITAL = 8,
    }

    /// <summary>
    /// How a skill's number reads, from the SkillNumType columns: a plain value or a percentage.
    /// </summary>
    public enum NumType
    {
        Value = 0,
        Percent = 1,
    }

    /// <summary>
    /// Stat a bonus raises. The number is saved with attribute-shop purchases and used by the pet
    /// table's SkillType column: 1 attack, 2 defence, 3 life.
    /// </summary>
    public enum Addition
    {
        NULL = 0,
        Attack = 1,
        Defense = 2,
        Life = 3,
        Skill = 4,
        AttSpeed = 5,
    }

    /// <summary>
    /// How a battle is fought: by the heroes on their own or under the player's control.
    /// </summary>
    public enum BattleMode
    {
        Auto = 0,
        Manual = 1,
    }

    /// <summary>
    /// Two lines of a purchase prompt: the amount given and the question shown.
    /// </summary>
    public class ItemList
    {
        public string amount;
        public string des;
    }

    /// <summary>
    /// One purchase order waiting for the platform to confirm it, kept by CheckOrderClass.
    /// count is the number of failed checks; hasSendMessage marks a check in flight. An empty
    /// propid means "no such order".
    /// </summary>
    public class paystrInfo
    {
        public string orderid = string.Empty;
        public string propid = string.Empty;
        public int count;
        public bool hasSendMessage;
    }
}
