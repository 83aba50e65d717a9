/*
 * Shows a hero's awakening result. Refresh revives and resets the chosen hero in the battle, saves
 * it, places a display model in the panel, pauses game time through Show, and starts a count-up of
 * hp, att and def. Update, attached through a MonoComponent in Init, runs that count-up on
 * unscaled time so it still advances while timeScale is 0. Close restores time and background
 * audio. GetItemUI is a separate component that shows a short pickup popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace minifight
{
    public class GetAwakePanel : PanelBase
    {
        private static GetAwakePanel _instance;
        /// <summary>
        /// Holds the time scale from before Show(true) paused the game, so Show(false) can put it
        /// back.
        /// </summary>
        private float timeScale;

        private bool openByHero;

        private int heroID;

        private GameObject button;

        private Text hpText;
        private Text defText;
        private Text attText;

        /// <summary>
        /// aniFlag, timer and times drive the count-up in Update; Refresh resets all three.
        /// </summary>
        private bool aniFlag;
        private float timer;
        private int times;

        private GameObject awakeHero;

        private MonoComponent mono;

        //数字
        private float hpNum;
        private float attNum;
        private float defNum;

        public static GetAwakePanel GetInstance()
        {
            if (_instance == null) 
            {
                _instance = new GetAwakePanel();
            }
            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;

            button = t.FindChild("Button").gameObject;
            hpText = t.FindChild("hp").GetComponent<Text>();
            defText = t.FindChild("def").GetComponent<Text>();
            attText = t.FindChild("att").GetComponent<Text>();

            button.GetComponent<Button>().onClick.AddListener(Close);

            // Update is not called by the engine on this plain class, so a MonoComponent on the
            // panel object forwards its update to it.
            mono = this.transform.gameObject.AddComponent<MonoComponent>();
            mono.OnUpdate = Update;
        }
        private void Close()
        {
            Show(false);
            // Show(false) has just restored the saved scale; this line then forces it to 1, so
            // closing through the button always resumes normal speed.
            Time.timeScale = 1;
            AudioManager.Instance.GoOnBg();

            if (!GameManager.GetInstance().canBattle)
                GameManager.GetInstance().GuideUnPause();
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                timeScale = Time.timeScale;
                Time.timeScale = 0f;
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {
                Time.timeScale = timeScale;
                UIControl.GetInstance().closeUI(transform.gameObject);
            }
        }

        void Update()
        {
            if (aniFlag)
            {
                timer += Time.unscaledDeltaTime;
                // A step runs each time the elapsed time passes 0.05 × times seconds. Each step
                // adds one thirtieth of the awake bonus, and the display shows the value cut down
                // to an integer. times starts at 1 and becomes k+1 after the k-th step, so it
                // reaches 31 after the 30th step, about 1.5 seconds in. By then the whole bonus
                // has been added, and the exact stats from playerlist replace the counted values.
                if (timer > 0.05f * times)
                {
                    times++;

                    hpNum += GameManager.GetInstance().localdata.GetHeroInfo(heroID).hpAwake / 30.0f;
                    attNum += GameManager.GetInstance().localdata.GetHeroInfo(heroID).attAwake / 30.0f;
                    defNum += GameManager.GetInstance().localdata.GetHeroInfo(heroID).defAwake / 30.0f;
                    hpText.text = ((int)hpNum).ToString();
                    attText.text = ((int)attNum).ToString();
                    defText.text = ((int)defNum).ToString();

                    if (times >= 31)
                    {
                        hpText.text = GameManager.GetInstance().playerlist[heroID - 1].attribute.maxhp.ToString();
                        attText.text = GameManager.GetInstance().playerlist[heroID - 1].attribute.att.ToString();
                        defText.text = GameManager.GetInstance().playerlist[heroID - 1].attribute.def.ToString();
                        button.SetActive(true);
                        // The close button was hidden during the count, so the focus table is
                        // refreshed once it appears.
                        transform.GetComponent<ControlUITV>().refresh();
                        aniFlag = false;
                    }
                }
            }
        }

        //获得觉醒

        public void Refresh(int heroID,bool openByHero=false)
        {
            // heroID is 1-based, and playerlist is indexed by heroID minus 1. Every player is
            // moved with AwakePosition. Only the awakened hero is revived: its coroutines and
            // tween are stopped, it is set to full hp with a reset state and normal scale, and its
            // attributes are saved.
            for(int i=0;i<GameManager.GetInstance().playerlist.Count;i++)
            {
                GameManager.GetInstance().playerlist[i].AwakePosition();
                if(i==heroID-1)
                {
                    GameManager.GetInstance().playerlist[i].StopAllCoroutines();
                    GameManager.GetInstance().playerlist[i].gameObject.SetActive(true);
                    if(GameManager.GetInstance().playerlist[i].tween!=null)
                    {
                        GameManager.GetInstance().playerlist[i].tween.Kill(false);
                        GameManager.GetInstance().playerlist[i].tween=null;
                    }
                    GameManager.GetInstance().playerlist[i].animator.SetTrigger("relieve");
                    GameManager.GetInstance().playerlist[heroID -1].attribute.hp = GameManager.GetInstance().playerlist[heroID - 1].attribute.maxhp;
                    GameManager.GetInstance().playerlist[heroID -1].RefreshHp();
                    GameManager.GetInstance().playerlist[heroID -1].ResetPlayerState();
                    GameManager.GetInstance().playerlist[heroID -1].transform.localScale=Vector3.one;
                    GameManager.GetInstance().savedata.UpdateHeroSave(GameManager.GetInstance().playerlist[heroID - 1].attribute);
                    GameManager.GetInstance().savedata.SavePlayer();
                }

                if(GameManager.GetInstance().playerlist[i].gameObject.activeSelf){//激活状态
                    // For players that are still active, a running goFrontCor coroutine is stopped
                    // when heroID is 1, or when heroID is 2 and that player's HP is at or below 0.
                    if(heroID - 1 == 0 || (heroID - 1 == 1 && GameManager.GetInstance().playerlist[i].attribute.HP <=0)) //abel 已激活或befana已激活并死亡
                    {
                        if(GameManager.GetInstance().playerlist[i].goFrontCor!=null)//当前为前进去中 状态
                        {
                            GameManager.GetInstance().playerlist[i].StopCoroutine(GameManager.GetInstance().playerlist[i].goFrontCor);
                        }
                    }
                }

                
            }
            UIManager.GetInstance().RefreshPlayer();
            UIManager.GetInstance().RefreshPlayerSkill();

            this.openByHero = openByHero;
            this.heroID = heroID;
            //创建英雄
            if (awakeHero)
                Object.Destroy(awakeHero);
            GameObject awakeObj = Resources.Load("mini/Player" + heroID) as GameObject;
            awakeHero = Object.Instantiate(awakeObj, transform.FindChild("after/Awake"));
            awakeHero.transform.localPosition = new Vector3(0, 6, -295f);
            awakeHero.transform.localScale = Vector3.one * 75;
            awakeHero.transform.localRotation = Quaternion.Euler(new Vector3(0, 168, 0));
            awakeHero.GetComponent<Player>().AwakeUI();
            // The model's animator must use unscaled time, or it would freeze while Show sets
            // timeScale to 0.
            awakeHero.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;

            button.SetActive(false);
            Show(true);

            aniFlag = true;
            timer = 0;
            times = 1;
            // Counting starts from the current stat minus the awake bonus, so after 30 steps of
            // bonus/30 it ends at the current stat. For example, maxhp 500 with hpAwake 60 starts
            // at 440 and adds 2 per step.
            hpNum = GameManager.GetInstance().playerlist[heroID - 1].attribute.maxhp - GameManager.GetInstance().localdata.GetHeroInfo(heroID).hpAwake;
            attNum = GameManager.GetInstance().playerlist[heroID - 1].attribute.att - GameManager.GetInstance().localdata.GetHeroInfo(heroID).attAwake;
            defNum = GameManager.GetInstance().playerlist[heroID - 1].attribute.def - GameManager.GetInstance().localdata.GetHeroInfo(heroID).defAwake;
        }
    }

    public class GetItemUI : MonoBehaviour
    {
        private Image icon;
        private Text itemName, des;

        /// <summary>
        /// Child components are looked up on the first call only. Bomb, FreezeBomb and Protect each
        /// set their own icon, name and text; any other type keeps the previous content but still
        /// shows the popup.
        /// </summary>
        public void GetItem(ItemType itemType)
        {
            if (icon == null)
            {
                icon = transform.FindChild("Item").GetComponent<Image>();
            }

            if (itemName == null)
            {
                itemName = transform.FindChild("ItemName").GetComponent<Text>();
            }

            if (des == null)
            {
                des = transform.FindChild("Des").GetComponent<Text>();
            }

            switch (itemType)
            {
                case ItemType.Bomb:
                    icon.sprite = Resources.Load<GameObject>("mini/ui/bomb").GetComponent<Image>().sprite;
                    itemName.text = "<color=red>炎爆术</color>";
                    des.text = "使用造成伤害";
                    break;
                case ItemType.FreezeBomb:
                    icon.sprite = Resources.Load<GameObject>("mini/ui/freezeBomb").GetComponent<Image>().sprite;
                    itemName.text = "<color=purple>眩晕术</color>";
                    des.text = "使用造成眩晕";
                    break;
                case ItemType.Protect:
                    icon.sprite = Resources.Load<GameObject>("mini/ui/protect").GetComponent<Image>().sprite;
                    itemName.text = "<color=green>圣盾术</color>";
                    des.text = "使用增加防御";
                    break;
            }
            gameObject.SetActive(true);

            // Any pending hide is cancelled first, so a new pickup restarts the full 2-second
            // display instead of being cut short by the earlier timer.
            CancelInvoke("Disappear");
            Invoke("Disappear" , 2f);
        }

        private void Disappear()
        {
            gameObject.SetActive(false);
        }
    }
}
