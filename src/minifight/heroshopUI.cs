/*
 * Drives one hero column in HeroPanel, for hero id 1 to 3. Init wires the recruit, attribute,
 * skill and awaken buttons and places a posed preview of the hero model. Refresh reads the hero's
 * save, switches between the locked and unlocked layouts, and writes this column's buttons into
 * the shared 3 by 3 navigation table. The click handlers use the save that Refresh cached: an
 * unowned hero goes to the HeroPush offer or is bought, and an owned hero opens HeroDetailPanel.
 */
using System;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;

namespace minifight
{
	public class heroshopUI:PanelBase
	{
		
		private HeroInfo info;
		
		/// <summary>
		/// This is null while the hero is not owned. Refresh sets it, and so does a successful
		/// purchase in AttributeClick.
		/// </summary>
		private HeroSave save;

		public TVBtn attributeBtn;
		
		public TVBtn skillBtn;

		public TVBtn priceBtn;

		public TVBtn wakeBtn;
		
		private int id;
		
		public void Init(Transform t, int id)
		{
			this.id = id;
			transform = t;
			info = GameManager.GetInstance().localdata.GetHeroInfo(id);
			attributeBtn = t.FindChild ("unlock/Button").GetComponent<TVBtn> ();
			skillBtn = t.FindChild ("unlock/SkillButton").GetComponent<TVBtn> ();
			priceBtn = t.FindChild ("priceButton").GetComponent<TVBtn> ();
			wakeBtn = t.FindChild ("unlock/WakeButton").GetComponent<TVBtn> ();
			wakeBtn.GetComponent<Button> ().onClick.AddListener (AwakeClick);
			priceBtn.GetComponent<Button>().onClick.AddListener (BuyClick);
			attributeBtn.GetComponent<Button>().onClick.AddListener (AttributeClick);
			skillBtn.GetComponent<Button>().onClick.AddListener (SkillButton);
			GameObject prefab = Resources.Load ("mini/Player" + id) as GameObject;
			GameObject go = UnityEngine.Object.Instantiate (prefab, transform);
			go.transform.localPosition = new Vector3 (0, 6 , -295f);
			go.transform.localScale = Vector3.one * 90f;
			go.transform.localRotation = Quaternion.Euler (new Vector3 (0, 168f, 0));
			// With Player removed and unscaled animation, the copy does not run Player behaviour
			// and keeps animating when Time.timeScale is 0.
			UnityEngine.Object.Destroy(go.GetComponent<Player>());
			go.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
			t.FindChild ("Name").GetComponent<Text>().text = info.name + string.Empty;
		}
		
		public void Refresh(TVBtn[] btns)
		{
			save = GameManager.GetInstance().savedata.GetHeroSave(info.id);
			if(save == null)
			{
				// For an unowned hero, all three rows of column id - 1 point at the recruit
				// button, so navigating that column always lands on it; for id 2 these are slots
				// 1, 4 and 7.
				btns[id - 1] = priceBtn;
				btns[id - 1 + 3] = priceBtn;
				btns[id - 1 + 6] = priceBtn;
				transform.FindChild("lock").gameObject.SetActive(true);
				transform.FindChild("unlock").gameObject.gameObject.SetActive(false);
				priceBtn.gameObject.SetActive(true);
			}
			else
			{
				btns[id - 1] = attributeBtn;
				btns[id - 1 + 3] = skillBtn;
				priceBtn.gameObject.SetActive(false);
				transform.FindChild("unlock").gameObject.gameObject.SetActive(true);
				transform.FindChild("lock").gameObject.SetActive(false);
				// Once the hero is awakened, the bottom row reuses the skill button, and the
				// unlocked block moves to y -42 as the wake button hides.
				if(GameManager.GetInstance().savedata.GetHeroSave(id).awake)
				{
					wakeBtn.gameObject.SetActive(false);
					btns[id - 1 + 6] = skillBtn;
					transform.FindChild("unlock").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -42);
				}
				else
				{
					btns[id - 1 + 6] = wakeBtn;
				}
			}
			
		}

