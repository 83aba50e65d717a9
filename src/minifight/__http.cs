/*
 * Builds signed HTTP GET requests for account lookup and creation, and returns each parsed result
 * to a caller's callback. Get starts an asynchronous request; GetResponseCallback reads the body
 * on a worker thread and enqueues it, and Update drains that shared queue through the
 * MonoComponent hook. Init must have attached that hook before responses can reach callbacks,
 * because nothing else reads the queue. Each request is signed with a lowercase MD5 token computed
 * over its query values, a seconds timestamp and key.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LitJson;

namespace minifight
{
    /// <summary>
    /// Carries a request and its callback through BeginGetResponse as the async state; html is
    /// filled in on the worker thread before the copy is enqueued.
    /// </summary>
    struct HttpGetStringQueueInfo
    {
        public HttpGetStringQueueInfo(HttpWebRequest request, Action<string> action)
        {
            this.action = action;
            this.request = request;
            html = string.Empty;
        }
        public HttpWebRequest request;
        public Action<string> action;
        public string html;
    }

    public class testHttp
    {

        /// <summary>
        /// Created lazily by GetInstance without locking, so the first call should come from one
        /// thread.
        /// </summary>
        static testHttp _instance = null;

        MonoComponent mono;

        /// <summary>
        /// Written by the worker thread in GetResponseCallback and read by Update; both sides use
        /// the queue itself as the lock.
        /// </summary>
        Queue<HttpGetStringQueueInfo> httpgetstringqueue = new Queue<HttpGetStringQueueInfo>();

        string key = "YOUR_API_SIGN_KEY";

        string baseurl = "http://gateway.game.example/";

        /// <summary>
        /// Attaches the MonoComponent only once; further calls do nothing while mono is set.
        /// </summary>
        public void Init()
        {
            if (mono == null)
            {
                // Assumes an object named "Main Camera" exists in the scene; otherwise Find
                // returns null and this line throws.
                mono = GameObject.Find("Main Camera").AddComponent<MonoComponent>();
                mono.OnUpdate = Update;
            }
        }

        public static testHttp GetInstance()
        {
            if (_instance == null)
            {
                _instance = new testHttp();
            }

            return _instance;
        }

        public void Get(string url, Action<string> action)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Returns at once; the callback runs later from Update, and never if the request or
            // read fails.
            request.BeginGetResponse(new AsyncCallback(GetResponseCallback), new HttpGetStringQueueInfo(request, action));
        }

        void Update()
        {
            while (httpgetstringqueue.Count > 0)
            {
                HttpGetStringQueueInfo quele;
                // Responses are queued on a worker thread, so the queue is shared under a lock.
                lock (httpgetstringqueue)
                {
                    quele = httpgetstringqueue.Dequeue();
                }
                // Callbacks run outside the lock, so a callback may safely start another Get.
                quele.action(quele.html);
            }
        }

        void GetResponseCallback(IAsyncResult asyncResult)
        {
            try
            {
                HttpGetStringQueueInfo queueInfo = (HttpGetStringQueueInfo)asyncResult.AsyncState;
                HttpWebRequest request = queueInfo.request;

                // If EndGetResponse throws, for example on an HTTP error status, the catch only
                // logs the message and the caller's action is never invoked.
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                string html = streamReader.ReadToEnd();
                stream.Close();

                // queueInfo is a local copy of the struct, so setting html here changes only the
                // copy that is enqueued.
                queueInfo.html = html;

                lock (httpgetstringqueue)
                {
                    httpgetstringqueue.Enqueue(queueInfo);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        /// <summary>
		/// 本机时间转换为时间戳
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public static int ConvertDateTimeInt(System.DateTime time)
        {
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Counts seconds from the local-time epoch; a time 90 seconds after it yields 90.
            return (int)(time - startTime).TotalSeconds;
        }

        public static string GetMD5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 gives two hex digits per byte, so the 16-byte hash becomes 32 characters,
                // which the next line lowercases.
                stringBuilder.Append(hash[i].ToString("X2"));
            }
            return stringBuilder.ToString().ToLower();
        }

        /// <summary>
        /// 从服务器获取存档
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="backAction"></param>
        public void getsave(string accountName, Action<JsonData> backAction)
        {

			// In this case the method returns without ever calling backAction.
			if (GSDKpay.IsInternalNetwork) {
				return;
			}
            // Default result, staut -1 and AccountID "-1", which is returned whenever the lookup
            // does not succeed.
            JsonData returndate = new JsonData();
            returndate["staut"] = -1;
            returndate["AccountID"] = "-1";

            try
            {
                GetInstance().Init();

                int cspan = ConvertDateTimeInt(DateTime.Now);

                Dictionary<string, string> query = new Dictionary<string, string>();
                query["AccountName"] = accountName;


                JsonData queryjson = ((JsonData)JsonMapper.ToJson(query));

                // The token covers the table name, the JSON filter, the timestamp and key in this
                // order; for AccountName "a", the filter is {"AccountName":"a"}.
                string codestr = "account" + queryjson.ToString() + cspan + key;
                string md5 = GetMD5Hash(codestr);

                // The filter is escaped only for the URL, while the unescaped form is the one that
                // was hashed.
                string _url = baseurl + "api/getdata1?TableName=account&Where=" + Uri.EscapeDataString(queryjson.ToString()) + "&time=" + cspan + "&token=" + md5;

                Debug.Log(" getsave url:" + _url);

                GetInstance().Get(_url, (doc) =>
                {
                    Debug.Log(" getsave doc:" + doc);

                    JsonData responsedoc = JsonMapper.ToObject(doc);

                    // The cast assumes status is an integer; a missing field or a non-JSON body
                    // throws inside the callback and is not caught by the outer catch.
                    int code = (int)responsedoc["status"];

                    if (code == 1)
                    {
                        returndate["staut"] = 1;

                        // staut becomes 1 whenever the query succeeds; an empty data array still
                        // leaves AccountID at "-1".
                        if (responsedoc["data"].Count > 0)
                        {

                            // Only the first matching record is used.
                            string id = responsedoc["data"][0]["AccountID"].ToString();
                            returndate["AccountID"] = id;

                            Debug.Log("该账户已存在:" + id);
                            backAction(returndate);


                        }
                        else
                        {
                            Debug.Log("没有账号");
                            backAction(returndate);
                        }
                    }
                    else
                    {
                        Debug.Log("获取帐号失败");
                        backAction(returndate);
                    }



                });

            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                // Reached only for errors thrown before the request starts, not for errors inside
                // the response callback.
                backAction(returndate);
            }
        }

        /// <summary>
        /// 创建一个新的账号
        /// </summary>
        /// <param name="accoutName"></param>
        /// <param name="backAction"></param>
        public void CreateNewCharacter(string accoutName, Action<JsonData> backAction)
        {

			if (GSDKpay.IsInternalNetwork) {
				return;
			}
            JsonData returndate = new JsonData();
            returndate["staut"] = -1;  //-2 已存在 1 成功 0 失败
            returndate["AccountID"] = "-1";

            try
            {

                // Unlike getsave, this method does not call Init, so its callback runs only if
                // Init was called earlier.
                string cspan = ConvertDateTimeInt(DateTime.Now).ToString();
                // The token here is the account name, the timestamp and key, with no table name or
                // JSON.
                string md5 = GetMD5Hash(accoutName + cspan + key);

                string url = baseurl +"account/createrole?AccountName="+Uri.EscapeDataString(accoutName ?? string.Empty)+ "&time="+ cspan+ "&token="+ md5;

                Debug.Log("提交创建新角色" + url);

                GetInstance().Get(url, (doc) =>
                {
                    Debug.Log("CreateNewCharacter doc:" + doc);

                    JsonData responsedoc = JsonMapper.ToObject(doc);

                    int code = (int)responsedoc["status"];
                    // The server status is copied as is, so staut can hold any code and not only
                    // the listed ones.
                    returndate["staut"] = code;



                    //{"status":1,"message":"","data":{ "accountID":"..."}}

                    if (code == 1)
                    {
                        // On success data is an object, not an array as in getsave, and the field
                        // name starts with a lowercase letter.
                        string newid = responsedoc["data"]["accountID"].ToString();
                        returndate["AccountID"] = newid;

                        backAction(returndate);
                    }
                    else if (code == -2)
                    {
                        Debug.Log("账户已存在");
                        backAction(returndate);
                    }
                    else
                    {
                        backAction(returndate);
                    }                   

                });

            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                backAction(returndate);
            }
        }
    }
}
