/*
 * Drives one skill slot in HeroDetailPanel: Refresh shows the skill's name, level, description,
 * icon and next-level price, and OnClick pays for one level. Levels are raised through
 * HeroDetailPanel.UpdateSkillLv, which redraws every slot, so skilllv already holds the new level
 * when OnClick reads it again. At guide step 6 a click learns the skill for free and chains a
 * notice and a guide message that end in CloseByGuide.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace minifight
{
	public class skillUI : PanelBase
	{
		private SkillInfo skillinfo;

		private int skilllv;

		/// <summary>
		/// Slot number from 1 to 3, also used as the skill's index in the hero's level list.
		/// </summary>
		private int id;

		private Image icon;

		public void Init(Transform t, int i)
		{
			id = i;
			transform = t;
			t.FindChild("Button").GetComponent<Button>().onClick.AddListener(OnClick);
			icon = t.FindChild("icon").GetComponent<Image>();
		}

		public void Refresh(SkillInfo info, int lv)
		{
			skillinfo = info;
			transform.FindChild("name").GetComponent<Text>().text = info.name;
			if (lv != 0)
			{
				transform.FindChild("Button/Text").GetComponent<Text>().text = "升 级";
				transform.FindChild("lv").GetComponent<Text>().text = "等级 " + lv;
			}
			else
			{
				transform.FindChild("lv").GetComponent<Text>().text = "<color=red>（未解锁）</color>";
				transform.FindChild("Button/Text").GetComponent<Text>().text = "解 锁";
			}
			transform.FindChild("des").GetComponent<Text>().text = info.GetDesByLV(lv);
			transform.FindChild("icon").GetComponent<Image>().sprite = UIManager.GetInstance().GetSprite("ui/skill/" + info.pic);
			skilllv = lv;
			// pricelist[skilllv] is the price of the next level, so it needs an entry for every
			// level below 20; with itempay, levels 0 to 9 show the gold marker and levels 10 to 19
			// the coin marker.
			if (skilllv < 20)
			{
				transform.FindChild("Button").gameObject.SetActive(true);
				transform.FindChild("price").gameObject.SetActive(true);
				transform.FindChild("price/Text").GetComponent<Text>().text = string.Empty + skillinfo.pricelist[skilllv];
				if (GameManager.GetInstance().itempay)
				{
					if (skilllv < 10)
					{
						transform.FindChild("gold").gameObject.SetActive(true);
						transform.FindChild("price/coin").gameObject.SetActive(false);
					}
					else
					{
						transform.FindChild("gold").gameObject.SetActive(false);
						transform.FindChild("price/coin").gameObject.SetActive(true);
					}
				}
				else
				{
					transform.FindChild("gold").gameObject.SetActive(false);
				}
			}
			else
			{
				transform.FindChild("gold").gameObject.SetActive(false);
				transform.FindChild("price").gameObject.SetActive(false);
				transform.FindChild("Button").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only the label changes; the next Refresh writes the real price back.
		/// </summary>
		public void Prepare()
		{
			transform.FindChild("price/Text").GetComponent<Text>().text = "免费";
		}

		/// <summary>
		/// The level is granted without any payment, and the notice's callback opens the guide's
		/// final message.
		/// </summary>
		public void GuideLearn()
		{
			HeroDetailPanel.GetInstance().UpdateSkillLv(id);
			NoticePanel.GetInstance().Refresh("解锁成功", "恭喜解锁" + skillinfo.name + "!", false, GuideClose);
			AudioManager.Instance.PlayEffectMusic("right");
			icon.color = Color.white;
			foreach (TVBtn btn in HeroDetailPanel.GetInstance().transform.GetComponent<ControlUITV>().buttons)
			{
				btn.canchoose = true;
			}
			GameManager.GetInstance().GuideIndex = 7;
			PlayerPrefs.SetInt("mini_new_guide", 7);
			PlayerPrefs.Save();
		}

		private void GuideClose()
		{
			// The queued Close runs when this message is dismissed and shuts the detail panel
			// through CloseByGuide.
			GuidePanel.GetInstance().ShowGuideNotice("你已经完成了本次引导，下面请继续游戏吧！", 2, false, Close);
		}

		private void Close()
		{
			HeroDetailPanel.GetInstance().CloseByGuide();
		}

		private void OnClick()
		{
			// With itempay, clicks are dropped while the guide bubble is showing; otherwise
			// upgrades only go through while the guide panel is inactive.
			if (GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			if (GameManager.GetInstance().GuideIndex == 6)
			{
				GuideLearn();
			}
			else if (!GuidePanel.GetInstance().transform.gameObject.activeSelf)
			{
				// A level past the end of the price list is only logged.
				if (skilllv < skillinfo.pricelist.Count)
				{
					if (GameManager.GetInstance().itempay)
					{
						// Levels 0 to 9 cost gold and higher levels cost coin; for example, a
						// price of 300 with 120 gold passes a shortfall of 180 to BuyNoticePanel.
						if (skilllv < 10)
						{
							if (GameManager.GetInstance().savedata.gold >= skillinfo.pricelist[skilllv])
							{
								AudioManager.Instance.PlayEffectMusic("right");
								GameManager.GetInstance().savedata.MinusGold(skillinfo.pricelist[skilllv]);
								HeroDetailPanel.GetInstance().UpdateSkillLv(id);
								// skilllv was updated by the redraw inside UpdateSkillLv, so a
								// value of 1 means the skill just went from locked to level 1.
								if (skilllv == 1)
								{
									NoticePanel.GetInstance().Refresh("解锁成功", "恭喜解锁" + skillinfo.name + "!");
								}
								else
								{
									NoticePanel.GetInstance().Refresh("升级成功", "技能提升成功了!");
								}
								icon.color = Color.white;
							}
							else
							{
								BuyNoticePanel.GetInstance().Refresh("提示", 0, 1, skillinfo.pricelist[skilllv] - GameManager.GetInstance().savedata.gold);
							}
						}
						else if (GameManager.GetInstance().savedata.coin >= skillinfo.pricelist[skilllv])
						{
							GameManager.GetInstance().savedata.MinusCoin(skillinfo.pricelist[skilllv]);
							HeroDetailPanel.GetInstance().UpdateSkillLv(id);
							AudioManager.Instance.PlayEffectMusic("right");
							NoticePanel.GetInstance().Refresh("升级成功", "技能提升成功了!");
						}
						else
						{
							BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, skillinfo.pricelist[skilllv] - GameManager.GetInstance().savedata.coin);
						}
					}
					else if (GameManager.GetInstance().savedata.coin >= skillinfo.pricelist[skilllv])
					{
						AudioManager.Instance.PlayEffectMusic("right");
						GameManager.GetInstance().savedata.MinusCoin(skillinfo.pricelist[skilllv]);
						HeroDetailPanel.GetInstance().UpdateSkillLv(id);
						if (skilllv == 1)
						{
							NoticePanel.GetInstance().Refresh("解锁成功", "恭喜解锁" + skillinfo.name + "!");
						}
						else
						{
							NoticePanel.GetInstance().Refresh("升级成功", "技能提升成功了!");
						}
						icon.color = Color.white;
					}
					else
					{
						AudioManager.Instance.PlayEffectMusic("wrong");
						NoticePanel.GetInstance().Refresh("升级失败", "钻石不足！");
					}
				}
				else
				{
					Debug.LogError("价钱没配够");
				}
			}
		}
	}
}
