/*
 * Boot scene controller: sets frame rate and screen sleep, prepares the UI singletons and reads
 * the bundled config. It starts the GSDK only when the config turns on itempay. Each frame it
 * reads TV remote or keyboard keys, either asking for a player name or loading the next scene, and
 * opens an exit confirmation on back. The next scene is the world guide until the GuideZero pref
 * holds a value, and the main scene after that.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using GSDKUnityLib;
using LitJson;

namespace minifight
{
    public class StartMenu : MonoBehaviour
    {
        /// <summary>
        /// Inspector switch; when set, Awake wipes every PlayerPrefs key before anything else reads
        /// them.
        /// </summary>
        public bool qingdang;

        private void Awake()
        {
            Application.targetFrameRate = 30;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (qingdang)
            {
                PlayerPrefs.DeleteAll();
            }
            UIControl.GetInstance().Init(transform);
            UIControl.GetInstance().changeUIImmediatly(GameObject.Find("Nightmare"));
            NoticePanel.GetInstance().Init(transform.FindChild("notice"));

            // The name panel is only set up when no player name is stored yet.
            if (PlayerPrefs.GetString("mininame", string.Empty).Equals(string.Empty))
            {
                NamePanel.GetInstance().Init(transform.FindChild("namePanel"), "portaldata.db");
                NamePanel.GetInstance().SetStartMenu(this);
            }

            transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(GotoMain);

            #region 配置文件
            bool itempay = false;
            TextAsset t = Resources.Load("config") as TextAsset;
            if (t != null)
            {
                // Config text has the form key=value,key=value. Entries without '=' are skipped,
                // and a value of 1 means true, e.g. "itempay=1,cyber=0". int.Parse throws on a
                // non-numeric value.
                string[] strs = t.text.Split(new char[] { ',' });
                foreach (string str in strs)
                {
                    string[] ss = str.Split(new char[] { '=' });
                    if(ss.Length <= 1)
                    {
                        continue;
                    }
                    bool relivepay = int.Parse(ss[1]) == 1;
                    switch (ss[0])
                    {
                        case "itempay":
                            itempay = relivepay;
                            break;
                        // monthtotal is recognised but has no effect here.
                        case "monthtotal":
                            break;
                        case "cyber":
                            ControlUITV.iscyber = relivepay;
                            break;
                    }
                }
            }
            if(itempay)
            {
                GSDK.Instance.Initialize();
            }
            transform.FindChild("channel").GetComponent<Text>().text = GSDK.Instance.GSDKChannelName + GSDK.Instance.PackageVersionName;
            #endregion
        }

        public void StartGame()
        {
            GotoMain();
        }

        void Update()
        {
            // No input is read while the notice dialog is open, so its own buttons handle the
            // keys.
            if (NoticePanel.GetInstance().transform.gameObject.activeSelf)
            {
                return;
            }
            if (
                        ControlUITV.GetKeyDownForChannel(KeyCode.UpArrow) ||
                        ControlUITV.GetKeyDownForChannel(KeyCode.DownArrow) ||
                        ControlUITV.GetKeyDownForChannel(KeyCode.LeftArrow) ||
                        ControlUITV.GetKeyDownForChannel(KeyCode.RightArrow) ||
                        ControlUITV.GetKeyDownForChannel(KeyCode.Return) ||
                        ControlUITV.GetKeyDownForChannel(UIControl.DPAD_CENTER) ||
                        ControlUITV.GetKeyDownForChannel(KeyCode.JoystickButton0)
                   )
            {
                // First confirm without a stored name opens the name panel instead of leaving the
                // scene.
                if (PlayerPrefs.GetString("mininame", string.Empty).Equals(string.Empty))
                {
                    NamePanel.GetInstance().Show(true);
                    AudioManager.Instance.PlayEffectMusic("click", 0, 1f);
                }
                else
                {
                    AudioManager.Instance.PlayEffectMusic("click", 0, 1f);
                    GotoMain();
                }
            }
            if (ControlUITV.GetKeyDownForChannel(KeyCode.Escape) || ControlUITV.GetKeyDownForChannel(KeyCode.JoystickButton1))
            {
                AudioManager.Instance.PlayEffectMusic("click", 0, 1f);
                NoticePanel.GetInstance().Refresh("通知", "是否要退出游戏？", false, CloseGame);
            }
        }

        void CloseGame()
        {
            if (GSDK.Instance.hasPlatformExitGame())
            {
                // When the platform has its own exit flow, the app exits only if its callback
                // reports true; otherwise Application.Quit is used.
                GSDK.Instance.platformExitGame((exit) => {
                    if (exit)
                    {
                        GSDK.Instance.OnAppExiting();
                    }
                });
            }
            else
            {
                Application.Quit();
            }
        }
        
        public void GotoMain()
        {
            // GuideZero stays empty until set elsewhere, so a fresh install goes to the world
            // guide scene.
            if (PlayerPrefs.GetString("GuideZero", string.Empty).Equals(string.Empty))
            {
                SceneManager.LoadScene("worldguide");
            }
            else
            {
                SceneManager.LoadScene("main");
            }
        }
    }
}
