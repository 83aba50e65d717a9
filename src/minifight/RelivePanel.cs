/*
 * Runs the revive screen shown after the heroes die: a countdown from a stored death time, and
 * then a free revive or an early revive paid in coins. RelivePanel is not a MonoBehaviour, so Init
 * creates a helper object whose per-frame callback drives Update, and coroutines run on that
 * object. Show(true) starts the countdown and Update ticks it down. When time runs out, Update
 * swaps the Waiting view for the ReadyGo view. Relive raises the stored wait for the next death,
 * then plays the revive animation and hands control back to GameManager.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

namespace minifight
{
    public class RelivePanel : PanelBase
    {
        /// <summary>
        /// True only while the countdown runs; Update does nothing otherwise, ReliveBtn works only
        /// when it is false and RmbRelive only when it is true.
        /// </summary>
        private bool active;
        /// <summary>
        /// Helper MonoBehaviour created in Init; it supplies both the Update callback and the
        /// coroutine host for reliveAnim.
        /// </summary>
        private MonoComponent mono;
        private Text timeText;
        private Slider slider;
        /// <summary>
        /// Countdown length in seconds, persisted under mini_relivetime (default 30) and raised
        /// after each revive.
        /// </summary>
        private int relivetime;
        /// <summary>
        /// Parsed from savedata.deadtime in Show; the countdown is measured from this moment.
        /// </summary>
        private DateTime deadDate;

        private static RelivePanel _instance;
        public static RelivePanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RelivePanel();
            }
            return _instance;
        }

        private GameObject waiting;
        private GameObject readyGo;
        private GameObject status;
        private GameObject level;
        /// <summary>
        /// Must run before Show or Update, since every UI reference and the mono helper are set
        /// here.
        /// </summary>
        public void Init(Transform t)
        {
            transform = t;
            GameObject go = new GameObject("relive");
            mono = go.AddComponent<MonoComponent>();
            // Hooks this panel's Update onto the helper's per-frame callback, because a plain
            // class gets no Unity Update of its own.
            mono.OnUpdate = this.Update;

            timeText = t.FindChild("Waiting/time").GetComponent<Text>();
            slider = t.FindChild("Waiting/Slider").GetComponent<Slider>();
            waiting = t.FindChild("Waiting").gameObject;
            readyGo = t.FindChild("ReadyGo").gameObject;

            t.FindChild("ReadyGo/relivebtn").GetComponent<Button>().onClick.AddListener(ReliveBtn);

            status = GameObject.Find("status");
            level = GameObject.Find("Level");

            relivetime = PlayerPrefs.GetInt("mini_relivetime", 30);

            t.FindChild("Waiting/rmbRelivebtn").GetComponent<Button>().onClick.AddListener(RmbRelive);
            
            // Without itempay the coin revive button is hidden and ControlUITV's buttons[1] is
            // made unselectable, so focus cannot land on it.
            if (!GameManager.GetInstance().itempay)
            {
                transform.GetComponent<ControlUITV>().buttons[1].canchoose = false;
                t.FindChild("Waiting/rmbRelivebtn").gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (active)
            {
                // Both spans are taken from the same deadDate, so elapsed plus timeLeft is about
                // relivetime.
                TimeSpan elapsed = DateTime.Now - deadDate;
                TimeSpan timeLeft = deadDate.AddSeconds(relivetime) - DateTime.Now;
                // Time is up: switch to the ReadyGo view, make buttons[0] selectable, block
                // buttons[1] and move the focus to buttons[0].
                if (elapsed.TotalSeconds >= relivetime)
                {
                    active = false;
                    waiting.SetActive(false);
                    readyGo.SetActive(true);
                    transform.GetComponent<ControlUITV>().buttons[0].canchoose = true;
                    transform.GetComponent<ControlUITV>().buttons[1].canchoose = false;
                    transform.GetComponent<ControlUITV>().ChangeChooseBtn(transform.GetComponent<ControlUITV>().buttons[0]);
                    transform.GetComponent<ControlUITV>().refresh();
                    // With GameManager.auto set, the revive happens at once, without waiting for
                    // the button.
                    if (GameManager.GetInstance().auto)
                    {
                        Relive();
                    }
                }
                else
                {
                    // Fraction of the wait that has passed, e.g. relivetime 60 and 15 s elapsed
                    // gives 0.25.
                    slider.value = (float)elapsed.TotalSeconds / relivetime;

                    // Zero-pads to mm:ss, e.g. 44.6 s left gives Minutes 0 and Seconds 44, so
                    // "00:44". TimeSpan.Minutes drops whole hours, but the largest stored wait
                    // (1200 s) stays under one hour.
                    string m = timeLeft.Minutes >= 10 ? "" + timeLeft.Minutes : "0" + timeLeft.Minutes;
                    string s = timeLeft.Seconds >= 10 ? "" + timeLeft.Seconds : "0" + timeLeft.Seconds;
                    timeText.text = m + ":" + s;
                }
            }
        }

        private void Relive()
        {
            Battle.GetInstance().hasDied = false;
            if (GameManager.GetInstance().itempay)
            {
                // Paid builds step the wait up 30→60→180→300→600→1200 s. Any other stored value,
                // 1200 included, has no case and stays unchanged.
                switch (PlayerPrefs.GetInt("mini_relivetime", 30))
                {
                    case 30:
                        PlayerPrefs.SetInt("mini_relivetime", 60);
                        break;
                    case 60:
                        PlayerPrefs.SetInt("mini_relivetime", 180);
                        break;
                    case 180:
                        PlayerPrefs.SetInt("mini_relivetime", 300);
                        break;
                    case 300:
                        PlayerPrefs.SetInt("mini_relivetime", 600);
                        break;
                    case 600:
                        PlayerPrefs.SetInt("mini_relivetime", 1200);
                        break;
                }
                // Reloads the field so the next countdown uses the new value.
                relivetime = PlayerPrefs.GetInt("mini_relivetime");
                if (PlayerPrefs.GetInt("mini_pet", -1) != -1)
                {
                    GameManager.GetInstance().relivePet.animator.SetBool("Upset", false);
                }
            }
            else
            {
                // Free builds add 30 s per revive only while the wait is below 300, e.g. 270→300,
                // after which it stays at 300.
                if (PlayerPrefs.GetInt("mini_relivetime", 30) < 300)
                {
                    PlayerPrefs.SetInt("mini_relivetime", PlayerPrefs.GetInt("mini_relivetime", 30) + 30);
                    relivetime = PlayerPrefs.GetInt("mini_relivetime", 30);
                }
            }
            PlayerPrefs.Save();
            // Stops Update before the animation so the ReadyGo switch cannot fire during the 3 s
            // wait.
            active = false;
            mono.StartCoroutine(reliveAnim());
            
            GameObject txt = Resources.Load("mini/ui/skill") as GameObject;
            GameObject txtSkill = GameObject.Instantiate(txt, GameObject.Find("Message").transform);
            txtSkill.transform.localScale = Vector3.one;
            Text tSkill = txtSkill.GetComponentInChildren<Text>();
            tSkill.text = "英雄已复活";
            txtSkill.transform.localPosition = Vector3.zero;
            txtSkill.gameObject.SetActive(true);
            AudioManager.Instance.PlayEffectMusic("relive", 0, 1f);
        }

        private IEnumerator reliveAnim()
        {
            Show(false);
            // Only players with lv above 0 are brought back, reset to unit scale and made to jump.
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count;i++)
            {
                if (GameManager.GetInstance().playerlist[i].attribute.lv > 0)
                {
                    GameManager.GetInstance().playerlist[i].showRecover(false);
                    GameManager.GetInstance().playerlist[i].transform.localScale = Vector3.one;
                    GameManager.GetInstance().playerlist[i].gameObject.SetActive(true);
                    GameManager.GetInstance().playerlist[i].PlayJump();
                }
            }
            // WaitForSeconds uses scaled time, so the hand-off to GameManager.Relive waits 3 game
            // seconds.
            yield return new WaitForSeconds(3f);
            GameManager.GetInstance().Relive(true);
        }

        private void ReliveBtn()
        {
            if (!active)
            {
                Relive();
            }
        }

        private void RmbRelive()
        {
            // The coin revive is only accepted while the countdown is still running.
            if (active)
            {
                if (GameManager.GetInstance().savedata.coin >= 50)
                {
                    Relive();
                    GameManager.GetInstance().savedata.MinusCoin(50);
                }
                else
                {
                    // Not enough coins: the notice is given the shortfall, e.g. 20 coins gives 30.
                    BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, 50 - GameManager.GetInstance().savedata.coin,true);
                }
            }
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                for (int i = 0; i < GameManager.GetInstance().playerlist.Count;i++)
                {
                    // Hero saves are indexed from 1, so playerlist[i] pairs with GetHeroSave(i +
                    // 1).
                    if (GameManager.GetInstance().savedata.GetHeroSave(i + 1) != null)
                    {
                        GameManager.GetInstance().playerlist[i].transform.localScale = Vector3.one;
                        GameManager.GetInstance().playerlist[i].gameObject.SetActive(true);

                        GameManager.GetInstance().playerlist[i].animator.SetTrigger("Upset");
                    }
                }
                GameManager.GetInstance().pet.gameObject.SetActive(false);
                status.SetActive(false);
                level.SetActive(false);
                // The countdown starts only when a death time was saved; otherwise the panel is
                // shown without arming Update.
                if(GameManager.GetInstance().savedata.deadtime != string.Empty)
                {
                    waiting.SetActive(true);
                    readyGo.SetActive(false);
                    active = true;
                    transform.GetComponent<ControlUITV>().buttons[0].canchoose = false;
                    if (GameManager.GetInstance().itempay)
                    {
                        transform.GetComponent<ControlUITV>().buttons[1].canchoose = true;
                        transform.GetComponent<ControlUITV>().ChangeChooseBtn(transform.GetComponent<ControlUITV>().buttons[1]);
                        transform.GetComponent<ControlUITV>().refresh();
                    }

                    UIControl.GetInstance().addUI(transform.gameObject);

                    // DateTime.Parse uses the current culture, so deadtime must be written in a
                    // format that culture reads.
                    deadDate = DateTime.Parse(GameManager.GetInstance().savedata.deadtime);
                }
            }
        }
    }
}
