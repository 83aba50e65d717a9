/*
 * Keeps the coin and gold counters in the account bar in step with GameManager's save data, and
 * copies the same text into the account areas of the HeroPush, HeroDetailPanel and AwakePanel
 * instances while those are shown. One lazily created instance is used. Init must be called with
 * the panel's Transform before either refresh method, because both look up children by path under
 * it. Values above one million are shown in units of ten thousand with one decimal and the 万
 * suffix; smaller values are shown as plain integers.
 */
using UnityEngine;
using UnityEngine.UI;
namespace minifight
{
	public class AccountPanel : PanelBase
	{
		private static AccountPanel _instance;
		//初始化
		public AccountPanel(){}
		/// <summary>
		/// Creates the instance on the first call and returns that same instance afterwards; it has
		/// no Transform until Init runs.
		/// </summary>
		public static AccountPanel GetInstance()
		{
			if (_instance == null)
			{
				_instance = new AccountPanel();
			}

			return _instance;
		}

		/// <summary>
		/// Stores the root Transform for later lookups. When GameManager's itempay flag is off, the
		/// GoldPanel child is hidden, but RefreshGold still writes its text.
		/// </summary>
		public void Init(Transform t)
		{
			transform = t;
			if(!GameManager.GetInstance().itempay){
				transform.FindChild("GoldPanel").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Worked example: coin 1,234,567 is above the threshold, so 1234567/10000f = 123.4567,
		/// formatted "F1" as "123.5万". Exactly 1,000,000 is not above it and shows as "1000000".
		/// </summary>
		public void RefreshCoin()
		{
			if(GameManager.GetInstance().savedata.coin > 1000000)
			{
				transform.FindChild("coin").GetComponent<Text>().text = (GameManager.GetInstance().savedata.coin/10000f).ToString("F1") + "万";
			}else
			{
				transform.FindChild("coin").GetComponent<Text>().text = GameManager.GetInstance().savedata.coin.ToString();
			}

			// Each other panel is updated only if its transform has been set and its GameObject is
			// active, so panels that were never initialised or are hidden are skipped. Each one
			// must have an Account/coin child.
			if(HeroPush.GetInstance().transform!= null && HeroPush.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.coin > 1000000)
				{
					HeroPush.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = (GameManager.GetInstance().savedata.coin/10000f).ToString("F1") + "万";
				}else
				{
					HeroPush.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = GameManager.GetInstance().savedata.coin.ToString();
				}
			}

			if(HeroDetailPanel.GetInstance().transform!= null && HeroDetailPanel.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.coin > 1000000)
				{
					HeroDetailPanel.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = (GameManager.GetInstance().savedata.coin/10000f).ToString("F1") + "万";
				}else
				{
					HeroDetailPanel.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = GameManager.GetInstance().savedata.coin.ToString();
				}
			}

			if(AwakePanel.GetInstance().transform != null && AwakePanel.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.coin > 1000000)
				{
					AwakePanel.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = (GameManager.GetInstance().savedata.coin/10000f).ToString("F1") + "万";
				}else
				{
					AwakePanel.GetInstance().transform.FindChild("Account/coin").GetComponent<Text>().text = GameManager.GetInstance().savedata.coin.ToString();
				}
			}
		}

		/// <summary>
		/// Uses the same threshold and format as RefreshCoin, but reads gold. It writes
		/// GoldPanel/gold here and Account/GoldPanel/gold on the other panels.
		/// </summary>
		public void RefreshGold()
		{
			if(GameManager.GetInstance().savedata.gold > 1000000)
			{
				transform.FindChild("GoldPanel/gold").GetComponent<Text>().text = (GameManager.GetInstance().savedata.gold/10000f).ToString("F1") + "万";
			}else
			{
				transform.FindChild("GoldPanel/gold").GetComponent<Text>().text = GameManager.GetInstance().savedata.gold.ToString();
			}

			if(HeroPush.GetInstance().transform!= null && HeroPush.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.gold > 1000000)
				{
					HeroPush.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = (GameManager.GetInstance().savedata.gold/10000f).ToString("F1") + "万";
				}else
				{
					HeroPush.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = GameManager.GetInstance().savedata.gold.ToString();
				}
			}

			if(HeroDetailPanel.GetInstance().transform!= null && HeroDetailPanel.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.gold > 1000000)
				{
					HeroDetailPanel.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = (GameManager.GetInstance().savedata.gold/10000f).ToString("F1") + "万";
				}else
				{
					HeroDetailPanel.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = GameManager.GetInstance().savedata.gold.ToString();
				}
			}

			if(AwakePanel.GetInstance().transform != null && AwakePanel.GetInstance().transform.gameObject.activeSelf)
			{
				if(GameManager.GetInstance().savedata.gold > 1000000)
				{
					AwakePanel.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = (GameManager.GetInstance().savedata.gold/10000f).ToString("F1") + "万";
				}else
				{
					AwakePanel.GetInstance().transform.FindChild("Account/GoldPanel/gold").GetComponent<Text>().text = GameManager.GetInstance().savedata.gold.ToString();
				}
			}
		}
	}
}
