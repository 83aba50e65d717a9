/*
 * Shows a recruit offer for hero 2 or hero 3 with a posed preview model, and pauses the game while
 * the offer is open. PushHero records which hero is offered and whether the roster opened the
 * offer, then shows the panel and rebuilds the preview. BuyHero charges coin and adds the hero, or
 * reports how much coin is missing. On hide, Show restores the saved time scale and, when the
 * roster opened the offer, reopens HeroPanel focused on that hero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace minifight
{
	public class HeroPush : PanelBase
	{
		private static HeroPush _instance;
		
		int heroIndex;

		GameObject heroinit;

		float timeScale;

		/// <summary>
		/// PushHero sets this flag. When it is true, hiding the panel returns to HeroPanel instead
		/// of only closing.
		/// </summary>
		bool openByDetail;
		
		public HeroPush()
		{
		}
		
		public static HeroPush GetInstance()
		{
			if (_instance == null)
			{
				_instance = new HeroPush();
			}
			return _instance;
		}
		
		public void Init(Transform t){
			transform = t;
			t.FindChild("Button").GetComponent<Button>().onClick.AddListener(BuyHero);
			t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
			// Both price labels are filled once here; PushHero only toggles which of the two
			// blocks is visible.
			transform.FindChild ("YouXia/price").GetComponentInChildren<Text> ().text = GameManager.GetInstance ().localdata.GetHeroInfo (2).price + string.Empty;
			transform.FindChild ("FaShi/price").GetComponentInChildren<Text> ().text = GameManager.GetInstance ().localdata.GetHeroInfo (3).price + string.Empty;
		}
		
		void BuyHero()
		{
			// UseCoin's result decides the branch. On success the roster and skill UI are
			// refreshed before the save is written.
			if(GameManager.GetInstance().savedata.UseCoin(GameManager.GetInstance().localdata.GetHeroInfo(heroIndex).price))
			{
				AudioManager.Instance.PlayEffectMusic("right");
				GameManager.GetInstance().savedata.BuyHero(heroIndex);
				GameManager.GetInstance().AddPlayer(heroIndex);
				UIManager.GetInstance().RefreshPlayer();
				UIManager.GetInstance().RefreshPlayerSkill();
				GameManager.GetInstance().savedata.SavePlayer();
				// The panel hides before the notice appears, and with openByDetail this also
				// brings HeroPanel back underneath it.
				Show(false);
				if(heroIndex == 2)
				{
					NoticePanel.GetInstance().Refresh("招募成功", "游侠加入队伍！", false, null);
				}
				else
				{
					NoticePanel.GetInstance().Refresh("招募成功", "法师加入队伍！", false, null);
				}
			}
			else
			{
				if(GameManager.GetInstance().itempay)
				{
					// The last argument is the coin still missing: a price of 300 with 120 coin
					// gives 180.
					BuyNoticePanel.GetInstance().Refresh("提示", 0, 0, GameManager.GetInstance().localdata.GetHeroInfo(heroIndex).price - GameManager.GetInstance().savedata.coin);
				}
				else
				{
					AudioManager.Instance.PlayEffectMusic("wrong");
					Show(false);
					NoticePanel.GetInstance().Refresh("招募失败", "钻石不足！", false, null);
				}
			}
		}
		
		void Close()
		{
			Show(false);
		}

		public void PushHero(int index, bool openByDetail = false)
		{
			this.openByDetail = openByDetail;
			heroIndex = index;
			Show(true);
			if (openByDetail) {
				transform.FindChild ("Account").gameObject.SetActive (true);
				AccountPanel.GetInstance ().RefreshCoin ();
				AccountPanel.GetInstance ().RefreshGold ();
				// With the account bar visible, the close button sits 100 units lower, at y 280
				// instead of 380.
				transform.FindChild ("close").GetComponent<RectTransform> ().anchoredPosition = new Vector3 (492.5f, 280);
			}
			else
			{
				transform.FindChild ("Account").gameObject.SetActive (false);
				transform.FindChild ("close").GetComponent<RectTransform> ().anchoredPosition = new Vector3 (492.5f, 380);
			}
			// Any index other than 2 gets the hero 3 layout and model.
			if (index == 2) {
				transform.FindChild ("YouXia").gameObject.SetActive (true);
				transform.FindChild ("FaShi").gameObject.SetActive (false);
				if(heroinit)
				{
					// The previous preview is destroyed first, so only one model is parented to
					// the panel.
					UnityEngine.Object.Destroy (heroinit);
				}
				GameObject prefab = Resources.Load ("mini/Player" + 2) as GameObject;
				heroinit = UnityEngine.Object.Instantiate (prefab, transform);
				heroinit.transform.localPosition = new Vector3 (-194, -33 , -295f);
				heroinit.transform.localScale = Vector3.one * 90f;
				heroinit.transform.localRotation = Quaternion.Euler (new Vector3 (0, 168f, 0));
				// The Player component is removed so the copy does not run Player behaviour. Its
				// Animator uses unscaled time, so it keeps moving while Show holds Time.timeScale
				// at 0.
				UnityEngine.Object.Destroy(heroinit.GetComponent<Player>());
				heroinit.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
			} else {
				transform.FindChild ("YouXia").gameObject.SetActive (false);
				transform.FindChild ("FaShi").gameObject.SetActive (true);
				if(heroinit)
				{
					UnityEngine.Object.Destroy (heroinit);
				}
				GameObject prefab = Resources.Load ("mini/Player" + 3) as GameObject;
				heroinit = UnityEngine.Object.Instantiate (prefab, transform);
				heroinit.transform.localPosition = new Vector3 (-194, -33 , -295f);
				heroinit.transform.localScale = Vector3.one * 90f;
				heroinit.transform.localRotation = Quaternion.Euler (new Vector3 (0, 168f, 0));
				UnityEngine.Object.Destroy(heroinit.GetComponent<Player>());
				heroinit.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
			}
		}
		
		public override void Show(bool b)
		{
			base.Show(b);
			if(b)
			{
				timeScale = Time.timeScale;
				Time.timeScale = 0;
				UIControl.GetInstance().addUI(transform.gameObject);
			}
			else
			{
				Time.timeScale = timeScale;
				UIControl.GetInstance().closeUI(transform.gameObject);
				if (openByDetail) {
					HeroPanel.GetInstance ().OpenHeroByCloseDetail ();
					// 3 + heroIndex selects that hero's middle-row slot in HeroPanel's table; for
					// example, hero 2 gives index 5.
					HeroPanel.GetInstance ().Refresh (3 + heroIndex);
				}
			}
		}
	}
}
