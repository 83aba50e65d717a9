using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace minifight
{
    /// <summary>
    /// Shop opened from the menu. Child "pack1", "pack2" ... shows GSDKpay's packs in list order
    /// (texts "name", "price" in the channel's money, e.g. "5元", and "des"); the pack object is
    /// its button and buys it through GSDKpay.CallPay. The control table is the packs, three a row,
    /// then the "close" button, which is also the back button.
    /// </summary>
    public class ShopPanel : PanelBase
    {
        private static ShopPanel _instance;

        public static ShopPanel GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ShopPanel();
            }
            return _instance;
        }

        public void Init(Transform t)
        {
            transform = t;
            ControlUITV control = t.GetComponent<ControlUITV>();
            Transform close = t.FindChild("close");
            close.GetComponent<Button>().onClick.AddListener(Close);

            List<PayProp> packs = GSDKpay.GetInstance().myPayPropList;
            TVBtn[] btns = new TVBtn[packs.Count + 1];
            for (int i = 0; i < packs.Count; i++)
            {
                PayProp pp = packs[i];
                Transform pack = t.FindChild("pack" + (i + 1));
                pack.FindChild("name").GetComponent<Text>().text = pp.Name;
                pack.FindChild("price").GetComponent<Text>().text = pp.ExchangePrice + pp.ExchangeName;
                pack.FindChild("des").GetComponent<Text>().text = pp.Des;
                int id = pp.id;
                pack.GetComponent<Button>().onClick.AddListener(() => Buy(id));
                btns[i] = pack.GetComponent<TVBtn>();
            }
            btns[packs.Count] = close.GetComponent<TVBtn>();
            if (control.backBtn == null)
            {
                control.backBtn = btns[packs.Count];
            }
            control.refreshButtonsTable(btns, btns.Length, 3);
        }

        void Buy(int id)
        {
            GSDKpay.GetInstance().CallPay(id);
        }

        void Close()
        {
            Show(false);
        }

        public override void Show(bool b)
        {
            base.Show(b);
            if (b)
            {
                UIManager.GetInstance().CloseMenuByEnterOtherPanel();
                UIControl.GetInstance().addUI(transform.gameObject);
            }
            else
            {
                UIControl.GetInstance().closeUI(transform.gameObject);
                UIManager.GetInstance().OpenMenuByExitOtherPanel();
            }
        }
    }
}
