/*
 * Plays a scripted intro cutscene with three characters and then loads the "main" scene. Awake
 * finds the camera, canvas, skip panel and the three Player objects with their speech bubbles,
 * records their start positions and spawns the background prefab. Start then builds a single
 * DOTween sequence: the loading overlay fades, players 2 and 3 walk while the camera follows, the
 * first dialogue plays, a large bubble pops and the boss music starts, player 1 runs over, and the
 * second dialogue plays. After that a final run triggers the scene change. Update can pause
 * everything with Time.timeScale 0 and show the skip panel, whose buttons either resume or jump
 * straight to main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace minifight
{
    public class GuideAction : MonoBehaviour
    {
        private GameObject Canvas;
        private GameObject loading;
        private GameObject MainCamera;
        private List<GuidePlayer> playerlist = new List<GuidePlayer>();
        private List<GameObject> talkobjlist = new List<GameObject>();
        private GameObject TalkObjBig;
        private GameObject SkipPanel;
        private Vector3 player1Pos;
        private Vector3 player2Pos;
        private Vector3 player3Pos;
        private Vector3 cameraPos;

        /// <summary>
        /// Returns the instance stored by the most recent Awake.
        /// </summary>
        public static GuideAction GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GuideAction();
            }
            return _instance;
        }
        void Awake () {
            _instance = this;  //设置该类的静态实例。
            // The source found here is later switched to the boss music clip.
            audiosource = GameObject.Find("Audio Source").GetComponent<AudioSource>();
            MainCamera = GameObject.Find("Main Camera").gameObject;
            Canvas = GameObject.Find("Canvas").gameObject;
            UIControl.GetInstance().Init(Canvas.transform);
            TalkObjBig = Canvas.transform.FindChild("TalkObjBig").gameObject;
            TalkObjBig.SetActive(false);
            SkipPanel = Canvas.transform.FindChild("SkipPanel").gameObject;
            SkipPanel.SetActive(false);

            UIControl.GetInstance().Init(GameObject.Find("Canvas").transform);
            UIControl.GetInstance().changeUIImmediatly(SkipPanel);

            // The skip panel is shown while Time.timeScale is 0, so its button graphics are
            // flagged with dontusetimescale.
            SkipPanel.transform.FindChild("Button/choose").GetComponentInChildren<SkeletonGraphic>().dontusetimescale = true;
            // Time.timeScale is global and is not reset by a scene load, so both buttons restore
            // it to 1.
            SkipPanel.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(()=>{
                SkipPanel.SetActive(false);
                gotoMian();
                Time.timeScale = 1;
            });
            SkipPanel.transform.FindChild("close/choose").GetComponentInChildren<SkeletonGraphic>().dontusetimescale = true;
            SkipPanel.transform.FindChild("close").GetComponent<Button>().onClick.AddListener(()=>{
                Time.timeScale = 1;
                SkipPanel.SetActive(false);
            });

            loading = Canvas.transform.FindChild("loading").gameObject;


            // Pairs PlayerN with TalkObjN for N = 1 to 3, so index 0 of each list is Player1. Each
            // bubble stays hidden until that player's Talk is called.
            for (int i = 0;i< 3 ;i ++)
            {
                GuidePlayer player = GameObject.Find("Player"+(i+1)).GetComponent<GuidePlayer>();
                playerlist.Add(player);

                GameObject talkObj = Canvas.transform.FindChild("TalkObj"+(i+1)).gameObject;
                talkobjlist.Add(talkObj);
                player.setTalkObj(talkObj);
                talkObj.SetActive(false);
            }
            // These start positions are captured before any tween runs; Start derives all walk and
            // run targets from them.
            player1Pos = playerlist[0].transform.localPosition;
            player2Pos = playerlist[1].transform.localPosition;
            player3Pos = playerlist[2].transform.localPosition;
            cameraPos = MainCamera.transform.localPosition;


            GameObject scene = (GameObject)Instantiate(Resources.Load("mini/scene")) ;
            scene.transform.localPosition = new Vector3(-46.5f,0);
        }

        // Use this for initialization
        void Start () {
            
            // 开场动画
            loading.SetActive(true);
            // Every step in Start is appended to this one sequence, so each step begins only when
            // the previous interval or tween has ended.
            mySequence = DOTween.Sequence();   
            Debug.Log("begintime:"+System.DateTime.Now);
            // Adds one second of idle time before the fade.
            mySequence.PrependInterval(1);
            

            
            var image =  loading.transform.FindChild("Image").GetComponent<Image>();
            // Fades the overlay image to black at alpha 0.2 over 2 s; the next callback then hides
            // the whole overlay.
            mySequence.Append(image.DOColor(new Color(0,0,0,0.2f),2).SetEase(Ease.Linear).OnComplete(()=>{

            })); 
            mySequence.AppendCallback(()=>{
                loading.SetActive(false);
            });

            // Walk time until player 2 is beginTalkX short of the camera, e.g. cameraPos.x 10,
            // player2Pos.x 0 gives |10-6.1-0|/1 = 3.9 s.
            var walkToTalkTime = Mathf.Abs (cameraPos.x -beginTalkX - player2Pos.x)/(walkspeed);
            // Sums the delay column of talktable: 0 plus seven rows of 3 gives 21 s.
            float talkTime = 0;
            for (int i = 0; i<talktable.Length  ; i ++ )
            {
                talkTime +=  float.Parse(talktable[i][2]);
            }
            // Adds a 3 s buffer after the last line. With the 3.9 s example, alltime is 3.9 + 21 +
            // 3 = 27.9 s, so player 2 walks 27.9 units at speed 1.
            var alltime = walkToTalkTime + talkTime + 3;
            mySequence.AppendCallback(()=>{
                // 2.和3走进来
                playerlist[1].PlayWalk();
                playerlist[2].PlayWalk();
                // Once player 2 is within beginMoveCameraX (2.3) of the camera's start x, the
                // camera is held 2.3 units ahead of player 2 and only moves forward from there.
                playerlist[1].transform.DOLocalMoveX (player2Pos.x + alltime *walkspeed,alltime).SetEase(Ease.Linear).OnUpdate(()=>{
                    if (playerlist[1].transform.localPosition.x +beginMoveCameraX  >= cameraPos.x )
                    {
                        var nowPos = MainCamera.transform.localPosition;
                        MainCamera.transform.localPosition = new Vector3(playerlist[1].transform.localPosition.x+ beginMoveCameraX,nowPos.y,nowPos.z);
                    }
                }).OnComplete(()=>{
                    playerlist[1].PlayWalk();
                    playerlist[2].PlayWalk();
                });
                
                playerlist[2].transform.DOLocalMoveX (player3Pos.x + alltime *walkspeed,alltime).SetEase(Ease.Linear);
            }); 
            // The walk callback returns at once, so this interval runs while the walk tweens
            // continue.
            mySequence.AppendInterval(walkToTalkTime);
            // Each row is speaker number (1-based), text, and the delay before the line is shown.
            // The first row has delay 0, so it appears as soon as the walk interval ends.
            // Per-iteration locals give each callback its own row.
            for (int i = 0; i<talktable.Length  ; i ++ )
            {
                string[] row = talktable[i];
                var player = playerlist[int.Parse(row[0])-1];
                var talkstr = row[1];
                var lineDelay = float.Parse(row[2]);
                mySequence.AppendInterval(lineDelay);
                mySequence.AppendCallback(()=>{
                    player.Talk(talkstr);
                });
            }
            // This interval is always the 3 s buffer. Because the walk lasts alltime, the boss
            // step starts exactly as players 2 and 3 stop.
            mySequence.AppendInterval(alltime - walkToTalkTime -talkTime);
            mySequence.AppendCallback(()=>{
                // 进入boss
                TalkObjBig.SetActive(true);
                TalkObjBig.transform.localScale = Vector3.zero;
                TalkObjBig.transform.DOScale(new Vector3(1,1,1),0.2f).SetEase(Ease.InOutBack).OnComplete(()=>{
                    TalkObjBig.transform.DOScale(new Vector3(0.9f,0.9f,1),0.05f).SetLoops(10,LoopType.Yoyo).SetEase(Ease.InOutBack);
                });

                // Counts an int from 0 to 50 over 5 s, which is 10 per second. It reaches 30 after
                // about 3 s, when the bubble is hidden and the boss clip starts. The activeSelf
                // check stops the clip restarting on later frames that still read 30.
                int number = 0;
                var countTween = DOTween.To(() => number, x => number = x, 50, 5).SetEase(Ease.Linear);
                Action<int> onCount = new Action<int>((num)=>{
                    if (num == 30  && TalkObjBig.activeSelf)
                    {
                        TalkObjBig.SetActive(false);
                        AudioClip ac = Resources.Load("mini/sound/bossBgm") as AudioClip;
                        audiosource.clip = ac;
                        audiosource.Play();
                    }
                });
                countTween.OnUpdate(()=>{
                    onCount(number);
                });
            });
            
            // Player 1 stops 3 units beyond where player 2's walk ends, e.g. player2Pos.x 0 with
            // alltime 27.9 gives 30.9.
            var tox = player2Pos.x + alltime *walkspeed + 3;

            if (tox > player1Pos.x) Debug.LogError("2和3走的位置超过了1");

            // Uses run speed 5, so a 10-unit gap takes 2 s.
            var runTime =Mathf.Abs (player1Pos.x - tox)/(runspeed);
            // No interval separates this from the boss callback, so player 1 starts running in the
            // same moment the big bubble appears.
            mySequence.AppendCallback(()=>{
                // 1跑出去
                playerlist[0].PlayRun();
                playerlist[0].transform.DOLocalMoveX (tox,runTime).SetEase(Ease.Linear).OnComplete(()=>{
                    playerlist[0].StopRun();
                });
            }); 
            // The second dialogue waits until player 1 has arrived.
            mySequence.AppendInterval(runTime); 

            for (int i = 0; i<talktable2.Length  ; i ++ )
            {
                string[] row = talktable2[i];
                var player = playerlist[int.Parse(row[0])-1];
                var talkstr = row[1];
                var lineDelay = float.Parse(row[2]);
                mySequence.AppendInterval(lineDelay);
                mySequence.AppendCallback(()=>{
                    player.Talk(talkstr);
                });
                // An optional fourth column "2And3Go" makes players 2 and 3 turn to yaw -90 one
                // second after the line. They then run 10 units left relative to their position,
                // taking 10/5 = 2 s.
                if (row.Length>3 && row[3] == "2And3Go")
                {
                    mySequence.AppendInterval(1);
                    mySequence.AppendCallback(()=>{
                        playerlist[1].transform.localRotation = Quaternion.Euler(0,-90,0);
                        playerlist[2].transform.localRotation = Quaternion.Euler(0,-90,0);
                        playerlist[1].PlayRun();
                        playerlist[2].PlayRun();
                        playerlist[1].transform.DOLocalMoveX (-10,10/runspeed).SetEase(Ease.Linear).SetRelative();
                        playerlist[2].transform.DOLocalMoveX (-10,10/runspeed).SetEase(Ease.Linear).SetRelative();
                    });
                }

                // After the last line, player 1 turns to yaw 90 and runs 10 units right. The scene
                // change waits for that tween, not for the sequence itself.
                if (i == talktable2.Length -1)
                {
                    mySequence.AppendInterval(1);
                    mySequence.AppendCallback(()=>{
                        playerlist[0].transform.localRotation = Quaternion.Euler(0,90,0);
                        playerlist[0].PlayRun();
                        playerlist[0].transform.DOLocalMoveX (10,10/runspeed).SetEase(Ease.Linear).SetRelative().OnComplete(()=>{
                            gotoMian();
                        });
                    });
                }
            }
        }
        
        // Update is called once per frame
        void Update () {
            // Pauses only when the panel is hidden; pressing the key again while it is open does
            // nothing.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
            {
                if (!SkipPanel.activeSelf)
                {
                    Time.timeScale = 0;
                    SkipPanel.SetActive(true);
                    SkipPanel.GetComponent<ControlUITV>().showChooseBtn(true);
                    AudioManager.Instance.PlayEffectMusic("click",0,1);
                }
            }
        }

        /// <summary>
        /// Shared exit for the skip button and the end of the cutscene. It stores GuideZero as
        /// "true" before loading main.
        /// </summary>
        void gotoMian()
        {
            PlayerPrefs.SetString("GuideZero","true");
            SceneManager.LoadScene("main");
        }

        private Sequence mySequence;
        private Sequence mySequence2;
        private Sequence mySequence3;
		
		private AudioSource audiosource;

        private static GuideAction _instance;
        private float endx = 3;
        /// <summary>
        /// Units per second; the relative 10-unit runs take 10/runspeed = 2 s.
        /// </summary>
        private float walkspeed = 1;
        private float runspeed = 5;
        /// <summary>
        /// Columns are speaker (1 to 3), text and the delay in seconds before that line.
        /// </summary>
        private string[][] talktable = new string[][]{
            new string[]{"2","又是和平的一天啊~","0"},
            new string[]{"3","是啊！","3"},
            new string[]{"2","距离上次魔物入侵已经有15年了吧？","3"},
            new string[]{"3","是的,它们应该已经不敢再来了","3"},
            new string[]{"2","哈哈，还记得它们那次被打的瑟瑟发抖","3"},
            new string[]{"3","只要我们还在，这个村庄就是安全的！","3"},
            new string[]{"2","巡逻结束后叫上战士一起喝杯酒吧！","3"},
            new string[]{"3","给力！就这么愉快的决定了！","3"}
            };
        /// <summary>
        /// beginTalkX sets how far short of the camera's start x player 2 is when the first line is
        /// spoken. beginMoveCameraX is the lead the camera keeps over player 2.
        /// </summary>
        private float beginTalkX = 6.1f;
        private float beginMoveCameraX = 2.3f;
        
        /// <summary>
        /// Uses the same columns as talktable, plus an optional fourth action tag.
        /// </summary>
        private string[][] talktable2 = new string[][]{
            new string[]{"1","发现了大量魔物，它们已经在村庄门口集合了！","0"},
            new string[]{"3","什么？它们竟然还敢再来？","3"},
            new string[]{"2","看来它们并没有吸取教训，哈哈!","3"},
            new string[]{"1","别大意，这次魔物数量极多，而且有几个没见过的大家伙！","3"},
            new string[]{"1","你们赶紧通知村民做好防备，我先去前面顶着。","3"},
            new string[]{"2","你一定能行！","3"},
            new string[]{"3","游侠，我们走！","3","2And3Go"},
            new string[]{"1","可恶的魔兽，看我不一巴掌抡晕你们！","3"},
            };
    }
}
