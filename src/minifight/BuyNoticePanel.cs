/*
 * Shows a purchase prompt and, on confirm, starts a payment through GSDKpay. Refresh picks a mode:
 * mode 0 offers a currency pack sized to the shortfall, and modes 1 to 3 offer fixed item packs,
 * all priced from GSDKpay's myPayPropList. Refresh fills in the text and icons, stores the mode
 * and the buy action, then shows the panel, which pauses the game until Exit hides it. Throughout
 * the class, the id passed to CallPay equals the myPayPropList index used for that offer plus one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace minifight
{
    public class BuyNoticePanel : PanelBase
    {
        /// <summary>
        /// Time scale saved by Show(true) and restored by Show(false).
        /// </summary>
        private float timeScale;
        private Text des;
        private Text title;
        private static BuyNoticePanel _instance;
        /// <summary>
        /// Mode chosen by the last Refresh; Ok reads it.
        /// </summary>
        private int functionIndex;
        private GameObject bomb;
        private GameObject freezeBomb;
        private GameObject coin;
        private GameObject gold;
        private GameObject protect;
        /// <summary>
        /// Action chosen by GetTargetAct; Ok runs it only in mode 0.
        /// </summary>
        private UnityEngine.Events.UnityAction buy;
        /// <summary>
        /// Written by GetNoticeWord as the myPayPropList entry it chose.
        /// </summary>
        private int index;
        /// <summary>
        /// Must be set before GetNoticeWord runs, because it decides whether the description starts
        /// with the shortage line.
        /// </summary>
        private bool notEnough;
        //初始化
        public BuyNoticePanel()
        {

        }
        public static BuyNoticePanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BuyNoticePanel();
            }

            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;
            t.FindChild("Button").GetComponent<Button>().onClick.AddListener(Ok);
            t.FindChild("Exit").GetComponent<Button>().onClick.AddListener(Exit);
            des = t.FindChild("Des").GetComponent<Text>();
            title = t.FindChild("Title").GetComponent<Text>();
			freezeBomb = transform.FindChild ("FreezeBomb").gameObject;
			bomb = transform.FindChild ("Bomb").gameObject;
			gold = transform.FindChild ("Gold").gameObject;
			coin = transform.FindChild ("Coin").gameObject;
			protect = transform.FindChild ("Protect").gameObject;
			// The Tips child stays visible only when GSDKpay.IsCheckOrder is true.
			if(!GSDKpay.IsCheckOrder)
			{
				transform.FindChild ("Tips").gameObject.SetActive(false);
			}
            t.FindChild("Protect/Des").GetComponent<Text>().text = "X 5";
            t.FindChild("FreezeBomb/Des").GetComponent<Text>().text = "X 5";
            t.FindChild("Bomb/Des").GetComponent<Text>().text = "X 5";
        }

        void Exit()
        {
            Show(false);
        }

        /// <summary>
        /// Plays the confirm sound, then starts the purchase for the current mode; modes outside 0
        /// to 3 do nothing. The panel stays open afterwards.
        /// </summary>
        void Ok(){
			AudioManager.Instance.PlayEffectMusic("right",0f,1f);
			switch(functionIndex)
			{
				case 0:
					buy ();
					break;
				case 1:
					GSDKpay.GetInstance().CallPay(7,(payinfo,payresult)=>{});
					break;
				case 2:
					GSDKpay.GetInstance().CallPay(8,(payinfo,payresult)=>{});
					break;
				case 3:
					GSDKpay.GetInstance().CallPay(9,(payinfo,payresult)=>{});
					break;
			}
        }

        /// <summary>
        /// type 1 means gold; any other value means coin. cha is the shortfall used to size the
        /// pack. All five icons are hidden first so that only the one for this mode shows.
        /// notEnough is stored before GetNoticeWord is called because that method reads it.
        /// </summary>
        public void Refresh(string title, int function = 0, int type = 0, int cha = 0, bool ShowNotEnough = false)
        {
			if(ShowNotEnough){
				AudioManager.Instance.PlayEffectMusic("wrong",0f,1f);
			}
			functionIndex = function;
            this.title.text = title;
			notEnough = ShowNotEnough;
			gold.gameObject.SetActive (false);
			coin.gameObject.SetActive (false);
			bomb.gameObject.SetActive (false);
			protect.gameObject.SetActive (false);
			freezeBomb.gameObject.SetActive (false);
			switch (functionIndex) {
			case 0:
				des.text = GetNoticeWord (type, cha).des;
				if (type == 0) {
					coin.gameObject.SetActive (true);
					coin.GetComponentInChildren<Text> ().text = GetNoticeWord (type, cha).amount;
				} else {
					gold.gameObject.SetActive (true);
					gold.GetComponentInChildren<Text> ().text = GetNoticeWord (type, cha).amount;
				}
				break;
			case 1:
				// Modes 1, 2 and 3 read myPayPropList entries 6, 7 and 8 for price and name.
				des.text = "卷轴不足！\n是否花费" + GSDKpay.GetInstance().myPayPropList[6].ExchangePrice + GSDKpay.GetInstance().myPayPropList[6].ExchangeName + "购买";
				bomb.SetActive(true);
				break;
			case 2:
				des.text = "卷轴不足！\n是否花费" + GSDKpay.GetInstance().myPayPropList[7].ExchangePrice + GSDKpay.GetInstance().myPayPropList[7].ExchangeName + "购买";
				freezeBomb.SetActive(true);
				break;
			case 3:
				des.text = "卷轴不足！\n是否花费" + GSDKpay.GetInstance().myPayPropList[8].ExchangePrice + GSDKpay.GetInstance().myPayPropList[8].ExchangeName + "购买";
				protect.SetActive(true);
				break;
			}
			// buy is worked out from type and cha in every mode.
			buy = GetTargetAct (type, cha);
            Show(true);
        }

        /// <summary>
        /// Hiding also resets the saved scale to 0 after restoring it.
        /// </summary>
        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                timeScale = Time.timeScale;
                UIControl.GetInstance().addUI(transform.gameObject);
				Time.timeScale = 0f;
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
                Time.timeScale = timeScale;
                timeScale = 0f;
            }
        }

		/// <summary>
		/// For gold, entries 3 and 4 give the addGold limits; for coin, entries 0 and 1 give the
		/// addCoin limits. The smallest pack that covers cha is chosen, else the last one. Example:
		/// with coin limits 60 and 300, cha 180 picks buydiamond02. This must use the same limits
		/// as GetNoticeWord so the text matches the purchase.
		/// </summary>
		public UnityEngine.Events.UnityAction GetTargetAct(int type,int cha){
			if (type == 1) {
				if (cha <= GSDKpay.GetInstance ().myPayPropList [3].addGold) {
					return new	UnityEngine.Events.UnityAction (buycoin01);
				} else if (cha <= GSDKpay.GetInstance ().myPayPropList [4].addGold) {
					return new	UnityEngine.Events.UnityAction (buycoin02);
				} else {
					return new	UnityEngine.Events.UnityAction (buycoin03);
				}
			} else {
				if (cha <= GSDKpay.GetInstance ().myPayPropList [0].addCoin) {
					return new	UnityEngine.Events.UnityAction (buydiamond01);
				} else if (cha <= GSDKpay.GetInstance ().myPayPropList [1].addCoin) {
					return new	UnityEngine.Events.UnityAction (buydiamond02);
				} else {
					return new	UnityEngine.Events.UnityAction (buydiamond03);
				}
			}
		}


        /// <summary>
        /// Applies the same limits to pick index 3 to 5 (gold) or 0 to 2 (coin). It then builds an
        /// "X n" amount and a price line from that entry, adding the shortage prefix when notEnough
        /// is set.
        /// </summary>
        public ItemList GetNoticeWord(int type, int cha)
        {
            ItemList il = new ItemList();
            if (type == 1)
            {
                if (cha <= GSDKpay.GetInstance().myPayPropList[3].addGold)
                {
                    index = 3;
                }
                else if (cha <= GSDKpay.GetInstance().myPayPropList[4].addGold)
                {
                    index = 4;
                }
                else
                {
                    index = 5;
                }
                il.amount = "X " + GSDKpay.GetInstance().myPayPropList[index].addGold;
                il.des = (notEnough ? "金币不足\n" : string.Empty) + "是否花费" + GSDKpay.GetInstance().myPayPropList[index].ExchangePrice + GSDKpay.GetInstance().myPayPropList[index].ExchangeName + "购买";
            }
            else
            {
                if (cha <= GSDKpay.GetInstance().myPayPropList[0].addCoin)
                {
                    index = 0;
                }
                else if (cha <= GSDKpay.GetInstance().myPayPropList[1].addCoin)
                {
                    index = 1;
                }
                else
                {
                    index = 2;
                }
                il.amount = "X " + GSDKpay.GetInstance().myPayPropList[index].addCoin;
                il.des = (notEnough ? "钻石不足\n" : string.Empty) + "是否花费" + GSDKpay.GetInstance().myPayPropList[index].ExchangePrice + GSDKpay.GetInstance().myPayPropList[index].ExchangeName + "购买";
            }
            return il;
        }


		/// <summary>
		/// Each buy method starts one fixed payment with an empty result callback.
		/// </summary>
		void buycoin01()
		{
			GSDKpay.GetInstance().CallPay(4,(payinfo,payresult)=>
				{
				});
		}
		void buycoin02()
		{
			GSDKpay.GetInstance().CallPay(5,(payinfo,payresult)=>
				{
				});
		}
		void buycoin03()
		{
			GSDKpay.GetInstance().CallPay(6,(payinfo,payresult)=>
				{
				});
		}
		void buydiamond01()
		{
			GSDKpay.GetInstance().CallPay(1,(payinfo,payresult)=>
				{
				});
		}
		void buydiamond02()
		{
			GSDKpay.GetInstance().CallPay(2,(payinfo,payresult)=>
				{
				});
		}
		void buydiamond03()
		{
			GSDKpay.GetInstance().CallPay(3,(payinfo,payresult)=>
				{
				});
		}
    }
}