		private void AwakeClick()
		{
			// The awaken screen opens only for a hero that is not yet awakened.
			if (!save.awake) {
				AwakePanel.GetInstance ().Refresh (id);
			}
		}
		
		private void SkillButton()
		{
			if(GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			if(save == null)
			{
				// This hides HeroPanel without reopening the menu. HeroPush, opened with
				// openByDetail true, brings HeroPanel back when it closes.
				HeroPanel.GetInstance().CloseHeroByOpenDetail();
				HeroPush.GetInstance().PushHero(info.id, true);
			}
			else
			{
				UIManager.GetInstance().OpenHeroDetail();
				// At guide step 6, detail opens for hero 1 with the first and third buttons locked
				// and the second focused. Control then goes back to HeroPanel and the menu, and
				// the notice's callback Guide prepares skillui[1].
				if(GameManager.GetInstance().GuideIndex == 6)
				{
					HeroDetailPanel.GetInstance().Refresh(1, true, false);
					HeroDetailPanel.GetInstance().transform.GetComponent<ControlUITV>().buttons[0].canchoose = false;
					HeroDetailPanel.GetInstance().transform.GetComponent<ControlUITV>().buttons[2].canchoose = false;
					HeroDetailPanel.GetInstance().transform.GetComponent<ControlUITV>().ChangeChooseBtn
						(HeroDetailPanel.GetInstance().transform.GetComponent<ControlUITV>().buttons[1]);
					GuidePanel.GetInstance().Show(false);
					GuidePanel.GetInstance().ShowGuideNotice("点击按钮解锁盾牌防御，这次解锁免费哦！",-1,false,Guide,false,true,true,true);
					HeroPanel.GetInstance().RecoverControl();
				}
				else
				{
					HeroDetailPanel.GetInstance().Refresh(info.id, false, false);
				}
			}
		}
		
		void BuyClick()
		{
			if(GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			if(save == null)
			{
				//切换到英雄推送界面
				HeroPanel.GetInstance().CloseHeroByOpenDetail();
				HeroPush.GetInstance().PushHero(info.id, true);
			}
			else
			{
				Debug.LogError("已经拥有该英雄，按钮显示错误！");
			}
		}
		
		void AttributeClick()
		{
			if(GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			if(save == null)
			{
				// For an unowned hero this button buys directly with coin, unlike BuyClick, which
				// goes through HeroPush.
				if(GameManager.GetInstance().savedata.UseCoin(info.price))
				{
					AudioManager.Instance.PlayEffectMusic("right");
					save = GameManager.GetInstance().savedata.BuyHero(info.id);
					GameManager.GetInstance().AddPlayer(info.id);
					UIManager.GetInstance().RefreshPlayer();
					UIManager.GetInstance().RefreshPlayerSkill();
					// 3 + id refocuses this column's middle row, which the Refresh inside now
					// fills with the skill button; hero 1 gives index 4, which is slot 3.
					HeroPanel.GetInstance().Refresh(3 + info.id);
					GameManager.GetInstance().savedata.SavePlayer();
				}
				else
				{
					if(GameManager.GetInstance().itempay)
					{
						Debug.LogError("该英雄还未购买，不该显示本按钮！");
						// The amount passed is the price minus the current coin.
						BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, info.price - GameManager.GetInstance().savedata.coin);
					}
					else
					{
						AudioManager.Instance.PlayEffectMusic("wrong");
						NoticePanel.GetInstance().Refresh("招募失败", "钻石不足！", false, null);
					}
				}
			}
			else
			{
				UIManager.GetInstance().OpenHeroDetail();
				HeroDetailPanel.GetInstance().RefreshAttributeShop(info.id);
			}
		}

		void Guide()
		{
			HeroDetailPanel.GetInstance ().skillui [1].Prepare ();
		}
	}
}
