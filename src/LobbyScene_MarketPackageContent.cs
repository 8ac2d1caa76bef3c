/*
 * A market list entry for one package sale. Init fills the image, the name and a grid of reward
 * lines from the package's reward list, then calls StateUpdate, which decides whether the package
 * can be bought and which price label to show. Update adds up frame time and reruns StateUpdate
 * about once a second, so the remaining-time and renew labels count down. m_isBuy is the shared
 * state: StateUpdate writes it and SelectPackage reads it. Init must run before the first
 * one-second tick, because StateUpdate reads m_pMarketSaleData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class LobbyScene_MarketPackageContent : MonoBehaviour {

	private LobbyScene_MarketPanel m_pMarketPanel;

	private MarketManager.MarketSaleData m_pMarketSaleData;

	public UIGrid					m_pPackageInfoGrid;

	public GameObject				m_pPackageInfoContent;

	/// <summary>
	/// True when the package may be bought. It is recomputed on every StateUpdate and becomes false
	/// when a type 1 sale's end time has passed, or while a type 3 package is still waiting to
	/// renew.
	/// </summary>
	private bool m_isBuy = false;

	/// <summary>
	/// Seconds added up since the last SecondUpdate. It is reset to 0 rather than reduced by 1, so
	/// the leftover fraction is dropped: 0.98 + 0.05 = 1.03 fires a tick and starts again from 0.
	/// </summary>
	private float m_fTimer;

	void Update()
	{
		m_fTimer += Time.deltaTime;
		if( m_fTimer >= 1f )
		{
			m_fTimer = 0;
			SecondUpdate();
		}
	}

	void SecondUpdate()
	{
		StateUpdate();
	}

	public void Init(MarketManager.MarketSaleData marketSaleData, LobbyScene_MarketPanel panel)
	{
		m_pMarketPanel = panel;
		
		m_pMarketSaleData = marketSaleData;

		transform.Find("GradeBack").Find("Img").GetComponent<UISprite>().spriteName
			= m_pMarketSaleData.m_strImgName;
		transform.Find("GradeBack").Find("Img").GetComponent<UISprite>().MakePixelPerfect();

		transform.Find("GradeBack").Find("Name").GetComponent<UILabel>().text
			= LanguageManager.GetInst().GetText("MARKET_PRODUCT_" + m_pMarketSaleData.m_iId);

		// The count is read once because childCount shrinks on each pass. Index 0 is always taken
		// because DestroyImmediate detaches the child at once, which moves the next child to index
		// 0.
		int count = m_pPackageInfoGrid.transform.childCount;
		for(int n = 0; n < count; n++)
		{
			Transform child = m_pPackageInfoGrid.transform.GetChild( 0 );
			DestroyImmediate( child.gameObject );
		}

		List<RewardManager.RewardData> list
			= RewardManager.GetInst().GetRewardPackgeComponent( m_pMarketSaleData.m_iRewardRefId );
		// One label per reward is cloned from m_pPackageInfoContent. m_strRef holds the quantity
		// and goes through int.Parse, which throws on text that is not a number. A reward of any
		// type other than the four handled still gets a child, with the template's text left as it
		// is.
		for(int n = 0; n < list.Count; n++)
		{
			GameObject contentItem = NGUITools.AddChild( m_pPackageInfoGrid.gameObject, m_pPackageInfoContent );
			if( list[n].m_eType == RewardManager.Type.Gold )
			{
				contentItem.GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("NORMAL_GOODS") + " x " + int.Parse(list[n].m_strRef);
			}
			else if( list[n].m_eType == RewardManager.Type.Ruby )
			{
				contentItem.GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("SPECIAL_GOODS") + " x " + int.Parse(list[n].m_strRef);
			}
			else if( list[n].m_eType == RewardManager.Type.Gacha )
			{
				contentItem.GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + list[n].m_iRefId) + " x " + int.Parse(list[n].m_strRef);
			}
			else if( list[n].m_eType == RewardManager.Type.Item )
			{
				ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( list[n].m_iRefId );
				string name = LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId);
				// Items whose m_iType is 4 get the BOT text added after their name.
				if( itemData.m_iType == 4 )
				{
					name = name + " " + LanguageManager.GetInst().GetText("BOT");
				}
				contentItem.GetComponent<UILabel>().text
					= name + " x " + int.Parse(list[n].m_strRef);
			}
		}
		// Lays out the newly added children; without this call the clones would stay stacked where
		// NGUITools placed them.
		m_pPackageInfoGrid.Reposition();

		// state
		StateUpdate();
	}

	void StateUpdate()
	{
		// Starts each pass as buyable with both remaining labels hidden. Each product type may
		// then show labels and clear m_isBuy.
		m_isBuy = true;

		transform.Find("RemainCnt").gameObject.SetActive( false );
		transform.Find("RemainTime").gameObject.SetActive( false );

		// Remain time check
		if( m_pMarketSaleData.m_iProductType == 1 )
		{
			// count
			if( m_pMarketSaleData.m_iProductTypeValue2 != 0 )
			{
				transform.Find("RemainCnt").gameObject.SetActive( true );
				transform.Find("RemainCnt").GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " "
					+ m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iProductTypeValue2;
			}
			// time
			if( m_pMarketSaleData.m_iProductTypeValue1 != 0 )
			{
				transform.Find("RemainTime").gameObject.SetActive( true );
				transform.Find("RemainTime/Label").GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("MARKET_REMAIN_TIME");

				// For type 1, Value1 is an end time compared with server time. For example, an end
				// of 1000 and a server time of 940 show 60 seconds. A Value1 or Value2 of 0
				// switches off its own check.
				if( m_pMarketSaleData.m_iProductTypeValue1 >= SubUtill.GetServerTime() )
				{
					transform.Find("RemainTime/Time").GetComponent<UILabel>().text
						= SubUtill.GetTimeBySecond(m_pMarketSaleData.m_iProductTypeValue1 - SubUtill.GetServerTime());
				}
				else
				{
					transform.Find("RemainTime/Time").GetComponent<UILabel>().text
						= LanguageManager.GetInst().GetText("BUY_TIME_END");
					m_isBuy = false;
				}
			}
		}
		else if( m_pMarketSaleData.m_iProductType == 2 )
		{
			// Type 2 always shows the bought count against Value1 as the limit and never clears
			// m_isBuy.
			transform.Find("RemainCnt").gameObject.SetActive( true );
			transform.Find("RemainCnt").GetComponent<UILabel>().text
				= LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " "
				+ m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iProductTypeValue1;
		}
		else if( m_pMarketSaleData.m_iProductType == 3 )
		{
			transform.Find("RemainCnt").gameObject.SetActive( true );
			transform.Find("RemainCnt").GetComponent<UILabel>().text
				= LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " "
				+ m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iProductTypeValue2;
			
			// For type 3, m_iRefreshTs plus Value1 is the renew moment. With a refresh of 500, a
			// Value1 of 3600 and a server time of 1000, the sum is 4100 > 1000, so the package is
			// not buyable and 3100 seconds are shown.
			if( m_pMarketSaleData.m_iRefreshTs + m_pMarketSaleData.m_iProductTypeValue1 > SubUtill.GetServerTime() )
			{
				m_isBuy = false;
				
				transform.Find("RemainTime").gameObject.SetActive( true );
				transform.Find("RemainTime/Label").GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("MARKET_RENEW_TIME");
				transform.Find("RemainTime/Time").GetComponent<UILabel>().text
					= SubUtill.GetTimeBySecond(m_pMarketSaleData.m_iRefreshTs + m_pMarketSaleData.m_iProductTypeValue1 - SubUtill.GetServerTime());
			}
			else
			{
				m_isBuy = true;
				
				transform.Find("RemainTime").gameObject.SetActive( false );
				transform.Find("RemainCnt").gameObject.SetActive( true );
				transform.Find("RemainCnt").GetComponent<UILabel>().text
					= LanguageManager.GetInst().GetText("MARKET_REMAIN_COUNT") + " "
					+ m_pMarketSaleData.m_iNowBuyCnt + " / " + m_pMarketSaleData.m_iProductTypeValue2;
			}
		}

		// price
		transform.Find("GradeBack/InAppPrice").gameObject.SetActive( false );
		// All three price labels are hidden first, so at most one stays visible after the
		// m_iBuyType check below.
		transform.Find("GradeBack/RubyPrice").gameObject.SetActive( false );
		transform.Find("GradeBack/GoldPrice").gameObject.SetActive( false );

		if( m_isBuy == true )
		{
			if( m_pMarketSaleData.m_iBuyType == 1 )
			{
				transform.Find("GradeBack/InAppPrice").gameObject.SetActive( true );
				// For buy type 1, m_strAosPrice is a language key to look up. Types 2 and 3 show
				// m_strPrice as it is.
				transform.Find("GradeBack/InAppPrice").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText(m_pMarketSaleData.m_strAosPrice);
			}
			else if( m_pMarketSaleData.m_iBuyType == 2 )
			{
				transform.Find("GradeBack/RubyPrice").gameObject.SetActive( true );
				transform.Find("GradeBack/RubyPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
			}
			else if( m_pMarketSaleData.m_iBuyType == 3 )
			{
				transform.Find("GradeBack/GoldPrice").gameObject.SetActive( true );
				transform.Find("GradeBack/GoldPrice").GetComponent<UILabel>().text = m_pMarketSaleData.m_strPrice;
			}
		}
		else
		{
			// When the package is not buyable, the InAppPrice label is reused to show the sold-out
			// text.
			transform.Find("GradeBack/InAppPrice").gameObject.SetActive( true );
			transform.Find("GradeBack/InAppPrice").GetComponent<UILabel>().text = "Sold Out";
		}
	}

	public void SelectPackage()
	{
		// Taps do nothing while m_isBuy is false.
		if( true == m_isBuy )
		{
			// The lobby controller on SceneController is tried first, then the play-scene
			// controller. Either way, the buy panel opens through that controller's market panel.
			LobbyScene_Controller control = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
			if( control != null )
			{
				control.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel( m_pMarketSaleData );
			}
			else
			{
				PlayScene_Controller playCon = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
				if( playCon != null )
				{
					playCon.m_pMarketPanel.GetComponent<LobbyScene_MarketPanel>().OpenBuyFeedBackPanel( m_pMarketSaleData );
				}
			}
		}
	}
}
