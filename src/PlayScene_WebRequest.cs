using UnityEngine;
using System.Collections.Generic;

public class PlayScene_WebRequest : MonoBehaviour {
    public PlayScene_Controller m_pPlayScene;

    //============================================================================
    // 탐사 퇴장 요청
    public void ExploreExit()
    {
        Dictionary<string, object> tempData = new Dictionary<string, object>();
        AnalyticsManager.GetInst().RetentionExploreGetCoin(m_pPlayScene.m_iGetGold.ToString());
        AnalyticsManager.GetInst().RetentionExploreTime(((int)m_pPlayScene.m_fGameTimer).ToString());
 
        if(MapManager.GetInst().GetNowSelectMap().m_iId == 1)
        {
            // 1차 탐사 공장
            AnalyticsManager.GetInst().FirstExploreEndFactory1();
        }
        else if(MapManager.GetInst().GetNowSelectMap().m_iId == 2)
        {
            // 2차 탐사 공장
            AnalyticsManager.GetInst().FirstExploreEndFactory2();
        }
        else if(MapManager.GetInst().GetNowSelectMap().m_iId == 3)
        {
            // 3차 탐사 공장
            AnalyticsManager.GetInst().FirstExploreEndFactory3();
        }

        if (m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp == 0)
        {
            AnalyticsManager.GetInst().RetentionExploreEndDead(MapManager.GetInst().GetNowSelectMap().m_iId.ToString());
        }
        else
        {
            AnalyticsManager.GetInst().RetentionExploreEndLive(MapManager.GetInst().GetNowSelectMap().m_iId.ToString());
        }

        tempData.Add("characterSrl", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iId);
        tempData.Add("hp", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp);
        tempData.Add("rp", (int)m_pPlayScene.m_pChar.GetRp());
        tempData.Add("exp", m_pPlayScene.m_iGetExp);
        tempData.Add("isWatchableAd", m_pPlayScene.m_isGetAdBox);

        if(PlayerManager.GetInst().m_isChallengeExplore == true &&
            m_pPlayScene.m_pChar.GetUnitState() != UnitBase.UnitState.Dead &&
            m_pPlayScene.GetNowStageNum() == m_pPlayScene.GetStageMap().Count)
        {
            tempData.Add("challengeTime", (int)m_pPlayScene.m_fGameTimer);
        }

        if (m_pPlayScene.m_iGetRuby != 0)
        {
            if (m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp != 0)
            {
                AnalyticsManager.GetInst().RetentionRubyGet("ExploreGet", m_pPlayScene.m_iGetRuby);
            }
            tempData.Add("pickupRuby", m_pPlayScene.m_iGetRuby);
        }
        if (m_pPlayScene.m_iGetGold != 0)
        {
            if (m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp != 0)
            {
                AnalyticsManager.GetInst().RetentionGoldGet("ExploreGet", m_pPlayScene.m_iGetGold);
            }
            tempData.Add("pickupGold", m_pPlayScene.m_iGetGold);
        }
        if (!MapManager.GetInst().GetNowSelectMap().m_isClear)
            tempData.Add("isClear", m_pPlayScene.GetClear());

        if(m_pPlayScene.m_pChar.m_pCharacterOwn.m_iHp != 0)
        {
            List<object> characterList = new List<object>();
            for (int i = 0; i < m_pPlayScene.m_lGetCharacterList.Count; i++)
            {
                Dictionary<string, object> tempCharacterDic = new Dictionary<string, object>();
                CharacterManager.TempCharacterOwn getCharacterData = m_pPlayScene.m_lGetCharacterList[i].m_pTempCharacterOwn;

                tempCharacterDic.Add("name", getCharacterData.m_pData.m_strName);
                tempCharacterDic.Add("grade", getCharacterData.m_pData.m_iGrade);
                tempCharacterDic.Add("rareType", getCharacterData.m_pData.m_iRareType);
                tempCharacterDic.Add("sexType", getCharacterData.m_pData.m_iSexType);
                tempCharacterDic.Add("skinColorId", getCharacterData.m_pData.m_iSkinColorId);
                tempCharacterDic.Add("hairId", getCharacterData.m_pData.m_iHairId);
                tempCharacterDic.Add("faceId", getCharacterData.m_pData.m_iFaceId);
                tempCharacterDic.Add("jobId", getCharacterData.m_pData.m_iJobId);
                tempCharacterDic.Add("pollutionLevel", getCharacterData.m_pData.m_iStartPollutionLevel);

                for (int j = 0; j < getCharacterData.m_lEquipItem.Count; j++)
                {
                    if (ItemManager.GetInst().GetItemData(getCharacterData.m_lEquipItem[j].m_iId).m_iType == 2)
                    {
                        tempCharacterDic.Add("itemSuitId", getCharacterData.m_lEquipItem[j].m_iId);
                    }
                    if (ItemManager.GetInst().GetItemData(getCharacterData.m_lEquipItem[j].m_iId).m_iType == 3)
                    {
                        tempCharacterDic.Add("itemMaskId", getCharacterData.m_lEquipItem[j].m_iId);
                    }
                }
                
                characterList.Add(tempCharacterDic);
            }
            if (characterList.Count != 0)
                tempData.Add("pickupCharacters", characterList);

            List<object> itemList = new List<object>();
            foreach(var itemKey in m_pPlayScene.m_dGetItemList)
            {
                Dictionary<string, object> tempItemDic = new Dictionary<string, object>();
                tempItemDic.Add("itemId", itemKey.Key);
                tempItemDic.Add("cnt", itemKey.Value);
                itemList.Add(tempItemDic);
            }
            if (itemList.Count != 0)
                tempData.Add("pickupItems", itemList);

            if (m_pPlayScene.m_lKillMonsterList.Count != 0)
                tempData.Add("killMonsterIds", m_pPlayScene.m_lKillMonsterList);
        }

        WebServer.Instance.StartWebRequest("explore/exit", tempData, true, WebServer.RequestData.Type.Play);
    }

