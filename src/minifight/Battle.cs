/*
 * Runs one fight between the heroes in GameManager's player list and a lead monster with its
 * smalllist companions, through one lazily created shared instance. StartBattle fills monsterlist,
 * picks the point monsters are attacked at and arms every fighter. checkPlayerDead and
 * checkMonsterDead, when called with check false, end the fight in defeat or victory once one side
 * has no hp left. Defeat either ends the level or, outside Defense levels, opens a revive offer
 * whose two callbacks resume the fight or end it. Coroutines run on a hidden MonoComponent that
 * StartBattle creates, so StartBattle must run before any death handling.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace minifight
{
    public class Battle
    {
        /// <summary>
        /// Host for this class's coroutines, since Battle is not a MonoBehaviour; created on the
        /// first StartBattle and reused afterwards, so every later StartCoroutine call depends on
        /// StartBattle having run once.
        /// </summary>
        MonoComponent mono = null;
        /// <summary>
        /// Backing field for GetInstance; created on first request and kept from then on.
        /// </summary>
        static Battle _instance;
        /// <summary>
        /// Fighters of the current battle: the monster passed to StartBattle at index 0, then its
        /// smalllist in order; cleared and refilled by each StartBattle.
        /// </summary>
        public List<Monster> monsterlist = new List<Monster>();

        /// <summary>
        /// Set only when there are one to three monsters; with more, the value from an earlier
        /// battle stays.
        /// </summary>
        public Vector3 monsterPos;//小怪的攻击位置

        public BattleMode mode;
        /// <summary>
        /// Result of the last checkPlayerDead: true when no active player has hp above zero.
        /// </summary>
        public bool isAllDead = false;
        /// <summary>
        /// Makes the defeat sequence run once per wipe; Relieve clears it when the heroes are
        /// revived.
        /// </summary>
        public bool hasDied = false;

        public Battle()
        {
        }
        /// <summary>
        /// Creates the shared instance on the first call and returns that same one afterwards.
        /// </summary>
        public static Battle GetInstance()
        {
            if (_instance == null)
            {
                _instance = new Battle();
            }
            return _instance;
        }

        /// <summary>
        /// 开启战斗
        /// </summary>
        /// <param name="m">Monster.</param>
        public void StartBattle(Monster m)
        {
            // A boss value of 2 marks the fight as a boss fight in GameManager; backAction clears
            // that flag again.
            if (m.info.boss == 2)
            {
                GameManager.GetInstance().bossFight = true;
            }
            //开启战斗镜头
            PlayerCamera.GetInstance().StartBattle(true);

            if (mono == null)
            {
                GameObject obj = new GameObject("battle");
                mono = obj.AddComponent<MonoComponent>();
            }
            // Heroes stop walking and the battle flag opens; checkMonsterDead only runs its
            // victory branch while this flag is true.
            GameManager.GetInstance().canMove = false;
            GameManager.GetInstance().canBattle = true;
            monsterlist.Clear();
            monsterlist.Add(m);
            foreach (Monster monster in m.smalllist)
            {
                monsterlist.Add(monster);
            }

            //根据场上怪物的数量，设置攻击的位置
            switch (GetInstance().monsterlist.Count)
            {
                // With one monster the point is 0.12 units above it; with two, 0.12 above their
                // midpoint, e.g. monsters at (0,0,0) and (2,0,0) give (1,0.12,0); with three,
                // above the middle one at index 1.
                case 1:
                    monsterPos = monsterlist[0].transform.position + new Vector3(0, 0.12f, 0);
                    break;
                case 2:
                    monsterPos = (monsterlist[0].transform.position + monsterlist[1].transform.position) / 2f + new Vector3(0, 0.12f, 0);
                    break;
                case 3:
                    monsterPos = monsterlist[1].transform.position + new Vector3(0, 0.12f, 0);
                    break;
            }
            //重置怪物,开启战斗
            foreach (Monster monster in monsterlist)
            {
                // The Unity bool test skips entries that are null or already destroyed.
                if (monster)
                {
                    monster.canBattle = true;
                    // Monsters and living heroes all start at attackCounting 50, so neither side
                    // keeps a count left from an earlier fight.
                    monster.attackCounting = 50f;
                    // Every monster is turned to the same fixed yaw of -123 degrees.
                    monster.transform.rotation = Quaternion.Euler(new Vector3(0, -123f, 0));
                }
            }

            //重置英雄,开启战斗
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                // Only heroes that are active and alive are armed; dead or hidden ones keep their
                // previous animator state.
                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                {
                    GameManager.GetInstance().playerlist[i].animator.SetBool("canBattle", true);
                    GameManager.GetInstance().playerlist[i].attackCounting = 50f;
                }
            }
        }

        /// <summary>
        /// 检测玩家是否死亡
        /// </summary>
        /// <returns><c>true</c>, if player dead was checked, <c>false</c> otherwise.</returns>
        /// <param name="check">If set to <c>true</c> check.</param>
        public bool checkPlayerDead(bool check)
        {
            // Starts true and flips on the first active hero with hp above zero, so an empty
            // player list counts as all dead.
            isAllDead = true;
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                {
                    isAllDead = false;
                    break;
                }
            }
            if (!check)//不是检测而是真的去执行死亡逻辑
            {
                if (isAllDead)//玩家全部死亡
                {
                    if (!hasDied)//执行死亡逻辑
                    {
                        Debug.Log("失败");
                        // Set before the rest of the sequence so later calls, such as those from
                        // GetPlayerTarget, do not repeat it.
                        hasDied = true;
                        PlayerPrefs.SetFloat("level_hard", 1f);
                        //怪物停止攻击
                        for (int i = 0; i < monsterlist.Count; i++)
                        {
                            // Monsters stop attacking and get talkFlag set; with every canBattle
                            // cleared, BattleOver returns true.
                            monsterlist[i].canBattle = false;
                            monsterlist[i].talkFlag = true;
                        }
                        // The pet is touched only when the "mini_pet" preference holds a value
                        // other than -1.
                        if (PlayerPrefs.GetInt("mini_pet", -1) != -1) GameManager.GetInstance().pet.animator.SetBool("Upset", true);
                        // Closing the battle flag also keeps checkMonsterDead from declaring a win
                        // while the heroes lie dead.
                        GameManager.GetInstance().canBattle = false;
                        //停止战斗动画
                        for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                        {
                            if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                            {
                                GameManager.GetInstance().playerlist[i].animator.SetBool("canBattle", false);
                            }
                        }
                        // The time of death is saved with the player; okAction clears it if the
                        // revive is accepted.
                        GameManager.GetInstance().savedata.deadtime = DateTime.Now.ToString();
                        GameManager.GetInstance().savedata.SavePlayer();
                        PlayerCamera.GetInstance().StartBattle(false);
                        // Defense levels end at once with no revive offer: music stops, the BossBg
                        // object slides to local x 682 over one second, three per-run preference
                        // values reset to 0, and waitLose shows the failure screen.
                        if (GameManager.GetInstance().levelType == LevelType.Defense)
                        {
                            UIControl.CanResponseKeyControlUITV = false;
                            AudioManager.Instance.StopBgMusic();
                            AudioManager.Instance.PlayEffectMusic("dieOver", 0, 1);
                            GameObject.Find("BossBg").gameObject.transform.DOLocalMoveX(682, 1);
                            PlayerPrefs.SetInt("miniItemSpecial", 0);
                            PlayerPrefs.SetInt("mini_monsterStartIndexSpecial", 0);
                            PlayerPrefs.SetInt("miniExpSpecial", 0);
                            mono.StartCoroutine(waitLose());
                        }
                        else
                        {
                            AudioManager.Instance.PauseBg(true);
                            // Other levels pause the music and open the revive panel, passing
                            // okAction and backAction as its two outcomes.
                            SpecialRelivePanel.GetInstance().BuyRelieve(okAction, backAction);
                        }
                        // Writes the preferences changed above to disk.
                        PlayerPrefs.Save();
                    }
                }
            }
            // Returned whether or not check was set, so callers can also use this as a plain
            // query.
            return isAllDead;
        }

        /// <summary>
        /// Revive outcome: clears the saved death time, resumes the paused background music and
        /// revives the party over the next second.
        /// </summary>
        void okAction()
        {
            GameManager.GetInstance().savedata.deadtime = string.Empty;
            AudioManager.Instance.GoOnBg();
            mono.StartCoroutine(Relieve());
        }

        IEnumerator Relieve()
        {
            // Reset first so a second wipe after revival runs the defeat sequence again.
            hasDied = false;
            if (PlayerPrefs.GetInt("mini_pet", -1) != -1) GameManager.GetInstance().pet.animator.SetBool("Upset", false);
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                // Save slots are 1-based, so slot i+1 belongs to playerlist[i]; heroes without a
                // save are not revived.
                if (GameManager.GetInstance().savedata.GetHeroSave(i + 1) != null)
                {
                    // Stops any running tween so it cannot move the hero after ResetPosition.
                    if (GameManager.GetInstance().playerlist[i].tween != null)
                    {
                        GameManager.GetInstance().playerlist[i].tween.Kill();
                        GameManager.GetInstance().playerlist[i].tween = null;
                    }
                    GameManager.GetInstance().playerlist[i].gameObject.SetActive(true);
                    GameManager.GetInstance().playerlist[i].StopAllCoroutines();
                    GameManager.GetInstance().playerlist[i].animator.SetTrigger("relieve");
                    GameManager.GetInstance().playerlist[i].animator.SetTrigger("Jump");
                    // Full heal first, then position, hp display and state are reset, and the
                    // restored attributes are written back to the save.
                    GameManager.GetInstance().playerlist[i].attribute.hp = GameManager.GetInstance().playerlist[i].attribute.maxhp;
                    GameManager.GetInstance().playerlist[i].ResetPosition(1, GameManager.GetInstance().levelType, true);
                    GameManager.GetInstance().playerlist[i].RefreshHp();
                    GameManager.GetInstance().playerlist[i].ResetPlayerState();
                    GameManager.GetInstance().savedata.UpdateHeroSave(GameManager.GetInstance().playerlist[i].attribute);
                    GameManager.GetInstance().playerlist[i].transform.localScale = Vector3.one;
                }
            }
            UIManager.GetInstance().RefreshPlayer();
            UIManager.GetInstance().RefreshPlayerSkill();

            // The effect is spawned in world space 0.75 left of and 0.1 above the first hero.
            InitFx("light01", null, GameManager.GetInstance().playerlist[0].transform.position.x - 0.75f, GameManager.GetInstance().playerlist[0].transform.position.y + 0.1f, 0);
            // Battle flags stay false during this one-second wait, so neither side attacks while
            // the heroes get up.
            yield return new WaitForSeconds(1f);
            GameManager.GetInstance().canBattle = true;
            for (int i = 0; i < monsterlist.Count; i++)
            {
                monsterlist[i].canBattle = true;
            }
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                if (GameManager.GetInstance().savedata.GetHeroSave(i + 1) != null)
                {
                    GameManager.GetInstance().playerlist[i].animator.SetBool("canBattle", true);
                }
            }
            GameManager.GetInstance().savedata.SavePlayer();
        }

        /// <summary>
        /// Decline outcome: ends the run like a Defense defeat, also clearing the boss fight flag
        /// and setting "mini_SpecialBox" to -1 before saving preferences.
        /// </summary>
        void backAction()
        {
            UIControl.CanResponseKeyControlUITV = false;
            GameManager.GetInstance().bossFight = false;
            PlayerPrefs.SetInt("mini_SpecialBox", -1);
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.PlayEffectMusic("dieOver", 0, 1);
            GameObject.Find("BossBg").gameObject.transform.DOLocalMoveX(682, 1);
            PlayerPrefs.SetInt("miniItemSpecial", 0);
            PlayerPrefs.SetInt("mini_monsterStartIndexSpecial", 0);
            PlayerPrefs.SetInt("miniExpSpecial", 0);
            PlayerPrefs.Save();
            mono.StartCoroutine(waitLose());
        }

        /// <summary>
        /// 检测Boss是否死亡
        /// </summary>
        /// <returns><c>true</c>, if monster dead was checked, <c>false</c> otherwise.</returns>
        /// <param name="check">If set to <c>true</c> check.</param>
        public bool checkMonsterDead(bool check = false)
        {
            // Null or destroyed entries count as dead, and an empty list counts as all dead.
            bool allHpIsZero = true;
            for (int i = 0; i < monsterlist.Count; i++)
            {
                if (monsterlist[i] && monsterlist[i].attribute.hp > 0)
                {
                    allHpIsZero = false;
                    break;
                }
            }
            if (!check)//不是检测而是真的去执行死亡逻辑
            {
                // Requiring canBattle makes the victory sequence run once: it is set false on the
                // next line, and a defeat also leaves it false.
                if (GameManager.GetInstance().canBattle && allHpIsZero)//怪物死亡
                {
                    GameManager.GetInstance().canBattle = false;
                    //停止战斗动画
                    for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                    {
                        if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                        {
                            GameManager.GetInstance().playerlist[i].animator.SetBool("canBattle", false);
                        }
                    }
                    // The camera leaves battle view at once; waitWin finishes the win two seconds
                    // later.
                    PlayerCamera.GetInstance().StartBattle(false);
                    mono.StartCoroutine(waitWin());
                }
            }
            return allHpIsZero;
        }

        /// <summary>
        /// Reports the loss to GameManager immediately, then shows the failure screen two seconds
        /// later.
        /// </summary>
        IEnumerator waitLose()
        {
            GameManager.GetInstance().BattleEnd(false);
            yield return new WaitForSeconds(2f);
            LoadingFail.GetInstance().Show(true);
        }

        /// <summary>
        /// After two seconds, lets the heroes walk again unless the task panel is animating, then
        /// reports the win.
        /// </summary>
        IEnumerator waitWin()
        {
            yield return new WaitForSeconds(2f);

            if (!TaskPanel.GetInstance().isAnimation)
                GameManager.GetInstance().canMove = true;
            GameManager.GetInstance().BattleEnd(true);
        }

        /// <summary>
        /// 从存活玩家里选择被攻击目标
        /// </summary>
        /// <returns>The player target.</returns>
        public Player GetPlayerTarget()
        {
            // Passing false means this call also runs the defeat sequence when the last hero has
            // fallen, so asking for a target can end the battle; null is returned then.
            if (checkPlayerDead(false))
            {
                return null;
            }
            List<int> list = new List<int>();
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                {
                    // Stores 1-based indices, undone by target - 1 below.
                    list.Add(i + 1);
                }
            }
            // The int overload of Random.Range excludes its upper bound, so any live hero can be
            // picked, e.g. 3 entries give an index of 0, 1 or 2.
            int target = list[UnityEngine.Random.Range(0, list.Count)];
            return GameManager.GetInstance().playerlist[target - 1];
        }

        /// <summary>
        /// 从存活Boss选择攻击目标
        /// </summary>
        /// <returns>The Monster target.</returns>
        public Monster GetMonsterTarget()
        {
            // Passing true only queries, so picking a monster target never triggers victory; null
            // when no monster has hp left.
            if (checkMonsterDead(true))
            {
                return null;
            }
            List<int> list = new List<int>();
            for (int i = 0; i < monsterlist.Count; i++)
            {
                if (monsterlist[i].attribute.hp > 0)
                {
                    list.Add(i);
                }
            }
            int target = list[UnityEngine.Random.Range(0, list.Count)];
            return monsterlist[target];
        }

        /// <summary>
        /// Loads a prefab from Resources under "mini/fx/" and spawns it: with head, as a child
        /// placed at the head's origin; without head, at the world point (x, y, z) with the
        /// prefab's own rotation.
        /// </summary>
        public GameObject InitFx(string name, Transform head, float x = 0, float y = 0, float z = 0)
        {
            var effectObj = Resources.Load("mini/fx/" + name) as GameObject;
            GameObject gameObj;
            if (head != null)
            {
                gameObj = MonoBehaviour.Instantiate(effectObj, head);
                gameObj.transform.localPosition = Vector3.zero;
            }
            else
            {
                gameObj = MonoBehaviour.Instantiate(effectObj);
                gameObj.transform.position = new Vector3(x, y, z);
                gameObj.transform.rotation = effectObj.transform.rotation;
            }

            return gameObj;
        }

        /// <summary>
        /// 战斗是否结束
        /// </summary>
        /// <returns><c>true</c>, if over was battled, <c>false</c> otherwise.</returns>
        public bool BattleOver()
        {
            // True only when no monster still has canBattle; an empty list returns true.
            foreach (Monster monster in monsterlist)
            {
                if (monster.canBattle)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
