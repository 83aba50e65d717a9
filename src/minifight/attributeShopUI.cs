/*
 * Drives one row of the hero detail attribute shop, where index 1, 2 and 3 stand for life, attack
 * and defense. Refresh fills the description, currency icon and price from an AttributeShopInfo,
 * and shows how much the hero open in HeroDetailPanel has already gained. onbuy charges gold or
 * coin according to PriceType and hands off to onbuysuccess, which records the purchase and
 * updates the live players and the detail view. At guide step 8 the life row is free and the other
 * two rows stay locked until that purchase.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace minifight
{
	public class attributeShopUI
	{
		public AttributeShopInfo shopinfo = new AttributeShopInfo();

		public Transform transfrom;
		
		Text nametext;
		
		Text destext;
		
		Text pricetext;
		
		GameObject zsIcon;

		GameObject jbIcon;

		Button buybtn;

		/// <summary>
		/// This is the row number counting from 1. RefreshAready and the guide handling key off it
		/// rather than shopinfo.Attribute.
		/// </summary>
		int index;

		public void Init(Transform t, int index)
		{
			this.index = index;
			transfrom = t;
			nametext = t.FindChild ("name").GetComponent<Text>();
			destext = t.FindChild ("des").GetComponent<Text>();
			pricetext = t.FindChild ("price/Text").GetComponent<Text>();
			zsIcon = t.FindChild ("price/zsIcon").gameObject;
			jbIcon = t.FindChild ("price/jbIcon").gameObject;
			buybtn = t.FindChild ("Button").GetComponent<Button>();
			buybtn.onClick.AddListener (onbuy);
		}

		/// <summary>
		/// Shows the total already bought for the hero open in HeroDetailPanel: buy count times the
		/// per-buy value. For example, 3 buys of 20 show 60, and the label is blank when nothing
		/// was bought. An index outside 1 to 3 leaves the label untouched.
		/// </summary>
		void RefreshAready()
		{
			switch (index) {
			case 1:
				if (GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Life).BuyTimes != 0) {
					transfrom.FindChild ("Already").GetComponent<Text> ().text = "已增加" + GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Life).BuyTimes * GameManager.GetInstance ().localdata.GetAttributeShopInfo (Addition.Life).Value + "点";
				}
				else
				{
					transfrom.FindChild ("Already").GetComponent<Text> ().text = string.Empty;
				}
				break;
			case 2:
				if (GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Attack).BuyTimes != 0) {
					transfrom.FindChild ("Already").GetComponent<Text> ().text = "已增加" + GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Attack).BuyTimes * GameManager.GetInstance ().localdata.GetAttributeShopInfo (Addition.Attack).Value + "点";
				}
				else
				{
					transfrom.FindChild ("Already").GetComponent<Text> ().text = string.Empty;
				}
				break;
			case 3:
				if (GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Defense).BuyTimes != 0) {
					transfrom.FindChild ("Already").GetComponent<Text> ().text = "已增加" + GameManager.GetInstance ().savedata.GetAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, Addition.Defense).BuyTimes * GameManager.GetInstance ().localdata.GetAttributeShopInfo (Addition.Defense).Value + "点";
				}
				else
				{
					transfrom.FindChild ("Already").GetComponent<Text> ().text = string.Empty;
				}
				break;
			}
		}

		public void Refresh(AttributeShopInfo info)
		{
			// This runs before shopinfo is replaced, but it reads only index and playerid, not
			// shopinfo.
			RefreshAready ();
			shopinfo = info;
			if(info.Attribute == Addition.Life)
			{
				destext.text = string.Format ("永久提升{0}点生命力", shopinfo.Value.ToString());
			}
			else if(info.Attribute == Addition.Attack)
			{
				destext.text = string.Format ("永久提升{0}点攻击力", shopinfo.Value.ToString());
			}
			else if(info.Attribute == Addition.Defense)
			{
				destext.text = string.Format ("永久提升{0}点防御力", shopinfo.Value.ToString());
			}
			// PriceType 0 is paid in gold and shows jbIcon; 1 is paid in coin and shows zsIcon,
			// which matches the checks in onbuy.
			if(shopinfo.PriceType == 0)
			{
				zsIcon.SetActive(false);
				jbIcon.SetActive(true);
			}
			else if(shopinfo.PriceType == 1)
			{
				zsIcon.SetActive(true);
				jbIcon.SetActive(false);
			}
			pricetext.text = shopinfo.Price.ToString();
			// At guide step 8 the life row shows the free label and the attack and defense buttons
			// cannot be chosen; onbuy restores both.
			if (GameManager.GetInstance ().GuideIndex == 8) {
				switch (index) {
				case 1:	
					pricetext.text = "免费";
					break;
				case 2:
				case 3:
					buybtn.GetComponent<TVBtn> ().canchoose = false;
					break;
				}
			}
		}

		void onbuysuccess()
		{
			HeroDetailPanel.GetInstance ().heroinit.GetComponent<Animator> ().SetTrigger ("Jump");

			AudioManager.Instance.PlayEffectMusic("right");
			GameManager.GetInstance().savedata.AddAttributeShopSave (HeroDetailPanel.GetInstance ().playerid, shopinfo.Attribute);
			for(int i = 0; i < GameManager.GetInstance().playerlist.Count; i++)
			{
				// playerlist index i holds player id i + 1. Current hp rises by the bought amount
				// only for the open hero and only while hp is above 0, so a fallen hero is not
				// brought back.
				if (shopinfo.Attribute == Addition.Life && HeroDetailPanel.GetInstance ().playerid == i + 1) {
					if(GameManager.GetInstance().playerlist[i].attribute.hp > 0)
						GameManager.GetInstance().playerlist[i].attribute.hp += shopinfo.Value;
				}
				// Attributes are recomputed only for players whose GameObject is active.
				if(GameManager.GetInstance().playerlist[i].gameObject.activeSelf)
					GameManager.GetInstance().playerlist[i].RefreshAttribute();
			}
			HeroDetailPanel.GetInstance().UpdateHero();
			switch (index) {
			case 1:
				if (GameManager.GetInstance ().GuideIndex == 8) {
					// Finishing the life purchase at step 8 moves the guide to 9 and saves it. The
					// notice's callback, GuideClose, shows the closing message, and that message's
					// callback closes HeroDetailPanel.
					PlayerPrefs.SetInt ("mini_new_guide", 9);
					GameManager.GetInstance ().GuideIndex = 9;
					PlayerPrefs.Save ();
					NoticePanel.GetInstance().Refresh("购买成功", "生命力提升成功！", false, GuideClose);
				} else {
					NoticePanel.GetInstance().Refresh("购买成功", "生命力提升成功！", false, null);
				}
				break;
			case 2:
				NoticePanel.GetInstance().Refresh("购买成功", "攻击力提升成功！", false, null);
				break;
			case 3:
				NoticePanel.GetInstance().Refresh("购买成功", "防御力提升成功！", false, null);
				break;
			}
			RefreshAready ();
		}

		void GuideClose()
		{
			GuidePanel.GetInstance ().ShowGuideNotice ("你已经完成了本次引导，下面请继续游戏吧！", 2, false, Close, false, false, true, true);
		}

		void Close()
		{
			HeroDetailPanel.GetInstance ().CloseByGuide ();
		}

		public void onbuy()
		{
			// Purchases are ignored while the guide overlay is up in itempay mode. Further down
			// they are also ignored whenever the guide panel is active outside step 8.
			if(GameManager.GetInstance().itempay && GuidePanel.GetInstance().guide.gameObject.activeInHierarchy)
			{
				return;
			}
			// The guided purchase at step 8 charges nothing. It unlocks the three buy buttons and
			// the main menu buttons, restores the real price text and applies the upgrade for
			// free.
			if (GameManager.GetInstance ().GuideIndex == 8) {
				for (int i = 0; i < 3; i++) {
					HeroDetailPanel.GetInstance ().attributeShopui [i].buybtn.GetComponent<TVBtn> ().canchoose = true;
				}
				pricetext.text = shopinfo.Price.ToString ();
				GuidePanel.GetInstance ().Show (false);
				foreach (TVBtn b in UIManager.GetInstance ().menutrans.GetComponent<ControlUITV> ().buttons) {
					b.canchoose = true;
				}
				UIManager.GetInstance ().menutrans.GetComponent<ControlUITV> ().refresh ();
				onbuysuccess ();
				return;
			}
			if(GuidePanel.GetInstance().transform.gameObject.activeSelf)
			{
				return;
			}
			Debug.Log ("buy~~" + shopinfo.Attribute.ToString() + " " + shopinfo.Price);
			// A PriceType other than 0 or 1 makes the click do nothing.
			if(shopinfo.PriceType == 0)
			{
				if(GameManager.GetInstance().savedata.gold >= shopinfo.Price)
				{
					GameManager.GetInstance().savedata.MinusGold(shopinfo.Price);
					onbuysuccess();
				}
				else
				{
					if(GameManager.GetInstance().itempay)
					{
						// The missing amount is passed, e.g. a price of 500 with 350 gold passes
						// 150. The third argument is 1 for gold here and 0 for coin below.
						BuyNoticePanel.GetInstance().Refresh("提示", 0, 1, shopinfo.Price - GameManager.GetInstance().savedata.gold);
					}
					else
					{
						AudioManager.Instance.PlayEffectMusic("wrong");
						NoticePanel.GetInstance().Refresh("购买失败", "金币不足！", false, null);
					}
				}
			}
			else if(shopinfo.PriceType == 1)
			{
				if(GameManager.GetInstance().savedata.coin >= shopinfo.Price)
				{
					GameManager.GetInstance().savedata.MinusCoin(shopinfo.Price);
					onbuysuccess();
				}
				else
				{
					if(GameManager.GetInstance().itempay)
					{
						BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, shopinfo.Price - GameManager.GetInstance().savedata.coin);
					}
					else
					{
						AudioManager.Instance.PlayEffectMusic("wrong");
						NoticePanel.GetInstance().Refresh("购买失败", "钻石不足！", false, null);
					}
				}
			}

		}
	}
}