    public void ExploreExitComplete(bool isDropout)
    {
        SoundManager.Instance.Stop("uw_snd_heartbeat");

        if (isDropout)
        {
            m_pPlayScene.OpenOkPanel(LanguageManager.GetInst().GetText("EXPLORE_EXIT_ERROR_9"), UI_Ok.State.GameExit);
        }
        else if (PlayerManager.GetInst().m_isAllClear)
        {
            AutoFade.LoadLevel("EndingScene");
        }
        else
        {
            AutoFade.LoadLevel("LobbyScene");
        }
    }

    public void ExploreExitFail(int failType)
    {
        string errorStr = LanguageManager.GetInst().GetText("EXPLORE_EXIT_ERROR_" + failType);
        m_pPlayScene.OpenOkPanel(errorStr, UI_Ok.State.Normal);
    }

    //============================================================================
    // 루비 부활 요청
    public void ExploreResurrection()
    {
        AnalyticsManager.GetInst().RetentionRubySpend("ExploreRevival");

        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("characterSrl", m_pPlayScene.m_pChar.m_pCharacterOwn.m_iId);
        tempData.Add("stageId", m_pPlayScene.GetNowStage().m_iId);

        WebServer.Instance.StartWebRequest("explore/resurrection", tempData, true, WebServer.RequestData.Type.Play);
    }

    public void ExploreResurrectionComplete()
    {
        m_pPlayScene.m_pResultPanel.SetActive(false);
        m_pPlayScene.m_pChar.StartRevival(m_pPlayScene.m_pChar.GetMaxHp(), m_pPlayScene.m_pChar.GetMaxRp());
    }

    public void ExploreResurrectionFail(int failType)
    {
    }

