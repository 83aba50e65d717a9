/*
 * Side-scrolling camera that follows the rightmost living hero. RefreshTarget picks the target
 * from GameManager's player list. LoadScene sets the background colour and turns rain on with a
 * 20% chance. Update eases the camera toward a point just ahead of the target, unless rest, battle
 * state or level end limits hold it back. The static instance is set in Start, so GetInstance
 * returns null before that.
 */
using UnityEngine;

namespace minifight
{
    public class PlayerCamera : MonoBehaviour {

        /// <summary>
        /// 镜头对准的移动目标
        /// </summary>
        private Transform target;

        /// <summary>
        /// 不同地图的背景色
        /// </summary>
        private Color skycolor;

        /// <summary>
        /// 场景选择
        /// </summary>
        private int scene;

        /// <summary>
        /// 下雨
        /// </summary>
        private GameObject rain;

        /// <summary>
        /// 休息点
        /// </summary>
        private bool rest;

        /// <summary>
        /// 开战
        /// </summary>
        private bool battlestart;

        private static PlayerCamera _instance;

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static PlayerCamera GetInstance()
        {
            return _instance;
        }

        void Start()
        {
            _instance = this;

            // The first child is taken as the rain object that LoadScene turns on and off.
            rain = transform.GetChild(0).gameObject;

            // Default sky colour, replaced by LoadScene and reused by SetMask.
            skycolor = new Color(127 / 255.0f, 217 / 255.0f, 240 / 255.0f);
        }

        /// <summary>
        /// 获取移动目标
        /// </summary>
        public void RefreshTarget()
        {
            // Starts at x = -100, so any active hero with hp above 0 and x greater than -100 can
            // be picked. Each later hero must be further right to replace the pick.
            Vector3 pos = Vector3.left*100;
            for (int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
            {
                if (GameManager.GetInstance().playerlist[i].gameObject.activeSelf == true
                    && GameManager.GetInstance().playerlist[i].attribute.hp > 0)
                {
                    if (GameManager.GetInstance().playerlist[i].transform.position.x > pos.x)
                    {
                        target = GameManager.GetInstance().playerlist[i].transform;
                        pos = GameManager.GetInstance().playerlist[i].transform.position;
                    }
                }
            }
            // target is not cleared at the start, so when nobody qualifies it keeps its previous
            // value. The first player is used only if no target was ever set.
            if (target == null)
            {
                target = GameManager.GetInstance().playerlist[0].transform;
            }
        }
         
        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="scene">场景种类</param>
        public void LoadScene(int scene)
        {
            this.scene = scene;
            // The three scene values set the same colour. Any other value keeps the current
            // skycolor.
            switch (scene)
            {
                case 1:
                    skycolor = new Color(12 / 255.0f, 35 / 255.0f, 39 / 255.0f);
                    break;
                case 2:
                    skycolor = new Color(12 / 255.0f, 35 / 255.0f, 39 / 255.0f);
                    break;
                case 3:
                    skycolor = new Color(12 / 255.0f, 35 / 255.0f, 39 / 255.0f);
                    break;
            }
            GetComponent<Camera>().backgroundColor = skycolor;

            // Random.Range(0, 100) returns 0 to 99, so values 0 to 19 give rain 20% of the time.
            if (Random.Range(0, 100) < 20)
            {
                rain.SetActive(true);
            }
            else
            {
                rain.SetActive(false);
            }
        }

        public void SetMask(bool b)
        {
            Camera cam = GetComponent<Camera>();
            if (b)
            {
                // -1 sets every layer bit, so all layers render. 0 renders no layers.
                cam.cullingMask = -1;
                cam.backgroundColor = skycolor;
            }
            else
            {
                cam.cullingMask = 0;
                cam.backgroundColor = Color.black;
            }
        }

        public void StartBattle(bool b)
        {
            battlestart = b;
        }

        /// <summary>
        /// Rest puts the camera at a fixed pose, and Update then stops moving it. Leaving rest
        /// resets only the rotation, and Update eases the position back afterwards.
        /// </summary>
        public void StartRest(bool b)
        {
            rest = b;
            if (b)
            {
                transform.position = new Vector3(5.47f, 3.6f, -6f);
                transform.rotation = Quaternion.Euler(18.44f, 4.242f, 0);
            }
            else
            {
                transform.rotation = Quaternion.Euler(13.78f, 0, 0);
            }
        }

        void Update()
        {
            if (rest)
            {
                return;
            }

            if (target)
            {
                //只对平铺关卡有效.
                if (GameManager.GetInstance().levelType != LevelType.Defense)
                {
                    //大战时镜头不跟随移动.
                    if (GameManager.GetInstance().canBattle == false)
                    {
                        // The camera sits ahead of the hero: 1 unit normally, 2.2 in a boss fight.
                        // Example: hero at x = 50 gives targetX = 51 or 52.2.
                        float targetX = target.transform.position.x+(GameManager.GetInstance().bossFight?2.2f:1f);
                        //不超过本关固定的右侧终点.
                        if (targetX > 94.5&&scene==1)
                        {
                            targetX = 94.5f;
                        }
                        // After the scene 1 limit of 94.5, a cap of 100 applies to every scene.
                        if (targetX > 100)
                        {
                            targetX = 100;
                        }
                        // During battle the view is lower and closer: height 2.6 and depth -8.1
                        // instead of 3.6 and -9.4.
                        Vector3 pos = new Vector3(targetX, battlestart ? 2.6f : 3.6f, battlestart ? -8.1f : -9.4f);
                        // In a boss fight the camera only moves right and never back. Otherwise it
                        // follows in either direction.
                        if (pos.x > transform.position.x||GameManager.GetInstance().bossFight==false)
                        {
                            // Each frame the camera covers 5 * deltaTime of the remaining gap,
                            // which at 60 fps is about 1/12. This gives a smooth ease toward the
                            // point.
                            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime*5);
                        }
                    }
                }
                else
                {
                    // Defence levels use the normal framing with no end caps, and still follow
                    // only while canBattle is false.
                    float targetX = target.position.x + (GameManager.GetInstance().bossFight ? 2.2f : 1f);
                    Vector3 pos = new Vector3(targetX, 3.6f, -9.4f);

                    if (GameManager.GetInstance().canBattle == false)
                    {
                        transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime * 5);
                    }
                }
                
            }
        }

    }
}
