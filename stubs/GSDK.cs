// Stands in for GSDKUnityLib, the TV platform's billing and exit SDK. Off the platform there is no channel,
// no store and no exit dialog: the channel name is in none of the game's lists, the network is not internal,
// prices are in "Currency", and order checks come back unpaid. It never reports a payment as paid.
using System;
using UnityEngine;
using GSDKUnityLib.Pay.CheckOrder;

namespace GSDKUnityLib
{
    public class GSDK
    {
        static readonly GSDK instance = new GSDK();
        public static GSDK Instance { get { return instance; } }

        /// <summary>Nothing to set up off the platform; safe to call more than once.</summary>
        public void Initialize(object arg = null)
        {
        }

        public string GSDKChannelName { get { return "standalone"; } }
        public string PackageVersionName { get { return "1.0"; } }

        public bool IsInternalNetworkPlatform() { return false; }
        public string GetExchangeName() { return "Currency"; }

        /// <summary>The price in the exchange unit (here "Currency") for a price in fen.</summary>
        public float GetExchangePrice(int priceFen) { return priceFen / 100f; }

        /// <summary>No platform reports orders here, so the callback is never called.</summary>
        public void SetReturnCheckOrder(Action<string> callback)
        {
        }

        /// <summary>Answers at once: the order is not paid.</summary>
        public void StartCheckOrderAsync(string orderId, Action<CheckOrderResultInfo> callback)
        {
            CheckOrderResultInfo result = new CheckOrderResultInfo();
            result.Status = ECheckOrderResultStatus.EGSDK_RET_CHECK_ORDER_FAILED;
            result.Order = orderId;
            callback(result);
        }

        public bool hasPlatformExitGame() { return false; }

        /// <summary>There is no platform dialog, so the exit the player asked for goes ahead.</summary>
        public void platformExitGame(Action<bool> callback)
        {
            callback(true);
        }

        public void OnAppExiting()
        {
            Application.Quit();
        }
    }
}

namespace GSDKUnityLib.Pay
{
    public class PayInfo
    {
        public string PropID = "";
    }

    public class PayResultInfo
    {
        public string OrderIDStr = "";
    }
}

namespace GSDKUnityLib.Pay.CheckOrder
{
    public enum ECheckOrderResultStatus
    {
        EGSDK_RET_CHECK_ORDER_SUCCESS = 0,
        EGSDK_RET_CHECK_ORDER_FAILED = 1,
    }

    public class CheckOrderResultInfo
    {
        public ECheckOrderResultStatus Status;
        public string Order = "";
    }
}

// Only here so that `using GSDKUnityLib.UserCenter;` compiles: a namespace needs a type to exist in the built library.
namespace GSDKUnityLib.UserCenter
{
    static class Namespace { }
}
