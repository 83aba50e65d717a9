/*
 * Runs one pet entry in the pet menu. Init wires the buy, use and check buttons and shows the
 * pet's name and its price (or "free"). Refresh picks the button for this pet's action slot in the
 * shared array based on ownership, which is read from PlayerPrefs "mini_pet_have"+id, and on the
 * unlock floor. It then rebuilds the navigation table and restores the selection. Buying spends
 * coins, records ownership, makes the pet active and shows a notice; pet 1's notice leads into the
 * end of the guide.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace minifight
{
    public class petPanelUI:PanelBase
    {
        /// <summary>
        /// 1-based pet id, matching petInfoList[id - 1] and child name "pet0"+id.
        /// </summary>
        private int id;
        TVBtn[] btns;
        ControlUITV controlUITV;
        public void Init(Transform t,int id, TVBtn[] btns, ControlUITV controlUITV)
        {
            this.controlUITV = controlUITV;
            this.btns = btns;
            this.id = id;
            transform = t;
            t.FindChild("price").GetComponentInChildren<Button>().onClick.AddListener(BuyPet);

            t.FindChild("UseButton").GetComponent<Button>().onClick.AddListener(ChangePetShowNotice);
            t.FindChild("checkButton").GetComponent<Button>().onClick.AddListener(CheckPet);
            t.FindChild("Name").GetComponent<Text>().text = GameManager.GetInstance().localdata.petInfoList[id - 1].name;
            if (GameManager.GetInstance().localdata.petInfoList[id-1].price==0)
            {
                t.FindChild("price").GetComponentInChildren<Text>().text = "免费";
            }
            else
            {
                t.FindChild("price").GetComponentInChildren<Text>().text = GameManager.GetInstance().localdata.petInfoList[id - 1].price + "";
            }

            t.FindChild("use").gameObject.SetActive(false);
          
        }
        public void Refresh()
        {
            int nowbtnindex = 0;
            // A null first slot means the table has not been built yet, so selection starts at 0.
            // Otherwise the current selection is kept across the rebuild.
            if (btns[0] != null)
            {
                nowbtnindex = controlUITV.nowBtn.btnIndex;
            }
            // The check button goes in slot id+4; for example, id 1 uses 5 and id 5 uses 9.
            btns[id + 4] = transform.FindChild("checkButton").GetComponent<TVBtn>();

            if (PlayerPrefs.GetInt("mini_pet_have" + id, 0) == 0)
            {
                // A pet unlocks once maxfloor reaches unlockLevel. The lock label shows
                // unlockLevel+1; for example, unlockLevel 4 reads "5关解锁".
                if (GameManager.GetInstance().savedata.maxfloor >= GameManager.GetInstance().localdata.petInfoList[id - 1].unlockLevel)
                {
                    btns[id-1] = transform.FindChild("price").GetComponentInChildren<TVBtn>();
                    transform.FindChild("price").gameObject.SetActive(true);
                    transform.FindChild("lockButton").gameObject.SetActive(false);
                }
                else
                {
                    // A locked pet has no action button, so its action slot reuses the check
                    // button to keep navigation filled.
                    btns[id - 1] = transform.FindChild("checkButton").GetComponent<TVBtn>();
                    transform.FindChild("price").gameObject.SetActive(false);
                    transform.FindChild("UseButton").gameObject.SetActive(false);
                    transform.FindChild("lockButton").GetComponentInChildren<Text>().text = (GameManager.GetInstance().localdata.petInfoList[id - 1].unlockLevel+1)+"关解锁";
                }
             
            }
            else
            {
             
                transform.FindChild("price").gameObject.SetActive(false);
                transform.FindChild("UseButton").gameObject.SetActive(true);
                transform.FindChild("lock").gameObject.SetActive(false);
                transform.FindChild("lockButton").gameObject.SetActive(false);
                btns[id-1] = transform.FindChild("UseButton").GetComponent<TVBtn>();
            }
            // Rebuilds navigation from all ten slots, so other entries' latest buttons are
            // included, then reselects the remembered index.
            controlUITV.refreshButtonsTable(btns, btns.Length, 5, 2, 0, 0);
            controlUITV.ChangeChooseBtn(nowbtnindex);
        }

  

        void CheckPet()
        {
            PetDetailPanel.GetInstance().Refresh(id);
        }

        void ChangePet(bool showNotice=true)
        {
            PetPanel.GetInstance().SetUse(id, showNotice);
        }
        void ChangePetShowNotice()
        {
            ChangePet(true);
        }
        void GuideClose()
        {
            GuidePanel.GetInstance().ShowGuideNotice("你已经完成了本次引导，下面请继续游戏吧！", 2, false, Close, false, false, true, true);
        }
        void Close()
        {
        PetPanel.GetInstance().CloseByGuide();
        }
        void BuyPet()
        {
            // Buying is blocked while the guide overlay is visible in itempay mode.
            if (GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
            { 
                return;
            }
            if (GameManager.GetInstance().savedata.UseCoin(GameManager.GetInstance().localdata.petInfoList[id - 1].price))
            {
                // A free pet is the guide's pet, so buying it ends the pet guide.
                if (GameManager.GetInstance().localdata.petInfoList[id - 1].price==0)
                {
                    PetPanel.GetInstance().PetGuideOver();
                }
                PlayerPrefs.SetInt("mini_pet_have" + id, 1);
                AudioManager.Instance.PlayEffectMusic("right", 0, 1f);
              
                // No notice here because one is shown below.
                ChangePet(false);

                Refresh();
                // Saves the ownership flag written above.
                PlayerPrefs.Save();
                if (id==1)
                {
                    // Pet 1's notice chains to GuideClose, whose notice then closes the panel
                    // through CloseByGuide.
                    NoticePanel.GetInstance().Refresh("上阵成功", GameManager.GetInstance().localdata.petInfoList[id - 1].name + "已加入战斗", false, GuideClose, false, false);
                }
                else
                {
                    NoticePanel.GetInstance().Refresh("上阵成功", GameManager.GetInstance().localdata.petInfoList[id - 1].name + "已加入战斗",false,null,false,false);
                }
               
            }
            else
            {
                // When coins fall short, the notice gets the shortfall, which is price minus
                // current coins.
                BuyNoticePanel.GetInstance().Refresh("提示", 0,0, GameManager.GetInstance().localdata.petInfoList[id - 1].price - GameManager.GetInstance().savedata.coin,true);
            }
        }
    }
}
