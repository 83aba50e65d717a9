using UnityEngine;
using System;
using GSDKUnityLib.Pay;
using System.Collections.Generic;
using GSDKUnityLib;

namespace minifight
{
    public class GSDKpay : MonoBehaviour {

	private static GSDKpay _instance = new GSDKpay ();
	public static GSDKpay GetInstance()
	{
		return _instance;
	}

		#region 补单条件
		//true:打开补单功能 false:关闭补单
		public static bool IsCheckOrder = false;
	private static bool openWindowsCheckOrder = false;
	public static int openTestPay = 0;//编辑器下打开测试购买开关0关闭 1：win 2：mac
	public static bool IsInternalNetwork=false;
		#endregion


		#region Init初始化
		public void Init()
		{
		
        Debug.Log("GSDKChannelName:" + GSDKUnityLib.GSDK.Instance.GSDKChannelName);
        Debug.Log("IsInternalNetworkPlatform:" + GSDKUnityLib.GSDK.Instance.IsInternalNetworkPlatform());

		IsInternalNetwork = GSDKUnityLib.GSDK.Instance.IsInternalNetworkPlatform();

        //获取商品列表
        GetShopList();

        //初始化保存的订单
        CheckOrderClass.GetInstance().GetDateFromPlayerPrefs();


		string[] ischeckOrdersList = {
			"sharpTV",
			"daldemexTV",
			"a17TV",
			"xiaoyTV",
			"hisenseTV",
			"coocaaTV",
			"PPTV",
			"tclTV",
			"sfTV",
			"zhixiangTV",
			"hwTV",
			"citicTV",
			"putaoTV",
			"dawanTV",
			"canTV",
			"dbTV",
			"eGameTV",
			"cwszTV",
			"meizuTV",
			"wjTV",
			"domyTV",
			"netctrTV",
			"miTV",
			"leTV",
			"tykjTV",
			"aliTV",
			"andTV"
		}; 
		for (int i = 0; i < ischeckOrdersList.Length; i++) 
		{
			if(ischeckOrdersList[i]==GSDKUnityLib.GSDK.Instance.GSDKChannelName)
			{
				IsCheckOrder=true;
                    Debug.Log("开启补单~");
				break;
			}

		}
		if (GSDKUnityLib.GSDK.Instance.GSDKChannelName == "HneGameTV") {
			IsInternalNetwork = true;
		}

		if (IsCheckOrder)
		{  
			GSDKUnityLib.GSDK.Instance.SetReturnCheckOrder (returnCheckOrder);
		}
	}



		public void returnCheckOrder(string checkorder)
	{
	        Debug.Log("gsdkpay returnCheckOrder:" + checkorder);
			if (!string.IsNullOrEmpty(checkorder))
			{
				 GSDKUnityLib.Pay.PayResultInfo result = new GSDKUnityLib.Pay.PayResultInfo();
				 result.OrderIDStr = checkorder;
				RecordPayStr(this.payinfo, result);

			}
				
	}
		#endregion


		#region 充值方法

		public static void RecordPayStr (PayInfo payInfo, PayResultInfo payResult)
	{
		if (IsCheckOrder || Application.platform == RuntimePlatform.WindowsEditor) {
				
				if (payResult.OrderIDStr!= string.Empty)
				{
					
					paystrInfo info =new paystrInfo();
                       info.hasSendMessage = false;
					info.orderid = payResult.OrderIDStr;
					info.propid = payInfo.PropID;
                        Debug.Log("记录订单号"+payResult.OrderIDStr +"订单字符串长度"+payResult.OrderIDStr.Length );
					CheckOrderClass.GetInstance().InsertPayStr(info);
				}


		} 
	}
		#endregion


		#region 获取商品列表
		//通用的商品id列表
		private int[] propIDList1 = {1,2,3,4,5,6,7,8,9};
		//特殊渠道的商品id列表：其第3个商品对应第10个商品，第6个商品对应第11个商品
		private int[] propIDList2 = {1,2,10,4,5,11,7,8,9};
		
		//自己商品列表
		public string[][] prop = new string[][]
		{
			new string[]{"001","500","100钻石","购买","100","0"},
			new string[]{"002","1000","230钻石","购买","230","0"},
			new string[]{"003","2000","500钻石","购买","500","0"},
			new string[]{"004","500","2万金币","购买","0","20000"},
			new string[]{"005","1000","5万金币","购买","0","50000"},
			new string[]{"006","2000","12万金币","购买","0","120000"},
			new string[]{"007","500","炎爆术卷轴x5","购买","0","0"},
			new string[]{"008","500","眩晕术卷轴x5","购买","0","0"},
			new string[]{"009","500","圣盾术卷轴x5","购买","0","0"},
			new string[]{"010","1500","400钻石","购买","400","0"},
			new string[]{"011","1500","9万金币","购买","0","90000"},
		};
		//上面的参数适应所有渠道的，价格是分，1元=100分
		public string[][] myShopList;
		//商品list
		public List<PayProp> myPayPropList = new List<PayProp>();

		//特殊渠道使用另一套商品id
		public int[] GetPropList(){
			if (GSDKUnityLib.GSDK.Instance.GSDKChannelName == "HneGameTV") {
				return propIDList2;
			} else {
				return propIDList1;
			}
		}

