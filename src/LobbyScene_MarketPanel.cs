/*
 * Shows a shop panel that sorts the server's active sale entries into six category grids and runs
 * purchases after a confirm dialog. OpenPanel first rebuilds MarketManager's shared renew list
 * from its master list, dropping expired or sold-out entries and swapping capped entries for their
 * follow-up entry. Each category init then reads that renew list, so the list must be rebuilt
 * before any init runs. Content rows call back into this panel. OpenBuyFeedBackPanel stores the
 * chosen entry in m_pSelectMarketSaleData, which the confirm button and the info button later
 * read. Closing destroys the panel and clears the scene controller's reference to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LobbyScene_MarketPanel : MonoBehaviour
{
	public enum PanelState
	{
		LobbyScene,
		PlayScene
	}

	/// <summary>
	/// Parent table that stacks the category sections; it is re-laid out after all grids are
	/// filled.
	/// </summary>
	public UITable m_pMarketTable;                                              

    public GameObject   m_pPackageBack;
    public GameObject   m_pGachaBack;
    public GameObject   m_pRubyBack;                                            
	public GameObject	m_pGoldBack;                                            
	public GameObject	m_pFuelBack;                                            
    public GameObject   m_pETCBack;                                             
	public GameObject	m_pBuyFeedBackPanel;

    public UIGrid       m_pPackageGrid;                                         
    public UIGrid       m_pGachaGrid;                                           
    public UIGrid       m_pRubyGrid;                                            
	public UIGrid		m_pGoldGrid;                                            
	public UIGrid		m_pFuelGrid;                                            
    public UIGrid       m_pETCGrid;                                             
	public GameObject	m_pPackageContent;                                      
    public GameObject   m_pNormalContent;                                       

	/// <summary>
	/// Entry last shown in the confirm dialog; BuyFeedBackOkBtn and ProductsInfoBtn act on it, so
	/// it is only meaningful after OpenBuyFeedBackPanel has run.
	/// </summary>
	public MarketManager.MarketSaleData	m_pSelectMarketSaleData;                

	private PanelState	m_ePanelState;                                           

	public void			OpenPanel(PanelState state)
	{
		m_ePanelState = state;                                                  

		gameObject.SetActive(true);

		// The renew list is shared state on MarketManager, so it is emptied here before being
		// rebuilt; otherwise entries from an earlier open would be listed twice.
		MarketManager.GetInst().m_lRenewMarketSaleData.Clear();
		
		for(int i=0; i<MarketManager.GetInst().m_lMarketSaleDataList.Count; i++)
		{
			if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_isActive)
			{
				// Stays true unless a rule below hides the entry; inactive entries are never
				// considered at all.
				bool renewIndex = true;

				if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductType == 1)    // ProductType
				{									                                                                       // NoLimit = 0, ForTime = 1, BuyLimit = 2

					// For time-limited products, Value1 is an end time compared against server
					// time and Value2 is a purchase cap. A zero in either value turns that check
					// off, e.g. Value1 = 0 with Value2 = 3 hides the entry only once three have
					// been bought.
					if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue1 != 0)
					{
						if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue1 < SubUtill.GetServerTime())
                            renewIndex = false;
					}
				
					if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue2 != 0)
					{
						if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iNowBuyCnt >= MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue2)
                            renewIndex = false;
					}
                }
                else if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductType == 2)
                {
                    // For buy-limited products, reaching the cap in Value2 hides this entry and
                    // instead adds the entry whose id is Value1, e.g. cap 1 with one purchase
                    // shows the follow-up product in its place.
                    if(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iNowBuyCnt >= MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue2)
                    {
                        renewIndex = false;
                        MarketManager.GetInst().m_lRenewMarketSaleData.Add(MarketManager.GetInst().GetMarketSaleData(MarketManager.GetInst().m_lMarketSaleDataList[i].m_iProductTypeValue1));
					}
				}
					
				if(renewIndex)
				{
					MarketManager.GetInst().m_lRenewMarketSaleData.Add(MarketManager.GetInst().m_lMarketSaleDataList[i]);
				}
			}
		}
		
		// Each init filters the renew list by reward type into its own grid, so an entry whose
		// type matches none of 4, 5, 2, 1, 12 or 11 is shown nowhere.
		PackageInit();
        GachaInit();
		RubyInit();
		GoldInit();
		FuelInit();
        ETCInit();

		// Runs after every grid has been repositioned, because the table stacks sections by their
		// final sizes.
		m_pMarketTable.Reposition();
		
		// Scrolls the parent view back to the top so a reopened panel does not keep the old scroll
		// offset.
		m_pMarketTable.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0f, 0f, false);
	}

	private void		PackageInit()
	{
        // The child count is read once and index 0 is always taken: DestroyImmediate detaches the
        // child at once, so the remaining children shift down and indexing by i would skip some or
        // run out of range. The other category inits clear their grids the same way.
        for (int i = 0, size = m_pPackageGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pPackageGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }
        
        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 4 marks packages, the only category built from the package row prefab;
            // every other category uses the normal row prefab.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 4)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pPackageGrid.gameObject, m_pPackageContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketPackageContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }
        
        m_pPackageGrid.Reposition();
        // Resizes the section background's collider to the new grid contents so it matches the
        // rows just added.
        NGUITools.UpdateWidgetCollider(m_pPackageBack);
    }

    private void		GachaInit()
    {
        for (int i = 0, size = m_pGachaGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pGachaGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }

        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 5 goes into the gacha grid.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 5)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pGachaGrid.gameObject, m_pNormalContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }

        m_pGachaGrid.Reposition();
        NGUITools.UpdateWidgetCollider(m_pGachaBack);
    }
    
	private void		RubyInit()
	{
        for (int i = 0, size = m_pRubyGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pRubyGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }
        
        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 2 goes into the ruby grid.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 2)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pRubyGrid.gameObject, m_pNormalContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }
        
        m_pRubyGrid.Reposition();
        NGUITools.UpdateWidgetCollider(m_pRubyBack);
    }

	private void		GoldInit()
	{
        for (int i = 0, size = m_pGoldGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pGoldGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }
        
        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 1 goes into the gold grid.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 1)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pGoldGrid.gameObject, m_pNormalContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }
        
        m_pGoldGrid.Reposition();
        NGUITools.UpdateWidgetCollider(m_pGoldBack);
    }

    private void		FuelInit()
	{
        for (int i = 0, size = m_pFuelGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pFuelGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }
        
        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 12 goes into the fuel grid.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 12)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pFuelGrid.gameObject, m_pNormalContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }

        m_pFuelGrid.Reposition();
        NGUITools.UpdateWidgetCollider(m_pFuelBack);
    }

	private void		ETCInit()
	{
        for (int i = 0, size = m_pETCGrid.transform.childCount; i < size; i++)
        {
            Transform tempChild = m_pETCGrid.transform.GetChild(0);
            DestroyImmediate(tempChild.gameObject);
        }

        for (int i = 0; i < MarketManager.GetInst().m_lRenewMarketSaleData.Count; i++)
        {
            // Reward type 11 goes into the miscellaneous grid.
            if (MarketManager.GetInst().m_lRenewMarketSaleData[i].m_iRewardType == 11)
            {
                GameObject alignChildObjectGameObject = NGUITools.AddChild(m_pETCGrid.gameObject, m_pNormalContent) as GameObject;
                alignChildObjectGameObject.GetComponent<LobbyScene_MarketNormalContent>().Init(MarketManager.GetInst().m_lRenewMarketSaleData[i], this);
            }
        }
        
        m_pETCGrid.Reposition();
        NGUITools.UpdateWidgetCollider(m_pETCBack);
    }

	public void			CloseBtn()
	{
		SoundManager.Instance.PlayShot("uw_button");                            
		ClosePanel();                                                           
	}

	public void			ClosePanel()
	{
		// The same panel serves both lobby and play scenes, so the scene controller's component
		// type decides which controller owns it.
		if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
		{
			LobbyScene_Controller lobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
			lobbyScene.m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(false);
			// The controller's reference is cleared because the panel object is destroyed below,
			// so showing the market again needs a new panel instance.
			lobbyScene.m_pMarketPanel = null;                                    
		}
		else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
		{
			PlayScene_Controller playScene = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
			playScene.m_pMarketBackPanel.transform.Find("BlackBack").gameObject.SetActive(false);
			playScene.m_pMarketPanel = null;
		}
		
		DestroyImmediate(gameObject);
	}

	public void			BuyProduct(MarketManager.MarketSaleData productData)
	{
		// Buy type 1 is an in-app purchase keyed by m_strInAppName; types 2 and 3 are paid in ruby
		// and gold after a local balance check; any other buy type does nothing.
		if (productData.m_iBuyType == 1)                                                                       
		{
			InAppManager.Instance.BuyProductID(productData.m_strInAppName, 0);              
		}
		else if (productData.m_iBuyType == 2)
		{
			// The price string is parsed as an integer here, so a non-numeric price makes
			// int.Parse throw. Example: price "50" with 40 ruby goes to the shortage message
			// instead of a request.
			if (PlayerManager.GetInst().GetRuby() >= int.Parse(productData.m_strPrice))
			{
				if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				{                                                         
					// The lobby request takes an extra argument, passed as 0, that the play-scene
					// request does not have.
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy(productData.m_iId, 0);
                }
                else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy(productData.m_iId);
				}
				
				return;
			}
			else
			{
				if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				{
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
                }
                else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(LanguageManager.GetInst().GetText("LACK_RUBY"), UI_Ok.State.Normal);
				}
				
				return;
			}
		}
		else if (productData.m_iBuyType == 3)
		{
			// Same flow as the ruby branch but checked against the gold balance and reported with
			// the gold shortage text.
			if (PlayerManager.GetInst().GetGold() >= int.Parse(productData.m_strPrice))
			{
				if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				{		                                               
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pLobbyWebRequest.MarketBuy(productData.m_iId, 0);
                }
                else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {		                                               
                    GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().m_pPlayWebRequest.MarketBuy(productData.m_iId);
				}
				
				return;
			}
			else
			{
				if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
				{	
					GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
                }
                else if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
				}
				
				return;
			}
		}
	}

	public void			ProductsInfoBtn()
	{
		// Only packages (4) and gacha (5) open an info pop-up; for other reward types the button
		// does nothing.
		if(m_pSelectMarketSaleData.m_iRewardType == 4)
		{
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("package");
		}
		else if(m_pSelectMarketSaleData.m_iRewardType == 5)
			IgaworksUnityAOS.IgaworksUnityPluginAOS.LiveOps.showPopUp("chance");
	}

	public void			OpenBuyFeedBackPanel(MarketManager.MarketSaleData marketSaleData)
	{
		m_pBuyFeedBackPanel.SetActive(true);
		
		// Stored before the text is built so the later confirm and info buttons act on this same
		// entry.
		m_pSelectMarketSaleData = marketSaleData;
		
		string productInfo = string.Empty;

		if (m_pSelectMarketSaleData.m_iRewardType == 4)
		{
			// Packages list each reward they contain; all other products show a single price line
			// instead.
			List<RewardManager.RewardData> tempList = RewardManager.GetInst().GetRewardPackgeComponent(m_pSelectMarketSaleData.m_iRewardRefId);
			
			string tempString = string.Empty;
			
			for (int i = 0; i < tempList.Count; i++)
			{
                if (tempList[i].m_eType == RewardManager.Type.Gold)
                {
                    // Amounts are parsed from m_strRef to int before printing, so "007" is shown
                    // as 7. Reward kinds other than the four handled here add no text but still
                    // get a line break.
                    tempString = tempString + LanguageManager.GetInst().GetText("NORMAL_GOODS") + " x " + int.Parse(tempList[i].m_strRef);
                }
                else if (tempList[i].m_eType == RewardManager.Type.Ruby)
                {
                    tempString = tempString + LanguageManager.GetInst().GetText("SPECIAL_GOODS") + " x " + int.Parse(tempList[i].m_strRef);
                }
                else if (tempList[i].m_eType == RewardManager.Type.Gacha)
				{
                    tempString = tempString + LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + tempList[i].m_iRefId) + " x " + int.Parse(tempList[i].m_strRef);
				}
                else if( tempList[i].m_eType == RewardManager.Type.Item )
                {
                    ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(tempList[i].m_iRefId);

                    string itemString = LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId);

                    // Items of type 4 get an extra localized word appended after their name.
                    if( itemData.m_iType == 4 )
                        itemString = itemString + " " + LanguageManager.GetInst().GetText("BOT");

                    tempString = tempString + itemString + " x " + int.Parse(tempList[i].m_strRef);
                }

                // A newline separates entries but none follows the last, e.g. gold 100 and ruby 5
                // give "<gold text> x 100\n<ruby text> x 5".
                if (i != tempList.Count - 1)
                    tempString = tempString + "\n";
            }

			productInfo = LanguageManager.GetInst().GetText("MARKET_PRODUCT_PACKAGE_BUY", tempString, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId));

			// For packages the info button lists contents; for other products it shows the
			// drop-rate text set in the other branch.
			m_pBuyFeedBackPanel.transform.Find("OkCancelBack/ProductsInfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_PRODUCT_LIST");
		}
		else
		{
			if (m_pSelectMarketSaleData.m_iBuyType == 1)
			{
				// For in-app products the price string is itself used as a text key, while ruby
				// and gold prices are inserted as the raw number.
				productInfo = LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_INAPP", LanguageManager.GetInst().GetText(m_pSelectMarketSaleData.m_strPrice), LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId));
			}
			else if (m_pSelectMarketSaleData.m_iBuyType == 2)
			{
				productInfo = LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_RUBY", m_pSelectMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId));
			}
			else if (m_pSelectMarketSaleData.m_iBuyType == 3)
			{
				productInfo = LanguageManager.GetInst().GetText("MARKET_PRODUCT_ITEM_BUY_GOLD", m_pSelectMarketSaleData.m_strPrice, LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pSelectMarketSaleData.m_iId));
			}
			
			m_pBuyFeedBackPanel.transform.Find("OkCancelBack/ProductsInfoBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MARKET_PRODUCT_RATE");
		}
		
		m_pBuyFeedBackPanel.transform.Find("OkCancelBack/Label").GetComponent<UILabel>().text = productInfo;
	}

	public void			BuyFeedBackOkBtn()
	{
		// The dialog is hidden before buying so that any shortage message or purchase flow opened
		// by BuyProduct is not covered by it.
		m_pBuyFeedBackPanel.SetActive(false);
		
		BuyProduct(m_pSelectMarketSaleData);
	}

	public void			BuyFeedBackCancelBtn()
	{
		m_pBuyFeedBackPanel.SetActive(false);
	}
}
