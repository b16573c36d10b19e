using System.Collections.Generic;

namespace NorriLix
{
    [System.Serializable]
    public class ShopConfig
    {
        public List<ShopData> shopDatas = new List<ShopData>();
    }

    /// <summary>
    /// One store product: a gold pack (money) or the removal of ads; price is shown in dollars.
    /// </summary>
    [System.Serializable]
    public class ShopData
    {
        public string id;
        public string productID;
        public bool removeAds;
        public int money;
        public double price;
    }
}
