/*
 * Redeems a gift code typed into the panel. ClickYes reads the input and resolves a device uid
 * that persists across runs. It then asks testHttp for the account tied to that uid, creating one
 * when none exists, and starts SubmitcdKey on mono. SubmitcdKey sends the code and account id as a
 * query and parses the JSON reply. It then grants gold, coins or scrolls by gift_type, or turns an
 * error code into a notice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace minifight
{
public class GiftCodePanel : PanelBase {

    /// <summary>
    /// Single shared instance, created lazily by GetInstance.
    /// </summary>
    private static GiftCodePanel _instance;

    //正式服
    static string cdkurl = "http://gateway.game.example/api/activecode?";

    /// <summary>
    /// GetInstance builds this panel with new, so it needs this component to run SubmitcdKey as a
    /// coroutine.
    /// </summary>
    MonoComponent mono;

    public static GiftCodePanel GetInstance()
    {
        if (_instance == null) _instance = new GiftCodePanel();
        return _instance;
    }

    public void Init(Transform t)
    {
        // Init ignores t and only shows a notice that the feature is not open yet.
        string des = "暂未开放";
        NoticePanel.GetInstance().Refresh("提示", des, false);
    }

    private IEnumerator SubmitcdKey(string cdkey, string accountid)
    {
        // For accountid "42" and cdkey "AB12" the request is cdkurl followed by "id=42&code=AB12".
        string url = cdkurl + "id=" + accountid + "&code=" + cdkey;

        WWW www = new WWW(url);

        Debug.Log(url);

        // Execution waits here until the request finishes; on a non-null error the coroutine only
        // logs and ends, so the player sees no notice.
        yield return www;

        if (www.error != null)
        {
            Debug.Log("提交失败" + www.error);
            yield break;
        }

        JsonData json = JsonMapper.ToObject(www.text);

        Debug.Log("json ：" + json.ToJson());

        // status must be a JSON boolean for this cast to succeed.
        bool statu = (bool)json["status"];

        if (statu)
        {
            // Each field is read through ToString and then int.Parse, so both numeric and string
            // JSON values are accepted.
            int num = int.Parse(json["data"]["num"].ToString());
            int gift_type = int.Parse(json["data"]["gift_type"].ToString());
            string gift_name = json["data"]["gift_name"].ToString();
            string gift_no = json["data"]["gift_no"].ToString();

            Debug.Log("领取成功：！num:" + num + " gift_type:" + gift_type + " gift_name:" + gift_name + " gift_no:" + gift_no);

            // Type 1 adds gold and type 2 calls AddCoin, announced as diamonds. Type 3 adds num to
            // each of three items. Any other type grants nothing and shows no notice.
            if (gift_type == 1)
            {

                GameManager.GetInstance().savedata.AddGold(num);
                string des = "恭喜您获得" + num + "金币";
                NoticePanel.GetInstance().Refresh("提示", des, false);
            }
            else if (gift_type == 2)
            {
                GameManager.GetInstance().savedata.AddCoin(num);
                string des = "恭喜您获得" + num + "钻石";
                NoticePanel.GetInstance().Refresh("提示", des, false);
            }
            else if (gift_type == 3)
            {
                // Each item count lives under its own PlayerPrefs key and defaults to 0. With
                // num=2, each count rises by 2 and the notice reports 6 scrolls (num*3).
                PlayerPrefs.SetInt("miniItemNum0", PlayerPrefs.GetInt("miniItemNum0", 0) + num);
                PlayerPrefs.SetInt("miniItemNum1", PlayerPrefs.GetInt("miniItemNum1", 0) + num);
                PlayerPrefs.SetInt("miniItemNum2", PlayerPrefs.GetInt("miniItemNum2", 0) + num);
                UIManager.GetInstance().itemlist[0].RefreshItemNum(false);
                UIManager.GetInstance().itemlist[1].RefreshItemNum(false);
                UIManager.GetInstance().itemlist[2].RefreshItemNum(false);
                // Flushes the three SetInt calls to storage after the item displays are refreshed.
                PlayerPrefs.Save();
                string des = "恭喜您获得" + num * 3 + "张卷轴!";
                NoticePanel.GetInstance().Refresh("提示", des, false);
            }
        }
        else
        {
            //是否有错误码返回
            string errorstr = "未知错误";
            // If the reply has no code, or a code not listed below, the notice keeps the generic
            // unknown-error text.
            if (json.Keys.Contains("code"))
            {
                int errorcode = int.Parse(json["code"].ToString());
                switch (errorcode)
                {
                    case 400:
                        errorstr = "账号不存在";
                        break;
                    case 500:
                        errorstr = "参数错误";
                        break;
                    case 501:
                        errorstr = "礼包码不正确";
                        break;
                    case 502:
                        errorstr = "礼包码已使用";
                        break;
                }
            }
            NoticePanel.GetInstance().Refresh("提示", errorstr, false);
        }
    }

    void ClickYes()
    {
        InputField input = transform.FindChild("main/Input").GetComponent<InputField>();
        // Newlines are stripped first; empty input returns without sending any request.
        input.text = input.text.Replace("\n", string.Empty);
        if (input.text != null && (!input.text.Equals(string.Empty)))
        {
            // Two reserved inputs set GSDKpay.openTestPay to 100 or 10 and return without
            // redeeming anything.
            if (input.text.Equals("paytestopen"))
            {
                GSDKpay.openTestPay = 100;
                return;
            }

            if (input.text.Equals("paytestopen2"))
            {
                GSDKpay.openTestPay = 10;
                return;
            }
        }
        else
        {
            return;
        }

        // A new GUID is made on every click but stored only when cdk_uid is absent, so the first
        // stored value is reused afterwards.
        string uid = System.Guid.NewGuid().ToString() + string.Empty;
        if (PlayerPrefs.HasKey("cdk_uid"))
        {
            uid = PlayerPrefs.GetString("cdk_uid");
        }
        else
        {
            PlayerPrefs.SetString("cdk_uid", uid);
            PlayerPrefs.Save();
           
        }

        try
        {
            // Only staut == 1 is acted on. AccountID "-1" means no account yet, so one is created
            // first, and the code is submitted only if the new id is not also "-1".
            testHttp.GetInstance().getsave(uid, (JsonData doc) =>
            {
                if ((int)doc["staut"] == 1)
                {
                    if ((string)doc["AccountID"] == "-1")
                    {
                        //创建新的登录账号  
                        testHttp.GetInstance().CreateNewCharacter(uid, (JsonData doc1) =>
                        {

                            if ((int)doc1["staut"] == 1)
                            {
                                string accountid = (string)doc1["AccountID"];
                                if (accountid != "-1")
                                {
                                    // input.text is read when the callback runs, not at click
                                    // time.
                                    mono.StartCoroutine(SubmitcdKey(input.text, accountid));
                                }
                            }

                        });


                    }
                    else
                    {
                        string accountid = (string)doc["AccountID"];
                        mono.StartCoroutine(SubmitcdKey(input.text, accountid));
                    }
                }

            });
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

    }


    /// <summary>
    /// Hides the panel through Show(false).
    /// </summary>
    void close()
    {
        Show(false);
    }


    /// <summary>
    /// Opening hides the main menu and then registers the panel with UIControl. Closing unregisters
    /// it first and then restores the menu.
    /// </summary>
    public override void Show(bool b)
    {
        base.Show(b);

        if (b)
        {
            UIManager.GetInstance().CloseMenuByEnterOtherPanel();
            UIControl.GetInstance().addUI(this.transform.gameObject);
        }
        else
        {
            UIControl.GetInstance().closeUI(this.transform.gameObject);
            UIManager.GetInstance().OpenMenuByExitOtherPanel();
        }
    }
}
}
