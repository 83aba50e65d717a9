/*
 * Runs the pet menu. It holds five petPanelUI entries, pet01 to pet05, which share one ten-slot
 * TVBtn array and this panel's ControlUITV for remote-style navigation. SetUse makes a pet active
 * through UIManager.petIndex and GameManager.ChangePet. When shown at guide step 10, it runs the
 * pet guide, which PetGuideOver ends by saving step 11. OpenByCloseDetail and CloseByOpenDetail
 * toggle the panel for PetDetailPanel without Show's menu handling.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
namespace minifight
{
    public class PetPanel : PanelBase
    {
     
        List<petPanelUI> petlist=new List<petPanelUI>();
        private static PetPanel _instance;
        /// <summary>
        /// Slots 0 to 4 hold each pet's action button and slots 5 to 9 hold its check button,
        /// filled by petPanelUI.Refresh.
        /// </summary>
        TVBtn[] btns = new TVBtn[10];
        ControlUITV control;
        public PetPanel()
        {
        }
        public static PetPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new PetPanel();
            }
            return _instance;
        }
        public void Init(Transform t)
        {
            transform = t;
            control = this.transform.GetComponent<ControlUITV>();
            // Pet ids 1 to 5 map to children pet01 to pet05 and to petlist index id-1.
            for (int i = 1; i <= 5; i++)
            {
                petPanelUI item = new petPanelUI();
                item.Init(t.FindChild("pet0" + i), i,btns,this.transform.GetComponent< ControlUITV>());
                petlist.Add(item);
            }
            t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
        }

        public void Refresh()
        {
            for (int i = 0; i < petlist.Count; i++)
            {
                petlist[i].Refresh();
            }
        }

        /// <summary>
        /// Does nothing if the pet is already active. Otherwise it stores the 1-based index, passes
        /// the 0-based index to ChangePet and moves the "use" marker.
        /// </summary>
        public void SetUse(int petIndex, bool showNotice = true)
        {
            if (UIManager.GetInstance().petIndex!=petIndex)
            {
                if (showNotice)
                {
                    NoticePanel.GetInstance().Refresh("上阵成功", GameManager.GetInstance().localdata.petInfoList[petIndex - 1].name + "已加入战斗", false, null, false, false);
                }
                UIManager.GetInstance().petIndex = petIndex;
                GameManager.GetInstance().ChangePet(petIndex - 1);

                foreach (petPanelUI item in petlist)
                {
                    item.transform.FindChild("use").gameObject.SetActive(false);
                }
                petlist[petIndex - 1].transform.FindChild("use").gameObject.SetActive(true);
            }
           
        }
        void Close()
        {
            // Closing is blocked at guide step 10 so the player finishes the pet guide.
            if (GameManager.GetInstance().GuideIndex==10)
            {
                return;
            }
            Show(false);
        }
        void PetGuideBuy()
        {
            GuidePanel.GetInstance().ShowGuideNotice("蘑菇小兵想要和你一起去冒险，赶快招募它吧！", 11, false, SetControl,false,true,true,false);
        }
        void SetControl()
        {
           GuidePanel.GetInstance().ChangeMask(12);

            // Selects button index 1, then makes every button unchoosable so the selection cannot
            // move.
            control.ChangeChooseBtn(1);
            foreach (TVBtn item in control.buttons)
            {
                item.canchoose = false;
            }
        }
        public void PetGuideOver()
        {
           
            GuidePanel.GetInstance().Show(false);
          
            GuidePanel.GetInstance().Close();
            foreach (TVBtn item in control.buttons)
            {
                item.canchoose = true;
            }
            // Stored in PlayerPrefs and mirrored in GameManager so the guide does not run again.
            PlayerPrefs.SetInt("mini_new_guide", 11);
            GameManager.GetInstance().GuideIndex = 11;
      
            PlayerPrefs.Save();
        }
        public void OpenByCloseDetail()
        {
            base.Show(true);
            UIControl.GetInstance().addUI(this.transform.gameObject);
        }
        public void CloseByOpenDetail()
        {
            UIControl.GetInstance().closeUI(this.transform.gameObject);
            base.Show(false); 
       
        }

        /// <summary>
        /// Restores background music, time scale and guide state after the guide ends with this
        /// panel open.
        /// </summary>
        public void CloseByGuide()
        {
            AudioManager.Instance.GoOnBg();
            GuidePanel.GetInstance().Show(false);
            base.Show(false);
            UIControl.GetInstance().closeUI(this.transform.gameObject);
            Time.timeScale = 1;
            GameManager.GetInstance().GuideUnPause();
        }
        public override void Show(bool b)
        {
            // In itempay mode the panel neither opens nor closes while the guide overlay is
            // visible.
            if (GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
            {
                return;
            }
            base.Show(b);
            if (b)
            {
                UIManager.GetInstance().CloseMenuByEnterOtherPanel();
                UIControl.GetInstance().addUI(this.transform.gameObject);
                Refresh();             
                if (GameManager.GetInstance().GuideIndex==10)
                {
                    GuidePanel.GetInstance().Show(false);
                    GuidePanel.GetInstance().ShowGuideNotice("购买宠物帮助你一起闯关，更有特殊技能增强你的英雄！", -1, false, PetGuideBuy,false,true,true,true);

                    // Keeps the main menu buttons selectable during the guide.
                    foreach (TVBtn item in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
                    {
                        item.canchoose = true;
                    }
                }
            }
            else
            {
                UIControl.GetInstance().closeUI(this.transform.gameObject);
                UIManager.GetInstance().OpenMenuByExitOtherPanel();
            }
           
        }

    }
}
