/*
 * Runs the hero roster screen. It holds three heroshopUI columns, one for each hero id 1 to 3, and
 * each column writes its buttons into a 3 by 3 table that ControlUITV uses for navigation. Show
 * opens the panel over the main menu and rebuilds that table. At guide steps 4, 6 and 8 it also
 * locks the buttons and focuses one of them, and RecoverControl unlocks them again.
 * CloseHeroByOpenDetail and OpenHeroByCloseDetail hide and restore the panel around the detail and
 * recruit screens.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

namespace minifight
{
	public class HeroPanel : PanelBase {
		
		private static HeroPanel _instance;

		/// <summary>
		/// Init fills this list in child order hero01 to hero03, so entry i is the column for hero
		/// id i + 1.
		/// </summary>
		private List<heroshopUI> shoplist = new List<heroshopUI>();

		ControlUITV control;
		
		public HeroPanel()
		{
		}
		
		public static HeroPanel GetInstance()
		{
			if (_instance == null)
			{
				_instance = new HeroPanel();
			}
			return _instance;
		}
		
		public void Init(Transform t){
			transform = t;
			for(int i = 0;i < 3;i++)
			{
				heroshopUI hero =new heroshopUI();
				hero.Init(t.FindChild("hero0"+(i+1)), i+1);
				shoplist.Add(hero);
			}
			t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
			control = transform.GetComponent<ControlUITV>();
		}
		
		public void Refresh(int btnIndex = -1)
		{
			// The table is row-major: hero id n fills column n - 1 in rows 0, 1 and 2, which are
			// indices n - 1, n + 2 and n + 5.
			TVBtn[] btns = new TVBtn[3*3];
			for(int i = 0; i < shoplist.Count; i++)
			{
				shoplist[i].Refresh(btns);
			}
			control.refreshButtonsTable(btns, btns.Length, 3, 3);
			// btnIndex counts from 1. HeroPush passes 3 + heroIndex, so hero 3 gives 6 and focuses
			// btns[5], the middle row of that hero's column. A value of -1 skips the focus change.
			if(btnIndex != -1)
			{
				control.ChangeChooseBtn(btns[btnIndex - 1]);
			}
		}
		
		private void Close(){
			// && binds tighter than ||, so closing is blocked at guide steps 6 and 8. It is also
			// blocked whenever itempay is on and the guide overlay is visible.
			if(GameManager.GetInstance().GuideIndex == 6 || GameManager.GetInstance().GuideIndex == 8
			   || GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			Show(false);
		}

		public void CloseHeroByOpenDetail()
		{
			// This calls base.Show directly, which skips the override's guide check, its Refresh
			// and its reopening of the main menu.
			base.Show (false);
			UIControl.GetInstance ().closeUI (transform.gameObject);
		}

		public void OpenHeroByCloseDetail(int btnIndex = -1)
		{
			if(btnIndex != -1)
			{
				Refresh(btnIndex);
			}
			base.Show (true);
			UIControl.GetInstance ().addUI (transform.gameObject);
		}
		
		public override void Show(bool b)
		{
			if(GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			base.Show(b);
			if(b)
			{
				UIManager.GetInstance().CloseMenuByEnterOtherPanel();
				UIControl.GetInstance().addUI(transform.gameObject);
				Refresh();
				if(GameManager.GetInstance().GuideIndex == 8)
				{
					foreach(TVBtn btn in control.buttons)
					{
						if(btn!= null)
						{
							btn.canchoose = false;
						}
					}
					control.ChangeChooseBtn(control.buttons[0]);
					GuidePanel.GetInstance().Show(false);
					BuyAttributeGuide3();
				}
				if(GameManager.GetInstance().GuideIndex == 6)
				{
					foreach(TVBtn btn in control.buttons)
					{
						if(btn!= null)
						{
							btn.canchoose = false;
						}
					}
					control.ChangeChooseBtn(control.buttons[3]);
					control.refresh();
					GuidePanel.GetInstance().Show(false);
					GuideLearnSkill3();
				}
				if(GameManager.GetInstance().GuideIndex == 4)
				{
					foreach(TVBtn btn in control.buttons)
					{
						if(btn!= null)
						{
							btn.canchoose = false;
						}
					}
					control.ChangeChooseBtn(control.buttons[1]);
					GuidePanel.GetInstance().Show(false);
					// Step 4 moves the guide on to 5 and writes that value to PlayerPrefs straight
					// away.
					GameManager.GetInstance().NewGuideBuyHero3();
					PlayerPrefs.SetInt("mini_new_guide" , 5);
					GameManager.GetInstance().GuideIndex = 5;
					PlayerPrefs.Save();
				}
			}
			else
			{
				UIControl.GetInstance().closeUI(transform.gameObject);
				UIManager.GetInstance().OpenMenuByExitOtherPanel();
			}
		}

		public void RecoverControl()
		{
			foreach(TVBtn btn in control.buttons)
			{
				if(btn!= null)
				{
					btn.canchoose = true;
				}
			}
			foreach(TVBtn b in UIManager.GetInstance().menutrans.GetComponent<ControlUITV>().buttons)
			{
				b.canchoose = true;
			} 
		}

		void GuideLearnSkill3()
		{
			GuidePanel.GetInstance ().ShowGuideNotice ("点击<color=green>升级技能</color>。",5,false,null, false,true,true,true);
		}
		
		void BuyAttributeGuide3()
		{
			GuidePanel.GetInstance ().ShowGuideNotice ("点击<color=green>属性强化</color>。", 4, false, null, false, true, true, true);
		}
	}
}
