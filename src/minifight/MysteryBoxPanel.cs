/*
 * Sells a box whose coin cost is parsed from the price label during Init. A successful buy deducts
 * coins and plays the Spine "open" animation. When that animation completes, openbox draws five
 * random quality-4 equipment entries, adds or levels each in the save data, refreshes active
 * players and passes snapshots to getOrUpEquip. The hasbuy flag spans the time from payment to
 * animation completion and blocks both buying again and closing. needMoveTrueOnClose either
 * restores movement on close or is handed to getOrUpEquip.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class MysteryBoxPanel : PanelBase
    {
        /// <summary>
        /// When true, close re-enables movement and clears the flag; openbox forwards the flag to
        /// getOrUpEquip instead.
        /// </summary>
        public bool needMoveTrueOnClose=false;
        private static MysteryBoxPanel _instance;
        SkeletonGraphic boxSkeleton;
        Button buybtn;
        Button closebtn;
     
        public MysteryBoxPanel()
        {
        }
        public static MysteryBoxPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MysteryBoxPanel();
            }
            return _instance;
        }
        Text PriceText;
        int Price;
     
        public void Init(Transform t)
        {
            transform = t;

            buybtn = transform.FindChild("ButtonBuy").GetComponent<Button>();
            closebtn = transform.FindChild("ButtonClose").GetComponent<Button>();
            buybtn.onClick.AddListener(buybox);
            closebtn.onClick.AddListener(close);
            PriceText= transform.FindChild("Image (3)/PriceText").GetComponent<Text>();
            // The cost lives in the prefab's label text, and int.Parse throws if that text is not
            // an integer.
            Price=int.Parse(PriceText.text);

            boxSkeleton = transform.FindChild("New SkeletonGraphic").GetComponent<SkeletonGraphic>();
        }
        GameObject guang;
        /// <summary>
        /// True from payment until the open animation completes; Show resets it to false.
        /// </summary>
        bool hasbuy=false;
        public void buybox()
        {
            if (hasbuy)
            {
                return;
            }
            // On the itempay path the notice gets the shortfall; for example, Price 100 with 30
            // coins passes 70.
            if (GameManager.GetInstance().savedata.coin<Price)
            {
                if (GameManager.GetInstance().itempay)
                {
                    BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, Price - GameManager.GetInstance().savedata.coin,true);
                }
                else
                {
                    AudioManager.Instance.PlayEffectMusic("wrong", 0, 1f);
                    NoticePanel.GetInstance().Refresh("购买失败", "钻石不足！", false, null, false, false);
                }
        
            }
            else
            {
                AudioManager.Instance.PlayEffectMusic("chest", 0, 1f);
                GameManager.GetInstance().savedata.MinusCoin(Price);
                hasbuy = true;
                boxSkeleton.AnimationState.SetAnimation(0, "open", false);
                // The check needs a pending purchase, a state whose string form is "open" and an
                // active panel. Clearing hasbuy before calling openbox makes the box open once per
                // purchase.
                boxSkeleton.AnimationState.Complete += (state, trackIndex, loopCount) =>
                {
                    if (hasbuy && state.ToString() == "open" && transform.gameObject.activeSelf)
                    { 
                        hasbuy = false;
                        openbox();
                    }
                };
            }
        }
        
        void openbox()
        {
            int drawCount = 5;
         
            // The list is filtered in place below, so only entries the player can use stay in the
            // draw pool.
            List<EquipInfo> equiplist = GameManager.GetInstance().localdata.GetEquipListInfoByQuality(4);

            for (int i = 0; i < equiplist.Count; i++)
            {
                // Drops equipment whose Target hero has no save. The i-- revisits the slot that
                // the next element shifted into.
                if (GameManager.GetInstance().savedata.GetHeroSave(equiplist[i].Target)==null)
                {
                    equiplist.RemoveAt(i);
                    i--;
                    continue;
                }
                // Progress is floor + floor50 * 50. At 15 or below, equipType 2 is excluded; for
                // example, floor 10 with floor50 0 gives 10 (excluded), and floor 5 with floor50 1
                // gives 55 (kept).
                if (GameManager.GetInstance().savedata.floor+ GameManager.GetInstance().savedata.floor50 * 50<=15 && equiplist[i].equipType==2)
                {
                    equiplist.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            List<EquipSave> getlist = new List<EquipSave>();
          for (int i=0;i<drawCount;i++)
            {
                // Draws with replacement, so the same item can come up more than once and be
                // leveled again each time.
                int random = UnityEngine.Random.Range(0, equiplist.Count);
                int itemid = equiplist[random].id;
                EquipSave drawnSave = null;
                if (itemid>0 && GameManager.GetInstance().localdata.GetEquipInfo(itemid) != null)
                {
                    // A new item starts at level 1 and an owned one goes up one level.
                    if (GameManager.GetInstance().savedata.GetEquipSave(itemid) == null)
                    {
                        GameManager.GetInstance().savedata.AddEquipSave(itemid, 1);
                    }
                    else
                    {
                        GameManager.GetInstance().savedata.UpLvEquipSave(itemid, 1);
                    }

                    for (int j = 0; j < GameManager.GetInstance().playerlist.Count; j++)
                    {
                        if (GameManager.GetInstance().playerlist[j].gameObject.activeSelf)
                        {
                            GameManager.GetInstance().playerlist[j].RefreshAttribute();
                        }
                     
                    }
                    drawnSave = GameManager.GetInstance().savedata.GetEquipSave(itemid);
                }
               
                if (drawnSave != null)
                {
                    // Stores a separate object with the id and level as they are right after this
                    // draw, so each reward line keeps its own level.
                    EquipSave newsave =new EquipSave();
                    newsave.Init(drawnSave.id,drawnSave.lv);
                    getlist.Add(newsave);
                }
            }
            if (getlist.Count>0)
            {
                // The box panel hides before getOrUpEquip shows the rewards. If nothing was drawn,
                // the panel stays open.
                Show(false);
                getOrUpEquip.GetInstance().needMoveTrueOnClose = needMoveTrueOnClose;
                getOrUpEquip.GetInstance().RefreshOneByOneDifference(getlist);
            }
        }

        void close()
        {
            // Closing is ignored while a purchase is waiting for its animation.
            if (hasbuy)
            {
                return;
            }
            Show(false);
          
            if (needMoveTrueOnClose)
            {
                GameManager.GetInstance().canMove = true;
                needMoveTrueOnClose = false;
            }
        }
        /// <summary>
        /// The "guang" glow tween is created only on the first show. It rotates a relative -360
        /// degrees every 8 seconds, linearly and forever. Each show resets the purchase state,
        /// loops "idle", freezes movement and registers the panel with UIControl.
        /// </summary>
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                if (guang==null)
                {
                    guang = transform.FindChild("guang").gameObject;
                    guang.transform.DORotate(new Vector3(0, 0, -360), 8, RotateMode.Fast).SetRelative(true).SetLoops(-1).SetEase(Ease.Linear);
                }
                hasbuy = false;
                boxSkeleton.AnimationState.SetAnimation(0, "idle", true);
                GameManager.GetInstance().canMove = false;
                UIControl.GetInstance().addUI(this.transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(this.transform.gameObject);
            }
        }
    }
}
