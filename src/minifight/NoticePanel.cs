/*
 * Modal message box with a queue. A notice that arrives while the box is open waits in two
 * parallel lists, and each OK press shows the next one. The last OK closes the box and runs the
 * pending action. Showing the box saves Time.timeScale and sets it to 0, and hiding restores the
 * saved value, so time-scaled play stops while a notice is up. A defence flag carried with the
 * notices makes that final OK clear the level if GameManager reports the defence as over.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace minifight
{
    /// <summary>
    /// 通知UI
    /// </summary>
    public class NoticePanel : PanelBase
    {
        private static NoticePanel _instance;
        public static NoticePanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NoticePanel();
            }
            return _instance;
        }
        Text text;
        Text title;
        bool isDefense;
        Action okAction;

        List<string> titleList = new List<string>();
        List<string> textList = new List<string>();


        /// <summary>
        /// Time scale in effect before the box opened, put back when it closes.
        /// </summary>
        float timeScale;

        /// <summary>
        /// t must contain Button, CancelButton, Text and Title. Init must run before Refresh, which
        /// reads transform and both button fields.
        /// </summary>
        public void Init(Transform t)
        {
            transform = t;
            okButton = t.FindChild("Button").gameObject;
            okButton.GetComponent<Button>().onClick.AddListener(Ok);
            cancelButton = t.FindChild("CancelButton").gameObject;
            cancelButton.GetComponent<Button>().onClick.AddListener(Close);

            text = t.FindChild("Text").GetComponent<Text>();
            title = t.FindChild("Title").GetComponent<Text>();

        }

        /// <summary>
        /// Cancel hides the box without running okAction, and queued messages stay in the lists.
        /// </summary>
        private void Close()
        {
            Show(false);
        }


        private void Ok()
        {
            // Refresh always adds to both lists together, so they hold the same count.
            if (titleList.Count > 0 && textList.Count > 0)
            {
                title.text = titleList[0];
                text.text = textList[0];
                titleList.RemoveAt(0);
                textList.RemoveAt(0);
            }
            else
            {
                Show(false);
                if (okAction != null)
                {
                    okAction();
                    // Cleared after it runs, so the action fires only once.
                    okAction = null;
                }

                if (isDefense)
                {
                    if (GameManager.GetInstance().defenseOver)
                    {
                        isDefense = false;
                        GameManager.GetInstance().defenseOver = false;
                        GameManager.GetInstance().ClearLevel();
                    }
                }
            }

        }

        GameObject okButton;
        GameObject cancelButton;
        /// <summary>
        /// The button layout and the preselected button follow the latest call, even when that
        /// call's message is only queued.
        /// </summary>
        public void Refresh(string title, string str,bool isDefense=false,Action okAction=null,bool showCancel=false,bool chooseCancel=false)
        {
            // A queued notice without an action or the defence flag keeps those of the notices
            // before it. The action runs once, after the last queued notice.
            this.okAction = okAction ?? (transform.gameObject.activeSelf ? this.okAction : null);
            this.isDefense = isDefense || (transform.gameObject.activeSelf && this.isDefense);
            if (transform.gameObject.activeSelf)
            {
                titleList.Add(title);
                textList.Add(str);


            }
            else
            {
                this.title.text = title;
                text.text = str;

                Show(true);
            }


            if (showCancel)
            {
                // With Cancel visible, OK moves left to sit beside it. Without Cancel, OK is
                // centred at x 0.
                okButton.GetComponent<RectTransform>().anchoredPosition=new Vector2(-96,-68.8f);
                cancelButton.gameObject.SetActive(true);
                cancelButton.GetComponent<TVBtn>().canchoose = true;
            }
            else
            {
                okButton.GetComponent<RectTransform>().anchoredPosition=new Vector2(0, -68.8f);
                cancelButton.gameObject.SetActive(false);
                cancelButton.GetComponent<TVBtn>().canchoose = false;
            }

            if (chooseCancel)
            {
                transform.GetComponent<ControlUITV>().ChangeChooseBtn(2);
            }
            else
            {
                transform.GetComponent<ControlUITV>().ChangeChooseBtn(1);
            }
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIControl.GetInstance().addUI(transform.gameObject);
                // The old value is saved before zeroing so that hiding restores the previous
                // speed. While timeScale is 0, Time.deltaTime is 0 and time-scaled movement stops.
                timeScale = Time.timeScale;
                Time.timeScale = 0;
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
                Time.timeScale = timeScale;
            }
        }

    }
}
