/*
 * Renders one market product tile and handles a tap on it. Init stores the sale data and the
 * owning market panel, then sets the grade background, name, icon, price label and the optional
 * Hot, Bonus and Warning markers. SelectProduct branches on reward and buy type. Reward type 5
 * opens the panel's feedback view and buy type 1 buys directly through the panel. Buy types 2 and
 * 3 open a ruby or gold confirmation on whichever scene controller is present, so the tile works
 * in both the lobby and play scenes.
 */
using UnityEngine;

public class LobbyScene_MarketNormalContent : MonoBehaviour {

    /// <summary>
    /// The owning panel, which SelectProduct uses to open the feedback view or start a direct
    /// purchase.
    /// </summary>
    private LobbyScene_MarketPanel m_pMarketPanel;
    private MarketManager.MarketSaleData m_pMarketSaleData;

    /// <summary>
    /// Gates both the price display in Init and any action in SelectProduct.
    /// </summary>
    private bool m_isBuy;

    public void Init(MarketManager.MarketSaleData marketSaleData, LobbyScene_MarketPanel panel)
    {
	m_pMarketPanel = panel;
	m_pMarketSaleData = marketSaleData;

	// Grade 2 and 3 get rare and unique backgrounds; any other grade keeps this normal one.
	this.transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_nomal";
	if (m_pMarketSaleData.m_iGrade == 2)
	{
	    this.transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_rare";
	}
	else if (m_pMarketSaleData.m_iGrade == 3)
	{
	    this.transform.GetComponent<UISprite>().spriteName = "shop_contents_bg_uniq";
	}


	this.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId);

	// All optional labels are hidden first, so a reused tile shows only those that apply to the
	// current product.
	this.transform.Find("InAppPrice").gameObject.SetActive(false);
	this.transform.Find("RubyPrice").gameObject.SetActive(false);
	this.transform.Find("GoldPrice").gameObject.SetActive(false);		
        this.transform.Find("Hot").gameObject.SetActive(false);
	this.transform.Find("Bonus").gameObject.SetActive(false);

        m_isBuy = true;

	if (m_isBuy)
	{
	    // One price label is shown per buy type. For type 1 the text is looked up through
	    // LanguageManager with m_strAosPrice as the key, while types 2 and 3 show m_strPrice as
	    // is. Any other buy type shows no price.
	    if (m_pMarketSaleData.m_iBuyType == 1)
	    {
		this.transform.Find("InAppPrice").gameObject.SetActive(true);
		this.transform.Find("InAppPrice").GetComponent<UILabel>().text =LanguageManager.GetInst().GetText(m_pMarketSaleData.m_strAosPrice);
	    }
	    else if (m_pMarketSaleData.m_iBuyType == 2)
	    {
		this.transform.Find("RubyPrice").gameObject.SetActive(true);
		this.transform.Find("RubyPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
    	    }
	    else if (m_pMarketSaleData.m_iBuyType == 3)
	    {
		this.transform.Find("GoldPrice").gameObject.SetActive(true);
		this.transform.Find("GoldPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
	    }	    
	}
	else
	{
	    this.transform.Find("InAppPrice").gameObject.SetActive(true);
	    this.transform.Find("InAppPrice").GetComponent<UILabel>().text = "Sold Out";            
	}

	this.transform.Find("Img").GetComponent<UISprite>().spriteName = m_pMarketSaleData.m_strImgName;
	// MakePixelPerfect resizes the icon to the native size of the newly assigned sprite.
	this.transform.Find("Img").GetComponent<UISprite>().MakePixelPerfect();

	if (m_pMarketSaleData.m_isHot)
	{
	    this.transform.Find("Hot").gameObject.SetActive(true);
	}

	// A nonzero bonus is shown as "+N", so 50 becomes "+50".
	if (m_pMarketSaleData.m_iBouns != 0)
	{
	    this.transform.Find("Bonus").gameObject.SetActive(true);
	    this.transform.Find("Bonus/Bonus").GetComponent<UILabel>().text = "+" + m_pMarketSaleData.m_iBouns;
	}

	// Products of type 2 show the Warning marker; every other type hides it.
	if (m_pMarketSaleData.m_iProductType == 2)
	{
	    this.transform.Find("Warning").gameObject.SetActive(true);
	}
	else
	{
	    this.transform.Find("Warning").gameObject.SetActive(false);
	}

	this.transform.Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    public void SelectProduct()
    {	
	if (m_isBuy)
	{
            // Reward type 5 skips the confirmation flow and hands the sale data to the panel's
            // feedback view.
            if (m_pMarketSaleData.m_iRewardType == 5)
            {
                m_pMarketPanel.OpenBuyFeedBackPanel(m_pMarketSaleData);
            }
            else
            {
                // The product id travels with the confirmation dialog opened in
                // MarketProductConfirm state.
                System.Net.Json.JsonObjectCollection pJsonData = new System.Net.Json.JsonObjectCollection();
                pJsonData.Add(new System.Net.Json.JsonNumericValue("id", m_pMarketSaleData.m_iId));

                if (m_pMarketSaleData.m_iBuyType == 1)
                {
                    m_pMarketPanel.BuyProduct(m_pMarketSaleData);
                }
                else if (m_pMarketSaleData.m_iBuyType == 2)
                {
                    // The lobby controller is checked first, then the play controller; if the
                    // object has neither component, no dialog opens.
                    if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_RUBY", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_"+m_pMarketSaleData.m_iId)), UI_OkCancel.State.MarketProductConfirm, true, pJsonData);
                    }
                    else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_RUBY", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId)), UI_OkCancel.State.MarketProductConfirm, true, pJsonData);
                    }
                }
                else if (m_pMarketSaleData.m_iBuyType == 3)
                {
                    // Same confirmation as the ruby case, with the gold message key.
                    if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkCancelPanel(LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_GOLD", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId)), UI_OkCancel.State.MarketProductConfirm, true, pJsonData);
                    }
                    else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkCancelPanel(LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_GOLD", m_pMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId)), UI_OkCancel.State.MarketProductConfirm, true, pJsonData);
                    }
                }
            }        
	}
    }
}
