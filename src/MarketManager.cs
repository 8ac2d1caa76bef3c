/*
 * Keeps the market's product table in a singleton that is created on first use, and updates it
 * from purchase responses. Products are found by numeric id or by in-app name. ParseMarketBuy
 * deducts ruby or gold for currency purchases, then applies any changed purchase count and refresh
 * timestamp. ParseMarketRePayment applies such changes to several products from an array.
 */
using System.Collections.Generic;
using System.Net.Json;

public class MarketManager {

    public class MarketSaleData {
        public int m_iId;
        public int m_iGrade;
        public string m_strInAppName;
        public int m_iKrPrice;
        public int m_iRewardType;
        public int m_iRewardRefId;
        public int m_iRewardRef;
        public int m_iBuyType;
        public string m_strPrice;
        public string m_strAosPrice;
        public string m_strIosPrice;
        public bool m_isConsumable;
        public int m_iProductType;
        public int m_iProductTypeValue1;
        public int m_iProductTypeValue2;
        public int m_iNowBuyCnt;
        public int m_iRefreshTs;
        public string m_strImgName;
        public bool m_isHot;
        public int m_iBouns;
        public bool m_isActive;
    }

    //----------------------------------

    private static MarketManager m_pInst;

    public List<MarketSaleData> m_lMarketSaleDataList;
    public List<MarketSaleData> m_lRenewMarketSaleData;

    public MarketManager() {
        m_lMarketSaleDataList = new List<MarketSaleData>();
        m_lRenewMarketSaleData = new List<MarketSaleData>();
    }

    /// <summary>
    /// Created on first call. After Destroy, the next call returns a new instance with empty lists.
    /// </summary>
    public static MarketManager GetInst() {
        if (m_pInst == null) {
            m_pInst = new MarketManager();
        }
        return m_pInst;
    }

    public void Destroy() {
        m_pInst = null;
    }

    public MarketSaleData GetMarketSaleData(int id) {
        for (int i = 0; i < m_lMarketSaleDataList.Count; ++i) {
            if (m_lMarketSaleDataList[i].m_iId == id) {
                return m_lMarketSaleDataList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only entries with m_iBuyType 1 are compared, using an ordinal, case-sensitive Equals. Such
    /// entries need a non-null m_strInAppName.
    /// </summary>
    public MarketSaleData GetMarketSaleData(string productId) {
        for (int i = 0; i < m_lMarketSaleDataList.Count; ++i) {
            if (m_lMarketSaleDataList[i].m_iBuyType == 1) {
                if (m_lMarketSaleDataList[i].m_strInAppName.Equals(productId)) {
                    return m_lMarketSaleDataList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The product id must exist. For buy type 2 or 3, m_strPrice is parsed as an int and
    /// subtracted; for example, a price "300" with 1000 ruby leaves 700. Other buy types deduct
    /// nothing here.
    /// </summary>
    public void ParseMarketBuy(JsonObjectCollection data, int productId) {
        if (GetMarketSaleData(productId).m_iBuyType == 2) {            // Ruby
            PlayerManager.GetInst().SetRuby(PlayerManager.GetInst().GetRuby() -
                int.Parse(GetMarketSaleData(productId).m_strPrice));
        }
        else if (GetMarketSaleData(productId).m_iBuyType == 3) {            // Gold
            PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() -
                int.Parse(GetMarketSaleData(productId).m_strPrice));
        }

        // "changed" and each of its fields are optional, and absent fields keep their old values.
        if (data["changed"] != null) {
            JsonObjectCollection        changed = (JsonObjectCollection)data["changed"];

            if (changed["cnt"] != null) GetMarketSaleData(productId).m_iNowBuyCnt = int.Parse(changed["cnt"].GetValue().ToString());
            if (changed["regTs"] != null) GetMarketSaleData(productId).m_iRefreshTs = int.Parse(changed["regTs"].GetValue().ToString());
        }
    }

    public void ParseMarketRePayment(JsonObjectCollection data) {
        if (data["changed"] != null) {
            // Here "changed" is an array of products, each found by its "id".
            JsonArrayCollection     changed = (JsonArrayCollection)data["changed"];

            for (int i = 0; i < changed.Count; ++i) {
                JsonObjectCollection    item = (JsonObjectCollection)changed[i];
                int                     productId = int.Parse(item["id"].GetValue().ToString());

                if (item["cnt"] != null) GetMarketSaleData(productId).m_iNowBuyCnt = int.Parse(item["cnt"].GetValue().ToString());
                if (item["regTs"] != null) GetMarketSaleData(productId).m_iRefreshTs = int.Parse(item["regTs"].GetValue().ToString());
            }
        }
    }

}
