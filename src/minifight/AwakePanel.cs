/*
 * Shows a before-and-after preview of a hero's awakened form, charges 500 coin to awaken it, and
 * then hands off to GetAwakePanel. Opening the panel pauses the game by setting Time.timeScale to
 * zero and pausing the background audio. Closing restores the saved time scale and returns either
 * to the hero panel or to the guided flow, depending on whether the hero panel was active at open
 * time. Refresh must run before AwakeWing, since oldHeroID (which starts at -1) picks the player
 * in GameManager.playerlist that gets awakened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace minifight
{
	public class AwakePanel: PanelBase
	{
        private static AwakePanel _instance;
        /// <summary>
        /// Holds the time scale captured by Show(true); Show(false) puts it back.
        /// </summary>
        private float timeScale = 0f;
		/// <summary>
		/// Set on every Show(true); decides where Close and GetAwakePanel send the player next.
		/// </summary>
		private bool openByHero = false;
		private GameObject normalHero;
		private GameObject awakeHero;
		/// <summary>
		/// Last hero shown; the preview models are rebuilt only when this changes.
		/// </summary>
		private int oldHeroID = -1;
		/// <summary>
		/// Added to the panel's GameObject in Init so this plain class can run coroutines.
		/// </summary>
		private MonoComponent mono;
        //初始化
        public AwakePanel()
        {

        }
		public static AwakePanel GetInstance()
		{
			if (_instance == null)
			{
				_instance = new AwakePanel();
			}

			return _instance;
		}

		public void Init(Transform t)
		{
			transform = t;
			t.FindChild("Button").GetComponent<Button>().onClick.AddListener(AwakeWing);
			t.FindChild("close").GetComponent<Button>().onClick.AddListener(Close);
			mono = transform.gameObject.AddComponent<MonoComponent>();
		}

		/// <summary>
		/// When opened from the hero panel, reopens it with oldHeroID+6 as the argument; otherwise
		/// resumes the guide and the background music that Show(true) paused.
		/// </summary>
		private void Close(){
			Show(false);
			if(openByHero){
				HeroPanel.GetInstance().OpenHeroByCloseDetail(oldHeroID+6);
			}else{
				GameManager.GetInstance ().GuideUnPause ();
				AudioManager.Instance.GoOnBg();
			}
		}

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
				if (HeroPanel.GetInstance().transform != null && HeroPanel.GetInstance().transform.gameObject.activeSelf)
				{
					openByHero = true;
					HeroPanel.GetInstance().CloseHeroByOpenDetail();
				}else{
					openByHero = false;
				}
                // The current scale is saved before pausing, so hiding restores whatever speed the
                // game had rather than assuming 1.
                timeScale = Time.timeScale;
           		Time.timeScale = 0f;
				AudioManager.Instance.PauseBg(true);
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {	
                Time.timeScale = timeScale;
                UIControl.GetInstance().closeUI(transform.gameObject);
            }
        }

		/// <summary>
		/// Checks hero IDs 1 to 3 in order and reports whether any saved hero is not yet awakened;
		/// heroes with no save are skipped. Example: hero 1 awakened, hero 2 saved but not awakened
		/// gives true for hero 2. With act set, the first such hero is opened, and then the account
		/// bar is hidden and the close button moved. These steps must follow Refresh, which sets
		/// both the other way.
		/// </summary>
		public bool RefreshRandom(bool act = false){
			for(int i = 1;i <= 3;i++){
				if(GameManager.GetInstance().savedata.GetHeroSave(i) != null && !GameManager.GetInstance().savedata.GetHeroSave(i).awake){
					if(act){
						Refresh(i);
						transform.FindChild("Account").gameObject.SetActive(false);
						transform.FindChild("close").GetComponent<RectTransform>().anchoredPosition = new Vector2(566.7f,380);
					}
					return true;
				}
			}
			return false;
		}

		public void Refresh(int heroID){
			// Reopening for the same hero keeps the existing models and labels.
			if(oldHeroID != heroID)
			{
				if(normalHero)
					Object.Destroy(normalHero);
				if(awakeHero)
					Object.Destroy(awakeHero);
				switch (heroID) {
				case 1:
					transform.FindChild ("before/beforeText").GetComponent<Text> ().text = "战士";
					transform.FindChild ("after/afterText").GetComponent<Text> ().text = "战士觉醒";
					break;
				case 2:
					transform.FindChild ("before/beforeText").GetComponent<Text> ().text = "游侠";
					transform.FindChild ("after/afterText").GetComponent<Text> ().text = "游侠觉醒";
					break;
				case 3:
					transform.FindChild ("before/beforeText").GetComponent<Text> ().text = "法师";
					transform.FindChild ("after/afterText").GetComponent<Text> ().text = "法师觉醒";
					break;
				default:
					break;
				}

				// Two copies of the hero's prefab are made. The normal one loses its Player
				// component; the awake one keeps Player so AwakeUI can be called on it. Both
				// animators use unscaled time so they still move while timeScale is 0.
				var heroPrefab = Resources.Load("mini/Player" + heroID) as GameObject;
				normalHero = Object.Instantiate(heroPrefab, transform.FindChild("before/Normal"));
				normalHero.transform.localPosition = new Vector3(0f, 6, -295f);
				normalHero.transform.localScale = Vector3.one * 75f;
				normalHero.transform.localRotation = Quaternion.Euler(new Vector3(0, 168,0));
				Object.Destroy(normalHero.GetComponent<Player>());
				normalHero.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
				awakeHero = Object.Instantiate(heroPrefab, transform.FindChild("after/Awake"));
				awakeHero.transform.localPosition = new Vector3(0f, 6, -295f);
				awakeHero.transform.localScale = Vector3.one * 75f;
				awakeHero.transform.localRotation = Quaternion.Euler(new Vector3(0, 168,0));
				awakeHero.GetComponent<Player>().AwakeUI();
				awakeHero.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
			}

			// AccountPanel copies values into this panel's Account children only while its
			// GameObject is active, so the coin and gold refresh comes after Show(true).
			oldHeroID = heroID;
			Show(true);
			transform.FindChild("Account").gameObject.SetActive(true);
			transform.FindChild("close").GetComponent<RectTransform>().anchoredPosition = new Vector2(566.7f,280);
			AccountPanel.GetInstance().RefreshCoin();
			AccountPanel.GetInstance().RefreshGold();
		}

		/// <summary>
		/// UseCoin(500) decides success; the player awakened is playerlist[oldHeroID-1]. On
		/// failure, BuyNoticePanel opens in mode 0 with type 0 and the shortfall, e.g. coin 320
		/// gives 180.
		/// </summary>
		public void AwakeWing(){
			if(GameManager.GetInstance().savedata.UseCoin(500)){
				GameManager.GetInstance().playerlist[oldHeroID-1].AwakeWing();
				mono.StartCoroutine(WaitClose());
			}else{
				BuyNoticePanel.GetInstance().Refresh("提示",0,0,500-GameManager.GetInstance().savedata.coin,true);
			}
		}

		/// <summary>
		/// Waits until the end of the frame, which does not depend on timeScale, before hiding.
		/// Show(false) does not run Close, so openByHero is passed to GetAwakePanel to decide the
		/// return path.
		/// </summary>
		IEnumerator WaitClose(){
			yield return new WaitForEndOfFrame();
			Show(false);
			GetAwakePanel.GetInstance().Refresh(oldHeroID, openByHero);
		}
	}
}
