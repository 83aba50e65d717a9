/*
 * Runs one enemy through a fight. Init scales its stats from a MonsterInfo record by floor and
 * difficulty, and finds the animator, the head anchor and the health bar. Update walks the monster
 * in during Defense levels, keeps the speech bubble and health displays current, and fires the
 * skill trigger once the attack timers and animator state allow it. LoseHp applies a hit and picks
 * death, stun or knockback; the knockback and stun coroutines share the canAttack, stunFlag and
 * stunTime flags with Update. PlayDie saves kill counters and boss rewards, while die hands out
 * tasks and drops and then shrinks and destroys the object. Start, Update and LoseHp read info and
 * animator, which Init assigns, so Init has to run first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class Monster : MonoBehaviour
    {

        /// <summary>
        /// Gates the whole combat block in Update; die sets it back to false.
        /// </summary>
        public bool canBattle;
        /// <summary>
        /// Walking speed in world units per second, used only while advancing in Defense levels.
        /// </summary>
        private float speed = 4;
        /// <summary>
        /// BeDamaged clears this during knockback and moveBack sets it again on arrival; while it
        /// is false, Defense movement leaves the Run flag alone so moveBack controls it.
        /// </summary>
        public bool canAttack = true;
        /// <summary>
        /// Child monsters get the same floor and difficulty from Init, but with canTalk false, so
        /// only the parent can ever get a speech bubble.
        /// </summary>
        public List<Monster> smalllist = new List<Monster>();
        /// <summary>
        /// Lets the speech bubble keep following the head even when canBattle is false.
        /// </summary>
        public bool talkFlag;
        public void Init(int floor, float hardLevel = 1, bool canTalk = true)
        {
            if (canTalk)
            {
                // Range(0, 100) yields 0 to 99, and 20 of those values are multiples of 5, so
                // about one monster in five gets a bubble; only the reference is stored here, and
                // Update fills and shows it.
                if (UnityEngine.Random.Range(0, 100) % 5 == 0)
                {
                    randomTalk = GameObject.Find("talk").transform.FindChild("randomTalk");
                }
            }
            info = GameManager.GetInstance().localdata.GetMonsterInfo(attribute.id);
            // Hp, att and def share one formula, floored: (per-level stat × floor × lvvalue + base
            // stat) × multiplier. A hardLevel above 1 is the multiplier; otherwise the saved
            // "level_hard" value (default 1) is used. Example: hp 10, floor 3, lvvalue 2,
            // originalhp 50, hardLevel 1 and a saved 1.5 give (60 + 50) × 1.5 = 165 for both hp
            // and maxhp.
            attribute.hp = attribute.maxhp = Mathf.FloorToInt((info.hp * floor * info.lvvalue + info.originalhp) * (hardLevel > 1 ? hardLevel : PlayerPrefs.GetFloat("level_hard", 1)));

            attribute.att = Mathf.FloorToInt((info.att * floor * info.lvvalue + info.originalatt) * (hardLevel > 1 ? hardLevel : PlayerPrefs.GetFloat("level_hard", 1)));

            attribute.def = Mathf.FloorToInt((info.def * floor * info.lvvalue + info.originaldef) * (hardLevel > 1 ? hardLevel : PlayerPrefs.GetFloat("level_hard", 1)));
            // Experience is taken as-is, with no floor or difficulty scaling.
            attribute.exp = info.exp;
            // Init appends here, and the rest of the class reads only skilllist[0] (attack,
            // PlayAttack, BeDamaged).
            attribute.skilllist.Add(GameManager.GetInstance().localdata.GetSkillInfo(info.skill));
            for (int i = 0; i < smalllist.Count; i++)
            {
                smalllist[i].Init(floor, hardLevel, false);
            }
            // The first Animator found below this object drives every animation. RigHeadGizmo is
            // the anchor for the health bar, the speech bubble and the stun effects.
            animator = this.transform.GetComponentInChildren<Animator>();
            headtrans = animator.transform.FindChild("RigHeadGizmo");
            // For an idle state other than "Idle", the animator bool with the same name is
            // switched on; Update later checks that this state name is playing before it allows an
            // attack.
            if (info.idle != "Idle")
            {
                animator.SetBool(info.idle, true);
            }
            animator.transform.gameObject.AddComponent<eventRecieve>();

            // Only ordinary monsters (boss 0) get a floating bar over the head; bosses use the
            // BossBg panel that Update fills in.
            if (info.boss == 0)
            {
                hpui = UIManager.GetInstance().InitHp(headtrans.transform);
            }
            // Outside Defense levels the spawn x is the return point for knockback. In Defense the
            // monster walks in first, and Update records the point when combat starts.
            if (GameManager.GetInstance().levelType != LevelType.Defense)
            {
                battlePosX = transform.position.x;
            }

        }

        private hpslider hpui;
        private Animator animator;
        public Attribute attribute;
        public MonsterInfo info;
        /// <summary>
        /// Adds the monster to the GameManager list. A boss also looks up the BossBg panel, which
        /// Update slides in and die slides out.
        /// </summary>
        private void Start()
        {

            GameManager.GetInstance().monsterlist.Add(this);
            if (info.boss > 0)
            {
                bossBg = GameObject.Find("BossBg").gameObject;
            }
        }

        private GameObject bossBg;
        private Slider bossHpSlider;
        private Text hpCurrent;
        /// <summary>
        /// showBossHp makes the boss panel setup run only once. hasTalk limits each monster to a
        /// single bubble.
        /// </summary>
        private bool showBossHp = false;
        private bool hasTalk = false;
        private Transform randomTalk;

        /// <summary>
        /// Set when an attack is triggered and cleared in Update once attackCountingSelf reaches
        /// one second, so attacks are at least a second apart.
        /// </summary>
        private bool isAttacking = false;

        /// <summary>
        /// The x that moveBack returns to after knockback; 0 means it hasn't been recorded yet.
        /// </summary>
        private float battlePosX;
        public bool itemFlag;

        /// <summary>
        /// stunTime is the remaining stun, counted down in Update while stunFlag is set. stunsec is
        /// the duration of the latest stun request.
        /// </summary>
        private float stunTime;
        private float stunsec;
        /// <summary>
        /// Kept so that a new, longer stun can stop the running PlayStun before starting its own.
        /// </summary>
        private Coroutine stunCor;
        private bool stunFlag = false;
        private GameObject stunFx;
        public Transform headtrans;
        /// <summary>
        /// Compared with info.attcd in Update; reaching it is the first condition for an attack.
        /// </summary>
        public float attackCounting;
        public float attackCountingSelf;
        /// <summary>
        /// Seconds since the last knockback. A chance knockback needs more than 3 here.
        /// </summary>
        private float beAttackCd = 0;
        /// <summary>
        /// Runs in this order each frame: bubble, Defense walking, then, only while canBattle, stun
        /// countdown, boss panel, health displays and the attack decision.
        /// </summary>
        void Update()
        {
            if (randomTalk != null)
            {
                // The bubble appears once, on the first combat frame when it is hidden, and
                // HideTalk closes it five seconds later.
                if (canBattle && !randomTalk.gameObject.activeSelf && !hasTalk)
                {
                    randomTalk.GetComponentInChildren<Text>().text = GameManager.GetInstance().localdata.GetRandomTalk();
                    hasTalk = true;
                    randomTalk.gameObject.SetActive(true);
                    Invoke("HideTalk", 5);
                }
            }
            if (randomTalk != null)
            {
                if (canBattle || talkFlag)
                {
                    // Moves the bubble to the head's UI position each frame, then shifts it in
                    // local UI units: id 27 goes 20 lower, every other id 30 higher.
                    randomTalk.position = UIControl.GetInstance().WorldToUIPoint(headtrans);
                    if (info.id == 27)
                    {
                        var pos = randomTalk.localPosition;
                        randomTalk.localPosition = new Vector3(pos.x, pos.y - 20);
                    }
                    else
                    {
                        var pos = randomTalk.localPosition;
                        randomTalk.localPosition = new Vector3(pos.x, pos.y + 30);
                    }
                }
            }

            // In Defense a living monster walks left while the game allows movement and no dialog
            // is open. Otherwise it stops running, unless knockback is in progress.
            if (GameManager.GetInstance().levelType == LevelType.Defense && attribute.hp > 0)
            {
                if (GameManager.GetInstance().canMove && !UIManager.GetInstance().isTalking)
                {
                    animator.SetBool("Run", true);
                    // Looking at a point one unit toward negative x turns the monster to face its
                    // direction of travel.
                    transform.LookAt(this.transform.position - new Vector3(1, 0, 0));
                    this.transform.Translate(speed * Vector3.left * Time.deltaTime, Space.World);
                }
                else
                {
                    if (canAttack)
                    {
                        animator.SetBool("Run", false);
                    }
                }
            }

            if (canBattle)
            {
                // In Defense battlePosX is still 0 at this point, so the first combat frame
                // records where the walk ended and stops the run animation.
                if (battlePosX == 0)
                {
                    battlePosX = transform.position.x;
                    animator.SetBool("Run", false);
                }


                if (stunFlag)
                {
                    // Only drains while stunned, so stunTime shows how much of the current stun is
                    // left when LoseHp compares a new stun against it.
                    stunTime -= Time.deltaTime;
                }
                if (info.boss > 0)
                {
                    // Runs once per boss. The panel slides to local x 353, and the name, current
                    // hp, "/max" and portrait are filled in; the portrait is the Image sprite on
                    // the prefab loaded from "mini/ui/boss" plus usePrefab.
                    if (!showBossHp)
                    {
                        showBossHp = true;
                        bossBg.transform.DOLocalMoveX(353, 1, false);
                        bossHpSlider = bossBg.GetComponentInChildren<Slider>();
                        bossBg.transform.FindChild("BossName").GetComponent<Text>().text = info.name;
                        hpCurrent = bossBg.transform.FindChild("hpCurrent").GetComponent<Text>();
                        hpCurrent.text = attribute.hp.ToString();
                        bossBg.transform.FindChild("hpTotal").GetComponent<Text>().text = "/" + attribute.maxhp;
                        bossBg.transform.FindChild("BossHeadBg/BossHead").GetComponent<Image>().sprite = Resources.Load<GameObject>("mini/ui/boss" + info.usePrefab).GetComponent<Image>().sprite;
                    }
                }

                if (hpui)
                    hpui.Refresh((float)attribute.hp / attribute.maxhp);
                if (info.boss > 0)
                {
                    bossHpSlider.value = (float)attribute.hp / attribute.maxhp;
                }

                attackCounting += Time.deltaTime;
                attackCountingSelf += Time.deltaTime;
                beAttackCd += Time.deltaTime;
                // One second after an attack starts, isAttacking clears and another attack is
                // possible.
                if (attackCountingSelf >= 1)
                {
                    isAttacking = false;
                }
                // An attack needs all of the following: the cooldown reached, no knockback in
                // progress, the animator in the idle state, no stun, no attack within the last
                // second, and the global canBattle flag. The hit itself comes later through
                // attack().
                if (attackCounting >= info.attcd)
                {
                    if (canAttack)
                        if (animator.GetCurrentAnimatorStateInfo(0).IsName(info.idle))
                        {
                            if (!stunFlag)
                            {
                                if (!isAttacking)
                                {
                                    if (GameManager.GetInstance().canBattle)
                                    {
                                        PlayAttack();
                                        attackCountingSelf = 0;
                                        isAttacking = true;
                                    }
                                }
                            }
                        }
                }
            }

        }

        /// <summary>
        /// Starts a knockback. It resets the knockback timer, cancels a pending skill trigger so no
        /// attack plays afterwards, blocks attacks, and drives the monster back to battlePosX.
        /// </summary>
        private void BeDamaged()
        {
            beAttackCd = 0;
            animator.ResetTrigger(attribute.skilllist[0].anim);
            animator.SetTrigger("beDamaged");
            canAttack = false;
            // StopAllCoroutines also ends any earlier moveBack, so two knockbacks never move the
            // monster at the same time.
            StopAllCoroutines();
            StartCoroutine(moveBack(battlePosX));

        }
        /// <summary>
        /// Phase one pushes the monster toward positive x at 4 units/s until it passes target +
        /// 0.8. It rises 3 units/s until target + 0.6 and falls 9 units/s after that, which makes a
        /// small arc. Phase two walks it back at 1.5 units/s to the target and then allows attacks
        /// again. Example with target 5: it rises from 5 to 5.6, drops until 5.8, then walks back
        /// to 5.
        /// </summary>
        IEnumerator moveBack(float targetpos)
        {
            {
                while (this.transform.position.x < targetpos + 0.8)
                {
                    // A stun during the push drops the monster to the ground at 9 units/s and ends
                    // phase one early.
                    if (stunFlag)
                    {
                        if (this.transform.position.y > Time.deltaTime * 9)
                        {
                            this.transform.position -= Vector3.up * Time.deltaTime * 9;
                            yield return new WaitForFixedUpdate();
                        }
                        else
                        {
                            break;
                        }
                    }

                    {
                        // Subtracting Vector3.left moves toward positive x, away from the player
                        // side.
                        this.transform.position -= Vector3.left * Time.deltaTime * 4;
                        if (this.transform.position.x < targetpos + 0.6)
                        {
                            this.transform.position += Vector3.up * Time.deltaTime * 3;
                        }
                        else
                        {
                            if (this.transform.position.y > Time.deltaTime * 9)
                            {
                                this.transform.position -= Vector3.up * Time.deltaTime * 9;
                            }
                        }
                    }
                    yield return new WaitForFixedUpdate();
                }
            }
            animator.SetBool("Run", true);
            if (attribute.hp <= 0)
            {
                StopAllCoroutines();
            }
            while (this.transform.position.x > targetpos)
            {
                // While stunned, the walk back waits in place without moving.
                if (stunFlag)
                {
                    yield return new WaitForFixedUpdate();
                }
                else
                {
                    this.transform.position -= Vector3.right * Time.deltaTime * 1.5f;
                    yield return new WaitForFixedUpdate();
                }
            }
            // Clears the hit trigger and the Run flag, so the animator can settle into idle and
            // pass the idle check in Update again.
            animator.ResetTrigger("beDamaged");
            animator.SetBool("Run", false);
            canAttack = true;
        }
        /// <summary>
        /// Applies one hit from a player skill. It computes and clamps the damage, shows the effect
        /// and the damage number, then takes one of three outcomes: death, stun for STUN skills, or
        /// possible knockback.
        /// </summary>
        public void LoseHp(int att, SkillInfo skill, int skillv, float crital, Player player = null, bool hitBack = true, bool isSpecialAtt = true)
        {
            if (player)
            {
                // Resets the attacker's own attack timer.
                player.attackCounting = 0;
            }
            if (hpui)
            {
                // The floating bar stays hidden until the first hit.
                if (!hpui.gameObject.activeSelf)
                {
                    hpui.gameObject.SetActive(true);
                }
            }

            // Damage is (att − def) × crital, truncated, with a minimum of 1. For example, att
            // 100, def 40 and crital 1.5 give 90, while att 30 against def 40 gives 1.
            int loseAtt = (int)((att - attribute.def) * crital);
            if (loseAtt < 1)
            {
                loseAtt = 1;
            }
            attribute.hp -= loseAtt;
            // Hp is clamped at 0 so the displays never show a negative number.
            if (attribute.hp < 0)
            {
                if (info.boss > 0)
                    bossHpSlider.value = 0;
                attribute.hp = 0;
            }
            if (info.boss > 0)
                hpCurrent.text = attribute.hp.ToString();
            // The hit effect sits at the monster's base, raised by the skill's offsety. The damage
            // number appears at a random height 1.5 to 2 above the base.
            Vector3 fxposShow = transform.position + skill.offsety * Vector3.up;
            Vector3 dmgpos = this.transform.position + Vector3.up * Random.Range(1.5f, 2);
            Battle.GetInstance().InitFx(skill.fx, null, fxposShow.x, fxposShow.y, fxposShow.z);
            if (crital > 1)
            {
                // crital above 1 selects style 1 for the damage number; all other values select
                // style 0.
                UIManager.GetInstance().InitDamage(loseAtt, dmgpos, 1);
            }
            else
            {
                UIManager.GetInstance().InitDamage(loseAtt, dmgpos, 0);
            }


            if (attribute.hp <= 0)
            {
                // On death the stun effect is hidden, the floating bar is removed, PlayDie runs,
                // and Battle is told to check for the end of the fight.
                if (stunFx != null)
                {
                    if (stunFx.activeSelf)
                    {
                        stunFx.SetActive(false);
                    }
                }
                if (hpui)
                    Destroy(hpui.gameObject);
                PlayDie();
                Battle.GetInstance().checkMonsterDead();
                if (canAttack)
                {
                    if (!stunFlag)
                    {
                        // Special attacks always knock back. Other hits need hitBack, more than 3
                        // seconds since the last knockback, and Range(0, 5) returning 0, which is
                        // one chance in five.
                        if (isSpecialAtt || (hitBack && beAttackCd > 3 && Random.Range(0, 5) == 0))
                            BeDamaged();
                    }
                }
            }
            else
            {
                //小怪石化效果
                if (skill.type == SkillType.STUN)
                {
                    // The stun length comes from the skill's level. Stun hits never cause
                    // knockback.
                    stunsec = skill.GetAtt2ByLV(skillv);
                    // The stun effect is created once and reused. Id 27 uses stun02, boss 2
                    // (except id 21) uses stun03, and everything else uses stun01.
                    if (stunFx == null)
                    {
                        if (info.id == 27)
                        {
                            stunFx = Battle.GetInstance().InitFx("stun02", headtrans);
                        }
                        else if (info.boss == 2 && info.id != 21)
                        {
                            stunFx = Battle.GetInstance().InitFx("stun03", headtrans);
                        }
                        else
                        {
                            stunFx = Battle.GetInstance().InitFx("stun01", headtrans);

                        }
                    }
                    //如果石化时间＞当前持续时间
                    if (stunsec > stunTime)
                    {
                        //覆盖stunTime为stun的时间，避免多个技能一起重复石化
                        stunTime = stunsec;
                        // Example: with 1.2 s of stun left, a 3 s stun restarts PlayStun for 3 s,
                        // while a 0.5 s stun is ignored.
                        if (stunCor != null)
                        {
                            StopCoroutine(stunCor);
                        }
                        stunCor = StartCoroutine(PlayStun(stunsec));
                    }
                }
                else
                {
                    if (!stunFlag)
                    {
                        // Same knockback rule as on death, but only for a monster that isn't
                        // stunned.
                        if (isSpecialAtt || (hitBack && beAttackCd > 3 && Random.Range(0, 5) == 0))
                            BeDamaged();
                    }
                }
            }

        }

        /// <summary>
        /// An item stun: it always lasts 10 seconds and adds an "item02" burst at the head, then
        /// follows the same effect and override path as a skill stun.
        /// </summary>
        public void ItemStunFx()
        {
            stunsec = 10;
            Battle.GetInstance().InitFx("item02", null, headtrans.position.x, headtrans.position.y, headtrans.position.z);
            if (stunFx == null)
            {
                if (info.id == 27)
                {
                    stunFx = Battle.GetInstance().InitFx("stun02", headtrans);
                }
                else if (info.boss == 2 && info.id != 21)
                {
                    stunFx = Battle.GetInstance().InitFx("stun03", headtrans);
                }
                else
                {
                    stunFx = Battle.GetInstance().InitFx("stun01", headtrans);

                }
            }
            //如果石化时间＞当前持续时间
            if (stunsec > stunTime)
            {
                //覆盖stunTime为stun的时间，避免多个技能一起重复石化
                stunTime = stunsec;
                if (stunCor != null)
                {
                    StopCoroutine(stunCor);
                }
                stunCor = StartCoroutine(PlayStun(stunsec));
            }
        }
        /// <summary>
        /// 石化效果
        /// </summary>
        IEnumerator PlayStun(float sec)
        {
            stunFx.SetActive(true);
            stunFlag = true;
            // Id 27 keeps the effect and the flag but skips the Stunned animation.
            if (info.id != 27)
            {
                animator.SetBool("Stunned", true);
                animator.Play("Stunned");
            }
            yield return new WaitForSeconds(sec);
            stunFx.SetActive(false);
            if (info.id != 27)
            {
                animator.SetBool("Stunned", false);
            }
            stunFlag = false;
        }
        /// <summary>
        /// Rolls a currency drop. At a timeScale of 1 a pickup object is spawned; at any other
        /// timeScale the amount is credited straight away.
        /// </summary>
        private void InitCoin()
        {
            if (!GameManager.GetInstance().itempay)
            {

                // Range(1, 11) yields 1 to 10, and only 1 and 2 pass, so a coin drops 20% of the
                // time.
                if (UnityEngine.Random.Range(1, 11) < 3)
                {
                    if (Time.timeScale == 1)
                    {
                        GameObject coin = Resources.Load("mini/coin") as GameObject;

                        GameObject coinobj = GameObject.Instantiate(coin, new Vector3(this.transform.position.x, this.transform.position.y, 0), coin.transform.rotation);
                        GameManager.GetInstance().itemlist.Add(coinobj);
                    }
                    else
                    {
                        GameManager.GetInstance().savedata.AddCoin(1);
                    }

                }
            }
            else
            {
                // With itempay, gold drops only in non-Normal levels and only from non-boss
                // enemies.
                if (GameManager.GetInstance().levelType != LevelType.Normal && info.boss == 0)
                {
                    if (Time.timeScale == 1)
                    {
                        GameObject gold = Resources.Load("mini/gold") as GameObject;

                        // Range(-1, 1) with whole numbers gives -1 or 0, so the gold lands at the
                        // monster's x or one unit to the left, at half its z.
                        GameObject goldobj = GameObject.Instantiate(gold, new Vector3(this.transform.position.x + UnityEngine.Random.Range(-1, 1), this.transform.position.y, this.transform.position.z / 2), gold.transform.rotation);
                        GameManager.GetInstance().itemlist.Add(goldobj);
                        // The gold share is the floor's gold divided by (all monsters × 3 + 4), in
                        // integer division. For example, 1000 gold with 8 monsters gives 1000 / 28
                        // = 35, which is added to the running "mini_temp_gold" total.
                        PlayerPrefs.SetInt("mini_temp_gold", PlayerPrefs.GetInt("mini_temp_gold", 0) + GameManager.GetInstance().nextfloor.gold / (GameManager.GetInstance().nextfloor.GetMonsterCountAll() * 3 + 4));
                    }
                    else
                    {
                        PlayerPrefs.SetInt("mini_temp_gold", PlayerPrefs.GetInt("mini_temp_gold", 0) + GameManager.GetInstance().nextfloor.gold / (GameManager.GetInstance().nextfloor.GetMonsterCountAll() * 3 + 4));
                        GameManager.GetInstance().savedata.AddGold(GameManager.GetInstance().nextfloor.gold / (GameManager.GetInstance().nextfloor.GetMonsterCountAll() * 3 + 4), true, false);

                    }
                }


            }
        }
        /// <summary>
        /// Spawns a healing pickup at the monster's x and y with z 0. Unlike the other drops, it
        /// doesn't touch any tempItemNum counter.
        /// </summary>
        private void InitHp()
        {
            GameObject hpitem = Resources.Load("mini/hpBig") as GameObject;

            GameObject hpitemobj = GameObject.Instantiate(hpitem, new Vector3(this.transform.position.x, this.transform.position.y, 0), hpitem.transform.rotation);
            GameManager.GetInstance().itemlist.Add(hpitemobj);
        }
        /// <summary>
        /// Each item drop also raises its own counter: tempItemNum0 for bomb, 1 for freeze bomb, 2
        /// for protect.
        /// </summary>
        private void Initbomb()
        {
            GameObject item = Resources.Load("mini/bomb") as GameObject;

            GameObject itemobj = GameObject.Instantiate(item, new Vector3(this.transform.position.x, this.transform.position.y, 0), item.transform.rotation);
            GameManager.GetInstance().itemlist.Add(itemobj);
            PlayerPrefs.SetInt("tempItemNum" + 0, PlayerPrefs.GetInt("tempItemNum" + 0, 0) + 1);
        }
        private void InitFreezeBomb()
        {
            GameObject item = Resources.Load("mini/freezeBomb") as GameObject;

            GameObject itemobj = GameObject.Instantiate(item, new Vector3(this.transform.position.x, this.transform.position.y, 0), item.transform.rotation);
            GameManager.GetInstance().itemlist.Add(itemobj);
            PlayerPrefs.SetInt("tempItemNum" + 1, PlayerPrefs.GetInt("tempItemNum" + 1, 0) + 1);
        }
        private void InitProtect()
        {
            GameObject item = Resources.Load("mini/protect") as GameObject;

            GameObject itemobj = GameObject.Instantiate(item, new Vector3(this.transform.position.x, this.transform.position.y, 0), item.transform.rotation);
            GameManager.GetInstance().itemlist.Add(itemobj);
            PlayerPrefs.SetInt("tempItemNum" + 2, PlayerPrefs.GetInt("tempItemNum" + 2, 0) + 1);
        }
        /// <summary>
        /// Starts only the animation; the hit is dealt later by attack().
        /// </summary>
        public void PlayAttack()
        {
            animator.SetTrigger(attribute.skilllist[0].anim);
        }
        /// <summary>
        /// Called through Invoke five seconds after Update shows the bubble.
        /// </summary>
        private void HideTalk()
        {
            randomTalk.gameObject.SetActive(false);
        }
        /// <summary>
        /// Called through Invoke 0.5 s after PlayDie for id 27, which has no death animation
        /// trigger.
        /// </summary>
        void DuckDie()
        {
            die();
        }
        /// <summary>
        /// Records the kill and starts the death animation. die(), which finishes the kill, is
        /// reached from outside for most monsters and through DuckDie for id 27.
        /// </summary>
        public void PlayDie()
        {
            if (randomTalk != null)
            {
                randomTalk.gameObject.SetActive(false);
            }
            // Ends the boss fight flag that OnTriggerEnter set.
            if (info.boss == 2)
            {
                GameManager.GetInstance().bossFight = false;
            }
            // Kill counters are kept apart for Normal and for all other level types.
            if (GameManager.GetInstance().levelType == LevelType.Normal)
            {
                PlayerPrefs.SetInt("minikillonce", PlayerPrefs.GetInt("minikillonce", 0) + 1);
            }
            else
            {
                PlayerPrefs.SetInt("specialkillonce", PlayerPrefs.GetInt("specialkillonce", 0) + 1);
            }
            if (info.id != 27)
            {
                animator.SetTrigger(info.die);
            }
            else
            {
                Invoke("DuckDie", 0.5f);
                // Id 27 instead tips over to 75 degrees on x over one second.
                transform.DORotate(new Vector3(75, transform.eulerAngles.y, 0), 1);
            }
            // The collider is switched off as soon as the monster dies.
            GetComponent<Collider>().enabled = false;
            if (info.boss == 2)
            {
                if (GameManager.GetInstance().levelType == LevelType.Normal)
                {
                    // 首次击杀
                    PlayerPrefs.SetInt("mini_Boss" + (GameManager.GetInstance().savedata.floor + GameManager.GetInstance().savedata.floor50 * 50), 1);
                    //创建宝箱
                    GameObject boxitem = Resources.Load("mini/box") as GameObject;
                    GameObject boxobj = Instantiate(boxitem, transform);
                    boxobj.transform.localPosition = Vector2.zero;
                    // The chest is created as a child so it takes the monster's position, then
                    // moved to the monster's parent; otherwise it would be destroyed along with
                    // the monster in DieAni.
                    boxobj.transform.SetParent(transform.parent);

                    boxobj.transform.rotation = boxitem.transform.rotation;
                    PlayerPrefs.SetInt("mini_Chest", 1);
                }
                else if (GameManager.GetInstance().levelType == LevelType.Protect ||
                    GameManager.GetInstance().levelType == LevelType.Defense)
                {
                    if (GameManager.GetInstance().levelType == LevelType.Defense)
                    {
                        GameManager.GetInstance().defenseOver = true;
                    }
                    // Protect levels store the level difficulty as the box value. Defense levels
                    // overwrite it with the floor's item count plus 3.
                    int rareBoxValue = ((int)GameManager.GetInstance().levelHardType);
                    //创建特殊物体
                    GameObject boxitem = Resources.Load("mini/box") as GameObject;
                    GameObject boxobj = Instantiate(boxitem, transform);
                    boxobj.transform.localPosition = Vector2.zero;
                    boxobj.transform.SetParent(transform.parent);
                    // The special box sits one unit to the right of where the boss fell.
                    boxobj.transform.localPosition += new Vector3(1, 0, 0);
                    boxobj.transform.rotation = boxitem.transform.rotation;
                    GameManager.GetInstance().itemlist.Add(boxobj);
                    boxobj.tag = "SpecialBox";
                    if (GameManager.GetInstance().levelType == LevelType.Protect)
                    {
                        PlayerPrefs.SetInt("mini_SpecialBox", rareBoxValue);
                        boxobj.name = "SpecialBox";
                    }
                    else if (GameManager.GetInstance().levelType == LevelType.Defense)
                    {
                        rareBoxValue = GameManager.GetInstance().nextfloor.GetItemcount();

                        PlayerPrefs.SetInt("mini_SpecialBox", rareBoxValue + 3);


                        boxobj.name = "SpecialBox";
                    }
                    Debug.Log("特殊关卡 " + GameManager.GetInstance().levelType + " 难度 ： " + GameManager.GetInstance().levelHardType);
                }
            }
            // Writes all the counters and keys set above to disk.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Finds the player target and deals floor(att × skill att[0] / 100); for example, att 150
        /// with att[0] 120 gives 180. A weapon of "0" means an instant hit. Any other value
        /// launches a projectile from the left palm.
        /// </summary>
        public void attack()
        {
            Player target = Battle.GetInstance().GetPlayerTarget();
            if (target)
            {
                if (attribute.skilllist[0].weapon != "0")
                {
                    GameObject fx = Battle.GetInstance().InitFx(attribute.skilllist[0].weapon, null);

                    fx.transform.position = animator.transform.FindChild("RigLArmPalmGizmo").position;

                    Weapon weapon = fx.GetComponent<Weapon>();
                    // The projectile aims half a unit above the target's feet.
                    weapon.targetpos = target.transform.position + Vector3.up * 0.5f;
                    if (weapon.type == WeaponType.VORTEX)
                    {
                        // A VORTEX weapon is parented to the target so it follows it.
                        fx.transform.parent = target.transform;
                    }
                    // With a projectile, the damage is placed in weapon.action instead of being
                    // applied now, and it uses the stats as they are when the callback runs.
                    weapon.action = () =>
                    {
                        int loseAtt = Mathf.FloorToInt(attribute.att * attribute.skilllist[0].att[0] / 100f);

                        target.LoseHp(loseAtt, attribute.skilllist[0].fx, attribute.skilllist[0].offsety, this);
                    };


                }
                else
                {
                    int loseAtt = Mathf.FloorToInt(attribute.att * attribute.skilllist[0].att[0] / 100f);

                    target.LoseHp(loseAtt, attribute.skilllist[0].fx, attribute.skilllist[0].offsety, this);
                }
            }
        }

        /// <summary>
        /// Shrinks the monster to 0.3 scale over one second with a cubic ease, then destroys it.
        /// </summary>
        private void DieAni()
        {
            transform.DOScale(0.3f, 1).SetEase(Ease.InCubic).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }

        private void GetItem()
        {
            if (GameManager.GetInstance().levelType == LevelType.Normal)
            {
                // In Normal levels item drops are counted per floor, using the same floor +
                // floor50 × 50 key as the boss record; all other levels share one counter.
                PlayerPrefs.SetInt("miniItem" + (GameManager.GetInstance().savedata.floor + GameManager.GetInstance().savedata.floor50 * 50), PlayerPrefs.GetInt("miniItem" + (GameManager.GetInstance().savedata.floor + GameManager.GetInstance().savedata.floor50 * 50), 0) + 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("miniItemSpecial", PlayerPrefs.GetInt("miniItemSpecial", 0) + 1);
                PlayerPrefs.Save();
            }

        }
        void OnTriggerEnter(Collider c)
        {
            // Only a boss-2 monster reacts to a "talk" trigger. It starts the boss fight and
            // music, removes the trigger so it can't fire again, and opens the DefenseTalk dialog.
            if (info.boss == 2)
            {
                if (c.CompareTag("talk"))
                {
                    GameManager.GetInstance().bossFight = true;
                    AudioManager.Instance.PlayBossMusic();
                    // Destroy takes effect at the end of the frame, so the collider is switched
                    // off first to stop further trigger events before then.
                    c.GetComponent<Collider>().enabled = false;
                    Destroy(c.gameObject);
                    UIManager.GetInstance().StartTalk(NpcType.DefenseTalk);
                }
            }

        }


        /// <summary>
        /// Finishes a kill. noAward skips progression, tasks and every drop; the hiding, freezing
        /// and destruction happen either way.
        /// </summary>
        public void die(bool noAward = false)
        {
            if (randomTalk != null)
            {
                randomTalk.gameObject.SetActive(false);
            }

            canBattle = false;

            // When this was the last monster, active players are reset, and the monster start
            // index for Normal or special levels is advanced.
            if (Battle.GetInstance().BattleOver())
            {

                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].ResetPlayerState();
                    }
                }
                if (!noAward)
                {
                    if (GameManager.GetInstance().levelType == LevelType.Normal)
                    {
                        PlayerPrefs.SetInt("mini_monsterStartIndex", PlayerPrefs.GetInt("mini_monsterStartIndex", 0) + 1);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("mini_monsterStartIndexSpecial", PlayerPrefs.GetInt("mini_monsterStartIndexSpecial", 0) + 1);
                    }
                    PlayerPrefs.Save();
                }

            }
            if (!noAward)
            {
                //任务杀小怪 
                if (info.boss == 2)
                {
                    TaskPanel.GetInstance().AddTaskNum(TaskType.BossOne);
                    TaskPanel.GetInstance().AddTaskNum(TaskType.Level);
                }
                else
                {
                    TaskPanel.GetInstance().AddTaskNum(TaskType.Monster);
                }
            }

            if (info.boss > 0)
            {
                // Slides the boss panel back out to local x 682.
                bossBg.transform.DOLocalMoveX(682, 1, false);
            }

            // A speed of 0 freezes the animator on its current frame while DieAni shrinks the
            // object.
            animator.speed = 0;
            if (hpui)
                Destroy(hpui.gameObject);
            GetComponent<Collider>().enabled = false;
            DieAni();
            // Boss type 1 resets the heroes and, outside Normal levels, drops one random item.
            if (info.boss == 1)
            {
                // Active heroes are reset a second time here, even if the battle-over block above
                // has already done it.
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                {
                    if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                    {
                        GameManager.GetInstance().playerlist[i].ResetPlayerState();
                    }
                }

                if (!noAward)
                {
                    if (GameManager.GetInstance().levelType != LevelType.Normal)
                    {
                        // Range(0, 3) yields 0, 1 or 2, so bomb, freeze bomb and protect each drop
                        // with a one-in-three chance.
                        switch (Random.Range(0, 3))
                        {
                            case 0:
                                Initbomb();
                                break;
                            case 1:
                                InitFreezeBomb();
                                break;
                            case 2:
                                InitProtect();
                                break;
                        }
                    }
                    GameManager.GetInstance().MonsterKill(this);
                }
            }
            else
            {
                if (!noAward)
                {
                    GameManager.GetInstance().MonsterKill(this);
                }
                // With itempay only the coin or gold roll runs. Without it, special drops need
                // both the end of the battle and itemFlag; any other death gets the coin roll.
                if (GameManager.GetInstance().itempay)
                {
                    if (!noAward)
                    {
                        InitCoin();
                    }
                }
                else
                {
                    if (Battle.GetInstance().BattleOver())
                    {
                        if (itemFlag)
                        {

                            if (!noAward)
                            {
                                // Range(1, 21) yields 1 to 20: 1–8 heal or bomb (8/20), 9–13 bomb
                                // (5/20), 14–17 freeze bomb (4/20), 18–20 protect (3/20). Once
                                // floor50 is above 0 the roll starts at 6, so the first band falls
                                // to 3 of 15.
                                int randitem = Random.Range(1, 21);
                                if (GameManager.GetInstance().savedata.floor50 > 0)
                                {
                                    randitem = Random.Range(6, 21);
                                }
                                if (randitem > 0 && randitem <= 8)
                                {
                                    GetItem();

                                    // In Normal levels this band heals. At any timeScale other
                                    // than 1, every active, living player recovers directly with
                                    // RecoverHp(0, 20) instead of getting a pickup.
                                    if (GameManager.GetInstance().levelType == LevelType.Normal)
                                    {
                                        if (Time.timeScale == 1)
                                        {
                                            InitHp();
                                        }
                                        else
                                        {
                                            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                                            {
                                                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                                                {
                                                    GameManager.GetInstance().playerlist[i].RecoverHp(0, 20);
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (Time.timeScale == 1)
                                        {
                                            Initbomb();
                                        }
                                        else
                                        {
                                            GameManager.GetInstance().savedata.EatItem(ItemType.Bomb);
                                        }
                                    }
                                }
                                else if (randitem > 8 && randitem <= 13)
                                {
                                    // When the item bar is full, the bomb, freeze bomb and protect
                                    // bands fall back to the coin roll; the heal/bomb band doesn't
                                    // check this.
                                    if (UIManager.GetInstance().ItemNotFull())
                                    {
                                        GetItem();
                                        if (Time.timeScale == 1)
                                        {
                                            Initbomb();
                                        }
                                        else
                                        {
                                            GameManager.GetInstance().savedata.EatItem(ItemType.Bomb);
                                        }
                                    }
                                    else
                                    {
                                        InitCoin();
                                    }
                                }
                                else if (randitem > 13 && randitem <= 17)
                                {
                                    if (UIManager.GetInstance().ItemNotFull())
                                    {
                                        GetItem();
                                        if (Time.timeScale == 1)
                                        {
                                            InitFreezeBomb();
                                        }
                                        else
                                        {
                                            GameManager.GetInstance().savedata.EatItem(ItemType.FreezeBomb);
                                        }
                                    }
                                    else
                                    {
                                        InitCoin();
                                    }
                                }
                                else
                                {
                                    if (UIManager.GetInstance().ItemNotFull())
                                    {
                                        GetItem();
                                        if (Time.timeScale == 1)
                                        {
                                            InitProtect();
                                        }
                                        else
                                        {
                                            GameManager.GetInstance().savedata.EatItem(ItemType.Protect);
                                        }
                                    }
                                    else
                                    {
                                        InitCoin();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!noAward)
                            {
                                InitCoin();
                            }
                        }
                    }
                    else
                    {
                        if (!noAward)
                        {
                            InitCoin();
                        }
                    }
                }
            }
        }
    }
}
