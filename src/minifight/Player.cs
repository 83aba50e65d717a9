/*
 * Drives one hero of a three-hero party in a side-scrolling level. Awake and Start wire up the
 * animator, the heal glow, an optional shield and a head HP bar. Update then walks the hero right
 * while GameManager.canMove holds, and once canBattle is set it ticks the attack timers and fires
 * the first skill's trigger. Load copies a hero's saved level, HP and skill levels, and
 * RefreshAttribute rebuilds max HP, attack, defense and cooldown from base stats, equipment,
 * passive skills, the pet, shop purchases and awakening. Damage arrives through LoseHp and healing
 * through RecoverHp, while trigger contacts handle monsters, doors, chests, pickups and talk
 * zones, and the placement methods line heroes 1 to 3 up in formation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace minifight
{
    /// <summary>
    /// The placement, door and death logic reads GameManager playerlist entries 0, 1 and 2 as
    /// heroes 1, 2 and 3 in formation order. Hero 1 leads, hero 2 takes the front slot only when
    /// playerlist[0] is dead, and hero 3 takes it only when both earlier heroes are dead or hero 2
    /// is inactive.
    /// </summary>
    public class Player : MonoBehaviour
    {
        // 角色存档信息
        private HeroInfo heroinfo;
        // 角色属性
        public Attribute attribute;
        // 角色头像
        public hpslider hpui;
        // 角色速度
        public float speed = 10;
        // 角色动画组件
        public Animator animator;
        // 角色是否开战 开战后初始化几个参数
        public bool battleBegin = false;
        /// <summary>
        /// Cleared by BeDamaged while a knock-back runs and set again when moveBack finishes or by
        /// ResetPlayerState. Update will not attack while it is false, and GoToFrontProcess waits
        /// for it before moving.
        /// </summary>
        public bool canAttack = true;
        /// <summary>
        /// Set when an attack trigger fires and cleared once attackCountingSelf reaches 0.8
        /// seconds, so attack triggers come at most once per 0.8 seconds even when attcd is
        /// shorter.
        /// </summary>
        bool isAttacking = false;

        /// <summary>
        /// True only while GoToFrontProcess is moving the hero. Update returns early and BeDamaged
        /// starts no knock-back during that time.
        /// </summary>
        bool goFront;
        /// <summary>
        /// Target position for GoToFrontProcess, filled in by GotoFront.
        /// </summary>
        Vector3 front;
        /// <summary>
        /// wing, air and weaponAwake are shown and weaponNormal hidden once the hero is awakened,
        /// by RefreshAttribute or AwakeUI.
        /// </summary>
        public GameObject wing;
        public GameObject weaponNormal;
        public GameObject weaponAwake;
        public GameObject air;
        public Coroutine goFrontCor;
        public Coroutine goBackCor;
        /// <summary>
        /// Seconds counted against attribute.attcd. Within this class it is only raised, apart from
        /// being set to 50 when a battle begins.
        /// </summary>
        public float attackCounting;
        /// <summary>
        /// Seconds since the last attack trigger, used for the 0.8-second isAttacking window.
        /// </summary>
        public float attackCountingSelf;
        /// <summary>
        /// Seconds since the last knock-back. BeDamaged needs more than 3 before it can start
        /// another one.
        /// </summary>
        public float beAttackedCountingSelf;
        /// <summary>
        /// While set, LoseHp removes 80 percent of the damage left after defense. ItemWudi sets it
        /// and ClearWudi clears it.
        /// </summary>
        bool wudi;
        /// <summary>
        /// The child named "recovery", toggled by showRecover.
        /// </summary>
        GameObject recover;

        //初始化执行
        void Awake()
        {
            // 初始化动画
            animator = GetComponent<Animator>();
            // 添加过场动画接收器
            animator.gameObject.AddComponent<eventRecieve>();
            // 升级回血光效
            recover = transform.FindChild("recovery").gameObject;
            // 初始化保护罩
            if (hasProtect)
            {
                // The shield child is looked up here only when hasProtect is set. Otherwise
                // ClearWudi finds it the first time it runs.
                protect = transform.FindChild("Protect").gameObject;
                protect.SetActive(false);
            }
        }

        /// <summary>
        /// Creates the head HP bar on the child "head". Update and LoseHp dereference hpui, so they
        /// depend on this having run.
        /// </summary>
        void Start()
        {
            // 初始化头像
            hpui = UIManager.GetInstance().InitHp(transform.FindChild("head"));
        }

        void OnEnable()
        {
            // Runs on every re-enable, for example after DieAni deactivated the hero and
            // ResetPosition turned it back on, so the animator is put back into its battle-ready
            // state.
            animator.SetBool("canBattle", true);
        }

        // Update is called once per frame
        void Update()
        {
            // 进门和去前排时不移动和战斗
            if (goFront || (GuidePanel.GetInstance().transform.gameObject.activeSelf && animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")))
            {
                return;
            }
            // Walking is skipped on Defense levels. Only the Idle and Run states move, so attack,
            // hit and death animations are never slid along.
            if (GameManager.GetInstance().canMove && GameManager.GetInstance().levelType!=LevelType.Defense)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName("Idle")||info.IsName("Run"))
                {
                    animator.SetBool("Run", true);
                    // The hero faces +x first, and then moves along world right at speed units per
                    // second.
                    transform.LookAt(transform.position + new Vector3(1f, 0f, 0f));
                    transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
                }
            }
            if (GameManager.GetInstance().canBattle)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                // On the first battle frame the attack timer is set to 50. With, say, attcd 1.2
                // the first attack fires at once, for any attcd below 50.
                if (!battleBegin)
                {
                    battleBegin = true;
                    attackCounting = 50f;
                }
                if (info.IsName("Run"))
                {
                    animator.SetBool("Run", false);
                }
                // The bar shows the hp fraction, for example 30 of 120 gives 0.25. The float cast
                // keeps the division from being integer and rounding down to 0.
                hpui.Refresh((float)attribute.hp/attribute.maxhp);
                attackCounting += Time.deltaTime;
                attackCountingSelf += Time.deltaTime;
                beAttackedCountingSelf += Time.deltaTime;
                // After 0.8 seconds since the last trigger, a new attack may start.
                if (attackCountingSelf >= 0.8f)
                {
                    isAttacking = false;
                }
                // An attack needs the cooldown elapsed, no knock-back in progress and no attack
                // started in the last 0.8 seconds.
                if (attackCounting >= attribute.attcd && canAttack && !isAttacking)
                {
                    PlayAttack();
                    // The attack window restarts here. attackCounting is not reset, so only the
                    // 0.8-second window spaces later attacks once the cooldown has passed.
                    attackCountingSelf = 0f;
                    isAttacking = true;
                }
            }
        }

        public void Reset()
        {
            // Faces the hero toward +x, the same facing Update and the door walk use.
            transform.LookAt(transform.position + new Vector3(1f, 0f, 0f));
        }

        public void RefreshHp()
        {
            // Sets the bar to full without reading hp.
            hpui.Refresh(1f);
        }
        /// <summary>
        /// Makes the next canBattle frame re-arm attackCounting at 50 and drops any queued
        /// normal-attack or skill trigger so it cannot play after the fight. Requires skilllist to
        /// hold at least two entries.
        /// </summary>
        public void ResetPlayerState()
        {
            battleBegin = false;
            animator.ResetTrigger(attribute.skilllist[0].anim);
            animator.ResetTrigger(attribute.skilllist[1].anim);
            isAttacking = false;
            canAttack = true;
        }

        /// <summary>
        /// Formation for the awakening scene. isAwake makes GetOffset return the pet's x minus 0.6.
        /// With the pet at x 10, hero 2 lands at (-1.5,0,-1)+(9.4,0,0) = (7.9,0,-1), which is 2.1
        /// units behind the pet. Does nothing before Load has set heroinfo.
        /// </summary>
        public void AwakePosition()
        {
            if(heroinfo==null)
            {
                return;
            }
            switch (heroinfo.id)
            {
                case 1:
                    // Hero 1 always takes the front slot.
                    BeTheFront(0, LevelType.Defense,true);
                    break;
                case 2:
                    // Hero 2 stands left and behind at z -1 while hero 1 lives, and otherwise
                    // takes the front.
                    if (GameManager.GetInstance().playerlist[0].attribute.hp > 0)
                    {
                        transform.position = new Vector3(-1.5f, 0f, -1f) + GetOffset(0, LevelType.Defense,true);
                    }
                    else
                    {
                        BeTheFront(0, LevelType.Defense,true);
                    }
                    break;
                case 3:
                    // Hero 3 takes the front only when heroes 1 and 2 are both dead, and otherwise
                    // stands left and behind at z 1.
                    if (GameManager.GetInstance().playerlist[0].attribute.hp <= 0 && GameManager.GetInstance().playerlist[1].attribute.hp <= 0)
                    {
                        BeTheFront(0, LevelType.Defense,true);
                    }
                    else
                    {
                        transform.position = new Vector3(-1.5f, 0f, 1f) + GetOffset(0, LevelType.Defense,true);
                    }
                    break;
            }
        }
        /// <summary>
        /// Places a living hero for the next floor or after a revive. Dead or unloaded heroes are
        /// left untouched, apart from the log line.
        /// </summary>
        public void ResetPosition(int monsterCount, LevelType levelType, bool isRelieve = false)
        {
            if (heroinfo == null || attribute.HP <= 0)
            {
                Debug.Log(attribute.HP);
                return;
            }
            battleBegin = false;
            // Undoes the 0.3 scale from DieAni, reactivates the object, stops the run animation
            // and ends any door walk, knock-back or go-front coroutine still running.
            transform.localScale = Vector3.one;
            gameObject.SetActive(true);
            animator.SetBool("Run",false);
            StopAllCoroutines();
            if (isRelieve)
            {
                // A revived party is placed relative to the pet, where it fell: hero 1 at 0.6 units
                // behind it, with z from the pet choice, and heroes 2 and 3 at 2.1 units behind,
                // on either side.
                float offsetx = GameManager.GetInstance().pet.transform.position.x;
                switch (heroinfo.id)
                {
                    case 1:
                        // The saved pet choice picks the z lane: -1 (no pet) gives 0, 1 gives 0.1
                        // and any other value gives -0.5. BeTheFront and PlayDie use the same
                        // mapping.
                        if (PlayerPrefs.GetInt("mini_pet", -1) == -1)
                        {
                            transform.position = new Vector3(offsetx - 0.6f, 0f, 0f);
                        }
                        else if (PlayerPrefs.GetInt("mini_pet", -1) == 1)
                        {
                            transform.position = new Vector3(offsetx - 0.6f, 0f, 0.1f);
                        }else
                        {
                            transform.position = new Vector3(offsetx - 0.6f, 0f, -0.5f);
                        }
                        break;
                    case 2:
                        transform.position = new Vector3(offsetx - 2.1f, 0f, -1f);
                        break;
                    case 3:
                        transform.position = new Vector3(offsetx - 2.1f, 0f, 1f);
                        break;
                }
            }
            else
            {
                // A 90-degree yaw faces the hero along +x.
                transform.eulerAngles = new Vector3(0f, 90f, 0f);
                switch (heroinfo.id)
                {
                    case 1:
                        // Same formation rules as AwakePosition, but the offset comes from saved
                        // level progress through GetOffset.
                        BeTheFront(monsterCount, levelType,false);
                        break;
                    case 2:
                        if (GameManager.GetInstance().playerlist[0].attribute.hp > 0)
                        {
                            transform.position = new Vector3(-1.5f, 0f, -1f) + GetOffset(monsterCount, levelType,false);
                        }
                        else
                        {
                            BeTheFront(monsterCount, levelType,false);
                        }
                        break;
                    case 3:
                        if (GameManager.GetInstance().playerlist[0].attribute.hp <= 0 && GameManager.GetInstance().playerlist[1].attribute.hp <= 0)
                        {
                            BeTheFront(monsterCount, levelType,false);
                        }
                        else
                        {
                            transform.position = new Vector3(-1.5f, 0f, 1f) + GetOffset(monsterCount, levelType,false);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Puts the hero in the front slot. z comes from the pet choice (1 gives 0.1, -1 gives 0,
        /// anything else -0.5) and x from GetOffset.
        /// </summary>
        void BeTheFront(int monsterCount, LevelType levelType,bool isAwake=false)
        {
            if(PlayerPrefs.GetInt("mini_pet", -1) == 1)
            {
                transform.position = new Vector3(0f, 0f, 0.1f) + GetOffset(monsterCount, levelType,isAwake);
            }
            else if(PlayerPrefs.GetInt("mini_pet", -1) == -1)
            {
                transform.position = Vector3.zero + GetOffset(monsterCount, levelType,isAwake);
            }else
            {
                transform.position = new Vector3(0f, 0f, -0.5f) + GetOffset(monsterCount, levelType,isAwake);
            }
        }
        /// <summary>
        /// Returns the x offset at which the formation starts. The isAwake case wins first. On a
        /// Defense level the answer is a fixed 10, chosen from GameManager's own levelType rather
        /// than the parameter.
        /// </summary>
        Vector3 GetOffset(int monsterCount,LevelType levelType,bool isAwake=false)
        {
            if (isAwake)
            {
                return new Vector3(GameManager.GetInstance().pet.transform.position.x-0.6f, 0f, 0f);
            }
            if(GameManager.GetInstance().levelType == LevelType.Defense)
            {
                return new Vector3(10f, 0f, 0f);
            }
            // Normal levels read mini_monsterStartIndex and spread 82 units over the monsters.
            // Index 0 gives 0, an index above monsterCount gives 82, and otherwise index times
            // 82/monsterCount, so index 3 of 6 gives 41. A positive index with monsterCount 0
            // takes the 82 branch, so the division is never reached with 0.
            if (levelType == LevelType.Normal)
            {
                if (PlayerPrefs.GetInt("mini_monsterStartIndex", 0) == 0)
                {
                    return Vector3.zero;
                }
                else if (PlayerPrefs.GetInt("mini_monsterStartIndex", 0) > monsterCount)
                {
                    return new Vector3(82f, 0f, 0f);
                }
                return PlayerPrefs.GetInt("mini_monsterStartIndex", 0) * new Vector3(82f / monsterCount, 0f, 0f);
            }
            else
            {
                // Other level types use mini_monsterStartIndexSpecial and a span of 84 units, with
                // the same three cases.
                if (PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) == 0)
                {
                    return Vector3.zero;
                }
                else if (PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) > monsterCount)
                {
                    return new Vector3(84f, 0f, 0f);
                }
                return PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) * new Vector3(84f / monsterCount, 0f, 0f);
            }
        }
        public void showRecover(bool b)
        {
            // The glow is toggled only while the hero is active.
            if(this.gameObject.activeSelf)
            {
                recover.SetActive(b);
            }
        }


        // 加载角色存档信息
        public void Load(int id)
        {
            // Both the static hero data and the save entry must exist. If either is null,
            // attribute keeps whatever it held before.
            heroinfo = GameManager.GetInstance().localdata.GetHeroInfo(id);
            HeroSave hero = GameManager.GetInstance().savedata.GetHeroSave(id);
            if (hero != null && heroinfo != null)
            {
                attribute.id = id;
                attribute.hp = hero.hp;
                // Both lists are rebuilt so their indexes match heroinfo.skilllist. Missing saved
                // levels are padded with 0, so 3 skills with 2 saved levels give [l0, l1, 0].
                // RefreshAttribute, attack, ReduseDamage and CritalDamage all index skilllvlist by
                // that position.
                attribute.skilllist.Clear();//清空技能列表
                attribute.skilllvlist.Clear();//清空技能等级列表
                for (int i = 0; i < heroinfo.skilllist.Count; i++)
                {
                    SkillInfo skill = GameManager.GetInstance().localdata.GetSkillInfo(heroinfo.skilllist[i]);
                    attribute.skilllist.Add(skill);
                    if (i < hero.skilllvlist.Count)
                    {
                        attribute.skilllvlist.Add(hero.skilllvlist[i]);
                    }
                    else
                    {
                        attribute.skilllvlist.Add(0);
                    }
                }
                attribute.lv = hero.lv;
                attribute.exp = hero.exp;
                // RefreshAttribute sets attcd again from heroinfo and then divides it by the
                // attack-speed bonus.
                attribute.attcd = heroinfo.attcd;
                RefreshAttribute();
                // A hero saved with no HP starts in the dead state.
                if (attribute.hp <= 0)
                {
                    PlayDie();
                }
            }
        }
        // 刷新角色属性
        public void RefreshAttribute()
        {
            // Base stats grow linearly with level. For example hp 20 per level, originalhp 100 and
            // level 3 give maxhp 160. hp itself is never changed here, only its cap.
            attribute.maxhp = heroinfo.hp * attribute.lv + heroinfo.originalhp;
            attribute.att = heroinfo.att * attribute.lv + heroinfo.originalatt;
            attribute.def = heroinfo.def * attribute.lv + heroinfo.originaldef;
            attribute.attcd = heroinfo.attcd;
            attribute.skillAddPer = 0f;
            float addAttSpeedPer = 0;
            int AddAtt = 0;
            float addAttPer = 0;
            int addDef = 0;
            float addDefPer = 0;
            int addLife = 0;
            float addLifePer = 0;
            float addSkillPer = 0;
            // Equipment adds flat attack, defense and life, truncated to int, or a skill
            // percentage. Other addition types are ignored.
            List<EquipSave> equipsavelist = GameManager.GetInstance().savedata.GetEquipListSaveByTarget(heroinfo.id);
            for(int i = 0; i < equipsavelist.Count; i++)
            {
                EquipInfo equip = equipsavelist[i].GetInfo();
                switch (equip.AddType)
                {
                    case Addition.Attack:
                        AddAtt +=(int) equipsavelist[i].GetAddValue();
                        break;
                    case Addition.Defense:
                        addDef += (int)equipsavelist[i].GetAddValue();
                        break;
                    case Addition.Life:
                        addLife += (int)equipsavelist[i].GetAddValue();
                        break;
                    case Addition.Skill:
                        addSkillPer += equipsavelist[i].GetAddValue();
                        break;
                }
            }
            // Passive skills add flat defense, attack or life, or an attack-speed percentage, at
            // the level stored in skilllvlist. This requires Load to have filled that list first.
            for (int i = 0; i < heroinfo.skilllist.Count; i++)
            {
                SkillInfo skill = GameManager.GetInstance().localdata.GetSkillInfo(heroinfo.skilllist[i]);
                switch (skill.type)
                {
                    case SkillType.DEF01:
                        addDef += (int)skill.GetAttByLV(attribute.skilllvlist[i]);
                        break;
                    case SkillType.ATTSPEED:
                        addAttSpeedPer += skill.GetAttByLV(attribute.skilllvlist[i]);
                        break;
                    case SkillType.ATT:
                        AddAtt += (int)skill.GetAttByLV(attribute.skilllvlist[i]);
                        break;
                    case SkillType.HP:
                        addLife += (int)skill.GetAttByLV(attribute.skilllvlist[i]);
                        break;
                }
            }
            int mini_pet = PlayerPrefs.GetInt("mini_pet", -1);
            if(mini_pet>-1)//如果有萌宠且萌宠为辅助类
            {
                // Pet data is looked up by the saved pet choice plus one. Its skillType is read as
                // an Addition, and its skillNum is added as a percentage of that stat.
                PetInfo pet = GameManager.GetInstance().localdata.GetPetInfo(mini_pet + 1);
                Addition addition = (Addition)pet.skillType;
                if (addition == Addition.Attack)
                {
                    addAttPer += pet.skillNum;
                }
                else if (addition == Addition.Defense)
                {
                    addDefPer += pet.skillNum;
                }
                else if (addition == Addition.Life)
                {
                    addLifePer += pet.skillNum;
                }
                else if (addition == Addition.Skill)
                {
                    addSkillPer += pet.skillNum;
                }
                else if (addition == Addition.AttSpeed)
                {
                    addAttSpeedPer += pet.skillNum;
                }
            }
            // Attack speed shortens the cooldown by division, so attcd 1.5 with +50 percent
            // becomes 1.0.
            attribute.attcd /= (1f + addAttSpeedPer / 100f);
            // Percentage bonuses, which come only from the pet, scale the level-based stats before
            // any flat bonus is added. For example att 100 with +10 percent gives 110, and +15
            // from equipment then gives 125, not 126.
            attribute.att += Mathf.FloorToInt(attribute.att*addAttPer/100f);
            attribute.def += Mathf.FloorToInt(attribute.def * addDefPer / 100f);
            attribute.maxhp += Mathf.FloorToInt(attribute.maxhp * addLifePer / 100f);
            attribute.skillAddPer += addSkillPer;
            attribute.att += AddAtt;
            attribute.def += addDef;
            attribute.maxhp += addLife;
            // Each bought shop upgrade adds its Value once per purchase, so 3 buys at 5 attack add
            // 15.
            AttributeShopSave attributeshopsave = GameManager.GetInstance().savedata.GetAttributeShopSave(heroinfo.id, Addition.Attack);
            if(attributeshopsave!=null&&attributeshopsave.BuyTimes > 0)
            {
                attribute.att += attributeshopsave.BuyTimes * attributeshopsave.GetInfo().Value;
            }
            AttributeShopSave attributeshopsave2 = GameManager.GetInstance().savedata.GetAttributeShopSave(heroinfo.id, Addition.Defense);
            if (attributeshopsave2 != null && attributeshopsave2.BuyTimes > 0)
            {
                attribute.def += attributeshopsave2.BuyTimes * attributeshopsave2.GetInfo().Value;
            }
            AttributeShopSave attributeshopsave3 = GameManager.GetInstance().savedata.GetAttributeShopSave(heroinfo.id, Addition.Life);
            if (attributeshopsave3 != null && attributeshopsave3.BuyTimes > 0)
            {
                attribute.maxhp += attributeshopsave3.BuyTimes * attributeshopsave3.GetInfo().Value;
            }
            bool isawake = false;
            // The awakened flag is read from the save list, which AwakeWing updates before calling
            // this method.
            foreach (HeroSave hero in GameManager.GetInstance().savedata.herolist)
            {
                if(hero.id == heroinfo.id && hero.awake)
                {
                    isawake = true;
                    break;
                }
            }
            if(isawake)
            {
                // The static hero table is indexed by id minus 1, so hero ids must start at 1 and
                // be contiguous in that list.
                attribute.att += GameManager.GetInstance().localdata.herolist[heroinfo.id - 1].attAwake;
                attribute.def += GameManager.GetInstance().localdata.herolist[heroinfo.id - 1].defAwake;
                attribute.maxhp += GameManager.GetInstance().localdata.herolist[heroinfo.id - 1].hpAwake;
                // The awakened model parts are turned on here, and nothing in this method turns
                // them back off.
                wing.SetActive(true);
                air.SetActive(true);
                weaponNormal.SetActive(false);
                weaponAwake.SetActive(true);
            }
        }
        /// <summary>
        /// Shows the awakened model for a UI scene. The wing animator runs on unscaled time, so it
        /// keeps animating even if the game's time scale is 0. Disabling this component stops
        /// Update from moving or attacking.
        /// </summary>
        public void AwakeUI()
        {
            weaponNormal.SetActive(false);
            weaponAwake.SetActive(true);
            wing.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
            wing.SetActive(true);
            air.SetActive(true);
            this.enabled = false;
        }
        /// <summary>
        /// A living hero gains the awakening HP bonus in current hp, matching the rise in maxhp,
        /// while a dead hero stays at its hp. The save flag is set before RefreshAttribute, because
        /// that method reads it. The result is then written back through UpdateHeroSave and
        /// SavePlayer.
        /// </summary>
        public void AwakeWing()
        {
            if(attribute.hp>0)
            {
                attribute.hp += GameManager.GetInstance().localdata.herolist[heroinfo.id - 1].hpAwake;
            }
            for(int i=0;i< GameManager.GetInstance().savedata.herolist.Count; i++)
            {
                if(GameManager.GetInstance().savedata.herolist[i].id==heroinfo.id)
                {
                    GameManager.GetInstance().savedata.herolist[i].awake = true;
                    break;
                }
            }
            RefreshAttribute();
            UIManager.GetInstance().RefreshPlayer();
            GameManager.GetInstance().savedata.UpdateHeroSave(attribute);
            GameManager.GetInstance().savedata.SavePlayer();
        }
        // 角色升级
        public void UpdateLv()
        {
            // The level rises before the stats are recomputed, and attribute.Reset runs on the new
            // values.
            attribute.lv++;
            RefreshAttribute();
            attribute.Reset();
        }

        /// <summary>
        /// Lines the hero up on the lane z -0.2, moving back while z is above it and forward while
        /// below. It then hands off to the next party member through GoNext and keeps walking right
        /// until its coroutines are stopped, for example by ResetPosition.
        /// </summary>
        IEnumerator GoInDoor()
        {
            animator.SetBool("Run", true);
            while (transform.position.z > -0.2)
            {
                transform.Translate(Vector3.back * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1f, 0f, 0f));
                yield return new WaitForFixedUpdate();
            }
            while (transform.position.z < -0.2)
            {
                transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1f, 0f, 0f));
                yield return new WaitForFixedUpdate();
            }
            StartCoroutine(GoNext());
            while (true)
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
                transform.LookAt(transform.position + new Vector3(1f, 0f, 0f));
                yield return new WaitForFixedUpdate();
            }
        }
        public void GoInDoorFun()
        {
            StartCoroutine(GoInDoor());
        }
        /// <summary>
        /// Chains the door entry down the party. Each entering hero starts the next active, living
        /// hero, then the pet if one is chosen, then the villager on Protect levels. Hero 1 always
        /// waits 0.5 seconds first. Hero 2 and hero 3 wait 0.5 seconds before a hero or the
        /// villager and 1 second before the pet.
        /// </summary>
        IEnumerator GoNext()
        {
            switch (heroinfo.id)
            {
                case 1:
                    yield return new WaitForSeconds(0.5f);
                    if(GameManager.GetInstance().playerlist[1].gameObject.activeSelf&& GameManager.GetInstance().playerlist[1].attribute.hp>0)
                    {
                        GameManager.GetInstance().playerlist[1].GoInDoorFun();
                    }
                    else if(GameManager.GetInstance().playerlist[2].gameObject.activeSelf && GameManager.GetInstance().playerlist[2].attribute.hp > 0)
                    {
                        GameManager.GetInstance().playerlist[2].GoInDoorFun();
                    }
                    else if(PlayerPrefs.GetInt("mini_pet",-1) != -1)
                    {
                        GameManager.GetInstance().pet.GoInDoorFun();
                    }
                    else if (GameManager.GetInstance().levelType == LevelType.Protect)
                    {
                        GameManager.GetInstance().villager.GoInDoorFun();
                    }
                    break;
                case 2:
                    if(GameManager.GetInstance().playerlist[2].gameObject.activeSelf&& GameManager.GetInstance().playerlist[2].attribute.hp > 0)
                    {
                        yield return new WaitForSeconds(0.5f);
                        GameManager.GetInstance().playerlist[2].GoInDoorFun();
                    }
                    else if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                    {
                        yield return new WaitForSeconds(1f);
                        GameManager.GetInstance().pet.GoInDoorFun();
                    }
                    else if (GameManager.GetInstance().levelType == LevelType.Protect)
                    {
                        yield return new WaitForSeconds(0.5f);
                        GameManager.GetInstance().villager.GoInDoorFun();
                    }
                    break;
                case 3:
                    if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                    {
                        yield return new WaitForSeconds(1f);
                        GameManager.GetInstance().pet.GoInDoorFun();
                    }
                    else if (GameManager.GetInstance().levelType == LevelType.Protect)
                    {
                        yield return new WaitForSeconds(0.5f);
                        GameManager.GetInstance().villager.GoInDoorFun();
                    }
                    break;
            }
        }
        private void OnTriggerEnter(Collider c)
        {
            // Contacts are ignored while movement is stopped, which includes every contact after a
            // stop trigger has set canMove to false.
            if(!GameManager.GetInstance().canMove)
            {
                return;
            }
            if (c.CompareTag("Monster"))
            {
                // Disabling the monster's collider stops the other heroes from starting the same
                // battle again as they walk into it.
                Battle.GetInstance().StartBattle(c.GetComponent<Monster>());
                c.GetComponent<Collider>().enabled = false;
            }
            else if (c.CompareTag("Door"))
            {
                // Each hero that touches the door while canMove holds calls ClearLevel and
                // GuidePause. Only the current front hero starts the walk, and the rest follow
                // through GoNext.
                GameManager.GetInstance().ClearLevel();
                GameManager.GetInstance().GuidePause();
                switch (heroinfo.id)
                {
                    case 1:
                        GoInDoorFun();
                        break;
                    case 2:
                        if (GameManager.GetInstance().playerlist[0].attribute.hp <= 0)
                        {
                            GoInDoorFun();
                        }
                        break;
                    case 3:
                        if (GameManager.GetInstance().playerlist[0].attribute.hp <= 0)
                        {
                            // Hero 3 walks first only when hero 1 is dead and hero 2 is either
                            // inactive or dead.
                            if (!GameManager.GetInstance().playerlist[1].gameObject.activeSelf ||
                                (GameManager.GetInstance().playerlist[1].gameObject.activeSelf && GameManager.GetInstance().playerlist[1].attribute.hp <= 0))
                            {
                                GoInDoorFun();
                            }
                        }
                        break;
                }
            }
            else if (c.CompareTag("stop"))
            {
                // Stops movement for the whole party, and for the pet when one is chosen, by
                // clearing canMove and every Run flag.
                GameManager.GetInstance().canMove = false;
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                    }
                }
                if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                {
                    GameManager.GetInstance().pet.animator.SetBool("Run", false);
                }
            }
            else if (c.CompareTag("Box"))
            {
                AudioManager.Instance.PlayEffectMusic("chest");
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                    }
                    if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                    {
                        GameManager.GetInstance().pet.animator.SetBool("Run", false);
                    }
                }
                // The pet check sits inside the hero loop, so it runs once per hero. Setting the
                // same flag again has no further effect.
                GameManager.GetInstance().GetBox(c.GetComponent<Box>());
            }
            else if (c.CompareTag("MysteryBox"))
            {
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                    }
                    if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                    {
                        GameManager.GetInstance().pet.animator.SetBool("Run", false);
                    }
                }
                GameManager.GetInstance().GetMysteryBox(c.GetComponent<Box>());
            }
            else if(c.CompareTag("SpecialBox"))
            {
                AudioManager.Instance.PlayEffectMusic("chest");
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                    }
                    if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                    {
                        GameManager.GetInstance().pet.animator.SetBool("Run", false);
                    }
                }
                GameManager.GetInstance().GetSpecialBox(c.GetComponent<Box>());
            }
            else if (c.CompareTag("Coin"))
            {
                AudioManager.Instance.PlayEffectMusic("getItem");
                // Destroy takes effect at the end of the frame, so the collider can still be
                // reached and disabled afterwards, which ends further contacts with this pickup.
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", null, c.transform.position.x, c.transform.position.y, c.transform.position.z);
                Destroy(c.gameObject);
                GameManager.GetInstance().savedata.AddCoin(1, true);
                c.GetComponent<Collider>().enabled = false;
            }
            else if (c.CompareTag("gold"))
            {
                AudioManager.Instance.PlayEffectMusic("getItem");
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", null, c.transform.position.x, c.transform.position.y, c.transform.position.z);
                Destroy(c.gameObject);
                // Each gold pickup is worth the next floor's gold divided by three times its
                // monster count plus four. For example 280 gold and 12 monsters give 280/40 = 7.
                GameManager.GetInstance().savedata.AddGold(GameManager.GetInstance().nextfloor.gold/(GameManager.GetInstance().nextfloor.GetMonsterCountAll()*3+4), true, false, true);
                c.GetComponent<Collider>().enabled = false;
            }
            else if (c.CompareTag("HpBig"))
            {
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", null, c.transform.position.x, c.transform.position.y, c.transform.position.z);
                Destroy(c.gameObject);
                // Heals 20 percent of max HP on every active, living hero, through the percentage
                // path of RecoverHp.
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                    {
                        GameManager.GetInstance().playerlist[i].RecoverHp(0,20);
                    }
                }
                c.GetComponent<Collider>().enabled = false;
            }
            else if (c.CompareTag("Bomb"))
            {
                AudioManager.Instance.PlayEffectMusic("getItem");
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", c.transform, 0f, 0f, 0f);
                Destroy(c.gameObject);
                c.GetComponent<Collider>().enabled = false;
                // With itempay set, the scroll is added by index and a notice is shown, and
                // PlayerPrefs is flushed to disk right away. Otherwise the item is added by its
                // ItemType.
                if (GameManager.GetInstance().itempay)
                {
                    GameManager.GetInstance().savedata.EatItem(0);
                    NoticePanel.GetInstance().Refresh("恭喜", "获得了1张炎爆术卷轴！");
                    PlayerPrefs.Save();
                }
                else
                {
                    GameManager.GetInstance().savedata.EatItem(ItemType.Bomb);
                }
            }
            else if (c.CompareTag("FreezeBomb"))
            {
                AudioManager.Instance.PlayEffectMusic("getItem");
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", null, c.transform.position.x, c.transform.position.y, c.transform.position.z);
                Destroy(c.gameObject);
                c.GetComponent<Collider>().enabled = false;
                if (GameManager.GetInstance().itempay)
                {
                    // Same itempay split as the bomb, using index 1.
                    GameManager.GetInstance().savedata.EatItem(1);
                    NoticePanel.GetInstance().Refresh("恭喜", "获得了1张眩晕术卷轴！");
                    PlayerPrefs.Save();
                }
                else
                {
                    GameManager.GetInstance().savedata.EatItem(ItemType.FreezeBomb);
                }
            }
            else if (c.CompareTag("Protect"))
            {
                AudioManager.Instance.PlayEffectMusic("getItem");
                GameManager.GetInstance().itemlist.Remove(c.gameObject);
                Battle.GetInstance().InitFx("pick01", null, c.transform.position.x, c.transform.position.y, c.transform.position.z);
                Destroy(c.gameObject);
                c.GetComponent<Collider>().enabled = false;
                if (GameManager.GetInstance().itempay)
                {
                    // Same itempay split as the bomb, using index 2.
                    GameManager.GetInstance().savedata.EatItem(2);
                    NoticePanel.GetInstance().Refresh("恭喜", "获得了1张圣盾术卷轴！");
                    PlayerPrefs.Save();
                }
                else
                {
                    GameManager.GetInstance().savedata.EatItem(ItemType.Protect);
                }
            }
            else if (c.CompareTag("talk"))
            {
                // Starts the boss fight, whose talk panel depends on the level type. Level types
                // other than the three listed start no talk.
                GameManager.GetInstance().bossFight = true;
                AudioManager.Instance.PlayBossMusic();
                c.GetComponent<Collider>().enabled = false;
                Destroy(c.gameObject);
                switch (GameManager.GetInstance().levelType)
                {
                    case LevelType.Normal:
                        UIManager.GetInstance().StartTalk(NpcType.Boss);
                        break;
                    case LevelType.Protect:
                        UIManager.GetInstance().StartTalk(NpcType.ProtectTalk);
                        break;
                    case LevelType.Defense:
                        UIManager.GetInstance().StartTalk(NpcType.DefenseTalk);
                        break;
                }
            }
            else if (c.CompareTag("specialTalk"))
            {
                c.GetComponent<Collider>().enabled = false;
                Destroy(c.gameObject);
                // The talk uses the NPC type that GameManager currently holds, and any active
                // villager stops waving.
                UIManager.GetInstance().StartTalk(GameManager.GetInstance().npcType);
                if(GameManager.GetInstance().villager.gameObject.activeSelf)
                {
                    GameManager.GetInstance().villager.StopWaveHand();
                }
                if (GameManager.GetInstance().villager2.gameObject.activeSelf)
                {
                    GameManager.GetInstance().villager2.StopWaveHand();
                }
                if (GameManager.GetInstance().villager3.gameObject.activeSelf)
                {
                    GameManager.GetInstance().villager3.StopWaveHand();
                }
            }
        }
        public void PlayJump()
        {
            animator.Play("Jump");
            // Clearing battleBegin makes the next battle re-arm the attack timer.
            battleBegin = false;
        }
        public void PlayWin()
        {
            animator.SetTrigger("Victory");
        }
        public Tween tween;
        void DieAni()
        {
            // Shrinks the hero to 0.3 scale over one second. On completion it deactivates the
            // object only if hp is still 0 or below, so a hero healed during the shrink stays
            // active. ResetPosition restores the scale.
            tween = transform.DOScale(0.3f, 1f).SetEase(Ease.InCubic).OnComplete(delegate ()
            {
                tween = null;
                if (attribute.hp <= 0)
                {
                    this.gameObject.SetActive(false);
                }
            });
        }
        // 播放死亡动画
        public void PlayDie()
        {
            // The call is skipped only for a hero that is alive while a shrink is already running.
            // A dead hero always continues.
            if (attribute.hp > 0 && tween != null)
                return;
            StopAllCoroutines();
            // Ends the shield, starts the shrink and drops any queued attack or skill trigger
            // before the death animation plays.
            ClearWudi();
            DieAni();
            UIManager.GetInstance().RefreshPlayerSkill();
            animator.speed = 1f;
            animator.ResetTrigger(attribute.skilllist[0].anim);
            animator.ResetTrigger(attribute.skilllist[1].anim);
            animator.SetTrigger("Upset");
            if (heroinfo.id == 1)
            {
                // When hero 1 dies, the first active, living hero among playerlist 1 and 2 walks
                // to the front at hero 1's z.
                for (int i = 1; i < 3; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                    {
                        GameManager.GetInstance().playerlist[i].GotoFront(transform.position.z);
                        break;
                    }
                }
            }
            else if (heroinfo.id == 2)
            {
                // When hero 2 dies, hero 3 moves up only if hero 1 is also dead. Its z comes from
                // the pet choice. A dying hero 3 hands nothing over.
                if(GameManager.GetInstance().playerlist[0].attribute.hp <= 0 &&
                    GameManager.GetInstance().playerlist[2].gameObject.activeSelf&& GameManager.GetInstance().playerlist[2].attribute.hp > 0)
                {
                    if (PlayerPrefs.GetInt("mini_pet", -1) == 1)
                    {
                        GameManager.GetInstance().playerlist[2].GotoFront(0.1f);
                    }
                    else if (PlayerPrefs.GetInt("mini_pet", -1) == -1)
                    {
                        GameManager.GetInstance().playerlist[2].GotoFront(0f);
                    }else
                    {
                        GameManager.GetInstance().playerlist[2].GotoFront(-0.5f);
                    }
                }
            }
        }

        public void PlayAttack()
        {
            // No attack starts while the death animation is playing.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Upset"))
            {
                animator.SetTrigger(attribute.skilllist[0].anim);
            }
        }

        public bool PlaySkill()
        {
            // The skill is used only during a battle by a living hero. The caller learns from the
            // return value whether it fired.
            if(GameManager.GetInstance().canBattle && attribute.hp > 0)
            {
                SkillInfo skill = attribute.skilllist[1];
                if (skill.type == SkillType.HEALTH)
                {
                    // Healing skills show their effect 0.1 above the caster at once. The heal
                    // itself is applied later, through attack(2).
                    Battle.GetInstance().InitFx(skill.fx, null, transform.position.x, transform.position.y + 0.1f, transform.position.z);
                }
                UIManager.GetInstance().InitSkill(heroinfo.id);
                animator.SetTrigger(attribute.skilllist[1].anim);
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Shows the heal popup, sound and glow. It reads the shared heal field when it runs, not
        /// when it was scheduled.
        /// </summary>
        void RecoverHpDelay()
        {
            AudioManager.Instance.PlayEffectMusic("recover");
            Vector3 pos = transform.position + Vector3.up * UnityEngine.Random.Range(1.6f, 2.1f);
            UIManager.GetInstance().InitHealth(heal,pos);
            Battle.GetInstance().InitFx("recovery", transform);
        }
        // 受到治疗 att为回血量　percent为回血百分比回血量＝att＋percent*maxhp　
        private int heal = 0;
        /// <summary>
        /// Heals a flat amount when att is nonzero, and otherwise a percentage of maxhp, so percent
        /// 20 with maxhp 150 heals 30. The heal is capped at the missing HP, so hp 140 of 150 gains
        /// only 10 more.
        /// </summary>
        public void RecoverHp(int att, float percent = 0, bool isSkill = false)
        {
            if (att == 0)
            {
                heal = (int)(percent * attribute.maxhp / 100f);
            }
            else
            {
                heal = att;
            }
            if (attribute.hp + heal > attribute.maxhp)
            {
                heal = attribute.maxhp - attribute.hp;
            }

            attribute.hp += heal;
            UIManager.GetInstance().RefreshPlayer();
            if (isSkill)
            {
                // Skill heals show their effect half a second later. Any pending delay is dropped
                // if CancelInvoke runs on this component, as ItemWudi and ClearWudi do.
                Invoke("RecoverHpDelay", 0.5f);
            }
            else
            {
                RecoverHpDelay();
            }
        }

        void BeDamaged()
        {
            // A knock-back needs normal time scale, at least 3 seconds since the last one, no
            // go-front move and an ongoing battle. It then passes a one-in-five roll, because
            // Random.Range with ints excludes 5 and so picks 0 to 4.
            if (Time.timeScale==1f && beAttackedCountingSelf > 3f && !goFront && GameManager.GetInstance().canBattle &&UnityEngine.Random.Range(0, 5)==0)
            {
                beAttackedCountingSelf = 0f;
                animator.ResetTrigger(attribute.skilllist[0].anim);
                animator.SetTrigger("beDamaged");
                canAttack = false;
                // The knock-back starts from the current x and ends back at that same x.
                goBackCor= StartCoroutine(moveBack(transform.position.x));
            }
        }

        /// <summary>
        /// Slides the hero left at 4 units per second until it is 0.8 behind its start. During the
        /// first 0.6 units it rises at 3 per second, when time scale is 1, and otherwise sinks at 9
        /// per second toward the ground.
        /// </summary>
        IEnumerator moveBack(float targetpos)
        {
            while (transform.position.x > targetpos - 0.8f)
            {
                // In the death state the hero drops to the ground. Once there, all coroutines
                // stop, this one included, and canAttack stays false until ResetPlayerState.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Upset"))
                {
                    if (transform.position.y > Time.deltaTime * 9f)
                    {
                        transform.position += Vector3.down * Time.deltaTime * 9f;
                        yield return new WaitForFixedUpdate();
                    }
                    else
                    {
                        StopAllCoroutines();
                    }
                }
                // While the skill animation plays, the hero drops toward the ground and waits an
                // extra physics step.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(attribute.skilllist[1].anim))
                {
                    if (transform.position.y > Time.deltaTime * 9f)
                    {
                        transform.position += Vector3.down * Time.deltaTime * 9f;
                    }
                    yield return new WaitForFixedUpdate();
                }
                transform.position += Vector3.left * Time.deltaTime * 4f;
                if (transform.position.x > targetpos - 0.6f&&Time.timeScale==1f)
                {
                    transform.position += Vector3.up * Time.deltaTime * 3f;
                }
                else
                {
                    if (transform.position.y > Time.deltaTime * 9f)
                    {
                        transform.position += Vector3.down * Time.deltaTime * 9f;
                    }
                }
                yield return new WaitForFixedUpdate();
            }
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(attribute.skilllist[1].anim))
            {
                yield return new WaitForFixedUpdate();
            }
            // The hero runs back right at 1.5 units per second, pausing while the skill animation
            // plays. It then clears the hit trigger and allows attacking again.
            animator.SetBool("Run", true);
            while (transform.position.x < targetpos)
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName(attribute.skilllist[1].anim))
                {
                    transform.position += Vector3.right * Time.deltaTime * 1.5f;
                }
                yield return new WaitForFixedUpdate();
            }
            animator.ResetTrigger("beDamaged");
            animator.SetBool("Run", false);
            canAttack = true;
        }

        // 受到伤害attr:受到的伤害 fx:受伤特效
        // 计算值=受伤 - 防御 - 减免
        public void LoseHp(int att, string fx,float offsety,Monster monster)
        {
            // The attacking monster's own attack timer restarts at a random 0 to 0.3 seconds.
            if(monster)
            monster.attackCounting = 0f+ UnityEngine.Random.Range(0f,0.3f);

            if (!hpui.gameObject.activeSelf)
            {
                hpui.gameObject.SetActive(true);
            }
            // Damage after defense can be negative when defense is higher. The minimum of 1 below
            // still applies after that.
            int realatt = att - attribute.def;
            // The reduction is rolled on the damage before the shield cut. The knock-back below is
            // tried only when no reduction happened and the skill animation is not playing.
            int reduseAtt = ReduseDamage(realatt);
            if(wudi)
            {
                // The shield removes 80 percent, truncated to int, so 40 becomes 40 - 32 = 8.
                realatt -= (int)(realatt * 0.8f);
            }
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(attribute.skilllist[1].anim)&&reduseAtt==0) { BeDamaged(); }
            realatt -= reduseAtt;
            // Every hit costs at least 1 HP.
            if (realatt < 1)
            {
                realatt = 1;
            }
            Vector3 posfx = transform.position+offsety * Vector3.up;
            Vector3 post = transform.position + Vector3.up * UnityEngine.Random.Range(1.6f, 2.1f);
            Battle.GetInstance().InitFx(fx,null,posfx.x,posfx.y,posfx.z);
            attribute.hp -= realatt;
            // Popup style 2 marks a hit that was reduced, and style 0 a normal hit.
            if (reduseAtt > 0)
            {
                UIManager.GetInstance().InitDamage(realatt, post, 2);
            }else
            {
                UIManager.GetInstance().InitDamage(realatt, post, 0);
            }
            // At 0 HP or below, the bar is hidden, death is played and Battle checks whether the
            // whole party has fallen.
            if (attribute.hp <= 0)
            {
                hpui.gameObject.SetActive(false);
                PlayDie();
                Battle.GetInstance().checkPlayerDead(false);
            }
            UIManager.GetInstance().RefreshPlayer();
        }
        public void GotoFront(float posZ)
        {
            // The front slot is 0.6 units behind the pet's current x, at the z given by the
            // caller.
            front = new Vector3(GameManager.GetInstance().pet.transform.position.x-0.6f, 0f, posZ);
            goFrontCor = StartCoroutine(GoToFrontProcess());
        }
        /// <summary>
        /// Waits 2 seconds and then for any knock-back to end. It then moves 0.1 units per physics
        /// step along a direction fixed at the start, stopping within 1 unit and snapping to the
        /// target.
        /// </summary>
        IEnumerator GoToFrontProcess()
        {
            yield return new WaitForSeconds(2f);
            while (canAttack==false)
            {
                yield return new WaitForFixedUpdate();
            }
            goFront = true;
            animator.SetBool("Run", true);
            Vector3 direction = (front - transform.position).normalized;
            while (Vector3.Distance(front, transform.position) > 1f)
            {
                transform.position += direction * 0.1f;
                yield return new WaitForFixedUpdate();
            }
            transform.position = front;
            animator.SetBool("Run", false);
            goFront = false;
        }

        public float AddSkillPer(float value)
        {
            // Scales a skill value by the skill bonus percentage, so 200 at 25 percent gives 250.
            float ans = value * (1f + attribute.skillAddPer / 100f);
            Debug.Log("AddSkillPer ~ 原始值:" + value + " 加成比:" + attribute.skillAddPer + " 最终值:" + ans);
            return ans;
        }

        void Att1()
        {
            AudioManager.Instance.PlayEffectMusic("player1att");
        }
        void Skill1()
        {
            AudioManager.Instance.PlayEffectMusic("skill1");
        }
        void Att2()
        {
            AudioManager.Instance.PlayEffectMusic("player2att");
        }
        void Recover()
        {
        }
        /// <summary>
        /// animid 1 uses the first skill and animid 2 the second. Nothing happens without a monster
        /// target, and that includes heals.
        /// </summary>
        public void attack(int animid)
        {
            SkillInfo skillinfo = attribute.skilllist[animid - 1];
            // 击中怪物
            Monster monster = Battle.GetInstance().GetMonsterTarget();
            if (monster)
            {
                if (animid == 2)
                {
                    Debug.Log("player:" + heroinfo.name + " skill:" + skillinfo.name + " animid:" + animid + " skill.type:" + skillinfo.type);
                }
                switch (skillinfo.type)
                {
                    case SkillType.NORMAL:
                        float critalPer = 0f;
                        int level1 = attribute.skilllvlist[animid - 1];
                        // Damage is attack times the level's percentage over 100, so att 120 at
                        // 150 gives 180, floored.
                        float attk1 = attribute.att * skillinfo.GetAttByLV(level1) / 100f;
                        if(heroinfo.id==3)
                        {
                            AudioManager.Instance.PlayEffectMusic("player3att");
                        }
                        // The second skill gets the skill bonus but never crits. The normal attack
                        // rolls a crit and passes 1 plus the crit fraction as the multiplier.
                        if (animid == 2)
                        {
                            attk1 = AddSkillPer(attk1);
                            int attack1 = Mathf.FloorToInt(attk1);
                            monster.LoseHp(attack1, skillinfo,level1, 1f + critalPer, this, true, true);
                        }
                        else
                        {
                            critalPer = CritalDamage();
                            int attack1 = Mathf.FloorToInt(attk1);
                            monster.LoseHp(attack1, skillinfo,level1, 1f + critalPer, this, true, false);
                        }
                        break;
                    case SkillType.STUN:
                        int level2 = attribute.skilllvlist[animid - 1];
                        // Stun hits use the same formula with a multiplier of 1 and no crit roll.
                        float attk2 = attribute.att * skillinfo.GetAttByLV(level2) / 100f;
                        if (animid == 2)
                        {
                            attk2= AddSkillPer(attk2);
                        }
                        int attack2 = Mathf.FloorToInt(attk2);
                        monster.LoseHp(attack2, skillinfo, level2, 1f, this, false,false);
                        break;
                    case SkillType.HEALTH:
                        // Every active, living hero is healed by the same amount, with the effect
                        // delayed.
                        for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                        {
                            if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                            {
                                float healValue = attribute.att * skillinfo.GetAttByLV(attribute.skilllvlist[animid - 1]) / 100f;
                                if (animid == 2)
                                {
                                    healValue = AddSkillPer(healValue);
                                }
                                int healAmount = Mathf.FloorToInt(healValue);
                                GameManager.GetInstance().playerlist[i].RecoverHp(healAmount, 0f, true);
                            }
                        }
                        break;
                }
            }
        }

        public void setspeed(float s)
        {
            // Also used by PlayDie, which sets the speed back to 1.
            animator.speed = s;
        }
        /// <summary>
        /// Only the first defensive skill of type DEF02 in the list counts. It reduces the damage
        /// with a 50 percent chance, since 50 of the 100 values from Random.Range(0,100) pass, and
        /// returns 0 otherwise.
        /// </summary>
        int ReduseDamage(int damage)
        {
            for (int i = 0; i < heroinfo.skilllist.Count; i++)
            {
                SkillInfo skill = GameManager.GetInstance().localdata.GetSkillInfo(heroinfo.skilllist[i]);
                if (skill.type == SkillType.DEF02)
                {
                    if (UnityEngine.Random.Range(0, 100)<50)
                    {
                        return (int)skill.GetAvoidByLV(damage, attribute.skilllvlist[i]);
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Uses the same first-match and 50 percent pattern for type CRITAL. The return value is
        /// the extra multiplier fraction that attack adds to 1.
        /// </summary>
        float CritalDamage()
        {
            for (int i = 0; i < heroinfo.skilllist.Count; i++)
            {
                SkillInfo skill = GameManager.GetInstance().localdata.GetSkillInfo(heroinfo.skilllist[i]);
                if (skill.type == SkillType.CRITAL)
                {
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        return skill.GetHardAttByLV(attribute.skilllvlist[i]);
                    }
                    else
                    {
                        return 0f;
                    }
                }
            }
            return 0f;
        }

        GameObject protect;
        /// <summary>
        /// Read in Awake, so it must already be set on the component then for the shield to be
        /// found at startup.
        /// </summary>
        public bool hasProtect;
        /// <summary>
        /// Shows the shield for 30 seconds. CancelInvoke clears every pending Invoke on this
        /// component first, so picking up another shield restarts the timer and also drops any
        /// delayed heal effect.
        /// </summary>
        public void ItemWudi()
        {
            protect.gameObject.SetActive(true);
            wudi = true;
            CancelInvoke();
            Invoke("ClearWudi", 30);
        }

        public void ClearWudi()
        {
            // The shield child is found here if Awake skipped it. PlayDie calls this method on
            // every death.
            if (protect == null)
            {
                protect = transform.FindChild("Protect").gameObject;
            }
            protect.SetActive(false);
            CancelInvoke();
            wudi = false;
        }
    }
}
