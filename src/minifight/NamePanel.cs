/*
 * Runs the name-entry panel. Init binds the input field and buttons under the given transform,
 * loads name parts and banned words from a SQLite file in StreamingAssets, and fills the field
 * with a random name. RandName joins one entry from each of two name-part lists and briefly swaps
 * the dice image. Ok rejects empty or banned text, stores the name in PlayerPrefs under mininame,
 * hides the panel and starts the game through the StartMenu passed to SetStartMenu. The word lists
 * live on the singleton and load only while the first list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

namespace minifight
{
    /// <summary>
    /// 命名UI
    /// </summary>
    public class NamePanel : PanelBase {
        private static NamePanel _instance;
        /// <summary>
        /// 等单例
        /// </summary>
        /// <returns></returns>
        public static NamePanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new NamePanel();
            }
            return _instance;
        }

        string filename;

        /// <summary>
        /// 输入框
        /// </summary>
        InputField input;

        /// <summary>
        /// 随机图片
        /// </summary>
        Transform image;

        /// <summary>
        /// 随机图片帧动画的图片形象
        /// </summary>
        Sprite spriteOrigin;
        Sprite sprite;

        /// <summary>
        /// 第一个随机名字列表
        /// </summary>
        List<string> name01list = new List<string>();

        /// <summary>
        /// 第二个随机名字列表
        /// </summary>
        List<string> name02list = new List<string>();

        /// <summary>
        /// 不能取的名字列表
        /// </summary>
        List<string> wrongnamelist = new List<string>();
        /// <summary>
        /// Lets the roll made during loading skip the image flash, so only later rolls from the
        /// button animate.
        /// </summary>
        bool firstRandom = true;
        MonoComponent monoCom;

        StartMenu startMenu;
        /// <summary>
        /// t must contain children named Input, randButton, Button and rand. Ok calls startMenu, so
        /// SetStartMenu must run before the player can press OK.
        /// </summary>
        public void Init(Transform t, string dbname)
        {
            transform = t;
            filename = dbname;

            input = t.FindChild("Input").GetComponent<InputField>();

            t.FindChild("randButton").GetComponent<Button>().onClick.AddListener(RandName);
            t.FindChild("Button").GetComponent<Button>().onClick.AddListener((Ok));


            spriteOrigin = Resources.Load<GameObject>("mini/ui/rand").GetComponent<Image>().sprite;
            sprite = Resources.Load<GameObject>("mini/ui/moveRand").GetComponent<Image>().sprite;

            image = t.FindChild("rand");
            monoCom = t.gameObject.AddComponent<MonoComponent>();

            // The lists stay on the singleton, so a later Init reuses them and does not read the
            // database again.
            if (name01list.Count == 0)
            {
                LoadName();
            }

        }

        /// <summary>
        /// 读取随机名数据
        /// </summary>
        void LoadName()
        {
            // Waits in a loop until WWW has read the whole file, which holds the main thread until
            // then. It then copies the bytes into a memory stream that the SQLite wrapper opens.
            SQLiteDB db = new SQLiteDB();

            string url = Path.Combine(Application.streamingAssetsPath, filename);
            WWW www = new WWW(url);
            while (!www.isDone) { }
            if (www.bytes.Length > 0)
            {
                MemoryStream stream = new MemoryStream();
                stream.Write(www.bytes, 0, www.bytes.Length);
                db.OpenStream("stream2", stream);


                // Banned words are loaded first because IsNameOK, used while filling the name
                // lists below, checks against them.
                SQLiteQuery smt = new SQLiteQuery(db, "SELECT * FROM WrongName");
                while (smt.Step())
                {
                    wrongnamelist.Add(smt.GetString("Name"));
                }
                smt.Release();

                smt = new SQLiteQuery(db, "SELECT * FROM Name");
                while (smt.Step())
                {
                    // Each row feeds the two lists separately. A banned part is dropped without
                    // dropping its partner, so the two lists can differ in length.
                    if (IsNameOK(smt.GetString("Name01")))
                    {
                        name01list.Add(smt.GetString("Name01"));
                    }
                    if (IsNameOK( smt.GetString("Name02")))
                    {
                        name02list.Add(smt.GetString("Name02"));
                    }
                }
                smt.Release();

                db.Close();
            }
            else { Debug.LogError("没有找到data"); }

            db.Close();

            // firstRandom is still true at this point, so the first name appears without the image
            // animation.
            RandName();
        }


        private void RandName()
        {
            // Random.Range with int arguments excludes the maximum, so each index stays inside its
            // list. For example, lists of 20 and 30 entries give 600 combinations.
            input.text = name01list[UnityEngine.Random.Range(0, name01list.Count)] + name02list[UnityEngine.Random.Range(0, name02list.Count)];


            if (firstRandom)
            {
                firstRandom = false;
                return;
            }

            image.GetComponent<Image>().sprite = sprite;
            // The MonoComponent added in Init runs this callback after a delay of 0.15 and puts
            // the original sprite back, which makes the flash.
            monoCom.StartCoroutine(0.15f, (object x) => {
                image.GetComponent<Image>().sprite = spriteOrigin;
            });
        }

        private void Ok()
        {
            if (input.text != string.Empty)
            {
                // Rejects the text if any banned word appears anywhere in it, not only as a whole
                // name.
                if (IsNameOK(input.text))
                {
                    PlayerPrefs.SetString("mininame", input.text);
                    Show(false);

                    startMenu.StartGame();
                }
                else
                {
                    NoticePanel.GetInstance().Refresh("取名失败", "包含非法字符!");
                }
            }
            else
            {
                NoticePanel.GetInstance().Refresh("取名失败", "昵称不能为空!");
            }
        }

        /// <summary>
        /// 是否是合法的名字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsNameOK(string str)
        {
            // Does a case-sensitive substring check against every banned word. An empty banned
            // list accepts any text.
            for (int i = 0; i < wrongnamelist.Count; i++)
            {
                if (str.Contains(wrongnamelist[i]))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Registers the panel with UIControl when it opens and removes it when it closes.
        /// </summary>
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
            }
        }


        public void SetStartMenu(StartMenu menu)
        {
            startMenu = menu;
        }
    }
}
