/*
 * Keeps a saved list of purchase orders that still await server verification, and retries them.
 * GetDateFromPlayerPrefs loads entries into paystrList. Insert, delete and retry-count changes
 * write the whole list back as one JSON array under a single PlayerPrefs key. Budan marks each
 * eligible order as in flight and asks GSDK to check it. callback clears that flag, then either
 * delivers the prop through GSDKpay and drops the order, or raises its failure count until the
 * order is discarded. The in-flight flag lives only in memory.
 */
using GSDKUnityLib;
using GSDKUnityLib.Pay;
using GSDKUnityLib.Pay.CheckOrder;
using GSDKUnityLib.UserCenter;
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

namespace minifight
{
    public class CheckOrderClass
    {

        public List<paystrInfo> paystrList = new List<paystrInfo>();
        /// <summary>
        /// Rebuilds paystrList from the stored JSON. It clears the list first so a repeated call
        /// does not duplicate entries. Each array element must carry orderid, propid and count;
        /// count is read as text and parsed, so a non-numeric value throws.
        /// </summary>
        public void GetDateFromPlayerPrefs()
        {
            paystrList.Clear();
            // Without the key the list stays empty after the Clear above.
            if (PlayerPrefs.HasKey("check_order_json"))
            {
                JsonData dataFromLocal = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("check_order_json", "[]"));
                Debug.Log("check_order_json:" + dataFromLocal.ToJson());
                if (dataFromLocal != null && dataFromLocal.Count > 0)
                {
                    for (int i = 0; i < dataFromLocal.Count; i++)
                    {
                        paystrInfo item = new paystrInfo();
                        item.orderid = dataFromLocal[i]["orderid"].ToString();
                        item.propid = dataFromLocal[i]["propid"].ToString();
                        item.count = int.Parse(dataFromLocal[i]["count"].ToString());
                        // The in-flight flag is not saved, so after a reload every order becomes
                        // eligible for Budan again.
                        item.hasSendMessage = false;
                        paystrList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Shared instance created when the class is first used and returned by GetInstance; the
        /// public constructor still allows separate instances with their own lists.
        /// </summary>
        private static CheckOrderClass _instance = new CheckOrderClass();
        public CheckOrderClass()
        {
        }

        public static CheckOrderClass GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Serialises the whole list as an array of {orderid, propid, count} objects, replacing the
        /// previous value. PlayerPrefs.Save then writes it to storage at once. hasSendMessage is
        /// not written.
        /// </summary>
        public void updateToPlayerPrefs()
        {

            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteArrayStart();
            for (int i = 0; i < paystrList.Count; i++)
            {
                jsonWriter.WriteObjectStart();
                jsonWriter.WritePropertyName("orderid");
                jsonWriter.Write(paystrList[i].orderid);
                jsonWriter.WritePropertyName("propid");
                jsonWriter.Write(paystrList[i].propid);
                jsonWriter.WritePropertyName("count");
                jsonWriter.Write(paystrList[i].count);
                jsonWriter.WriteObjectEnd();
            }
            jsonWriter.WriteArrayEnd();
            string json = jsonWriter.ToString();
            Debug.Log("updateToPlayerPrefs count:" + paystrList.Count + " json:" + json);
            PlayerPrefs.SetString("check_order_json", json);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Adds an order only if no entry shares its orderid; a duplicate returns without touching
        /// storage. Any exception from the scan or the save is caught and only its message is
        /// logged, so the caller never sees the failure.
        /// </summary>
        public void InsertPayStr(paystrInfo info)
        {
            try
            {
                foreach (paystrInfo item in paystrList)
                {
                    if (item.orderid == info.orderid)
                    {
                        return;
                    }
                }
                paystrList.Add(info);
                updateToPlayerPrefs();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Removes the first entry with a matching orderid. It saves only when something was
        /// removed, so deleting an unknown order does no write.
        /// </summary>
        public void DeletePayStr(string order)
        {
            bool change = false;
            for (int i = 0; i < paystrList.Count; i++)
            {
                if (paystrList[i].orderid == order)
                {
                    paystrList.RemoveAt(i);
                    change = true;
                    break;
                }
            }
            if (!change)
            {
                return;
            }
            updateToPlayerPrefs();
        }

        /// <summary>
        /// Sets the in-memory in-flight flag of the first matching order by putting a fresh
        /// paystrInfo at the same index. This keeps list order and indices stable for Budan's loop.
        /// Nothing is saved here.
        /// </summary>
        public void UpdatePayStatus(string order, bool send)
        {
            for (int i = 0; i < paystrList.Count; i++)
            {
                if (paystrList[i].orderid == order)
                {
                    Debug.Log("修改验证订单状态找到");
                    paystrInfo info = new paystrInfo();
                    info.orderid = order;
                    info.propid = paystrList[i].propid;
                    info.count = paystrList[i].count;
                    info.hasSendMessage = send;
                    paystrList.RemoveAt(i);
                    paystrList.Insert(i, info);
                    break;
                }
            }
        }

        /// <summary>
        /// Adds count to an order's stored failure count and saves, and the new total picks the
        /// branch. With a stored 2 plus 1 the total 3 exceeds 2 and the entry is removed; with a
        /// stored 0 or 1 the entry is replaced by one holding the sum.
        /// </summary>
        public void UpdatePayStr(string order, int count)
        {
            paystrInfo info = new paystrInfo();
            foreach (paystrInfo item in paystrList)
            {
                if (item.orderid == order)
                {
                    info = item;
                    break;
                }
            }
            // The early return fires only when the matched record, or the fresh one if none
            // matched, has a propid equal to string.Empty.
            if (info.propid == string.Empty)
            {
                return;
            }
            if (info.count + count > 2)
            {
                for (int i = 0; i < paystrList.Count; i++)
                {
                    if (paystrList[i].orderid == info.orderid)
                    {
                        paystrInfo tempinfo = new paystrInfo();
                        tempinfo.orderid = info.orderid;
                        tempinfo.propid = info.propid;
                        tempinfo.count = 100;
                        paystrList.RemoveAt(i);
                        break;
                    }
                }
                updateToPlayerPrefs();
            }
            else
            {
                // The replacement goes back into the old index, so the order's place in the list
                // is kept.
                for (int i = 0; i < paystrList.Count; i++)
                {
                    if (paystrList[i].orderid == info.orderid)
                    {
                        paystrInfo tempinfo = new paystrInfo();
                        tempinfo.orderid = info.orderid;
                        tempinfo.propid = info.propid;
                        tempinfo.count = info.count + count;
                        paystrList.RemoveAt(i);
                        paystrList.Insert(i, tempinfo);
                        break;
                    }
                }
                updateToPlayerPrefs();
            }
        }

        /// <summary>
        /// Starts a server check for each order that is not in flight and has fewer than three
        /// recorded failures. The loop runs from the last entry down. UpdatePayStatus replaces
        /// entries in place, so indices stay valid during the loop.
        /// </summary>
        public void Budan()
        {
            UnityEngine.Debug.Log("点击补单~~~~~~~" + paystrList.Count);
            if (paystrList.Count == 0)
            {
                return;
            }
            for (int i = paystrList.Count - 1; i >= 0; i--)
            {
                if (paystrList[i].hasSendMessage)//说明已经请求过服务器验证了
                {

                }
                else
                {
                    if (paystrList[i].count >= 3)
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(paystrList[i].orderid))//第一次记录，没有请求过服务器
                    {


                        UnityEngine.Debug.Log("开始补单~~~orderid:" + paystrList[i].orderid);
                        // The flag is set before the request, so a second Budan call made before
                        // the callback arrives skips this order.
                        UpdatePayStatus(paystrList[i].orderid, true);
                        GSDK.Instance.StartCheckOrderAsync(paystrList[i].orderid, callback);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the check result for one order. The in-flight flag is cleared first, whatever
        /// the outcome, so a later Budan call can pick the order up again.
        /// </summary>
        private void callback(CheckOrderResultInfo result)
        {
            UnityEngine.Debug.Log("收到回调" + result.Status + "订单号" + result.Order);
            UpdatePayStatus(result.Order, false);
            if (result.Status == ECheckOrderResultStatus.EGSDK_RET_CHECK_ORDER_SUCCESS)
            {
                UnityEngine.Debug.Log("验证成功，发货: " + result.Order);
                // The propid must be read before DeletePayStr removes the entry; if no entry
                // matches, the propid stays empty and that empty value is passed on.
                if (result.Order != string.Empty) //发货
                {
                    string propid = string.Empty;
                    foreach (paystrInfo item in paystrList)
                    {
                        if (item.orderid == result.Order)
                        {
                            propid = item.propid;
                            break;
                        }
                    }
                    DeletePayStr(result.Order);
                    PayInfo payinfo = new PayInfo();
                    payinfo.PropID = propid;
                    GSDKpay.GetInstance().BuySuccess(payinfo);
                }
            }
            else
            {
                // Example: the first and second failures move the stored count from 0 to 1 and
                // from 1 to 2. The third gives 3, which exceeds 2 and removes the order.
                UpdatePayStr(result.Order, 1);//更新验证次数，超过3次就不去请求服务器了
                UnityEngine.Debug.Log(string.Format("验证失败 {0} {1}", result.Status, (int)result.Status));
            }
        }
    }
}
