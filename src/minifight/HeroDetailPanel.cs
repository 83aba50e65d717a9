/*
 * Shows one hero's preview model together with either a skills page or an attribute shop page, and
 * wires that page's buttons into the panel's ControlUITV. Refresh and RefreshAttributeShop both
 * choose the page through updatePag and then call RefreshHero, which sets player and attribute for
 * the code that follows. UpdateSkillLv raises a skill level, saves and redraws through Refresh.
 * Show records whether opening closed HeroPanel, so that closing either reopens it or lets the
 * guide resume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace minifight
{
	public class HeroDetailPanel : PanelBase
	{
		/// <summary>
		/// Preview copy of the hero prefab; RefreshHero rebuilds it only when the hero id changes.
		/// </summary>
		public GameObject heroinit;

		public Player player;

		private Attribute attribute;

		private static HeroDetailPanel _instance;

		/// <summary>
		/// Hero ids start at 1 and index playerlist as id - 1; -1 means no preview has been built
		/// yet.
		/// </summary>
		public int playerid = -1;

		private heroUI heroui = new heroUI();

		public List<skillUI> skillui = new List<skillUI>();

		private Image[] icons;

		public List<attributeShopUI> attributeShopui = new List<attributeShopUI>();

		private Text TitleText;

		private ControlUITV thiscontroluitv;

		/// <summary>
		/// 1 is the skills page, 2 the attribute shop page.
		/// </summary>
		private int pagType = 1;

		private GameObject skillpanelobj;

		private GameObject attributeshoppanelobj;

		/// <summary>
		/// Stays 0 until the first Refresh; a different id resets the selected button to 1.
		/// </summary>
		private int oldHeroID;

		/// <summary>
		/// Set when Show(true) closed a visible HeroPanel, so that Show(false) reopens it.
		/// </summary>
		private bool openByHero;

		public static HeroDetailPanel GetInstance()
		{
			if (_instance == null)
			{
				_instance = new HeroDetailPanel();
			}
			return _instance;
		}

		public void Init(Transform t)
		{
			transform = t;
			heroui.Init(t.FindChild("attribute"));
			TitleText = transform.transform.FindChild("Text").GetComponent<Text>();
			thiscontroluitv = transform.GetComponent<ControlUITV>();
			skillpanelobj = transform.FindChild("SkillPanel").gameObject;
			attributeshoppanelobj = transform.FindChild("AttributeShopPanel").gameObject;
			// Shop slots and skill slots are numbered 1 to 3, and icons[j] is the icon of
			// Skill{j+1}.
			for (int i = 0; i < 3; i++)
			{
				attributeShopUI attributeShopUI = new attributeShopUI();
				attributeShopUI.Init(attributeshoppanelobj.transform.FindChild("Shop" + (i + 1)), i + 1);
				attributeShopui.Add(attributeShopUI);
			}
			icons = new Image[3];
			for (int j = 0; j < 3; j++)
			{
				skillUI skillUI = new skillUI();
				skillUI.Init(t.FindChild("SkillPanel/Skill" + (j + 1)), j + 1);
				skillui.Add(skillUI);
				icons[j] = skillUI.transform.FindChild("icon").GetComponent<Image>();
			}
			t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
		}

		private void RefreshHero(int id, bool jump = false)
		{
			// With no model yet, or a new id, this loads mini/Player{id}, removes its Player
			// component and runs its Animator on unscaled time, so the model still moves while
			// Time.timeScale is 0; with the same id it only refreshes the data and plays Jump when
			// asked.
			if (!heroinit)
			{
				GameObject original = Resources.Load("mini/Player" + id) as GameObject;
				heroinit = Object.Instantiate(original, transform);
				heroinit.transform.localPosition = new Vector3(-300f, -11f, -295f);
				heroinit.transform.localScale = Vector3.one * 90f;
				heroinit.transform.localRotation = Quaternion.Euler(new Vector3(0f, 168f, 0f));
				Object.Destroy(heroinit.GetComponent<Player>());
				heroinit.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
				playerid = id;
				player = GameManager.GetInstance().playerlist[id - 1];
				attribute = GameManager.GetInstance().playerlist[id - 1].attribute;
				heroui.Refresh(attribute);
			}
			else if (heroinit && id != playerid)
			{
				Object.Destroy(heroinit);
				GameObject original = Resources.Load("mini/Player" + id) as GameObject;
				heroinit = Object.Instantiate(original, transform);
				heroinit.transform.localPosition = new Vector3(-300f, -11f, -295f);
				heroinit.transform.localScale = Vector3.one * 90f;
				heroinit.transform.localRotation = Quaternion.Euler(new Vector3(0f, 168f, 0f));
				Object.Destroy(heroinit.GetComponent<Player>());
				heroinit.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
				playerid = id;
				player = GameManager.GetInstance().playerlist[id - 1];
				attribute = GameManager.GetInstance().playerlist[id - 1].attribute;
				heroui.Refresh(attribute);
			}
			else
			{
				if (jump)
				{
					heroinit.GetComponent<Animator>().SetTrigger("Jump");
				}
				player = GameManager.GetInstance().playerlist[id - 1];
				attribute = GameManager.GetInstance().playerlist[id - 1].attribute;
				heroui.Refresh(attribute);
			}
		}

		/// <summary>
		/// Collects the current page's TVBtn components in order for refreshButtonsTable: skill
		/// buttons by path, shop buttons as the first TVBtn under each child, with missing ones
		/// skipped.
		/// </summary>
		public void updatePag()
		{
			GameObject pagePanel = null;
			switch (pagType)
			{
			case 1:
				TitleText.text = "英雄技能";
				skillpanelobj.SetActive(true);
				attributeshoppanelobj.SetActive(false);
				pagePanel = skillpanelobj;
				break;
			case 2:
				TitleText.text = "属性提升";
				skillpanelobj.SetActive(false);
				attributeshoppanelobj.SetActive(true);
				pagePanel = attributeshoppanelobj;
				break;
			}
			List<TVBtn> list = new List<TVBtn>();
			if (pagType == 1)
			{
				for (int i = 0; i < 3; i++)
				{
					TVBtn button = pagePanel.transform.FindChild("Skill" + (i + 1) + "/Button").GetComponent<TVBtn>();
					if (button != null)
					{
						list.Add(button);
					}
				}
			}
			else if (pagType == 2)
			{
				foreach (Transform item in pagePanel.transform)
				{
					TVBtn button = item.GetComponentInChildren<TVBtn>();
					if (button != null)
					{
						list.Add(button);
					}
				}
			}
			TVBtn[] buttons = new TVBtn[list.Count];
			for (int j = 0; j < list.Count; j++)
			{
				buttons[j] = list[j];
			}
			thiscontroluitv.refreshButtonsTable(buttons, buttons.Length, 1, 3);
		}

		public void RefreshAttributeShop(int id)
		{
			pagType = 2;
			updatePag();
			RefreshHero(id);
			for (int i = 0; i < 3; i++)
			{
				// Slot 1 shows Life, slot 2 Attack and slot 3 Defense.
				Addition type = Addition.NULL;
				switch (i + 1)
				{
				case 1:
					type = Addition.Life;
					break;
				case 2:
					type = Addition.Attack;
					break;
				case 3:
					type = Addition.Defense;
					break;
				}
				attributeShopui[i].Refresh(GameManager.GetInstance().localdata.GetAttributeShopInfo(type));
			}
			// At guide step 8 a notice opens on mask bg2 with closeToZero and ChangeMask queued;
			// its Close stops time and runs ChangeMask, so guideIndexTemp becomes 6 and bg6 shows,
			// and the mask check then keeps bg6 and sets -2.
			if (GameManager.GetInstance().GuideIndex == 8)
			{
				HeroPanel.GetInstance().RecoverControl();
				GuidePanel.GetInstance().ShowGuideNotice("购买属性可以提升能力，属性有<color=#20A801>生命力</color>、<color=#D00101>攻击力</color>、<color=#0095B0>防御力</color>，本次引导免费！", 2, false, ChangeMask, false, true);
				foreach (TVBtn btn in HeroPanel.GetInstance().transform.GetComponent<ControlUITV>().buttons)
				{
					btn.canchoose = true;
				}
			}
		}

		private void ChangeMask()
		{
			GuidePanel.GetInstance().ChangeMask(6);
		}

		public void Refresh(int id, bool cantControl = false, bool jump = false)
		{
			ControlUITV control = transform.GetComponent<ControlUITV>();
			int btnIndex = 0;
			// btnIndex is used below as an index into skilllvlist, so the control's button indexes
			// must match skill indexes, which start at 1.
			if (!cantControl)
			{
				btnIndex = control.nowBtn.btnIndex;
			}
			if (oldHeroID == 0 || oldHeroID != id)
			{
				btnIndex = 1;
			}
			oldHeroID = id;
			pagType = 1;
			updatePag();
			RefreshHero(id, jump);
			// Skill 0 is never listed, because slot i shows skill i + 1; with three skills, slots
			// 0 and 1 are shown and slot 2 is hidden.
			for (int i = 0; i < skillui.Count; i++)
			{
				if (i + 1 < attribute.skilllist.Count)
				{
					skillui[i].Show(true);
					skillui[i].Refresh(attribute.skilllist[i + 1], attribute.skilllvlist[i + 1]);
				}
				else
				{
					skillui[i].Show(false);
				}
			}
			// Icons of level 0 skills are greyed; icons has three entries, so this relies on there
			// being at most four skill levels.
			for (int j = 1; j < attribute.skilllvlist.Count; j++)
			{
				if (attribute.skilllvlist[j] == 0)
				{
					icons[j - 1].color = new Color(0.265625f, 0.265625f, 0.265625f);
				}
				else
				{
					icons[j - 1].color = Color.white;
				}
			}
			// This layout blocks slots 0 and 2 and returns before the Canvas choose marker is
			// touched, so only the middle skill can be picked.
			if (cantControl)
			{
				control.buttons[0].canchoose = false;
				control.buttons[2].canchoose = false;
				skillui[0].transform.FindChild("mask").gameObject.SetActive(true);
				skillui[2].transform.FindChild("mask").gameObject.SetActive(true);
				skillui[1].transform.FindChild("lv").GetComponent<Text>().text = "<color=green>请学习此技能</color>";
				return;
			}
			skillui[0].transform.FindChild("mask").gameObject.SetActive(false);
			skillui[2].transform.FindChild("mask").gameObject.SetActive(false);
			control.buttons[0].canchoose = true;
			control.buttons[2].canchoose = true;
			// A level 20 skill has no upgrade button, so the selection moves to the first skill
			// from index 1 whose level is below 20; if every skill is at 20, the choose marker is
			// hidden and the selection stays.
			if (attribute.skilllvlist[btnIndex] >= 20)
			{
				for (int k = 1; k < attribute.skilllvlist.Count; k++)
				{
					if (attribute.skilllvlist[k] < 20)
					{
						GameObject.Find("Canvas").transform.FindChild("choose").gameObject.SetActive(true);
						control.ChangeChooseBtn(k);
						return;
					}
					if (k != btnIndex)
					{
						continue;
					}
				}
				GameObject.Find("Canvas").transform.FindChild("choose").gameObject.SetActive(false);
			}
			else
			{
				GameObject.Find("Canvas").transform.FindChild("choose").gameObject.SetActive(true);
				control.ChangeChooseBtn(btnIndex);
			}
		}

		public void UpdateHero()
		{
			if (playerid > 0)
			{
				RefreshHero(playerid);
			}
			UIManager.GetInstance().RefreshPlayer();
			GameManager.GetInstance().savedata.SavePlayer();
		}

		/// <summary>
		/// Needs an earlier Refresh so that attribute and player are set. A rise in max HP is added
		/// to current HP only for a living hero: maxhp going from 100 to 120 with hp 50 gives hp
		/// 70, while hp 0 stays 0. The Refresh with jump then plays Jump because the id is
		/// unchanged.
		/// </summary>
		public void UpdateSkillLv(int id)
		{
			int oldMaxhp = attribute.maxhp;
			attribute.skilllvlist[id]++;
			player.RefreshAttribute();
			int newMaxhp = attribute.maxhp;
			if (newMaxhp - oldMaxhp > 0 && attribute.hp > 0)
			{
				attribute.hp += newMaxhp - oldMaxhp;
			}
			GameManager.GetInstance().savedata.UpdateHeroSave(attribute);
			GameManager.GetInstance().savedata.SavePlayer();
			Refresh(attribute.id, false, true);
			UIManager.GetInstance().RefreshPlayer();
		}

		/// <summary>
		/// The close button does nothing during guide steps 6 and 8.
		/// </summary>
		private void Close()
		{
			if (GameManager.GetInstance().GuideIndex != 6 && GameManager.GetInstance().GuideIndex != 8)
			{
				Show(false);
			}
		}

		public override void Show(bool b)
		{
			base.Show(b);
			if (b)
			{
				openByHero = false;
				// HeroPanel is closed only if it is visible, and openByHero remembers this for the
				// matching Show(false).
				if (HeroPanel.GetInstance().transform != null && HeroPanel.GetInstance().transform.gameObject.activeSelf)
				{
					openByHero = true;
					HeroPanel.GetInstance().CloseHeroByOpenDetail();
				}
				UIControl.GetInstance().addUI(transform.gameObject);
				transform.FindChild("Account").gameObject.SetActive(true);
				transform.FindChild("close").GetComponent<RectTransform>().anchoredPosition = new Vector2(609.8f, 280f);
				AccountPanel.GetInstance().RefreshCoin();
				AccountPanel.GetInstance().RefreshGold();
			}
			else
			{
				UIControl.GetInstance().closeUI(transform.gameObject);
				// Closing returns to HeroPanel if opening closed it; otherwise it resumes the
				// guide through GuideUnPause.
				if (openByHero)
				{
					openByHero = false;
					HeroPanel.GetInstance().OpenHeroByCloseDetail(-1);
				}
				else
				{
					GameManager.GetInstance().GuideUnPause();
				}
			}
		}

		/// <summary>
		/// Calls base.Show(false) instead of the override, so HeroPanel is not reopened, and
		/// GuideUnPause runs here after the time scale is put back to 1.
		/// </summary>
		public void CloseByGuide()
		{
			AudioManager.Instance.GoOnBg();
			GuidePanel.GetInstance().Show(false);
			base.Show(false);
			UIControl.GetInstance().closeUI(transform.gameObject);
			Time.timeScale = 1f;
			GameManager.GetInstance().GuideUnPause();
		}
	}
}
