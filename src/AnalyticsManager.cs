/*
 * Sends gameplay milestones to AdBrix through both its Android plugin and its iOS plugin, making
 * the same report to each platform in every method. GetInst creates the single, stateless instance
 * on demand, and Destroy drops it so that the next GetInst builds a fresh one. First methods
 * report a first-time experience under a fixed name. Retention methods build a value string from a
 * fixed prefix and their arguments and send it under a fixed event name.
 */
using UnityEngine;
using IgaworksUnityAOS;

public class AnalyticsManager
{
    static AnalyticsManager m_pInst = null;

    public AnalyticsManager()
    {
        
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object until Destroy clears it.
    /// </summary>
    public static AnalyticsManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new AnalyticsManager();
        }
        return m_pInst;
    }

    /// <summary>
    /// Only clears the static reference; the next GetInst call creates a new instance.
    /// </summary>
    public void Destroy()
    {
        m_pInst = null;
    }
    /////////////////////AdBrix/////////////////////////////////////////////////
    public void FirstAppRunSuccess()
    {
        // Each First method passes one fixed milestone name to firstTimeExperience on Android and
        // to FirstTimeExperience on iOS; this one reports AppRunSuccess.
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("AppRunSuccess");
        AdBrixPluginIOS.FirstTimeExperience("AppRunSuccess");
    }

    public void FirstNickNameInput()
    {
        // Same two-platform call with the NickName milestone.
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("NickName");
        AdBrixPluginIOS.FirstTimeExperience("NickName");
    }
    public void FirstLoginSuccess()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("LoginSuccess");
        AdBrixPluginIOS.FirstTimeExperience("LoginSuccess");
    }

    

    /// <summary>
    /// The tutorial milestones start, cancel, skip and complete each send their own fixed name.
    /// </summary>
    public void FirstTutorialStart()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialStart");
        AdBrixPluginIOS.FirstTimeExperience("TutorialStart");
    }
    public void FirstTutorialCancel()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialCancel");
        AdBrixPluginIOS.FirstTimeExperience("TutorialCancel");
    }
    public void FirstTutorialSkip()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialSkip");
        AdBrixPluginIOS.FirstTimeExperience("TutorialSkip");
    }
    public void FirstTutorialComplete()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialComplete");
        AdBrixPluginIOS.FirstTimeExperience("TutorialComplete");
    }

    /// <summary>
    /// Explore-start milestones exist for factory numbers 1 to 3, one method per number rather than
    /// a parameter.
    /// </summary>
    public void FirstExploreStartFactory1()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreStart_Factory_1");
        AdBrixPluginIOS.FirstTimeExperience("ExploreStart_Factory_1");
    }
    public void FirstExploreStartFactory2()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreStart_Factory_2");
        AdBrixPluginIOS.FirstTimeExperience("ExploreStart_Factory_2");
    }
    public void FirstExploreStartFactory3()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreStart_Factory_3");
        AdBrixPluginIOS.FirstTimeExperience("ExploreStart_Factory_3");
    }

    /// <summary>
    /// Explore-end milestones mirror the start ones, for factories 1 to 3.
    /// </summary>
    public void FirstExploreEndFactory1()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreEnd_Factory_1");
        AdBrixPluginIOS.FirstTimeExperience("ExploreEnd_Factory_1");
    }
    public void FirstExploreEndFactory2()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreEnd_Factory_2");
        AdBrixPluginIOS.FirstTimeExperience("ExploreEnd_Factory_2");
    }
    public void FirstExploreEndFactory3()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreEnd_Factory_3");
        AdBrixPluginIOS.FirstTimeExperience("ExploreEnd_Factory_3");
    }

    /// <summary>
    /// Only the third factory has a boss-kill milestone.
    /// </summary>
    public void FirstBossKillFactory3()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("BossKill_Factory_3");
        AdBrixPluginIOS.FirstTimeExperience("BossKill_Factory_3");
    }

    /// <summary>
    /// Floor-unlock milestones use event names that differ from the method names, for example
    /// FirstUnlockMushRoomFarm sends UnlockFloor_MushroomFarm.
    /// </summary>
    public void FirstUnlockMine()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("UnlockFloor_Mine");
        AdBrixPluginIOS.FirstTimeExperience("UnlockFloor_Mine");
    }

    public void FirstUnlockWorkRoom()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("UnlockFloor_Workroom");
        AdBrixPluginIOS.FirstTimeExperience("UnlockFloor_Workroom");
    }

    public void FirstUnlockMushRoomFarm()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("UnlockFloor_MushroomFarm");
        AdBrixPluginIOS.FirstTimeExperience("UnlockFloor_MushroomFarm");
    }

    /// <summary>
    /// Survival-guide completion milestones 1 to 9 each send SurvivalGuide plus their number plus
    /// Complete.
    /// </summary>
    public void FirstSurvivalGuide1()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide1Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide1Complete");
    }

    public void FirstSurvivalGuide2()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide2Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide2Complete");
    }

    public void FirstSurvivalGuide3()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide3Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide3Complete");
    }

    public void FirstSurvivalGuide4()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide4Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide4Complete");
    }

    public void FirstSurvivalGuide5()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide5Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide5Complete");
    }

    public void FirstSurvivalGuide6()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide6Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide6Complete");
    }

    public void FirstSurvivalGuide7()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide7Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide7Complete");
    }

    public void FirstSurvivalGuide8()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide8Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide8Complete");
    }

    public void FirstSurvivalGuide9()
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("SurvivalGuide9Complete");
        AdBrixPluginIOS.FirstTimeExperience("SurvivalGuide9Complete");
    }

    /// <summary>
    /// Sends Ads_RewardVideo with "Type_" in front of the type; AdManager.EndAd passes values such
    /// as "Lobby_Box", which gives Type_Lobby_Box.
    /// </summary>
    public void RetentionAdsVideoReward(string type)
    {
        string value = "Type_" + type;
        IgaworksUnityPluginAOS.Adbrix.retention("Ads_RewardVideo", value);
        AdBrixPluginIOS.RetentionWithParam("Ads_RewardVideo", value);
    }

    /// <summary>
    /// Spending event SpendCube, whose value is Type_ followed by the caller's type.
    /// </summary>
    public void RetentionRubySpend(string type)
    {
        string value = "Type_" + type;
        IgaworksUnityPluginAOS.Adbrix.retention("SpendCube", value);
        AdBrixPluginIOS.RetentionWithParam("SpendCube", value);
    }

    /// <summary>
    /// Purchases paid in cube and in-app purchases use separate event names, MarketBuy_Cube and
    /// MarketBuy_IAP, and both send MarketId_ followed by the id.
    /// </summary>
    public void RetentionMarketBuyCube(string id)
    {
        string value = "MarketId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("MarketBuy_Cube", value);
        AdBrixPluginIOS.RetentionWithParam("MarketBuy_Cube", value);
    }

    public void RetentionMarketBuyInApp(string id)
    {
        string value = "MarketId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("MarketBuy_IAP", value);
        AdBrixPluginIOS.RetentionWithParam("MarketBuy_IAP", value);
    }

    /// <summary>
    /// FloorId_ followed by the id under UnlockFloor, so "5" gives FloorId_5.
    /// </summary>
    public void RetentionUnlockFloor(string id)
    {
        string value = "FloorId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("UnlockFloor", value);
        AdBrixPluginIOS.RetentionWithParam("UnlockFloor", value);
    }

    /// <summary>
    /// Two fields joined by a comma: ("5", "2") gives FloorId_5,Level_2.
    /// </summary>
    public void RetentionUpgradeFloor(string id, string level)
    {
        string value = "FloorId_" + id+ ",Level_" + level; ;
        IgaworksUnityPluginAOS.Adbrix.retention("UpgradeFloor", value);
        AdBrixPluginIOS.RetentionWithParam("UpgradeFloor", value);
    }

    /// <summary>
    /// The int is appended in its string form: ("Quest", 150) gives Type_Quest,Value_150 under
    /// GetNCoin.
    /// </summary>
    public void RetentionGoldGet(string type, int gold)
    {
        string value = "Type_" + type + ",Value_" + gold;
        IgaworksUnityPluginAOS.Adbrix.retention("GetNCoin", value);
        AdBrixPluginIOS.RetentionWithParam("GetNCoin", value);
    }

    /// <summary>
    /// Same layout as RetentionGoldGet, sent under GetPCube.
    /// </summary>
    public void RetentionRubyGet(string type, int ruby)
    {
        string value = "Type_" + type + ",Value_" + ruby;
        IgaworksUnityPluginAOS.Adbrix.retention("GetPCube", value);
        AdBrixPluginIOS.RetentionWithParam("GetPCube", value);
    }

    /// <summary>
    /// MapId_ followed by the id under ExploreStart.
    /// </summary>
    public void RetentionExploreStart(string id)
    {
        string value = "MapId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreStart", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreStart", value);
    }

    /// <summary>
    /// Type and level joined by a comma, so ("Miner", 4) gives Type_Miner,Level_4 under
    /// CitizenLevelUp.
    /// </summary>
    public void RetentionCitizenLevelUp(string type ,int level)
    {
        string value = "Type_" + type + ",Level_" + level;
        IgaworksUnityPluginAOS.Adbrix.retention("CitizenLevelUp", value);
        AdBrixPluginIOS.RetentionWithParam("CitizenLevelUp", value);
    }

    /// <summary>
    /// Death and revival share the MapId_,StageNum_ layout and differ only in event name: ("2",
    /// "7") gives MapId_2,StageNum_7.
    /// </summary>
    public void RetentionExploreDead(string mapId,string stageNum )
    {
        string value = "MapId_" + mapId + ",StageNum_" + stageNum;
        IgaworksUnityPluginAOS.Adbrix.retention("CharacterDead", value);
        AdBrixPluginIOS.RetentionWithParam("CharacterDead", value);
    }

    public void RetentionExploreRevival(string mapId, string stageNum)
    {
        string value = "MapId_" + mapId + ",StageNum_" + stageNum;
        IgaworksUnityPluginAOS.Adbrix.retention("CharacterRevival", value);
        AdBrixPluginIOS.RetentionWithParam("CharacterRevival", value);
    }

    /// <summary>
    /// RetentionExploreEndLive sends ExploreArriveEnd and RetentionExploreEndDead sends
    /// ExploreDeadEnd, both with MapId_ followed by the id.
    /// </summary>
    public void RetentionExploreEndLive(string id)
    {
        string value = "MapId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreArriveEnd", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreArriveEnd", value);
    }

    public void RetentionExploreEndDead(string id)
    {
        string value = "MapId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreDeadEnd", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreDeadEnd", value);
    }

    /// <summary>
    /// The coin amount arrives as a string and is sent as Coin_ followed by it.
    /// </summary>
    public void RetentionExploreGetCoin(string coin)
    {
        string value = "Coin_" + coin;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreEndGetNCoin", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreEndGetNCoin", value);
    }

    /// <summary>
    /// Time_ followed by the caller's string; the caller decides how the time is formatted.
    /// </summary>
    public void RetentionExploreTime(string time)
    {
        string value = "Time_" + time;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreTimeCheck", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreTimeCheck", value);
    }

    /// <summary>
    /// MapId_ followed by the id under ExploreMapUnlock.
    /// </summary>
    public void RetentionUnlockMap(string id)
    {
        string value = "MapId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ExploreMapUnlock", value);
        AdBrixPluginIOS.RetentionWithParam("ExploreMapUnlock", value);
    }

    /// <summary>
    /// BossMonsterId_ followed by the id under BossKill.
    /// </summary>
    public void RetentionBossKill(string id)
    {
        string value = "BossMonsterId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("BossKill", value);
        AdBrixPluginIOS.RetentionWithParam("BossKill", value);
    }

    public void RetentionCitizenGet(string type, int grade)
    {
        string value = "Type_" + type + ",RareType" + grade;
        IgaworksUnityPluginAOS.Adbrix.retention("CitizenGet", value);
        AdBrixPluginIOS.RetentionWithParam("CitizenGet", value);
    }

    /// <summary>
    /// Level and grade arrive as strings, so ("3", "2") gives Level_3,Grade_2 under BanishCitizen.
    /// </summary>
    public void RetentionCitizenRemove(string level, string grade)
    {
        string value = "Level_" + level + ",Grade_" + grade;
        IgaworksUnityPluginAOS.Adbrix.retention("BanishCitizen", value);
        AdBrixPluginIOS.RetentionWithParam("BanishCitizen", value);
    }

    /// <summary>
    /// MissionId_ followed by the id under MissionComplete.
    /// </summary>
    public void RetentionMissionComplete(string id)
    {
        string value = "MissionId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("MissionComplete", value);
        AdBrixPluginIOS.RetentionWithParam("MissionComplete", value);
    }

    public void RetentionOccupationStart(string id)
    {
        string value = "MapId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("OccupationStart", value);
        AdBrixPluginIOS.RetentionWithParam("OccupationStart", value);
    }

    /// <summary>
    /// Sends Win or Lose under PvPStart depending on isWin; no id is attached.
    /// </summary>
    public void RetentionPvPStart(bool isWin)
    {
        string value = isWin ? "Win" : "Lose";
        IgaworksUnityPluginAOS.Adbrix.retention("PvPStart", value);
        AdBrixPluginIOS.RetentionWithParam("PvPStart", value);
    }

    /// <summary>
    /// RecipeId_ followed by the id under ItemProductComplete.
    /// </summary>
    public void RetentionItemProductComplete(string id)
    {
        string value = "RecipeId_" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ItemProductComplete", value);
        AdBrixPluginIOS.RetentionWithParam("ItemProductComplete", value);
    }

    /// <summary>
    /// The four auto-explore events share one value layout and differ only in event name.
    /// </summary>
    public void RetentionAutoExploreStart(string id)
    {
        string value = "ThemaId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("AutoExploreStart", value);
        AdBrixPluginIOS.RetentionWithParam("AutoExploreStart", value);
    }

    public void RetentionAutoExploreReStart(string id)
    {
        string value = "ThemaId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("AutoExploreReStart", value);
        AdBrixPluginIOS.RetentionWithParam("AutoExploreReStart", value);
    }

    public void RetentionAutoExploreGiveUp(string id)
    {
        string value = "ThemaId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("AutoExploreGiveUp", value);
        AdBrixPluginIOS.RetentionWithParam("AutoExploreGiveUp", value);
    }

    public void RetentionAutoExploreEnd(string id)
    {
        string value = "ThemaId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("AutoExploreEnd", value);
        AdBrixPluginIOS.RetentionWithParam("AutoExploreEnd", value);
    }

    public void RetentionChallengeStart(string id)
    {
        string value = "MapId" + id;
        IgaworksUnityPluginAOS.Adbrix.retention("ChallengeStart", value);
        AdBrixPluginIOS.RetentionWithParam("ChallengeStart", value);
    }

   

    /// <summary>
    /// The only event sent without a value, using plain retention on Android and Retention on iOS.
    /// </summary>
    public void RetentionBanishPointGacha()
    {
        IgaworksUnityPluginAOS.Adbrix.retention("BanishReward");
        AdBrixPluginIOS.Retention("BanishReward");
    }
}
