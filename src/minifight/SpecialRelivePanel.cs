/*
 * Shows a confirm dialog that offers an instant revive for 50 coins and pauses the game while it
 * is open. BuyRelieve stores the caller's confirm and cancel callbacks, sets the prompt text by
 * level type and opens the panel. Ok and Exit each run their callback once and clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace minifight
{
    public class SpecialRelivePanel : PanelBase
    {
        private float timeScale;
        private Text desR;
        private Text title;

        private static SpecialRelivePanel _instance;
        public static SpecialRelivePanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SpecialRelivePanel();
            }
            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;
            t.FindChild("Button").GetComponent<Button>().onClick.AddListener(Ok);
            t.FindChild("Exit").GetComponent<Button>().onClick.AddListener(Exit);

            desR = t.FindChild("DesR").GetComponent<Text>();
            title = t.FindChild("Title").GetComponent<Text>();
            title.text = "立即复活";
        }

        private void Exit()
        {
            // The back callback runs at most once; clearing it stops a later Exit from firing it
            // again.
            if (backAction != null)
            {
                backAction();
                backAction = null;
            }
            Show(false);
        }

        private void Ok()
        {
            AudioManager.Instance.PlayEffectMusic("right", 0, 1f);
            if (okAction != null)
            {
                // The coin check happens before the callback runs; with too few coins the dialog
                // stays open and okAction is kept for a retry.
                if (GameManager.GetInstance().savedata.coin >= 50)
                {
                    okAction();
                    okAction = null;
                    GameManager.GetInstance().savedata.MinusCoin(50);
                    Show(false);
                }
                else
                {
                    // Passes the shortfall, e.g. 35 coins gives 15 more needed.
                    BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, 50 - GameManager.GetInstance().savedata.coin,true);
                }
            }
        }

        private Action okAction;
        private Action backAction;
        public void BuyRelieve(Action okAction = null, Action backAction = null)
        {
            this.okAction = okAction;
            this.backAction = backAction;

            // Only the prompt wording changes by level type; the price is 50 coins either way.
            if (GameManager.GetInstance().levelType == LevelType.Defense)
            {
                desR.text = "英雄已阵亡,保护小男孩任务即将失败,是否花费";
            }
            else
            {
                desR.text = "英雄已阵亡,护送小女孩任务即将失败,是否花费";
            }

            Show(true);
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                // Saves the current time scale before freezing the game, so Show(false) can
                // restore it.
                timeScale = Time.timeScale;
                UIControl.GetInstance().addUI(transform.gameObject);
                Time.timeScale = 0f;
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
                // Restores the scale saved by the last Show(true).
                Time.timeScale = timeScale;
            }
        }
    }
}
