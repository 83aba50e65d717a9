/*
 * Runs an equipment catalogue panel with three category tabs, a grid of item icons built from the
 * children of ListUI, and a detail area. Init must run first because it fills every field and
 * links two ControlUITV focus areas: the panel's tabs sit above the list grid, so moving down
 * enters the grid and up or back leaves it. Choosing a tab calls updatalist, which refills the
 * icons from localdata for that category and pairs each item with its savedata entry. Choosing an
 * icon fills the detail area through updataequipinfo. Clicks and Close act on whichever of the two
 * areas UIControl.NowShowControlUITV says has focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    public class EquipPanel : PanelBase
    {
        private GameObject wuqibtn;
        private GameObject fangjubtn;
        private GameObject shipinbtn;

        private GameObject shuxininfoobj;

        public EquipIcon shuxininfoIcon;

        /// <summary>
        /// Current category; it starts at 0, which matches no tab, so the first tab choice always
        /// loads the list.
        /// </summary>
        private int choosepag = 0;

        private GameObject ListUIobj;


        private List<EquipIcon> equipiconlist = new List<EquipIcon>();

        public ControlUITV paneluitv;
        public ControlUITV listuitv;

        private static EquipPanel _instance;

        /// <summary>
        /// Created on the first call and shared afterwards; Init still has to be called on it with
        /// the panel's transform.
        /// </summary>
        public static EquipPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new EquipPanel();
            }
            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;
            transform.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);

            wuqibtn = transform.FindChild("wuqi").gameObject;
            fangjubtn = transform.FindChild("fangju").gameObject;
            shipinbtn = transform.FindChild("shipin").gameObject;

            shuxininfoobj = transform.FindChild("shuxin").gameObject;

            shuxininfoIcon = new EquipIcon();
            shuxininfoIcon.Init(shuxininfoobj.transform.FindChild("equipIcon").transform);

            ListUIobj = transform.FindChild("ListUI").gameObject;


            //TV规则
            paneluitv = transform.GetComponent<ControlUITV>();
            listuitv = ListUIobj.GetComponent<ControlUITV>();

            // Linked both ways so remote navigation can cross between tabs and grid, and the
            // grid's back button acts like the panel's.
            paneluitv.downControl = listuitv;
            listuitv.upControl = paneluitv;
            listuitv.backBtn = paneluitv.backBtn;


            paneluitv.isGetOldBut = true;

            //创建列表
            int iconIndex = 0;

            int startx = -369;
            int starty = 15;


            // Each child is placed in a six-column grid with a 105-unit step, numbered from 1. For
            // the 7th child, x is 1 and line is 1, so x1 is 1 and y1 is 2, giving row 2, column 1
            // at (-369, -90). For the 6th child, x is 0, so x1 becomes 6 and y1 becomes line,
            // which is 1, keeping it at the end of row 1.
            foreach (Transform t1 in ListUIobj.transform)
            {
                iconIndex++;
                int x = iconIndex % 6;
                int line = iconIndex / 6;
                int x1 = x == 0 ? 6 : x;
                int y1 = x == 0 ? line : line + 1;
                t1.localPosition = new Vector3(startx + 105 * (x1 - 1), starty - 105 * (y1 - 1), 0);
                t1.gameObject.name = "equipIcon_" + iconIndex;
                TVBtn btn1 = t1.gameObject.GetComponent<TVBtn>();
                // The button gets its zero-based column and row plus its 1-based running number.
                btn1.SetBtnIndex(x1 - 1, y1 - 1, iconIndex);


                EquipIcon icon1 = new EquipIcon();
                icon1.Init(t1, iconIndex);
                icon1.setTvOnchooseAction(onchooseicon);

                equipiconlist.Add(icon1);
            }


            // iconIndex now equals the child count, which is also equipiconlist.Count, so every
            // slot is filled.
            TVBtn[] buts = new TVBtn[iconIndex];
            for (int i = 0; i < equipiconlist.Count; i++)
            {
                buts[i] = equipiconlist[i].transform.GetComponent<TVBtn>();
            }

            // The same column count of 6 used for the layout above is passed to the navigation
            // table.
            listuitv.refreshButtonsTable(buts, buts.Length, 6);

            // Moving the selection onto a tab switches the category right away, before any click.
            wuqibtn.transform.GetComponent<TVBtn>().tvonchoose = onchoose;
            fangjubtn.transform.GetComponent<TVBtn>().tvonchoose = onchoose;
            shipinbtn.transform.GetComponent<TVBtn>().tvonchoose = onchoose;

            wuqibtn.GetComponent<Button>().onClick.AddListener(wuqionclick);
            fangjubtn.GetComponent<Button>().onClick.AddListener(fangjuoclick);
            shipinbtn.GetComponent<Button>().onClick.AddListener(shipinonclick);
        }


        public void ChooseFirstButton()
        {
            paneluitv.ChangeChooseBtn(1);
        }



        /// <summary>
        /// When the tabs have focus, clicking the tab that is already selected moves focus down
        /// into the grid, and clicking another tab only selects it. When the grid has focus, a
        /// click returns focus to the tabs and selects the clicked tab if it is not already
        /// selected. The else-if test is the exact opposite of the first test.
        /// </summary>
        private void onclickbtn(GameObject obj)
        {
            if (UIControl.NowShowControlUITV != null && UIControl.NowShowControlUITV == paneluitv)
            {
                if (paneluitv.nowBtn != null && paneluitv.nowBtn == obj.GetComponent<TVBtn>())
                {
                    UIControl.NowShowControlUITV.WaitForTimesChangeUiInPanel(0f, listuitv, false);
                }
                else if (paneluitv.nowBtn == null || paneluitv.nowBtn != obj.GetComponent<TVBtn>())
                {
                    paneluitv.ChangeChooseBtn(obj.GetComponent<TVBtn>());
                }
            }
            else if (UIControl.NowShowControlUITV != null && UIControl.NowShowControlUITV == listuitv)
            {
                UIControl.NowShowControlUITV.WaitForTimesChangeUiInPanel(0f, paneluitv, false);
                if (paneluitv.nowBtn == null || paneluitv.nowBtn != obj.GetComponent<TVBtn>())
                {
                    paneluitv.ChangeChooseBtn(obj.GetComponent<TVBtn>());
                }
            }
        }

        private void wuqionclick()
        {
            onclickbtn(wuqibtn);
        }

        private void fangjuoclick()
        {
            onclickbtn(fangjubtn);
        }

        private void shipinonclick()
        {
            onclickbtn(shipinbtn);
        }


        /// <summary>
        /// Turns off the RawImage highlight on all three tabs, then turns on the one for 1, 2 or 3;
        /// any other value leaves all of them off.
        /// </summary>
        private void choosePag(int pag)
        {
            wuqibtn.transform.FindChild("RawImage").gameObject.SetActive(false);
            fangjubtn.transform.FindChild("RawImage").gameObject.SetActive(false);
            shipinbtn.transform.FindChild("RawImage").gameObject.SetActive(false);
            switch (pag)
            {
                case 1://武器
                    wuqibtn.transform.FindChild("RawImage").gameObject.SetActive(true);
                    break;
                case 2: //防具
                    fangjubtn.transform.FindChild("RawImage").gameObject.SetActive(true);
                    break;
                case 3: //饰品
                    shipinbtn.transform.FindChild("RawImage").gameObject.SetActive(true);
                    break;
            }
        }


        private void onchoose(object obj)
        {
            TVBtn btn = (TVBtn)obj;
            // The tab's btnIndex is used as the category number, and the detail area is cleared
            // because the shown item may no longer be in the list.
            updatalist(btn.btnIndex);
            updataequipinfo(null, null);
        }

        private void onchooseicon(object obj, EquipIcon icon)
        {
            // Icons with no item leave the detail area as it was.
            if (icon.equipinfo != null)
            {
                updataequipinfo(icon.equipinfo, icon.equipsave);
            }
        }

        private void updataequipinfo(EquipInfo info, EquipSave save)
        {
            if (info == null)
            {
                shuxininfoobj.SetActive(false);
            }
            else
            {
                shuxininfoobj.SetActive(true);
                shuxininfoIcon.updata(info,save);
                shuxininfoobj.transform.FindChild("Name").GetComponent<Text>().text = info.name;
                // equipColors is indexed by quality minus 1, so quality must be at least 1 and
                // within the array.
                shuxininfoobj.transform.FindChild("Name").GetComponent<Text>().color = EquipIcon.equipColors[info.quality-1];

                string qulistr = EquipIcon.GetQualityStr(info.quality);


                shuxininfoobj.transform.FindChild("pinz/text").GetComponent<Text>().text = qulistr;
                shuxininfoobj.transform.FindChild("pinz/text").GetComponent<Text>().color = EquipIcon.equipColors[info.quality - 1];

                // A null save means the item is not owned. The name set above is replaced by
                // "???", the description is hidden, and a hint about how to get the item is shown
                // instead.
                if (save == null) //判空显示
                {
                    shuxininfoobj.transform.FindChild("Name").GetComponent<Text>().text = "???";
                    shuxininfoobj.transform.FindChild("not").gameObject.SetActive(true);
                    shuxininfoobj.transform.FindChild("des").gameObject.SetActive(false);
                    shuxininfoobj.transform.FindChild("howgetdes").gameObject.SetActive(true);
                    // Once the player's GetFloorUse value is past the item's GetWay floor, only
                    // the chest hint is shown; before that, the hint names floor GetWay.
                    if (GameManager.GetInstance().savedata.GetFloorUse() > info.GetWay)
                    {
                        shuxininfoobj.transform.FindChild("howgetdes").GetComponent<Text>().text = string.Format("有几率从宝箱中获得.", info.GetWay);
                    }
                    else
                    {
                        shuxininfoobj.transform.FindChild("howgetdes").GetComponent<Text>().text = string.Format("闯关通过第{0}关后有几率从宝箱中获得.", info.GetWay);
                    }
                }
                else
                {
                    shuxininfoobj.transform.FindChild("not").gameObject.SetActive(false);
                    shuxininfoobj.transform.FindChild("howgetdes").gameObject.SetActive(false);
                    shuxininfoobj.transform.FindChild("des").gameObject.SetActive(true);
                    string str;
                    // The added value is wrapped in a green color tag and placed into {0} of
                    // info.des; Skill additions also get a percent sign.
                    if (info.AddType == Addition.Skill)
                    {
                        str = string.Format(info.des, "<color=#10B911FF>" + save.GetAddValue() + "%</color>").ToString();
                    }
                    else
                    {
                        str = string.Format(info.des, "<color=#10B911FF>" + save.GetAddValue() + "</color>").ToString();
                    }
                    shuxininfoobj.transform.FindChild("des").GetComponent<Text>().text = str;
                }

                // Turns literal backslash-n pairs from the data into real line breaks. It runs in
                // both branches, although the description is hidden when the item is not owned.
                shuxininfoobj.transform.FindChild("des").GetComponent<Text>().text = shuxininfoobj.transform.FindChild("des").GetComponent<Text>().text.Replace(@"\n", "\n");
            }

        }

        private void updatalist(int pag)
        {
            // Choosing the category that is already shown does nothing, so the icons are not
            // rebuilt.
            if (pag == choosepag)
            {
                return;
            }

            choosepag = pag;
            choosePag(choosepag);
            List<EquipInfo> templist = GameManager.GetInstance().localdata.GetEquipListInfoByType(pag);
            for (int i = 0; i < templist.Count; i++)
            {
                // Items beyond the number of grid slots are skipped, and slots beyond the item
                // count are not touched here.
                if (i < equipiconlist.Count)
                {
                    EquipSave save = GameManager.GetInstance().savedata.GetEquipSave(templist[i].id);
                    equipiconlist[i].updata(templist[i], save);
                }
            }
        }

        /// <summary>
        /// With the tabs focused the panel hides. With the grid focused, the grid highlight is
        /// removed and focus goes back to the tabs. With neither focused nothing happens.
        /// </summary>
        private void Close()
        {
            if (UIControl.NowShowControlUITV != null && UIControl.NowShowControlUITV == paneluitv)
            {
                Show(false);
            }
            else if (UIControl.NowShowControlUITV != null && UIControl.NowShowControlUITV == listuitv)
            {
                listuitv.showChooseBtn(false);
                UIControl.NowShowControlUITV.WaitForTimesChangeUiInPanel(0f, paneluitv, false);


            }
        }

        public override void Show(bool b)
        {
            // Opening hides the menu and registers the panel with UIControl; closing reverses
            // both, in the opposite order.
            base.Show(b);
            if (b)
            {
                UIManager.GetInstance().CloseMenuByEnterOtherPanel();
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
                UIManager.GetInstance().OpenMenuByExitOtherPanel();
            }
        }
    }
}
