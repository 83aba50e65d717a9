/*
 * Popup that presents newly obtained or upgraded equipment. Each Refresh overload decides between
 * the obtain and level-up layouts, applies any hp change, and calls beginshow, which resets the
 * UI, fills in the texts, shows the panel and builds a DOTween timeline. In one-by-one mode the
 * timeline ends by calling DoOne, which moves to the next save and calls Refresh again; when the
 * steps run out, doend shows the close button. Init must run before anything else, because every
 * other method uses the children it looks up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
namespace minifight
{

    public class getOrUpEquip : PanelBase
    {
        /// <summary>
        /// When a caller sets this, close re-enables GameManager movement once and then clears the
        /// flag.
        /// </summary>
        public bool needMoveTrueOnClose;
        /// <summary>
        /// True for a level-up and false for a first obtain; it selects the uplvaction/Textuplv
        /// layout or the getaction/Textget layout.
        /// </summary>
        private bool islvup;
        /// <summary>
        /// Levels gained in the current showing; the level before the gain is lv - GetCount.
        /// </summary>
        private int GetCount;
        /// <summary>
        /// While true, the timeline calls DoOne at 4.2 s instead of ending at 2.7 s.
        /// </summary>
        private bool OneByOne= false;

        /// <summary>
        /// In this mode, DoOne takes each next save from GetDifferenceList instead of building one
        /// at lv + 1.
        /// </summary>
        private bool isGetDifference = false;
        List<EquipSave> GetDifferenceList = new List<EquipSave>();

        /// <summary>
        /// Steps still to show; DoOne decrements it and ends the chain once it is below 1.
        /// </summary>
        private int OneByOneCount = 0;

        private EquipSave equipsave;
        private EquipIcon equipIcon;

        
        private GameObject guang;
        private GameObject Imageto;
        private GameObject Imageup;

        private Text equipnametext;
        private Text equiplvtext;
        private Text pinztext;
        private Text pinz;
        private GameObject Textget;
        private GameObject Textuplv;
        private GameObject getaction;
        private GameObject uplvaction;
        private GameObject Textdes;
        
        private GameObject button;

        private static getOrUpEquip _instance;
        public static getOrUpEquip GetInstance()
        {
            if (_instance == null)
            {
                _instance = new getOrUpEquip();
            }
            return _instance;
        }

        /// <summary>
        /// 初始化 加载UI
        /// </summary>		
        public void Init(Transform t)
        {
            // Each lookup below expects a child of this exact name, otherwise FindChild yields
            // null and the access throws.
            transform = t;
            Textdes = t.FindChild("Textdes").gameObject;
            Textget = t.FindChild("Textget").gameObject;
            Textuplv = t.FindChild("Textuplv").gameObject;
            getaction = t.FindChild("getaction").gameObject;
            uplvaction = t.FindChild("uplvaction").gameObject;
            Imageto = uplvaction.transform.FindChild("Imageto").gameObject;
            Imageup = uplvaction.transform.FindChild("Imageup").gameObject;
            guang = t.FindChild("gua").gameObject;
            equipIcon = new EquipIcon();
            equipIcon.Init(transform.FindChild("equipIcon").transform);
            equipnametext = t.FindChild("Name").GetComponent<Text>();
            equiplvtext = t.FindChild("Name/lv").GetComponent<Text>();
            pinztext = t.FindChild("pinz/Text").GetComponent<Text>();
            pinz = t.FindChild("pinz").GetComponent<Text>();
            button = t.FindChild("Button").gameObject;
            // The close button stays hidden until doend shows it.
            button.transform.GetComponent<Button>().onClick.AddListener(close);
        }

        void close()
        {
            Show(false);
            if (needMoveTrueOnClose)
            {
                GameManager.GetInstance().canMove = true;
                needMoveTrueOnClose = false;
            }
        }

        /// <summary>
        /// Fills the name, level, quality and description from the current save's EquipInfo.
        /// equipColors is indexed by quality - 1, so quality starts at 1.
        /// </summary>
        void updataEquip()
        {
            EquipInfo _info = equipsave.GetInfo();
            //图标
            equipIcon.updata(_info, equipsave);
            //名字
            equipnametext.text = _info.name;
            equipnametext.color = EquipIcon.equipColors[_info.quality - 1];
            //等级
            equiplvtext.text = "" + (equipsave.lv - 1);
            equiplvtext.color = EquipIcon.equipColors[_info.quality - 1];
            // At lv 1 there is no bonus level, so the name is centred and the level text is
            // hidden.
            if (equipsave.lv < 2)
            {
                equipnametext.alignment = TextAnchor.MiddleCenter;
                equipnametext.transform.localPosition = new Vector3(0, equipnametext.transform.localPosition.y, equipnametext.transform.localPosition.z);
                equiplvtext.gameObject.SetActive(false);
            }
            else
            {
                equipnametext.alignment = TextAnchor.MiddleRight;
                equipnametext.transform.localPosition = new Vector3(-70, equipnametext.transform.localPosition.y, equipnametext.transform.localPosition.z);
                equipnametext.text = equipnametext.text + "+";
                equiplvtext.gameObject.SetActive(true);
            }
            //品质
            pinztext.text = EquipIcon.GetQualityStr(_info.quality);
            pinztext.color = EquipIcon.equipColors[_info.quality - 1];

            //描述
            float addvalue = equipsave.GetAddValue();

            if (islvup)
            {
                // The value before the gain. For example, lv 5 with GetCount 2 reads the value at
                // level 3.
                float oldvalue = _info.GetAddValueForLv(equipsave.lv - GetCount);

                Text Text_1 = uplvaction.transform.FindChild("Text_1").GetComponent<Text>();
                Text Text_2 = uplvaction.transform.FindChild("Text_2").GetComponent<Text>();
                Text Text_3 = uplvaction.transform.FindChild("Text_3").GetComponent<Text>();
                Text Text_4 = uplvaction.transform.FindChild("Text_4").GetComponent<Text>();

                string des = _info.des;
                // des can hold a literal backslash-n. Only the text after the last one is kept,
                // and the + 2 skips those two characters. A marker at index 0 is left in place.
                int index = des.LastIndexOf("\\n");
                if (index > 0)
                {
                    des = des.Substring(index + 2, des.Length - index - 2);
                }

                // The line must contain {0}. The text before it goes to Text_1, the old value to
                // Text_2 and the new value, in green, to Text_3.
                int _index = des.IndexOf("{0}");
                string before_str = des.Substring(0, _index);
                string after_str = des.Substring(_index + 3, des.Length - _index - 3);
                string greenstr = "<color=#6DFF34FF>{0}</color>";

                Text_1.text = before_str;
                Text_4.text = string.Empty;
                // Skill bonuses are shown as percentages.
                if (_info.AddType == Addition.Skill)
                {
                    Text_2.text = oldvalue + "%";
                    Text_3.text = string.Format(greenstr, addvalue + "%");
                }
                else
                {
                    Text_2.text = oldvalue + string.Empty;
                    Text_3.text = string.Format(greenstr, addvalue);
                }
            }
            else
            {
                string des = _info.des;
                int index = des.LastIndexOf("\\n");
                if (index > 0)
                {
                    des = des.Substring(index + 2, des.Length - index - 2);
                }

                // When obtaining, the whole line is formatted with only the new value substituted.
                Text Text_5 = getaction.transform.FindChild("Text").GetComponent<Text>();
                if (_info.AddType == Addition.Skill)
                {
                    Text_5.text = string.Format(des, "<color=#6DFF34FF>" + addvalue + "%</color>");
                }
                else
                {
                    Text_5.text = string.Format(des, "<color=#6DFF34FF>" + addvalue + "</color>");
                }
            }
        }

        /// <summary>
        /// 清理ui
        /// </summary>
        void ResetUi()
        {
            // Puts every animated element back at the start state that showAction animates from:
            // hidden, zero scale, or parked off-screen at x -1000.
            transform.FindChild("equipIcon").gameObject.SetActive(false);
            guang.gameObject.SetActive(false);

            uplvaction.transform.FindChild("Text_3").gameObject.SetActive(false);
            uplvaction.transform.FindChild("Text_3").transform.localScale = new Vector3(1, 1, 1);

            uplvaction.transform.localPosition = new Vector3(-1000, -155, 0);
            getaction.transform.localPosition = new Vector3(-1000, -155, 0);
            Imageup.transform.localPosition = new Vector3(205, -2, 0);

            equipnametext.transform.localScale = new Vector3(0, 0, 0);
            equiplvtext.transform.localScale = new Vector3(1, 1, 1);
            Textget.gameObject.SetActive(false);
            Textuplv.gameObject.SetActive(false);
            Textget.transform.localScale = Vector3.zero;
            Textuplv.transform.localScale = Vector3.zero;
            pinz.gameObject.SetActive(false);
            // pinz starts at scale 5 and showAction shrinks it to 1, which gives the stamp-in
            // effect.
            pinz.transform.localScale = new Vector3(5, 5, 5);
            pinztext.transform.localScale = new Vector3(1, 1, 1);
            button.SetActive(false);
            Textdes.SetActive(false);

            // These ids are the endless loops: 110 rotates the light, 113 bobs the arrow and 115
            // pulses the header. They are not part of mySequence, so they have to be killed here.
            DOTween.Kill(110);
            DOTween.Kill(113);
            DOTween.Kill(115);
            // A popup still playing is stopped, so its callbacks cannot run into the next one.
            if (mySequence != null)
            {
                mySequence.Kill();
            }
        }

        /// <summary>
        /// 播放装备加锤子
        /// </summary>
        public void showAction()
        {
            // Timeline: at 0.5 s the icon, light and name appear; at 0.8 s the level grows and
            // changes; at 1.3 s the quality stamp appears; at 2 s the header appears; at 2.3 s the
            // description slides in; and at 2.7 s the new value appears and the popup ends or
            // waits for DoOne at 4.2 s.
            mySequence = DOTween.Sequence();
            if (islvup)
            {
                // The old level is shown first and switched at about 1.1 s. For example, lv 5 with
                // GetCount 2 shows 3 and then 4.
                equiplvtext.text = "" + (equipsave.lv - GetCount - 1);
            }
            else
            {
                equiplvtext.text = "" + (equipsave.lv - 1);
            }
            mySequence.InsertCallback(0.5f, () =>
            {
                transform.FindChild("equipIcon").gameObject.SetActive(true);
                guang.gameObject.SetActive(true);
            });
            mySequence.Insert(0.5f, equipnametext.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutElastic));

            mySequence.InsertCallback(1.3f, () =>
            {
                pinz.gameObject.SetActive(true);
                pinz.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutCubic);
            });

            if (islvup)
            {
                mySequence.InsertCallback(0.8f, () =>
                {
                    equiplvtext.transform.DOScale(new Vector3(2.5f, 2.5f, 1), 0.3f).OnComplete(() =>
                    {
                        equiplvtext.text = "" + (equipsave.lv - 1);
                    });
                });
                mySequence.InsertCallback(1.3f, () =>
                {
                    equiplvtext.transform.DOScale(new Vector3(1, 1, 1), 0.6f);
                });
            }

            mySequence.InsertCallback(1.6f, () =>
            {
                pinztext.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.3f);
            });
            mySequence.InsertCallback(1.9f, () =>
            {
                pinztext.transform.DOScale(new Vector3(1, 1, 1), 0.8f);
            });

            if (islvup)
            {
                mySequence.Insert(2.3f, uplvaction.transform.DOLocalMove(new Vector3(0, -155, 0), 0.3f).SetEase(Ease.OutCubic));
            }
            // getaction also moves during a level-up, but beginshow has deactivated it, so only
            // uplvaction is seen.
            mySequence.Insert(2.3f, getaction.transform.DOLocalMove(new Vector3(0, -155, 0), 0.3f).SetEase(Ease.OutCubic));

            mySequence.InsertCallback(2f, () =>
            {
                GameObject headerText = Textuplv;
                if (!islvup)
                {
                    headerText = Textget;
                }
                headerText.SetActive(true);
                var headerTransform = headerText.transform;
                headerTransform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.3f).OnComplete(() =>
                {
                    headerTransform.DOScale(new Vector3(1f, 1f, 1f), 0.6f).OnComplete(() =>
                    {
                        // The id lets ResetUi stop this endless pulse.
                        headerTransform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(115);
                    });
                });
            });
            mySequence.InsertCallback(2.7f, () =>
            {
                if (islvup)
                {
                    uplvaction.transform.FindChild("Text_3").gameObject.SetActive(true);
                    var imageUpPos = Imageup.transform.localPosition;
                    // The arrow bobs 15 units up and down without end until id 113 is killed by
                    // ResetUi or Show(false).
                    Imageup.transform.DOLocalMove(new Vector3(imageUpPos.x, imageUpPos.y + 15, imageUpPos.z), 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetId(113);
                    uplvaction.transform.FindChild("Text_3").transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.3f).OnComplete(() =>
                    {
                        uplvaction.transform.FindChild("Text_3").transform.DOScale(new Vector3(1, 1, 1f), 0.8f);
                    });
                }
                if (!OneByOne)
                {
                    doend();
                }
            });
            if (OneByOne)
            {
                mySequence.InsertCallback(4.2f, () =>
                {
                    DoOne();
                });
            }
            // The light rotation runs outside mySequence, so killing the sequence does not stop
            // it; only id 110 does.
            guang.transform.DORotate(new Vector3(0, 0, -360), 3f, RotateMode.Fast).SetRelative().SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).SetId(110);

        }

        void doend()
        {
            // The button pops in from 0.1 scale. When it finishes, the choose button and
            // description appear, and in auto mode the panel closes at once.
            button.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            button.SetActive(true);
            button.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                transform.GetComponent<ControlUITV>().showChooseBtn(true);
                Textdes.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
                Textdes.SetActive(true);
                Textdes.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
                if (GameManager.GetInstance().auto)
                {
                    close();
                }
            });
        }
        /// <summary>
        /// Advances the chain by one step, or ends it. In difference mode the index is Count -
        /// remaining - 1. For example, with Count 3 the remaining count goes 3→2, 1, 0 and picks
        /// indexes 0, 1, 2, then the next call ends the chain.
        /// </summary>
        private void DoOne()
        {
            if (OneByOneCount < 1)
            {
                OneByOne = false;
                isGetDifference = false;
                // The list reference is dropped here, so RefreshOneByOneDifference must be given a
                // list again before difference mode can run.
                GetDifferenceList = null;
                doend();
            }
            else
            {
                OneByOneCount = OneByOneCount - 1;
                if (isGetDifference)
                {
                    equipsave = GetDifferenceList[GetDifferenceList.Count- OneByOneCount - 1];
                    Refresh(equipsave);
                }
                else
                {
                    // The next step is a new save of the same id one level higher. It is shown
                    // through the single-level Refresh, so each step applies one level of hp.
                    EquipSave nextequipsave = new EquipSave();
                    nextequipsave.Init(equipsave.id, equipsave.lv + 1);
                    equipsave = nextequipsave;
                    Refresh(equipsave);
                }
            }
        }

        /// <summary>
        /// The current popup timeline, kept so that ResetUi can kill it.
        /// </summary>
        DG.Tweening.Sequence mySequence;

        void saveHeroHp(EquipSave _equipsave, int addlv)
        {
            // Only Life equipment changes hp. The hero's hp rises by the value at lv minus the
            // value at lv - addlv, where the second term is 0 if lv is not above addlv. For
            // example, 120 against 100 gives +20.
            EquipInfo equipinfo = _equipsave.GetInfo();
            if (equipinfo.AddType == Addition.Life)
            {
                float addvalue = equipinfo.GetAddValueForLv(_equipsave.lv);
                float addvalueold = 0;
                if (_equipsave.lv > addlv)
                {
                    addvalueold = equipinfo.GetAddValueForLv(_equipsave.lv - addlv);
                }
                // Target is a 1-based index into playerlist. Only an active hero with hp above 0
                // is healed and saved.
                if (GameManager.GetInstance().playerlist[equipinfo.Target - 1].gameObject.activeSelf
                    && GameManager.GetInstance().playerlist[equipinfo.Target - 1].attribute.hp > 0)
                {
                    GameManager.GetInstance().playerlist[equipinfo.Target - 1].attribute.hp += (int)(addvalue - addvalueold);
                    GameManager.GetInstance().savedata.UpdateHeroSave(GameManager.GetInstance().playerlist[equipinfo.Target - 1].attribute);
                    UIManager.GetInstance().RefreshPlayer();
                    GameManager.GetInstance().savedata.SavePlayer();
                }
            }
        }

        public void RefreshOneByOne(EquipSave _equipsave,int addlv)
        {
            // Saves with id 0 or lv 0 are ignored.
            if (_equipsave == null || _equipsave.id == 0 || _equipsave.lv == 0)
            {
                return;
            }
            OneByOne = true;
            OneByOneCount = addlv;
            EquipSave oldequipsave = new EquipSave();
            // The start is lv - addlv, which is not shown itself. For example, lv 5 with addlv 2
            // starts at 3, shows 4 and then 5, and then ends.
            oldequipsave.Init(_equipsave.id, _equipsave.lv - OneByOneCount);
            equipsave = oldequipsave;
            DoOne();
        }
        public void RefreshOneByOneDifference(List<EquipSave> list)
        {
            if (list.Count==0)
            {
                return;
            }
            OneByOne = true;
            OneByOneCount = list.Count;
            isGetDifference = true;
            GetDifferenceList = list;
            // Items are shown in list order, starting at index 0 through DoOne.
            equipsave = GetDifferenceList[0];
            DoOne();
        }
        public void Refresh(EquipSave _equipsave, int count)
        {            
            if (_equipsave == null || _equipsave.id == 0 || _equipsave.lv == 0)
            {
                return;
            }
            // If count equals lv, every level came from nothing, so it counts as an obtain;
            // otherwise it is a level-up over count levels.
            if (_equipsave.lv == count)
            {
                islvup = false;
            }
            else
            {
                islvup = true;
            }
            // The hp change is applied before the fields change, so it uses the incoming save and
            // count.
            saveHeroHp(_equipsave, count);
            equipsave = _equipsave;
            GetCount = count;
            beginshow();
        }

        public void Refresh(EquipSave _equipsave)
        {
            AudioManager.Instance.PlayEffectMusic("getEquip");
            if (_equipsave == null || _equipsave.id == 0 || _equipsave.lv == 0)
            {
                return;
            }
            // Level 1 means newly obtained; any higher level counts as a single-level upgrade.
            if (_equipsave.lv == 1)
            {
                islvup = false;
            }
            else if (_equipsave.lv > 1)
            {
                islvup = true;
            }
            saveHeroHp(_equipsave,1);
            equipsave = _equipsave;
            GetCount = 1;
            beginshow();
        }
        private void beginshow()
        {
            // The order matters: the reset and texts come before Show, and showAction then
            // animates from that reset state.
            ResetUi();
            updataEquip();
            if (!islvup)
            {
                Textget.SetActive(true);
                Textuplv.SetActive(false);
                getaction.SetActive(true);
                uplvaction.SetActive(false);
            }
            else
            {
                Textget.SetActive(false);
                Textuplv.SetActive(true);
                getaction.SetActive(false);
                uplvaction.SetActive(true);
            }
            Show(true);
            showAction();
        }
        /// <summary>
        /// Opening the panel registers it with UIControl. Closing it unregisters the panel, kills
        /// the light and arrow loops, and leaves one-by-one mode, so a pending chain stops.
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
                DG.Tweening.DOTween.Kill(110);
                DG.Tweening.DOTween.Kill(113);
                OneByOne = false;
                isGetDifference = false;
            }
        }
    }
}
