/*
 * Plain data record of a purchasable item's id, price, texts, rewards and exchange values.
 */
using UnityEngine;

namespace minifight
{
    public class PayProp
    {
        public int id;
        public int price;
        public string Name;
        public string Des;
        public int addCoin;
        public int addGold;

        public string ExchangeName;
        public float ExchangePrice;
    }

}