    public void MarketBuy(int marketId)
    {
        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("id", marketId);

        WebServer.Instance.StartWebRequest("lobby/buyMarketSale", tempData, true, WebServer.RequestData.Type.Play);
    }

    public void MarketBuy(int marketId, string verify)
    {
        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("id", marketId);
        tempData.Add("inAppPaidObj", verify);

        int platFormType = 0;

#if UNITY_IPHONE
        platFormType = 2;
#elif UNITY_ANDROID
        platFormType = 1;
#endif

        tempData.Add("platformType", platFormType);

        WebServer.Instance.StartWebRequest("lobby/buyMarketSale", tempData, true, WebServer.RequestData.Type.Play);
    }
    public void MarketBuyComplete(int marketId, bool isInApp)
    {
        MarketManager.MarketSaleData data = MarketManager.GetInst().GetMarketSaleData(marketId);
	
        if(data.m_iBuyType == 1)
        {
            AnalyticsManager.GetInst().RetentionMarketBuyInApp(data.m_iId.ToString());
        }
        else if(data.m_iBuyType == 2)
        {
            AnalyticsManager.GetInst().RetentionMarketBuyCube(data.m_iId.ToString());
        }

        if (isInApp)
        {
            InAppManager.Instance.ConfirmPendingPurchase(data.m_strInAppName);
        }

        m_pPlayScene.CloseMarketPanel();

        LobbyScene_RewardResultPanel.BoxType type;

        if (data.m_iRewardType == 4)
        {
            if(data.m_iRewardRefId == 1)
            {
                type = LobbyScene_RewardResultPanel.BoxType.Starter1;
            }
            else
            {
                type = LobbyScene_RewardResultPanel.BoxType.Starter2;
            }
        }
        else if (data.m_iRewardType == 5)
        {
            if (data.m_iGrade == 1)
            {
                type = LobbyScene_RewardResultPanel.BoxType.Normal;
            }
            else if (data.m_iGrade == 2)
            {
                type = LobbyScene_RewardResultPanel.BoxType.Rare;
            }
            else
            {
                type = LobbyScene_RewardResultPanel.BoxType.Uniq;
            }
        }
        else if (data.m_iRewardType == 1)
            type = LobbyScene_RewardResultPanel.BoxType.Gold;
        else if (data.m_iRewardType == 2)
            type = LobbyScene_RewardResultPanel.BoxType.Ruby;
        else 
            type = LobbyScene_RewardResultPanel.BoxType.Default;

        m_pPlayScene.m_pResultPanel.transform.Find("NowGoods/GoldLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetGold().ToString();
        m_pPlayScene.m_pResultPanel.transform.Find("NowGoods/RubyLabel").GetComponent<UILabel>().text = PlayerManager.GetInst().GetRuby().ToString();

        m_pPlayScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.PlayMarket, type);
    }

    public void MarketBuyFail(int failType, Dictionary<string, object> request)
    {
        string errorStr = LanguageManager.GetInst().GetText("MARKET_BUY_ERROR_" + failType);
        m_pPlayScene.OpenOkPanel(errorStr, UI_Ok.State.Normal);
        if(failType == 2)
        {
            MarketManager.MarketSaleData data = MarketManager.GetInst().GetMarketSaleData(int.Parse(request["id"].ToString()));
            InAppManager.Instance.ConfirmPendingPurchase(data.m_strInAppName);
        }
    }
    //============================================================================
    // 튜토리얼 클리어 요청
    public void ClearTutorial(bool isSkip)
    {
        Dictionary<string, object> tempData = new Dictionary<string, object>();
        tempData.Add("tutorialProcType", isSkip ? 1 : 2);

        WebServer.Instance.StartWebRequest("user/updateTutorialProcType", tempData, true, WebServer.RequestData.Type.Play);
    }

    public void ClearTutorialComplete()
    {
        TutorialManager.Instance.SkipTutorial();
    }

    public void ClearTutorialFail(int failType)
    {
    }
}
