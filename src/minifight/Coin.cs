/*
 * Drives a dropped pickup that is thrown upward on spawn, spins unless marked as item, and settles
 * at a fixed ground height. In Defense levels, landing starts a short wait chosen by the object's
 * tag: most tags then fly a UI effect to a matching icon and grant a reward when it arrives, while
 * the SpecialBox tag waits for the battle to end and hands its Box to GameManager. waitOpen
 * supplies the delay, fly the effect and its timing, and each reward callback removes the pickup
 * from GameManager's item list and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace minifight
{
    public class Coin : MonoBehaviour
    {
        private Rigidbody rigid;

        /// <summary>
        /// When true, the pickup does not spin.
        /// </summary>
        public bool item;

        /// <summary>
        /// World height at which the falling pickup stops.
        /// </summary>
        public float ground;
        private float timeScale = 1f;

        void Start()
        {
            rigid = GetComponent<Rigidbody>();
            // A single impulse of (0.5, 5, 0) throws it up and slightly along x before gravity
            // brings it down.
            rigid.AddForce(new Vector3(0.1f, 1f) * 5f, ForceMode.Impulse);
        }

        void Update()
        {
            if (!item)
            {
                // One full turn per second around its up axis.
                transform.Rotate(Vector3.up * 360 * Time.deltaTime);
            }

            // Landing is checked only while falling and below ground; turning the body kinematic
            // at once stops the physics and makes this block run once per pickup.
            if (!rigid.isKinematic)
            {
                if (rigid.velocity.y < 0)
                {
                    if (transform.position.y < ground && !rigid.isKinematic)
                    {
                        rigid.isKinematic = true;
                        // Snaps to ground height, since the last physics step may have carried it
                        // below.
                        transform.position = new Vector3(transform.position.x, ground, transform.position.z);
                        // Outside Defense levels the pickup just comes to rest; nothing is
                        // collected here.
                        if (GameManager.GetInstance().levelType == LevelType.Defense)
                        {
                            if (gameObject.tag == "Coin")
                            {
                                // Each reward tag waits 0.1 s, then runs fly, and on arrival plays
                                // the pickup sound and grants its reward.
                                StartCoroutine(waitOpen(0.1f, () =>
                                {
                                    fly(() =>
                                    {
                                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1);
                                        // Destroy takes effect at the end of the frame, so the
                                        // lines after it still run on this object.
                                        GameManager.GetInstance().itemlist.Remove(gameObject);
                                        Destroy(gameObject);
                                        GameManager.GetInstance().savedata.AddCoin(1, true);
                                        GetComponent<Collider>().enabled = false;
                                    }, AccountPanel.GetInstance().transform.FindChild("Icon").transform.position);
                                }, false));
                            }
                            else if (gameObject.tag == "gold")
                            {
                                StartCoroutine(waitOpen(0.1f, () =>
                                {
                                    fly(() =>
                                    {
                                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1);
                                        GameManager.GetInstance().itemlist.Remove(gameObject);
                                        Destroy(gameObject);
                                        // Gold share is the floor's gold divided by three times
                                        // its monster count plus four, e.g. 100 gold and 2
                                        // monsters give 100 / (2*3 + 4) = 10; with integer values
                                        // the division rounds down.
                                        GameManager.GetInstance().savedata.AddGold(GameManager.GetInstance().nextfloor.gold / (GameManager.GetInstance().nextfloor.GetMonsterCountAll() * 3 + 4), true, false, true);
                                        GetComponent<Collider>().enabled = false;
                                    }, AccountPanel.GetInstance().transform.FindChild("GoldPanel/Icon (1)").transform.position);
                                }, false));
                            }
                            else if (gameObject.tag == "Bomb")
                            {
                                StartCoroutine(waitOpen(0.1f, () =>
                                {
                                    fly(() =>
                                    {
                                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1);
                                        GameManager.GetInstance().itemlist.Remove(gameObject);
                                        Destroy(gameObject);
                                        GetComponent<Collider>().enabled = false;
                                        // Scrolls are granted only when itempay is set, otherwise
                                        // just an error is logged; the three scroll tags use
                                        // EatItem 0, 1 and 2 and fly to UI item slots 0, 1 and 2.
                                        if (GameManager.GetInstance().itempay)
                                        {
                                            GameManager.GetInstance().savedata.EatItem(0);
                                            NoticePanel.GetInstance().Refresh("恭喜", "获得了1张炎爆术卷轴！", true, null, false, false);
                                        }
                                        else
                                        {
                                            Debug.LogError("包月版没有防守模式");
                                        }
                                    }, UIManager.GetInstance().itemlist[0].transform.position);
                                }, false));
                            }
                            else if (gameObject.tag == "FreezeBomb")
                            {
                                StartCoroutine(waitOpen(0.1f, () =>
                                {
                                    fly(() =>
                                    {
                                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1);
                                        GameManager.GetInstance().itemlist.Remove(gameObject);
                                        Destroy(gameObject);
                                        GetComponent<Collider>().enabled = false;
                                        if (GameManager.GetInstance().itempay)
                                        {
                                            GameManager.GetInstance().savedata.EatItem(1);
                                            NoticePanel.GetInstance().Refresh("恭喜", "获得了1张眩晕术卷轴！", true, null, false, false);
                                        }
                                        else
                                        {
                                            Debug.LogError("包月版没有防守模式");
                                        }
                                    }, UIManager.GetInstance().itemlist[1].transform.position);
                                }, false));
                            }
                            else if (gameObject.tag == "Protect")
                            {
                                StartCoroutine(waitOpen(0.1f, () =>
                                {
                                    fly(() =>
                                    {
                                        AudioManager.Instance.PlayEffectMusic("getItem", 0, 1);
                                        GameManager.GetInstance().itemlist.Remove(gameObject);
                                        Destroy(gameObject);
                                        GetComponent<Collider>().enabled = false;
                                        if (GameManager.GetInstance().itempay)
                                        {
                                            GameManager.GetInstance().savedata.EatItem(2);
                                            NoticePanel.GetInstance().Refresh("恭喜", "获得了1张圣盾术卷轴！", true, null, false, false);
                                        }
                                        else
                                        {
                                            Debug.LogError("包月版没有防守模式");
                                        }
                                    }, UIManager.GetInstance().itemlist[2].transform.position);
                                }, false));
                            }
                            else if (gameObject.tag == "SpecialBox")
                            {
                                // waitBattleOver is true here, so the box first waits until
                                // GameManager's battle flag is false, then 2 seconds; it uses no
                                // fly effect.
                                StartCoroutine(waitOpen(2f, () =>
                                {
                                    AudioManager.Instance.PlayEffectMusic("chest", 0, 1);
                                    // Heroes and pet stop their run animation before GameManager
                                    // receives the Box component on this object.
                                    for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
                                    {
                                        if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
                                        {
                                            GameManager.GetInstance().playerlist[i].animator.SetBool("Run", false);
                                        }
                                        if (PlayerPrefs.GetInt("mini_pet", -1) != -1) GameManager.GetInstance().pet.animator.SetBool("Run", false);
                                    }
                                    GameManager.GetInstance().GetSpecialBox(GetComponent<Box>());
                                }, true));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DOTween sequence: 0.5 s pause, spawn the effect and hide the pickup, 1 s pause,
        /// then Act, so Act runs about 1.5 s after the call, as the 1-second effect tween ends.
        /// </summary>
        private void fly(Action Act, Vector3 endpos)
        {
            Sequence q = DOTween.Sequence();
            q.AppendInterval(0.5f);
            q.AppendCallback(() =>
            {
                // Converted while the pickup is still at its landing spot, before it is moved away
                // below.
                Vector3 pos = UIControl.GetInstance().WorldToUIPoint(transform);

                GameObject fxobj = Resources.Load("mini/fx/eatcoin") as GameObject;
                GameObject init = GameObject.Instantiate<GameObject>(fxobj);
                // The parent is set before the position so the effect sits under FlyMoneyFather;
                // local z is then set to 0 under that parent.
                init.transform.parent = GameObject.Find("FlyMoneyFather").transform;
                init.transform.position = pos;
                init.transform.localPosition = new Vector3(init.transform.localPosition.x, init.transform.localPosition.y, 0);
                init.transform.DOMove(endpos, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    Destroy(init);
                });
                // The pickup is moved far away instead of destroyed, so the sequence can still run
                // Act on it; Act destroys it.
                gameObject.transform.position = new Vector3(1000, 1000, 0);
            });
            q.AppendInterval(1);
            q.AppendCallback(() =>
            {
                if (Act != null) Act();
            });
        }

        /// <summary>
        /// With waitBattleOver, polls each fixed update until GameManager.canBattle is false, then
        /// waits time seconds and runs act; without it, only the delay applies.
        /// </summary>
        IEnumerator waitOpen(float time, Action act, bool waitBattleOver = false)
        {
            while (waitBattleOver && GameManager.GetInstance().canBattle)
            {
                yield return new WaitForFixedUpdate();
            }
            yield return new WaitForSeconds(time);
            if (act != null) act();
        }
    }
}