		//获取商品列表
		private void GetShopList()
		{
			//获取本渠道对应商品id
			int[] ids = GetPropList();

			//生成自己的
			myShopList = new string[ids.Length][];
			myPayPropList.Clear ();
			for (int i = 0; i < ids.Length; i++) 
			{
				//获得商品数据
				myShopList[i] = prop[ids[i]-1];

				//生成数据对象
				PayProp pp = new PayProp ();
				pp.id = int.Parse (myShopList [i] [0]);
				pp.price = int.Parse (myShopList [i] [1]);
				pp.Name = myShopList [i] [2];
				pp.Des = myShopList [i] [3];
				pp.addCoin = int.Parse (myShopList [i] [4]);
				pp.addGold = int.Parse (myShopList [i] [5]);

				//获取当前渠道的支付面额
				if (GSDKUnityLib.GSDK.Instance.GetExchangeName () == "Currency") {
					pp.ExchangeName = "元";
					pp.ExchangePrice = pp.price / 100;
				} else {
					pp.ExchangeName = GSDKUnityLib.GSDK.Instance.GetExchangeName();
					pp.ExchangePrice = GSDKUnityLib.GSDK.Instance.GetExchangePrice(pp.price);
				}

				//加到List
				myPayPropList.Add (pp);
			}
		}
		#endregion


		#region 支付方法和回调
		//1.调用购买方法
		private bool cancontrol = true;
		public void CallPay(int propID)
		{
            if (cancontrol||GSDKUnityLib.GSDK.Instance.GSDKChannelName=="leTV"||GSDKUnityLib.GSDK.Instance.GSDKChannelName=="miTV")
			{
				cancontrol = false;
				this.payCallback = null;
                onpay (propID);
			}
		}
		//1.1调用购买方法带回调
		public void CallPay(int propID,Action<PayInfo ,  PayResultInfo> Callback)
		{
            if (cancontrol || GSDKUnityLib.GSDK.Instance.GSDKChannelName == "leTV" || GSDKUnityLib.GSDK.Instance.GSDKChannelName == "miTV")
			{
				cancontrol = false;
				this.payCallback = Callback;
                onpay (propID);
			}
		}

		//2.支付
		private void onpay (int propID)
		{
			Debug.Log ("1.是onpay的propID吗"+propID);

			if (GameObject.Find ("BuyButtonScript") == null) {
				GameObject go = new GameObject ("BuyButtonScript");
				go.AddComponent<GSDKpay> ();
				GameObject.DontDestroyOnLoad (go);
			}


			#if UNITY_ANDROID && !UNITY_EDITOR
			AndroidJavaClass android = new AndroidJavaClass("com.DBPay");
			android.CallStatic("success",propID);
			#endif
		}

		//3.回调协议接口
		//回调购买成功处理
		public void BuySuccess(PayInfo info)
		{
			cancontrol = true;
			string[] p = prop[int.Parse(info.PropID)-1];

			int rmb = int.Parse(p[1])/100;
			int getDiamond = int.Parse(p[4]);
			int getCoin = int.Parse(p[5]);

			Debug.Log ("充值成功 PropID = " + info.PropID
				+ " rmb(分)= " + p[1]
				+ " getDiamond:" + getDiamond +
				" getCoin:" + getCoin);

			if (getDiamond>0) {
				GameManager.GetInstance ().savedata.AddCoin (getDiamond);

				BuyNoticePanel.GetInstance ().Show ();

                NoticePanel.GetInstance().Refresh ("购买成功", "获得了" + getDiamond + "钻石");
			}

			if (getCoin>0) {
				GameManager.GetInstance ().savedata.AddGold (getCoin);

				BuyNoticePanel.GetInstance ().Show ();

                NoticePanel.GetInstance().Refresh ("购买成功", "获得了" + getCoin + "金币");


			}

			if (info.PropID == "007") {
				PlayerPrefs.SetInt ("miniItemNum0", PlayerPrefs.GetInt ("miniItemNum0") + 5);
				UIManager.GetInstance ().itemlist [0].RefreshItemNum ();

				BuyNoticePanel.GetInstance ().Show ();
                NoticePanel.GetInstance().Refresh ("购买成功", "获得了5张炎爆术卷轴！");

				PlayerPrefs.Save ();
			}
			if (info.PropID == "008") {
				PlayerPrefs.SetInt ("miniItemNum1", PlayerPrefs.GetInt ("miniItemNum1") + 5);
				UIManager.GetInstance ().itemlist [1].RefreshItemNum ();

				BuyNoticePanel.GetInstance ().Show ();
                NoticePanel.GetInstance().Refresh ("购买成功", "获得了5张眩晕术卷轴！");
				PlayerPrefs.Save ();
			}
			if (info.PropID == "009") {

				PlayerPrefs.SetInt ("miniItemNum2", PlayerPrefs.GetInt ("miniItemNum2") + 5);
				UIManager.GetInstance ().itemlist [2].RefreshItemNum ();

				BuyNoticePanel.GetInstance ().Show ();
                NoticePanel.GetInstance().Refresh ("购买成功", "获得了5张圣盾术卷轴！");
                PlayerPrefs.Save ();
			}



		}
		//所有渠道都会回调  
		public void callback (string result)
		{
			PayInfo _Info = new PayInfo ();
			_Info.PropID = result;
			Debug.Log ("是callback的propID吗"+result);
			GSDKpay.GetInstance().BuySuccess(_Info);
		}

		//2.1 包含回调购买方法里面的自定义回调
		public Action<PayInfo , PayResultInfo> payCallback;

        private PayInfo payinfo = new PayInfo();

	#endregion

        }
}
