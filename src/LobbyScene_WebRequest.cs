/*
 * Sends the lobby scene's server requests and applies their results to the lobby UI. Each request
 * method packs its arguments into a string-keyed dictionary and passes it, with an endpoint path,
 * the flag true and the Play request type, to WebServer.Instance.StartWebRequest. The paired
 * Complete and Fail methods then refresh panels, alarms, sounds and analytics through the shared
 * m_pLobbyScene controller and the manager singletons. Many Complete handlers receive the sent
 * request dictionary back and read its keys, so a key written in a request method must keep the
 * same name and value type in its handler. Several requests and handlers both read the scene's
 * current selection (m_pSelectCharacter, m_pSelectRoom, m_pSelectSlot), so that selection has to
 * stay the same from the request until its reply is handled. PlayerPrefs flags and a GuideStep
 * value drive the lobby guide outside the tutorial; the explore, slot and floor handlers read and
 * advance them.
 */
using System.Net.Json;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 로비씬 웹리퀘스트
/// </summary>
public class LobbyScene_WebRequest : MonoBehaviour
{

    /// <summary>
    /// Lobby controller that every method here goes through for panels, selections and the
    /// character unit list. It has to be assigned before any method runs, because none of them
    /// checks it for null.
    /// </summary>
    public LobbyScene_Controller m_pLobbyScene;//로비씬 변수

    #region 장착템 관리

    /// <summary>
    /// 장착/탈착 요청
    /// </summary>
    /// <param name="characterSrl">캐릭터아이디</param>
    /// <param name="itemType">아이템타입</param>
    /// <param name="itemId">아이템아이디</param>
    /// <param name="isUnEquip">탈착여부</param>
    public void EquipItem(int characterSrl, int itemType, int itemId, bool isUnEquip)
    {
        // 레티 Retention
        if (isUnEquip)
        {
            //레티 루비사용
            AnalyticsManager.GetInst().RetentionRubySpend("ClearItem");
        }

        // The request key is isUnequip with a lower-case u, which differs from the parameter name;
        // keep that exact spelling when editing, because the key string is what gets sent.
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("srl", characterSrl);//리퀘스트에 캐릭터 일련번호추가
        request.Add("itemType", itemType);//리퀘스트에 아이템 타입 추가
        request.Add("itemId", itemId);//리퀘스트에 아이템 아이디 추가
        request.Add("isUnequip", isUnEquip);//리퀘스트에 탈착여부 추가
        // Equipping and unequipping share one endpoint; only the isUnequip flag tells them apart,
        // so callers must pass the right flag for the action.
        WebServer.Instance.StartWebRequest("character/equipItem", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 장착/탈착 성공
    /// </summary>
    public void EquipItemComplete()
    {
        // Finds the lobby unit showing the selected character by id and rebuilds its skeleton
        // costume from that character's data and current equip list. The loop stops at the first
        // match. If no unit matches, no costume is redrawn, but the sound, goods refresh and panel
        // close below still run.
        for (int j = 0; j < m_pLobbyScene.m_lCharacterUnitList.Count; j++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[j].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                CharacterManager.CharacterOwn characterOwn = m_pLobbyScene.m_lCharacterUnitList[j].m_pCharacterOwn;
                CharacterManager.GetInst().SetEquipItemCostume(m_pLobbyScene.m_lCharacterUnitList[j].m_pSkeletonAnim, characterOwn.m_pData, characterOwn.m_lEquipItem);
                break;
            }
        }

        SoundManager.Instance.PlayShot("uw_snd_change");
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseEquipItemListPanel();
    }

    /// <summary>
    /// 장착/탈착 실패
    /// </summary>
    public void EquipItemFail(int failType)
    {
        // Failure text comes from a localization key built from the fail code; for example, fail
        // code 3 gives EQUIP_ITEM_ERROR_3. Most Fail handlers in this class use the same
        // key-per-code pattern with their own prefix.
        string text = LanguageManager.GetInst().GetText("EQUIP_ITEM_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(text, UI_Ok.State.Normal);
    }

    #endregion

    #region 아이템 인벤 분해

    /// <summary>
    /// 아이템 분해 요청
    /// </summary>
    public void DecomposeItem(int itemId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // Only the item id is sent; there is no count field, so one request covers one item id.
        request.Add("id", itemId);//리퀘스트에 아이디 추가
        WebServer.Instance.StartWebRequest("item/decompose", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 아이템 분해 성공
    /// </summary>
    public void DecomposeItemComplete()
    {
        SoundManager.Instance.PlayShot("etc-sound0032");//사운드 재생
        // After the sound plays, the decompose list is reopened with both of its flags set to true
        // so it is drawn again after the change.
        m_pLobbyScene.OpenDecomposeItemList(true, true);
    }

    /// <summary>
    /// 아이템 분해 실패
    /// </summary>
    public void DecomposeItemFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("DECOMPOSE_ITEM_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 연료템 만들기 인벤 상점


    /// <summary>
    /// 판매, 도우미 연료템 만들기 요청
    /// </summary>
    public void FuelItmes(Dictionary<int, int> dItems, int characterSrl = 0)
    {
        // Each dictionary entry becomes a two-element list [key, value]. For example, {101: 3,
        // 205: 1} is sent as items [[101, 3], [205, 1]]. The outer list follows the dictionary's
        // enumeration order.
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> items = new List<object>();
        foreach (KeyValuePair<int, int> keyValue in dItems)
        {
            List<object> info = new List<object>();
            info.Add(keyValue.Key);
            info.Add(keyValue.Value);
            items.Add(info);
        }

        request.Add("items", items);
        // A characterSrl of 0 leaves the key out entirely. A request without a character therefore
        // differs by the missing key, not by a zero value.
        if (characterSrl != 0)
        {
            request.Add("characterSrl", characterSrl);
        }

        WebServer.Instance.StartWebRequest("lobby/createFuels", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 연료템 만들기 성공
    /// </summary>
    public void FuelItemsComplete()
    {
        // 인벤토리에서 연료만들기
        if (m_pLobbyScene.m_pItemListPanel.activeSelf)
        {
            // Whichever list panel is active is reopened in its own current state. The inventory
            // panel is checked first, so if both are active only the inventory refreshes. If
            // neither is active, nothing is redrawn.
            m_pLobbyScene.OpenItemListPanel(false, LobbyScene_InventoryPanel.Type.Normal, m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().m_ePanelState);
        }
        // 탐험과 귀환에서 연료 만들기
        else if (m_pLobbyScene.m_pExploreReturnPanel.activeSelf)
        {
            m_pLobbyScene.OpenExploreFindListPanel(false, LobbyScene_ExploreReturnPanel.Type.Normal, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState());
        }

    }
    /// <summary>
    /// 연료템 만들기 실패
    /// </summary>
    public void FuelItemsFail(int failType)
    {
        // This message is not localized. It is the endpoint path and the raw fail code on two
        // lines, for example "lobby/createFuels" followed by "4". Many later Fail handlers use the
        // same format.
        string strResultMessage = "lobby/createFuels\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion


    #region 아이템 팔기

    /// <summary>
    /// 팔기, 도우미 요청
    /// </summary>
    public void SellItems(Dictionary<int, int> dItems, int characterSrl = 0)
    {
        // Builds the same [[itemId, count], ...] payload as FuelItmes, including leaving out
        // characterSrl when it is 0. The sell-complete handlers cast these inner lists back
        // element by element, so the elements must stay ints.
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> items = new List<object>();
        foreach (KeyValuePair<int, int> keyValue in dItems)
        {
            List<object> info = new List<object>();
            info.Add(keyValue.Key);//리스트로 인포에 키밸류 키 추가
            info.Add(keyValue.Value);//리스트에 인포에 키밸류 밸류추가
            items.Add(info);
        }

        request.Add("items", items);
        if (characterSrl != 0)
        {
            request.Add("characterSrl", characterSrl);
        }

        WebServer.Instance.StartWebRequest("item/sells", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 탐험 귀환에서 팔기 성공
    /// </summary>
    public void CharacterSellsItemComplete(List<object> items)
    {
        // The gold earned is recomputed on the client: each [itemId, count] pair adds its grade's
        // m_iSellGold times the count. For example, [[101, 3], [205, 1]] with sell gold 20 and 50
        // gives 3*20 + 1*50 = 110. An empty list gives 0.
        int gold = 0;
        for (int id = 0; id < items.Count; id++)
        {
            List<object> info = (List<object>)items[id];
            // The direct (int) unboxing only works while both elements are boxed ints, as
            // SellItems builds them. Any other boxed numeric type throws InvalidCastException.
            int itemId = (int)info[0];
            int itemCount = (int)info[1];

            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(itemId);
            gold += ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellGold * itemCount;
        }

        // 레티 Retention
        AnalyticsManager.GetInst().RetentionGoldGet("ExploreReturnSell", gold);
        // 연출
        m_pLobbyScene.GettingGoldEffect(m_pLobbyScene.m_pExploreReturnPanel.transform.Find("BundlesBack/Sprite").position, 0, 360, 50, 80, RoomManager.GetInst().GetGoldIconCnt(gold));

        // After the effect starts, the explore return list is reopened in its current panel state
        // so it is redrawn after the sale.
        m_pLobbyScene.OpenExploreFindListPanel(false, LobbyScene_ExploreReturnPanel.Type.Normal, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState());
        // LIMITED_GOLD is parsed from a config string on each call, and int.Parse throws if that
        // string is not a number. Once gold reaches the limit, the warning opens a single time:
        // the GOLD_LIMITED PlayerPrefs flag is set to 1, and the check requires it to be 0. The
        // same block appears in the inventory sell, production and random event handlers, and they
        // share that one flag.
        if (PlayerManager.GetInst().GetGold() >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")) && PlayerPrefs.GetInt("GOLD_LIMITED", 0) == 0)
        {
            PlayerPrefs.SetInt("GOLD_LIMITED", 1);
            m_pLobbyScene.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("GOLD_LIMITED2"), LanguageManager.GetInst().GetText("GOLD_LIMITED_WARNING", GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")), "lobby_1_caution_7", UI_ImgOk.State.Normal);
        }
    }

    /// <summary>
    /// 인벤토리에서 팔기 성공
    /// </summary>
    public void InventorySellsItemComplete(List<object> items)
    {
        // Same gold sum as CharacterSellsItemComplete. The two differ only in the analytics label,
        // the panel the gold effect starts from, and the panel reopened afterwards.
        int gold = 0;
        for (int id = 0; id < items.Count; id++)
        {
            List<object> info = (List<object>)items[id];
            int itemId = (int)info[0];
            int itemCount = (int)info[1];
            ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(itemId);
            gold += ItemManager.GetInst().GetItemGrade(itemData.m_iType, itemData.m_iGrade, itemData.m_iGradeLevel).m_iSellGold * itemCount;
        }

        // 레티 Retention
        AnalyticsManager.GetInst().RetentionGoldGet("InventorySell", gold);
        // 연출
        m_pLobbyScene.GettingGoldEffect(m_pLobbyScene.m_pItemListPanel.transform.Find("BundlesBack/Sprite").position, 0, 360, 50, 80, RoomManager.GetInst().GetGoldIconCnt(gold));

        // The inventory reopens with its own current m_ePanelState, so it keeps the panel state it
        // had before the sale.
        m_pLobbyScene.OpenItemListPanel(false, LobbyScene_InventoryPanel.Type.Normal, m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().m_ePanelState);
        if (PlayerManager.GetInst().GetGold() >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")) && PlayerPrefs.GetInt("GOLD_LIMITED", 0) == 0)
        {
            PlayerPrefs.SetInt("GOLD_LIMITED", 1);
            m_pLobbyScene.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("GOLD_LIMITED2"), LanguageManager.GetInst().GetText("GOLD_LIMITED_WARNING", GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")), "lobby_1_caution_7", UI_ImgOk.State.Normal);
        }
    }

    /// <summary>
    /// 팔기 실패
    /// </summary>
    public void SellItemsFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("SELL_ITEM_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 아이템 제조

    /// <summary>
    /// 아이템 제조 요청
    /// </summary>
    public void ProductItemStart(int recipeId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The recipe is set for the currently selected character. ProductItem later sends the same
        // characterSrl with a recipe id to create the item, so the selection has to be that
        // character again at that point.
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        request.Add("itemRecipeId", recipeId);
        WebServer.Instance.StartWebRequest("shelterFloor/procFactorySetItemRecipe", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 아이템 제조 요청 성공
    /// </summary>
    public void ProductItemStartComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseItemRecipeListPanel();
    }

    /// <summary>
    /// 아이템 제조 요청 실패
    /// </summary>
    public void ProductItemStartFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("SELECT_PRODUCT_ITEM_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 아이템 제조 시작
    /// </summary>
    /// <param name="isAccel">즉시 생산 유무</param>
    public void ProductItem(bool isAccel, int recipeId)
    {
        // 레티 Retention
        if (isAccel)
        {
            //레티 루비사용
            AnalyticsManager.GetInst().RetentionRubySpend("RecipeComplete");
        }

        Dictionary<string, object> request = new Dictionary<string, object>();
        // One endpoint handles both normal and accelerated creation; only the isAccel flag
        // differs. The ruby spend above is logged before sending, whether or not the request then
        // succeeds.
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        request.Add("isAccel", isAccel);
        request.Add("itemRecipeId", recipeId);
        WebServer.Instance.StartWebRequest("shelterFloor/procFactoryCreateItem", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 아이템 제조 성공
    /// </summary>
    public void ProductItemComplete(int recipeId)
    {

        // 레티 Retention
        AnalyticsManager.GetInst().RetentionItemProductComplete(recipeId.ToString());

        // Social Retention
        SocialManager.GetInst().ReportProgress("Achievement_7", 100, null);

        // Goods refresh and the room panel closes before the result panel opens.
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CloseRoomPanel();

        // The product shown is looked up from the recipe's m_iProductItemId, so the result panel
        // shows the item the recipe makes, not the recipe itself.
        int productItemId = ItemManager.GetInst().GetItemRecipeData(recipeId).m_iProductItemId;
        m_pLobbyScene.OpenProductItemResultPanel(productItemId);
    }

    /// <summary>
    /// 아이템 제조 실패
    /// </summary>
    public void ProductItemFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("PRODUCT_ITEM_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 생산

    /// <summary>
    /// 생산 요청
    /// </summary>
    public void CreateGold()
    {
        // No parameters are sent. The amount collected is read afterwards from RoomManager in
        // CreateGoldComplete, not from this request.
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("shelterFloor/procProduction", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 생산 성공
    /// </summary>
    public void CreateGoldComplete()
    {
        // 레티 Retention
        int gold = RoomManager.GetInst().GetTotalProductionAmount();
        // The gold figure is the total production amount RoomManager reports when this handler
        // runs. The analytics event and the ProductionGold mission progress both receive that same
        // number.
        AnalyticsManager.GetInst().RetentionGoldGet("GoldProduction", gold);

        MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.ProductionGold, 0, gold, 0);
        // The gold rooms, the production alarm and the creation timers are rechecked, in that
        // order, before the one-time gold limit warning below.
        m_pLobbyScene.ShelterCreateGoldRoomCheck();
        m_pLobbyScene.m_pLobbyAlarm.CompleteCreateCheck();
        m_pLobbyScene.CreateTimeCheck();
        if (PlayerManager.GetInst().GetGold() >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")) && PlayerPrefs.GetInt("GOLD_LIMITED", 0) == 0)
        {
            PlayerPrefs.SetInt("GOLD_LIMITED", 1);
            m_pLobbyScene.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("GOLD_LIMITED2"), LanguageManager.GetInst().GetText("GOLD_LIMITED_WARNING", GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")), "lobby_1_caution_7", UI_ImgOk.State.Normal);
        }
    }

    /// <summary>
    /// 생산 실패
    /// </summary>
    public void CreateGoldFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("CREATE_GOLD_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 뮤테이션 관련

    /// <summary>
    /// 치료 요청
    /// </summary>
    /// <param name="isAccel">즉시 치료 유무</param>
    public void CureMutation(bool isAccel, bool isDirect)
    {
        // 레티 Retention
        if (isAccel)
        {
            //레티 루비사용
            AnalyticsManager.GetInst().RetentionRubySpend("MutationCure");
        }

        Dictionary<string, object> request = new Dictionary<string, object>();
        // isAccel and isDirect are independent. isAccel logs a ruby spend above and is sent for an
        // instant cure. isDirect is also what CureMutationComplete uses to choose between updating
        // a list cell and only refreshing goods and the alarm.
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);//시민에 시리얼
        request.Add("isAccel", isAccel);//is액셀
        request.Add("isDirect", isDirect);//is다이렉트
        WebServer.Instance.StartWebRequest("shelterFloor/procCure", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 치료 성공
    /// </summary>
    public void CureMutationComplete(bool isDirect)
    {
        // 일반
        if (!isDirect)
        {
            // In the normal path, the instantiated rows of the mutation reuse grid are scanned for
            // the selected character. Only child cells that currently exist are checked. If that
            // row is not built, the effect, goods refresh, cure alarm check and row update are all
            // skipped.
            UIReuseGrid reuseGrid = m_pLobbyScene.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().m_pMutationReuseGrid;
            for (int i = 0; i < reuseGrid.transform.childCount; i++)
            {
                LobbyScene_MutationListContent mutationlistcontent = reuseGrid.transform.GetChild(i).GetComponent<LobbyScene_MutationListContent>();
                if (mutationlistcontent.GetCellData() != null && mutationlistcontent.GetCellData().m_pCharacterOwn != null && mutationlistcontent.GetCellData().m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
                {
                    // A cure effect is spawned as a child of the matching cell and placed at the
                    // cell's CitizenImg local position. Parenting first and then setting
                    // localPosition puts the effect in the cell's local space.
                    GameObject effInstance = Object.Instantiate(ResourcesManager.GetInst().GetEffectResources("CureEffect")) as GameObject;
                    effInstance.transform.parent = reuseGrid.transform.GetChild(i);
                    effInstance.transform.localPosition = reuseGrid.transform.GetChild(i).Find("CitizenImg").localPosition;
                    m_pLobbyScene.SetGoodsUI();
                    m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
                    mutationlistcontent.UpdateData(mutationlistcontent.GetCellData());
                    break;
                }
            }
        }
        // 직접
        else
        {
            m_pLobbyScene.SetGoodsUI();
            m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
        }

        // In both paths, the selected character's lobby unit, if there is one, updates its state;
        // the first matching unit ends the search.
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }

    }



    /// <summary>
    /// 치료 실패
    /// </summary>
    public void CureMutationFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("MUTATION_CURE_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 시민 교체 요청
    /// </summary>
    /// <param name="isDirect">직접 선택 유무</param>
    public void ChangeMutation(bool isDirect)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // isDirect is sent to the server. ChangeMutationComplete receives the same flag to decide
        // whether the room panel must be closed.
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        request.Add("isDirect", isDirect);
        WebServer.Instance.StartWebRequest("shelterFloor/procCureOkAndExit", request, true, WebServer.RequestData.Type.Play);
    }




    /// <summary>
    /// 시민 교체 성공
    /// </summary>
    public void ChangeMutationComplete(bool isDirect)
    {

        // The rebirth sound plays before the unit search, so it is heard even if no lobby unit
        // matches.
        SoundManager.Instance.PlayShot("uw_snd_rebirth");

        // The selected character's unit is destroyed immediately and removed from the list.
        // Removing at index i here is safe because the loop breaks right after.
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                Object.DestroyImmediate(m_pLobbyScene.m_lCharacterUnitList[i].gameObject);
                m_pLobbyScene.m_lCharacterUnitList.RemoveAt(i);
                break;
            }
        }
        // The cure and waiting-citizen alarms are both rechecked. The room panel is closed only
        // when the change did not come through the direct path, and then the citizen info panel
        // opens in ChangeCitizen state.
        m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
        if (!isDirect)
        {
            m_pLobbyScene.CloseRoomPanel();
        }
        m_pLobbyScene.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ChangeCitizen);
    }

    /// <summary>
    /// 시민 교체 실패
    /// </summary>
    public void ChangeMutationFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("MUTATION_CHANGE_CITIZEN_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 슬롯 관련

    /// <summary>
    /// 슬롯 밖으로 요청
    /// </summary>
    public void RoomSlotExit(bool isDirect, bool isAccel = false)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("isDirect", isDirect);
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        // onAccelIfEffect is added with a null value, so only the presence of the key carries
        // meaning. It is added only when isAccel is true, together with the ruby-spend analytics.
        if(isAccel)
        {
            //레티 루비사용
            AnalyticsManager.GetInst().RetentionRubySpend("CitizenHpCure");
            request.Add("onAccelIfEffect", null);
        }
        WebServer.Instance.StartWebRequest("shelterFloor/exit", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 슬롯 밖으로 성공
    /// </summary>
    public void RoomSlotExitComplete(bool isDirect)
    {
        // The room type is read from the selected room's shelter room id before anything else; it
        // decides which panel reopens below.
        RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId);
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                // A pending random event on the leaving character is cleared, and its icon hidden,
                // before the unit state is updated.
                if (m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent)
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent = false;
                    m_pLobbyScene.m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive(false);
                }
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
        // Room types 1, 2, 4 and 5 move the citizen out of the slot and reopen the room panel in
        // Live, Create, Gate or Product state. Type 1 reopens only when the exit was not direct;
        // the others reopen either way. Type 3 deletes the mutation slot, rechecks the cure alarm
        // and opens the Cure state. Any other type goes straight to the common refresh below.
        if (roomData.m_iType == 1 || roomData.m_iType == 2 || roomData.m_iType == 4 || roomData.m_iType == 5)
        {
            m_pLobbyScene.CitizenSlotExitMove();
            if (roomData.m_iType == 1)
            {
                if (!isDirect)
                {
                    m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
                }
            }
            else if (roomData.m_iType == 2)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
            }
            else if (roomData.m_iType == 4)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
            }
            else if (roomData.m_iType == 5)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
            }
        }
        else if (roomData.m_iType == 3)
        {
            m_pLobbyScene.MutationSlotDelete();
            m_pLobbyScene.m_pLobbyAlarm.CompleteCureCheck();
            m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);
        }
        // The common tail runs for every room type: goods, touchable citizens, creation timers,
        // and the selected room's own SetRoom, looked up again by floor id.
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CitizenTouchAbleUpdate();
        m_pLobbyScene.CreateTimeCheck();
        m_pLobbyScene.GetRoomById(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId).SetRoom();
    }

    /// <summary>
    /// 슬롯 밖으로 실패
    /// </summary>
    public void RoomSlotExitFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("SLOT_EXIT_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 슬롯 돌입 요청
    /// </summary>

    public void RoomSlotEntry(bool isSelectSlot)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // Floor id, slot number and character all come from the scene's current selection, so
        // m_pSelectRoom, m_pSelectSlot and m_pSelectCharacter must be set before calling.
        // RoomSlotEntryComplete reads the room and character selections again.
        request.Add("id", m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId);
        request.Add("slot", m_pLobbyScene.m_pSelectSlot.m_iSlot);
        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        request.Add("isSelectSlot", isSelectSlot);
        WebServer.Instance.StartWebRequest("shelterFloor/entry", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 슬롯 돌입 성공
    /// </summary>


    public void RoomSlotEntryComplete(bool isSelectSlot)
    {
        // The room type decides the path below: types 1, 2, 4 and 5 share one branch and type 3
        // has its own. Any other type only gets the common refresh at the end.
        SoundManager.Instance.PlayShot("slot");
        RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId);
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();
                break;
            }
        }
        if (roomData.m_iType == 1 || roomData.m_iType == 2 || roomData.m_iType == 4 || roomData.m_iType == 5)
        {
            // For types 1, 2, 4 and 5, the citizen walks into the slot and the citizen list closes
            // before any guide or panel step.
            m_pLobbyScene.CitizenSlotEntryMove();
            m_pLobbyScene.CloseCitizenListPanel();
            // Guide Citizen 가이드 시민
            if (!TutorialManager.Instance.isEnable)
            {
                // The else-if chain below is attached to this tutorial check. So the room panel
                // for types 1, 2, 4 and 5 opens only while the tutorial is enabled; outside it,
                // only this guide step runs. The guide step advances only when HpCure is unset and
                // GuideStep is 3.
                if (PlayerPrefs.GetInt("HpCure", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 3)
                {
                    // The first room of type 1 among the room children ends the HpCure step:
                    // GuideStep becomes 4 and that room's focus is removed. Because GuideStep is
                    // now 4, the next check depends only on MutationGet, and it moves focus to the
                    // GetAlarm(5) target if that target exists.
                    for (int roomId = 0; roomId < m_pLobbyScene.m_pRooms.transform.childCount; roomId++)
                    {
                        LobbyScene_Room room = m_pLobbyScene.m_pRooms.transform.GetChild(roomId).GetComponent<LobbyScene_Room>();
                        if (RoomManager.GetInst().GetRoomData(room.m_pFloorData.m_iShelterRoomId).m_iType == 1)
                        {
                            PlayerPrefs.SetInt("GuideStep", 4);
                            PlayerPrefs.SetInt("HpCure", 1);
                            m_pLobbyScene.GuideFocusOff(room.transform);//가이드 오프
                            if (PlayerPrefs.GetInt("MutationGet", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 4)
                            {
                                if (m_pLobbyScene.m_pLobbyAlarm.GetAlarm(5) != null)
                                {
                                    m_pLobbyScene.GuideFocusOn(m_pLobbyScene.m_pLobbyAlarm.GetAlarm(5).transform, true);
                                }
                            }
                            break;
                        }
                    }
                }
            }
            else if (roomData.m_iType == 1)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);
            }
            else if (roomData.m_iType == 2)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Create);
            }
            else if (roomData.m_iType == 4)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
            }
            else if (roomData.m_iType == 5)
            {
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Product);
            }
        }
        else if (roomData.m_iType == 3)
        {
            // For type 3, a new lobby unit is created from the prefab for the selected character,
            // added to the unit list, initialised and put in its start state.
            GameObject objCharacter = Object.Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
            m_pLobbyScene.m_lCharacterUnitList.Add(objCharacter.GetComponent<LobbyScene_CharacterUnit>());
            objCharacter.GetComponent<LobbyScene_CharacterUnit>().Init(m_pLobbyScene.m_pSelectCharacter, m_pLobbyScene);
            objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetStartState();

            // Outside the tutorial, the first mutation placement at GuideStep 4 advances the guide
            // to step 5, sets MutationGet, and removes the focus from the GetAlarm(5) target if
            // one exists.
            if (TutorialManager.Instance.isEnable == false && PlayerPrefs.GetInt("MutationGet", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 4)
            {
                PlayerPrefs.SetInt("GuideStep", 5);
                PlayerPrefs.SetInt("MutationGet", 1);
                if (m_pLobbyScene.m_pLobbyAlarm.GetAlarm(5) != null)
                {
                    m_pLobbyScene.GuideFocusOff(m_pLobbyScene.m_pLobbyAlarm.GetAlarm(5).transform);
                }
            }

            m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
            if (isSelectSlot == false)
            {
                // When the entry did not come from a selected slot, the remaining grade 1 waiting
                // characters are counted. With none left, the mutation list closes; otherwise it
                // reopens in InComeWait state. A selected-slot entry instead closes the list and
                // opens the room panel in Cure state.
                int waitMutationCount = 0;
                for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
                {
                    if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
                    {
                        waitMutationCount += 1;
                    }
                }
                if (waitMutationCount == 0)
                {
                    m_pLobbyScene.CloseMutationListPanel();
                }
                else
                {
                    m_pLobbyScene.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.InComeWait, true);
                }
            }
            else
            {
                m_pLobbyScene.CloseMutationListPanel();
                m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Cure);
            }

            // Guide 돌연변이 치료 가이드
            if (TutorialManager.Instance.isEnable == false)
            {
                // Outside the tutorial, the first mutation placement plays a camera showcase once,
                // guarded by the FirstMutationCure flag. Later placements show MUTATION_SLOT_ENTRY
                // with the character's name instead.
                if (PlayerPrefs.GetInt("FirstMutationCure", 0) == 0)
                {
                    PlayerPrefs.SetInt("FirstMutationCure", 1);
                    // The basic panel is hidden, the panel opened just above is closed again, and
                    // room scrolling is locked while the camera moves. The final callback of the
                    // sequence restores all three.
                    m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(false);
                    if (isSelectSlot == false)
                    {
                        m_pLobbyScene.CloseMutationListPanel();
                    }
                    else
                    {
                        m_pLobbyScene.CloseRoomPanel();
                    }
                    m_pLobbyScene.SetRoomScrollLock(true);

                    // The camera's position and size are saved before tweening, and the final
                    // callback returns to them. Only x and y are copied from the new unit, so the
                    // camera keeps its own z depth.
                    Vector3 originCameraPos = Camera.main.transform.position;
                    float originCameraSize = Camera.main.orthographicSize;
                    Vector3 cameraPos = originCameraPos;
                    cameraPos.x = objCharacter.transform.position.x;// 카메라의 x값 = 돌연변이의 x값
                    cameraPos.y = objCharacter.transform.position.y;// y도 동일

                    // Timeline: a 0.5 s move and zoom to orthographic size 3 in parallel, a 1.5 s
                    // hold, then 0.5 s back to the saved position and size, 2.5 s in all.
                    Sequence cameraSeq = DOTween.Sequence();
                    cameraSeq.Append(Camera.main.transform.DOMove(cameraPos, 0.5f));
                    float size = originCameraSize;
                    // Both size tweens read and write the captured size variable and set
                    // orthographicSize inside the setter. The return tween therefore starts from
                    // the 3 the first tween left.
                    cameraSeq.Join(DOTween.To(() => size, x => { size = x; Camera.main.orthographicSize = size; }, 3f, 0.5f));
                    cameraSeq.AppendInterval(1.5f);
                    cameraSeq.Append(Camera.main.transform.DOMove(originCameraPos, 0.5f));
                    cameraSeq.Join(DOTween.To(() => size, x => { size = x; Camera.main.orthographicSize = size; }, originCameraSize, 0.5f));
                    // The final callback snaps the camera exactly back to the saved values,
                    // unlocks scrolling, shows the basic panel and kills the sequence.
                    cameraSeq.AppendCallback(delegate ()
                    {
                        Camera.main.transform.position = originCameraPos;
                        Camera.main.orthographicSize = originCameraSize;
                        m_pLobbyScene.SetRoomScrollLock(false);
                        m_pLobbyScene.m_pBasicPanel.gameObject.SetActive(true);
                        cameraSeq.Kill();
                    });
                    cameraSeq.Play();
                }
                else
                {
                    m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MUTATION_SLOT_ENTRY", m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName), UI_Ok.State.Normal);
                }
            }
        }

        // Common tail for every room type, as in RoomSlotExitComplete: touchable citizens,
        // creation timers, and the selected room's SetRoom.
        m_pLobbyScene.CitizenTouchAbleUpdate();
        m_pLobbyScene.CreateTimeCheck();
        m_pLobbyScene.GetRoomById(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId).SetRoom();
    }

    /// <summary>
    /// 슬롯 입력 실패
    /// </summary>
    public void RoomSlotEntryFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("SLOT_ENTRY_ERROR_" + failType);//에러번호별로 출력되는 문구
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);//팬널 열기
    }



    #endregion

    #region 시민 관련

    /// <summary>
    /// 시민 안으로 변경 요청
    /// </summary>
    public void CitizenConvertInside(int srl)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // Only the serial is sent. CitizenConvertInsideComplete reads it back from request["srl"]
        // to find the list row to remove.
        request.Add("srl", srl);// 시민의 일련번호
        WebServer.Instance.StartWebRequest("character/convertInside", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 시민 안으로 변경 성공
    /// </summary>
    public void CitizenConvertInsideComplete(Dictionary<string, object> request)
    {
        // The converted citizen's unit is built from m_pSelectCharacter, not from the srl in the
        // request, so the selection must still be that citizen when the reply is handled. The unit
        // starts on floor 1 in Normal move state.
        GameObject objCharacter = Object.Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
        objCharacter.GetComponent<LobbyScene_CharacterUnit>().Init(m_pLobbyScene.m_pSelectCharacter, m_pLobbyScene);
        objCharacter.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor = 1;
        objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetUnitState(LobbyScene_CharacterUnit.CharacterMoveState.Normal);

        // Spawn point: x = -4 on floor 1, y from that room's walk line, and z = -3 + y. For
        // example, a walk y of 0.5 gives local position (-4, 0.5, -2.5).
        float xPos = -4.0f;
        float yPos = m_pLobbyScene.GetRoomByNowFloor(objCharacter.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor).GetWalkYPos();
        objCharacter.transform.SetParent(m_pLobbyScene.GetRoomByNowFloor(objCharacter.GetComponent<LobbyScene_CharacterUnit>().m_iNowFloor).transform);
        objCharacter.transform.localPosition = new Vector3(xPos, yPos, -3 + yPos);
        // The first destination is a free move to a random floor, at a random x between -2.8 and
        // 2.8 on that floor's walk line.
        LobbyScene_CharacterUnit.NextPos nextPos = new LobbyScene_CharacterUnit.NextPos();
        nextPos.m_eMoveState = LobbyScene_CharacterUnit.NextPos.DestinationType.FreeMove;
        nextPos.m_iFloor = RoomManager.GetInst().GetRandomFloor();
        nextPos.m_vPos = new Vector2(Random.Range(-2.8f, 2.8f), m_pLobbyScene.GetRoomByNowFloor(nextPos.m_iFloor).GetWalkYPos());
        objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetNextPos(nextPos);

        // The unit joins the scene list only after it is placed and given a destination. The
        // citizen count and touchable state are refreshed after that.
        m_pLobbyScene.FloorUnlockStateCheck();
        m_pLobbyScene.m_lCharacterUnitList.Add(objCharacter.GetComponent<LobbyScene_CharacterUnit>());
        m_pLobbyScene.SetCitizenCount();
        m_pLobbyScene.CitizenTouchAbleUpdate();

        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();

        // Grade 2 waiting characters are the ones the citizen list counts. If none remain, the
        // list panel is closed instead of edited.
        int waitCitizenCount = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
            {
                waitCitizenCount += 1;
            }
        }

        if (waitCitizenCount != 0)
        {
            UIReuseGrid reuseGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
            for (int i = 0; i < reuseGrid.DataList.Count; i++)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData cellData = reuseGrid.DataList[i] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                // The row is matched against the srl sent in the request, parsed back from its
                // boxed value; the first match ends the search.
                if (cellData.m_pCharacterOwn.m_iId == int.Parse(request["srl"].ToString()))
                {
                    reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);

                    // The count label is rebuilt as count/MAX_OUTSIDE_CHARACTER_CNT. With a cap of
                    // 5, six waiting reads "6/5" and takes the first colour, while "5/5" or lower
                    // takes the second. Only counts strictly above the cap get the first colour.
                    int count = 0;
                    for (int j = 0; j < PlayerManager.GetInst().m_lWaitCharacterList.Count; j++)
                    {
                        if (PlayerManager.GetInst().m_lWaitCharacterList[j].m_pData.m_iGrade == 2)
                        {
                            count += 1;
                        }
                    }

                    m_pLobbyScene.m_pCitizenListPanel.transform.Find("Count").GetComponent<UILabel>().text = count + "/" + int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));
                    if (count > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
                    {
                        m_pLobbyScene.m_pCitizenListPanel.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
                    }
                    else
                    {
                        m_pLobbyScene.m_pCitizenListPanel.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
                    }
                    break;
                }
            }
        }
        // 마지막 남은 시민이였으면
        else
        {
            m_pLobbyScene.CloseCitizenListPanel();
        }
    }

    /// <summary>
    /// 시민 안으로 변경 실패
    /// </summary>
    /// <param name="failType"></param>
    public void CitizenConvertInsideFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("CONVERT_INSIDE_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 시민 제거 요청
    /// </summary>
    public void RemoveCharacter(List<int> srls, int type)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // srls goes in as a List<int>. The remove handlers cast request["srls"] back with
        // (List<int>), so the type must stay List<int>.
        request.Add("srls", srls);
        request.Add("type", type);
        WebServer.Instance.StartWebRequest("character/remove", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 내부에서 시민 제거 성공
    /// </summary>
    public void RemoveInsideCitizenListComplete(Dictionary<string, object> request)
    {
        // Citizens walk out of the shelter, and the count and explore-wait alarm refresh, before
        // the list rows are removed.
        List<int> removeSrls = (List<int>)request["srls"];
        m_pLobbyScene.CitizenExitShelterMove(removeSrls);

        m_pLobbyScene.SetCitizenCount();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();

        UIReuseGrid reuseGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        // For each removed srl, the first matching list row is removed; a srl with no row is
        // skipped. Afterwards the list closes and the banish point panel opens in
        // InsideCitizenList state.
        for (int i = 0; i < removeSrls.Count; i++)
        {
            for (int j = 0; j < reuseGrid.DataList.Count; j++)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData cellData = reuseGrid.DataList[j] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                if (cellData.m_pCharacterOwn.m_iId == removeSrls[i])
                {
                    reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);
                    break;
                }
            }
        }

        m_pLobbyScene.CloseCitizenListPanel();
        m_pLobbyScene.OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.InsideCitizenList);
    }

    /// <summary>
    /// 시민 개별 정보에서 시민 제거 성공
    /// </summary>
    public void RemoveInsideCitizenInfoComplete(Dictionary<string, object> request)
    {
        List<int> removeSrls = (List<int>)request["srls"];
        m_pLobbyScene.CitizenExitShelterMove(removeSrls);

        m_pLobbyScene.SetCitizenCount();

        UIReuseGrid reuseGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        // The row removal runs only when the grid has a DataList.
        if (reuseGrid.DataList != null)
        {
            for (int i = 0; i < removeSrls.Count; i++)
            {
                for (int j = 0; j < reuseGrid.DataList.Count; j++)
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = reuseGrid.DataList[j] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                    if (cellData.m_pCharacterOwn.m_iId == removeSrls[i])
                    {
                        reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);
                        break;
                    }
                }
            }
        }

        // 시민 리스트
        if (m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState() == LobbyScene_CitizenInfoPanel.PanelState.ListSelect)
        {
            // The banish point panel opens in a state that depends on the info panel's state:
            // ListSelect leads to InsideCitizenList and DirectSelect to Menu. Any other state
            // leaves the info panel open and opens no banish panel, though the alarm check still
            // runs.
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().OnlyClosePanel();
            m_pLobbyScene.OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.InsideCitizenList);
        }
        // 개별 정보
        else if (m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState() == LobbyScene_CitizenInfoPanel.PanelState.DirectSelect)
        {
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().OnlyClosePanel();
            m_pLobbyScene.OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.Menu);
        }
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /// <summary>
    /// 시민 교체 선택에서 제거 성공
    /// </summary>
    public void RemoveChangeCitizenInfoComplete()
    {
        m_pLobbyScene.CloseCitizenInfoPanel();
        m_pLobbyScene.OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.ChangeCitizenInfo);
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
    }

    /// <summary>
    /// 대기중인 시민 리스트에서 제거 성공
    /// </summary>
    public void RemoveWaitCitizenListComplete(Dictionary<string, object> request)
    {

        // Rows are removed only while grade 2 waiting characters remain. Either way, the list then
        // closes, the banish point panel opens in waitCitizenList state, and the waiting-citizen
        // alarm is rechecked.
        int waitCitizenCount = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 2)
            {
                waitCitizenCount += 1;
            }
        }

        if (waitCitizenCount != 0)
        {

            List<int> removeSrls = (List<int>)request["srls"];
            UIReuseGrid reuseGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
            for (int i = 0; i < removeSrls.Count; i++)
            {
                for (int j = 0; j < reuseGrid.DataList.Count; j++)
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = reuseGrid.DataList[j] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                    if (cellData.m_pCharacterOwn.m_iId == removeSrls[i])
                    {
                        reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);
                        break;
                    }
                }
            }
        }

        m_pLobbyScene.CloseCitizenListPanel();
        m_pLobbyScene.OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.waitCitizenList);
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
    }

    /// <summary>
    /// 대기중인 돌연변이 리스트에서 제거 성공
    /// </summary>
    public void RemoveWaitMutationListComplete(Dictionary<string, object> request)
    {
        // Grade 1 waiting characters are the ones the mutation list counts. With none left, the
        // panel is closed. Otherwise each removed srl's row is dropped and the count label
        // refreshed, with the same colour rule as the citizen list.
        int waitMutationCount = 0;
        for (int i = 0; i < PlayerManager.GetInst().m_lWaitCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lWaitCharacterList[i].m_pData.m_iGrade == 1)
            {
                waitMutationCount += 1;
            }
        }

        if (waitMutationCount != 0)
        {
            List<int> removeSrls = (List<int>)request["srls"];
            UIReuseGrid reuseGrid = m_pLobbyScene.m_pMutationListPanel.GetComponent<LobbyScene_MutationListPanel>().m_pReuseGrid;
            for (int i = 0; i < removeSrls.Count; i++)
            {
                for (int j = 0; j < reuseGrid.DataList.Count; j++)
                {
                    LobbyScene_MutationListContent.MutationListItemCellData cellData = reuseGrid.DataList[j] as LobbyScene_MutationListContent.MutationListItemCellData;
                    if (cellData.m_pCharacterOwn.m_iId == removeSrls[i])
                    {
                        reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);

                        // The count is taken again after the row removal, so the label shows the
                        // number left.
                        int count = 0;
                        for (int k = 0; k < PlayerManager.GetInst().m_lWaitCharacterList.Count; k++)
                        {
                            if (PlayerManager.GetInst().m_lWaitCharacterList[k].m_pData.m_iGrade == 1)
                            {
                                count += 1;
                            }
                        }

                        m_pLobbyScene.m_pMutationListPanel.transform.Find("Count").GetComponent<UILabel>().text = count + "/" + int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT"));
                        if (count > int.Parse(GlobalManager.GetInst().GetConstValue("MAX_OUTSIDE_CHARACTER_CNT")))
                        {
                            m_pLobbyScene.m_pMutationListPanel.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.9f, 0.21f, 0.21f);
                        }
                        else
                        {
                            m_pLobbyScene.m_pMutationListPanel.transform.Find("Count").GetComponent<UILabel>().color = new Color(0.94f, 0.94f, 0.94f);
                        }
                        break;
                    }
                }
            }
        }
        // 마지막 남은 돌연변이였으면
        else
        {
            m_pLobbyScene.CloseMutationListPanel();
        }

        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
    }

    /// <summary>
    /// 돌연변이 구출 성공
    /// </summary>
    public void RemoveRescueMutationComplete()
    {
        // Reopens the explore return list in its current panel state so it is rebuilt after the
        // rescue.
        m_pLobbyScene.OpenExploreFindListPanel(false, LobbyScene_ExploreReturnPanel.Type.Normal, m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().GetPanelState());
    }

    /// <summary>
    /// 시민 제거 실패
    /// </summary>
    public void RemoveCharacterFail(int failType)
    {
    }

    #endregion

    #region 시민 찾기

    /// <summary>
    /// 탐험 귀환 요청
    /// </summary>
    public void ExploreReturn()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The selected character's serial is sent as srl; ExploreReturnComplete parses it back to
        // find the list row.
        request.Add("srl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        WebServer.Instance.StartWebRequest("character/reportExplore", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 탐험 귀환 성공
    /// </summary>
    public void ExploreReturnComplete(Dictionary<string, object> request)
    {
        // Guide 첫 탐험 성공 이후
        if (TutorialManager.Instance.isEnable == false)
        {
            // Outside the tutorial, the first return at GuideStep 2 moves the guide to step 3 and
            // removes focus from the GetAlarm(4) target. CitizenHpCheck runs on every return
            // outside the tutorial.
            if (PlayerPrefs.GetInt("ExploreReturn", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 2)
            {
                PlayerPrefs.SetInt("GuideStep", 3);
                PlayerPrefs.SetInt("ExploreReturn", 1);
                if (m_pLobbyScene.m_pLobbyAlarm.GetAlarm(4) != null)
                {
                    m_pLobbyScene.GuideFocusOff(m_pLobbyScene.m_pLobbyAlarm.GetAlarm(4).transform);

                }
            }
            m_pLobbyScene.CitizenHpCheck();
        }

        UIReuseGrid reuseGrid = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().m_pReuseGrid;
        // The returned character's citizen list row is removed only if the grid has data; the
        // first match ends the search.
        if (reuseGrid.DataList != null)
        {
            for (int i = 0; i < reuseGrid.DataList.Count; i++)
            {
                LobbyScene_CitizenListContent.CitizenListItemCellData cellData = reuseGrid.DataList[i] as LobbyScene_CitizenListContent.CitizenListItemCellData;
                if (cellData.m_pCharacterOwn.m_iId == int.Parse(request["srl"].ToString()))
                {
                    reuseGrid.RemoveItem(reuseGrid.GetCellData(cellData.Index), true);
                    break;
                }
            }
        }

        // The return walk, the list close and both alarm checks run before the recipe popup is
        // considered.
        m_pLobbyScene.ExploreReturnMove();
        m_pLobbyScene.CloseExploreFindListPanel();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();

        // 아이템 조합식 팝업 오픈
        {
            // The recipe popup needs at least one unlocked floor whose room type is 5 and a
            // non-empty new recipe list. The citizen list panel is set to ExploreWait before it
            // closes, then the recipe panel opens.
            bool isProduct = false;
            for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
            {
                RoomManager.RoomFloorData roomFloorData = RoomManager.GetInst().m_lRoomFloorData[i];
                if (roomFloorData.m_isLock == false && RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iType == 5)
                {
                    isProduct = true;
                    break;
                }
            }

            if (isProduct && ItemManager.GetInst().m_lNewItemRecipeDataList.Count != 0)
            {
                // Find 창열경우 닫기.
                m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().SetPanelState(LobbyScene_CitizenListPanel.PanelState.ExploreWait);
                m_pLobbyScene.CloseCitizenListPanel();
                // 제조식 오픈
                m_pLobbyScene.OpenItemRecipeGetPanel();
            }
        }
    }

    /// <summary>
    /// 탐험 귀환 실패
    /// </summary>
    public void ExploreReturnFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("EXPLORE_RETURN_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 방 관련

    /// <summary>
    /// 방 강화 요청
    /// </summary>
    public void UpgradeFloor()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The selected room's floor id is sent; UpgradeFloorComplete parses it back from
        // request["id"] for analytics.
        request.Add("id", m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iId);
        WebServer.Instance.StartWebRequest("shelterFloor/upgrade", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 방 강화 성공
    /// </summary>
    public void UpgradeFloorComplete(Dictionary<string, object> request)
    {
        // The room panel closes before the upgrade animation plays on the selected room, and the
        // next-map alarm is rechecked afterwards.
        SoundManager.Instance.PlayShot("uw_snd_roomup");
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.SetCitizenCount();
        m_pLobbyScene.CloseRoomPanel();
        m_pLobbyScene.m_pSelectRoom.UpgradeAnim();
        m_pLobbyScene.m_pLobbyAlarm.NextMapUnlockCheck();

        // 레티 Retention
        int floorId = int.Parse(request["id"].ToString());
        // The level logged is whatever RoomManager holds for that floor when this handler runs.
        AnalyticsManager.GetInst().RetentionUpgradeFloor(floorId.ToString(), RoomManager.GetInst().GetRoomFloorData(floorId).m_iLevel.ToString());
    }

    /// <summary>
    /// 방 강화 실패
    /// </summary>
    public void UpgradeFloorFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("ROOM_UPGRADE_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 방 잠금 해제 요청
    /// </summary>
    public void UnlockFloor(int id)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", id);
        WebServer.Instance.StartWebRequest("shelterFloor/unlock", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 방 잠금 해제 성공
    /// </summary>
    public void UnlockFloorComplete(Dictionary<string, object> request)
    {
        SoundManager.Instance.PlayShot("uw_snd_roomup");
        // Every room child refreshes, not only the unlocked one, before the next room is added and
        // the floor unlock states are rechecked.
        for (int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; i++)
        {
            m_pLobbyScene.m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetRoom();
        }

        // Guide 골드를 언락된 방에 넣는 튜토리얼
        if (TutorialManager.Instance.isEnable == false)
        {
            // At GuideStep 5, the first unlock outside the tutorial removes guide focus from all
            // rooms and sets CreateGold. GuideStep itself stays at 5.
            if (PlayerPrefs.GetInt("CreateGold", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 5)
            {
                for (int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; i++)
                {
                    m_pLobbyScene.GuideFocusOff(m_pLobbyScene.m_pRooms.transform.GetChild(i));
                }
                PlayerPrefs.SetInt("CreateGold", 1);
            }
        }

        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.AddNextRoom();
        m_pLobbyScene.FloorUnlockStateCheck();
        m_pLobbyScene.CloseUnLockRoomPanel();
        m_pLobbyScene.m_pLobbyAlarm.NextMapUnlockCheck();

        // 레티 Retention
        int floorId = int.Parse(request["id"].ToString());
        // At most one first-unlock event fires per call, chosen by the floor's shelter room id: 2,
        // 6 or 5. The generic unlock event is logged for every floor.
        if (RoomManager.GetInst().GetRoomFloorData(floorId).m_iShelterRoomId == 2)
        {
            // 광산 첫 해금
            AnalyticsManager.GetInst().FirstUnlockMine();
        }
        else if (RoomManager.GetInst().GetRoomFloorData(floorId).m_iShelterRoomId == 6)
        {
            // 연구실 첫 해금
            AnalyticsManager.GetInst().FirstUnlockWorkRoom();
        }
        else if (RoomManager.GetInst().GetRoomFloorData(floorId).m_iShelterRoomId == 5)
        {
            // 버섯 농장 첫 해금
            AnalyticsManager.GetInst().FirstUnlockMushRoomFarm();
        }
        AnalyticsManager.GetInst().RetentionUnlockFloor(floorId.ToString());
    }

    /// <summary>
    /// 방 잠금 해제 실패
    /// </summary>
    public void UnlockFloorFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("ROOM_UNLOCK_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 탐색 관련

    /// <summary>
    /// 맵 잠금 해제 요청
    /// </summary>
    public void UnlockMap(int id)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The request key is mapId, not id; UnlockMapComplete reads it back under the same name.
        request.Add("mapId", id);
        WebServer.Instance.StartWebRequest("explore/unlockMap", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 맵 잠금 해제 성공
    /// </summary>
    public void UnlockMapComplete(Dictionary<string, object> request)
    {
        int mapId = int.Parse(request["mapId"].ToString());
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.OpenMapSelectPanel();
        m_pLobbyScene.m_pLobbyAlarm.NextMapUnlockCheck();

        // 스타터 팩 첫 지역 해금
        if (mapId == 3)
        {
            // Map 3 is tested first. The starter package opens only while market sale 1's
            // m_iProductTypeValue2 is above its m_iNowBuyCnt: 1 > 0 opens it, 1 > 1 does not.
            // Because of the else-if, if INVASION_UNLOCK_MAP_ID were also 3, the invasion notice
            // would not show.
            if (MarketManager.GetInst().GetMarketSaleData(1).m_iProductTypeValue2 > MarketManager.GetInst().GetMarketSaleData(1).m_iNowBuyCnt)
            {
                m_pLobbyScene.m_pFeedBackPanel.OpenStarterPackage();
            }
        }
        // 습격 첫 해금
        else if (mapId == int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_UNLOCK_MAP_ID")))
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("INVASION_UNLOCK_SHOW"), UI_Ok.State.UnlockOccupation);
        }

        // 레티 Retention
        AnalyticsManager.GetInst().RetentionUnlockMap(mapId.ToString());
    }

    /// <summary>
    /// 맵 잠금 해제 실패
    /// </summary>
    public void UnlockMapFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("MAP_UNLOCK_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 탐색 시작 요청
    /// </summary>
    public void ExploreStart(int playType)
    {
        // playType 1 logs an explore start and 2 logs a challenge start; any other value sends the
        // request without analytics. The map id comes from MapManager's current selection, both
        // for analytics and for the request.
        Dictionary<string, object> request = new Dictionary<string, object>();
        // 레티 retention
        if (playType == 1)
        {
            AnalyticsManager.GetInst().RetentionExploreStart(MapManager.GetInst().GetNowSelectMap().m_iId.ToString());
        }
        else if (playType == 2)
        {
            AnalyticsManager.GetInst().RetentionChallengeStart(MapManager.GetInst().GetNowSelectMap().m_iId.ToString());
        }

        request.Add("characterSrl", m_pLobbyScene.m_pSelectCharacter.m_iId);
        request.Add("mapId", MapManager.GetInst().GetNowSelectMap().m_iId);
        // The selected prepare buff id list is sent as it is; on success the info panel's
        // MinusPrepareBuff runs.
        request.Add("prepareBuffIds", BuffManager.GetInst().m_lSelectPrepareBuffIds);
        request.Add("playType", playType);

        WebServer.Instance.StartWebRequest("explore/start", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 탐색 시작 성공
    /// </summary>
    public void ExploreStartComplete()
    {
        // tutorial explore start finish
        if (TutorialManager.Instance.isEnable == false)
        {
            // Outside the tutorial, the first explore start at GuideStep 1 moves the guide to step
            // 2, where ExploreReturnComplete picks it up.
            if (PlayerPrefs.GetInt("ExploreStart", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 1)
            {
                PlayerPrefs.SetInt("GuideStep", 2);
                PlayerPrefs.SetInt("ExploreStart", 1);
            }
        }
        m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().MinusPrepareBuff();
    }

    /// <summary>
    /// 탐색 시작 실패
    /// </summary>
    public void ExploreStartFail(int failType)
    {
        // The loading panel closes first, then the localized start error opens.
        m_pLobbyScene.CloseLoadingPanel();

        string strResultMessage = LanguageManager.GetInst().GetText("EXPLORE_START_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 보관함 관련

    /// <summary>
    /// 보관함 목록 요청
    /// </summary>
    public void StorageGet()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The storage list request sends no parameters; the complete handler only opens the
        // storage panel.
        WebServer.Instance.StartWebRequest("post/gets", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 보관함 목록 성공
    /// </summary>
    public void StorageGetComplete()
    {
        m_pLobbyScene.OpenStorageListPanel();
    }

    /// <summary>
    /// 보관함 목록 실패
    /// </summary>
    public void StorageGetFail(int failType)
    {
    }

    /// <summary>
    /// 보관함 아이템 수령 요청
    /// </summary>
    public void StorageReward(int srl,int storageType)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // storageType is sent with the serial and read back in StorageRewardComplete to choose the
        // result panel state.
        request.Add("srl", srl);
        request.Add("storageType", storageType);
        WebServer.Instance.StartWebRequest("post/reward", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 보관함 아이템 수령 성공
    /// </summary>
    public void StorageRewardComplete(Dictionary<string, object> request)
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();

        m_pLobbyScene.CloseStorageListPanel();


        // Storage type 4 gives the StorageDaily result, 5 gives StorageRePayment, and any other
        // value keeps StorageDefault. The box type here is Default for every storage type.
        int storageType = int.Parse(request["storageType"].ToString());

        LobbyScene_RewardResultPanel.PanelState ePanelState = LobbyScene_RewardResultPanel.PanelState.StorageDefault;
        if (storageType == 4)
        {
            ePanelState = LobbyScene_RewardResultPanel.PanelState.StorageDaily;
        }
        else if (storageType == 5)
        {
            ePanelState = LobbyScene_RewardResultPanel.PanelState.StorageRePayment;
        }

        m_pLobbyScene.OpenRewardResultPanel(ePanelState,LobbyScene_RewardResultPanel.BoxType.Default);
    }

    /// <summary>
    /// 보관함 아이템 수령 실패
    /// </summary>
    public void StorageRewardFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("POST_REWARD_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 보관함 삭제 요청
    /// </summary>
    public void StorageDelete(List<int> srls)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The serial list is sent as it is; the complete handler only closes the storage panel.
        request.Add("srls", srls);
        WebServer.Instance.StartWebRequest("post/removes", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 보관함 삭제 성공
    /// </summary>
    public void StorageDeleteComplete()
    {
        m_pLobbyScene.CloseStorageListPanel();
    }

    /// <summary>
    /// 보관함 삭제 실패
    /// </summary>
    public void StorageDeleteFail(int failType)
    {
    }

    #endregion

    #region 광고 보상 관련

    /// <summary>
    /// 광고 보상 요청
    /// </summary>
    public void RewardAd(int type)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The ad type is sent as adType. RewardAdExploreEndComplete receives a type and acts only
        // on type 1.
        request.Add("adType", type);
        WebServer.Instance.StartWebRequest("lobby/rewardAd", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 광고 보상 성공
    /// </summary>
    public void RewardAdExploreEndComplete(int type)
    {
        // The box reward info panel closes for every type. Only type 1 goes further: it destroys
        // the lobby random ad box object if one exists and opens the LobbyRandomAdBox result with
        // the AdBox box type.
        m_pLobbyScene.m_pBoxRewardInfoPanel.GetComponent<LobbyScene_BoxRewardInfoPanel>().CloseOnlyPanel();
        // 탐색 종료 -> 광고 보기 -> 일반 뽑기
        if (type == 1)
        {
            if (m_pLobbyScene.m_pLobbyRandomAdBoxObj != null)
            {
                GameObject.DestroyImmediate(m_pLobbyScene.m_pLobbyRandomAdBoxObj);
            }
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.LobbyRandomAdBox, LobbyScene_RewardResultPanel.BoxType.AdBox);
        }
    }


    /// <summary>
    /// 광고 보상 실패
    /// </summary>
    public void RewardAdFail(int failType)
    {
    }

    #endregion

    #region PvP 관련

    /// <summary>
    /// PvP 매칭 요청
    /// </summary>
    public void PvPMatching()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // Matching sends no parameters.
        WebServer.Instance.StartWebRequest("pvp/match", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// PvP 배틀 시작 요청
    /// </summary>
    public void PvPBattleStart()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The serial of each character in the scene's selected list is collected, in order, into
        // characterSrls; an empty selection sends an empty list.
        List<int> srls = new List<int>();
        foreach (CharacterManager.CharacterOwn characterOwn in m_pLobbyScene.m_pSelectCharacterList)
        {
            srls.Add(characterOwn.m_iId);
        }
        request.Add("characterSrls", srls);
        WebServer.Instance.StartWebRequest("pvp/battleStart", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// PvP 배틀 종료 요청
    /// </summary>
    public void PvPBattleEnd()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // characterPerSrl maps each battle unit's id, as a string, to its hp and rp.
        // Dictionary.Add throws ArgumentException if two units share an id.
        Dictionary<string, object> characters = new Dictionary<string, object>();
        foreach (CharacterManager.CharacterOwn characterOwn in PvPManager.GetInst().m_lBattleUnitList)
        {
            Dictionary<string, object> info = new Dictionary<string, object>();
            info.Add("hp", characterOwn.m_iHp);
            info.Add("rp", characterOwn.m_iRp);
            characters.Add(characterOwn.m_iId.ToString(), info);
        }

        // The report stores the inverse of PvPManager.m_isWin under isWin, while the request's own
        // isWin stores the flag unchanged. Keep the two values distinct when changing either.
        Dictionary<string, object> report = new Dictionary<string, object>();
        report.Add("randomSeed", PvPManager.GetInst().GetSeed());
        report.Add("isWin", !PvPManager.GetInst().m_isWin);
        report.Add("striker", PvPManager.GetInst().m_pMyStrikers);
        report.Add("strikerName", PlayerManager.GetInst().GetNickName());
        report.Add("enemy", PvPManager.GetInst().m_pEnemyData);
        request.Add("isWin", PvPManager.GetInst().m_isWin);
        // gateHp is the gate HP SceneTransManager holds when the request is built.
        request.Add("gateHp", SceneTransManager.GetInst().GetGateHp());
        request.Add("characterPerSrl", characters);
        request.Add("report", report);
        WebServer.Instance.StartWebRequest("pvp/battleEnd", request, true, WebServer.RequestData.Type.Play);
    }

    #endregion

    #region 미션 관련
    /// <summary>
    /// 미션 변경 요청
    /// </summary>
    public void MissionChange(int iCloseId, int iOpenId, bool isFree)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // closeId, openId and isFree are passed through unchanged; on success, goods refresh and
        // the mission panel reopens.
        request.Add("closeId", iCloseId);
        request.Add("openId", iOpenId);
        request.Add("isFree", isFree);
        WebServer.Instance.StartWebRequest("mission/change", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 미션 변경 성공
    /// </summary>
    public void MissionChangeComplete()
    {
        SoundManager.Instance.PlayShot("etc-sound0016");
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.OpenMissionPanel(true);
    }

    /// <summary>
    /// 미션 변경 실패
    /// </summary>
    public void MissionChangeFail(int failType)
    {
    }

    /// <summary>
    /// 미션 일괄 완료 요청
    /// </summary>
    public void MissionComplete(int completeId, int openId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The endpoint takes lists, but this method wraps exactly one completed id and one opened
        // id, so each call updates a single mission. MissionCompleteComplete reads only
        // completeIds[0].
        List<int> completeIds = new List<int>();
        List<int> openIds = new List<int>();
        completeIds.Add(completeId);
        openIds.Add(openId);
        request.Add("completeIds", completeIds);
        request.Add("openIds", openIds);
        WebServer.Instance.StartWebRequest("mission/updates", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 미션 일괄 완료 성공
    /// </summary>
    public void MissionCompleteComplete(Dictionary<string, object> request)
    {
        // Scans the mission grid children for the completed mission, to log its reward and play a
        // gold effect from its Reward child. The effect uses a fixed count of 10 icons. If no row
        // matches, only the alarms and the panel refresh run.
        LobbyScene_MissionPanel panel = m_pLobbyScene.m_pMissionPanel.GetComponent<LobbyScene_MissionPanel>();
        for (int i = 0; i < panel.m_pMissionGrid.transform.childCount; i++)
        {
            LobbyScene_MissionContent mission = panel.m_pMissionGrid.transform.GetChild(i).GetComponent<LobbyScene_MissionContent>();

            List<int> completeIds = (List<int>)request["completeIds"];
            if (mission.m_pMissionData.m_iId == completeIds[0])
            {
                AnalyticsManager.GetInst().RetentionGoldGet("MissionComplete", mission.m_pMissionData.m_iRewardRef);
                AnalyticsManager.GetInst().RetentionMissionComplete(mission.m_pMissionData.m_iId.ToString());
                m_pLobbyScene.GettingGoldEffect(mission.transform.Find("Reward").transform.position, 0f, 360f, 50f, 80f, 10);
                break;
            }
        }

        m_pLobbyScene.m_pLobbyAlarm.CompleteMissionCheck();
        m_pLobbyScene.m_pLobbyAlarm.NextMapUnlockCheck();
        m_pLobbyScene.OpenMissionPanel(true);
    }

    /// <summary>
    /// 미션 일괄 완료 실패
    /// </summary>
    public void MissionCompleteFail(int failType)
    {
    }

    #endregion

    #region 인벤토리 관련

    /// <summary>
    /// 인벤토리 레벨 업 요청
    /// </summary>
    public void InventoryLevelUp()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("lobby/upgradeInventory", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 인벤토리 레벨 업 성공
    /// </summary>
    public void InventoryLevelUpComlete()
    {
        // UpdatePanel(false) redraws the inventory panel in place after the level-up, then the
        // goods display refreshes.
        SoundManager.Instance.PlayShot("etc-sound0037");
        m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdatePanel(false);
        m_pLobbyScene.SetGoodsUI();
    }

    /// <summary>
    /// 인벤토리 레벨 업 실패
    /// </summary>
    public void InventoryLevelUpFail(int failType)
    {
        // Only fail type 1 opens a dialog, and it passes string.Empty as the text; every other
        // fail type is ignored.
        if (failType == 1)
        {
            m_pLobbyScene.OpenOkPanel(string.Empty, UI_Ok.State.Normal);
        }
    }

    #endregion


    #region 이벤트 관련

    /// <summary>
    /// 랜덤 이벤트 요청
    /// </summary>
    public void RandomEvent(int srl)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The serial comes from the caller, but RandomEventComplete finds the unit through
        // m_pSelectCharacter, so both have to refer to the same character.
        request.Add("characterSrl", srl);
        WebServer.Instance.StartWebRequest("lobby/rewardRandomEvent", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 랜덤 이벤트 요청 성공
    /// </summary>
    public void RandomEventComplete()
    {
        // RandomCreateGold runs before the unit search, so it happens even if the selected
        // character has no lobby unit.
        m_pLobbyScene.RandomCreateGold();

        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == m_pLobbyScene.m_pSelectCharacter.m_iId)
            {
                // m_iRandomEventGold is read from PlayerManager both for analytics and for the
                // floating text; for example, 150 shows "+150N".
                AnalyticsManager.GetInst().RetentionGoldGet("CitizenBonusEvent", PlayerManager.GetInst().m_iRandomEventGold);

                m_pLobbyScene.m_lCharacterUnitList[i].m_isRandomEvent = false;
                m_pLobbyScene.m_lCharacterUnitList[i].m_pRandomEventIcon.SetActive(false);
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();

                // Units in SlotEntry state also play a one-shot jump animation on track 0.
                if (m_pLobbyScene.m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].StartShotAnimation(0, "jump");
                }

                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.GetComponent<TextMesh>().text = "+" + PlayerManager.GetInst().m_iRandomEventGold + "N";
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.Init();
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor(new Color(1.0f, 0.92f, 0.0f));
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor(new Color(0.15f, 0.15f, 0.0f));
                // The floating text is reset to local (0, 1.1, 0) at scale 1.2. It rises to y 1.5
                // over 1.5 s, then text and outline alpha fade from 1 to 0 over 1 s with InSine
                // easing, and finally it hides itself: 2.5 s in all.
                Transform textTrans = m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.transform;
                textTrans.gameObject.SetActive(true);
                textTrans.localPosition = new Vector3(0.0f, 1.1f, 0.0f);
                textTrans.localScale = new Vector3(1.2f, 1.2f, 1.0f);

                Sequence seq = DOTween.Sequence();
                seq.Append(textTrans.DOLocalMoveY(1.5f, 1.5f));
                float alpha = 1;
                // The fade setter reads the unit through m_lCharacterUnitList[i]. The lambda
                // captures the loop variable i, which keeps the matched index because of the break
                // below.
                seq.Append(DOTween.To(() => alpha, x => { alpha = x; m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor(new Color(1.0f, 0.92f, 0.0f, alpha)); m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor(new Color(0.15f, 0.15f, 0.0f, alpha)); }, 0, 1.0f).SetEase(Ease.InSine));
                seq.AppendCallback(delegate ()
                {
                    textTrans.gameObject.SetActive(false);
                    seq.Kill();
                });
                seq.Play();
                break;
            }
        }
        // Same one-time gold limit warning as in the sell and production handlers, sharing the
        // GOLD_LIMITED flag.
        if (PlayerManager.GetInst().GetGold() >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")) && PlayerPrefs.GetInt("GOLD_LIMITED", 0) == 0)
        {
            PlayerPrefs.SetInt("GOLD_LIMITED", 1);
            m_pLobbyScene.m_pFeedBackPanel.OpenImgOkPanel(LanguageManager.GetInst().GetText("GOLD_LIMITED2"), LanguageManager.GetInst().GetText("GOLD_LIMITED_WARNING", GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")), "lobby_1_caution_7", UI_ImgOk.State.Normal);
        }
    }

    /// <summary>
    /// 랜덤 이벤트 요청 실패
    /// </summary>
    public void RandomEventFail(int failType)
    {
    }

    #endregion

    /// <summary>
    /// 게이트 복구 요청
    /// </summary>
    public void RepairGateReq()
    {
        // Gap is the gate's level HP minus its current HP, and needgold multiplies it by
        // GATE_REPAIR_PRICE_PER_HP. For example, 100 - 60 = 40 missing HP at 5 per HP gives 200.
        RoomManager.RoomLevelData roomLevelData = RoomManager.GetInst().GetRoomNowLevelData(m_pLobbyScene.m_pSelectRoom.m_pFloorData);
        int Gap = roomLevelData.m_iHp - SceneTransManager.GetInst().GetGateHp();
        int needgold = Gap * int.Parse(GlobalManager.GetInst().GetConstValue("GATE_REPAIR_PRICE_PER_HP"));
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("shelterFloor/repairGateHp", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 게이트 복구 성공
    /// </summary>
    public void RepairGateHpComplete()
    {
        m_pLobbyScene.SetGoodsUI();
        // The room panel reopens in Gate state before the selected room's gate display updates.
        m_pLobbyScene.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Gate);
        m_pLobbyScene.m_pSelectRoom.UpdateGateState();
    }

    #region 상점 관련

    /// <summary>
    /// 마켓 구매 요청
    /// </summary>
    /// <param name="marketId">마켓 아이디</param>
    /// <param name="marketType">마켓 타입</param>
    public void MarketBuy(int marketId, int marketType = 0)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // This overload sends no inAppPaidObj; the other overload adds it along with platformType
        // 1. MarketBuyComplete tells the two apart by whether inAppPaidObj is present.
        request.Add("id", marketId);
        request.Add("marketType", marketType);
        WebServer.Instance.StartWebRequest("lobby/buyMarketSale", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 마켓 구매 요청(인앱)
    /// </summary>
    public void MarketBuy(int marketId, string verify, int marketType = 0)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", marketId);
        // verify is sent unchanged as inAppPaidObj.
        request.Add("inAppPaidObj", verify);
        request.Add("marketType", marketType);
        request.Add("platformType", 1);
        WebServer.Instance.StartWebRequest("lobby/buyMarketSale", request, true, WebServer.RequestData.Type.Play);
    }


    /// <summary>
    /// 마켓 구매 성공
    /// </summary>
    public void MarketBuyComplete(Dictionary<string, object> request)
    {
        // The sale is looked up by the id sent. m_iBuyType 1 logs an in-app buy and 2 a cube buy;
        // other buy types log nothing.
        MarketManager.MarketSaleData marketSaleData = MarketManager.GetInst().GetMarketSaleData(int.Parse(request["id"].ToString()));
        // 인앱
        // 레티 Retention
        if (marketSaleData.m_iBuyType == 1)
        {
            AnalyticsManager.GetInst().RetentionMarketBuyInApp(marketSaleData.m_iId.ToString());

        }
        // 큐브
        else if (marketSaleData.m_iBuyType == 2)
        {
            AnalyticsManager.GetInst().RetentionMarketBuyCube(marketSaleData.m_iId.ToString());
        }

        // Only requests from the in-app overload contain inAppPaidObj, so only those confirm the
        // pending purchase, using the sale's in-app name.
        if (request.ContainsKey("inAppPaidObj"))
        {
            InAppManager.Instance.ConfirmPendingPurchase(marketSaleData.m_strInAppName);
        }

        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();

        // 지역해금 타입
        if (int.Parse(request["marketType"].ToString()) == 1)
        {
            // marketType 1 closes the map select and starter package panels if they are open.
            // Other market types close the market panel when that field is set.
            if (m_pLobbyScene.m_pMapSelectPanel.activeSelf == true)
            {
                m_pLobbyScene.CloseMapSelectPanel();
            }

            if (m_pLobbyScene.m_pFeedBackPanel.m_pStaterPackagePanel.activeSelf == true)
            {
                m_pLobbyScene.m_pFeedBackPanel.CloseStarerPackage();
            }
        }
        else if (m_pLobbyScene.m_pMarketPanel != null)
        {
            m_pLobbyScene.CloseMarketPanel();
        }

        // Box type mapping: reward type 4 gives Starter1 for ref id 1 and Starter2 otherwise. Type
        // 5 gives Normal for grade 1, Rare for grade 2 and Uniq for any other grade. Type 1 gives
        // Gold, 2 gives Ruby, anything else gives Default. For example, reward type 5 with grade 3
        // opens a Uniq box.
        LobbyScene_RewardResultPanel.BoxType eBoxType;
        if (marketSaleData.m_iRewardType == 4)
        {
            if (marketSaleData.m_iRewardRefId == 1)
            {
                eBoxType = LobbyScene_RewardResultPanel.BoxType.Starter1;
            }
            else
            {
                eBoxType = LobbyScene_RewardResultPanel.BoxType.Starter2;
            }
        }
        else if (marketSaleData.m_iRewardType == 5)
        {
            if (marketSaleData.m_iGrade == 1)
            {
                eBoxType = LobbyScene_RewardResultPanel.BoxType.Normal;
            }
            else if (marketSaleData.m_iGrade == 2)
            {
                eBoxType = LobbyScene_RewardResultPanel.BoxType.Rare;
            }
            else
            {
                eBoxType = LobbyScene_RewardResultPanel.BoxType.Uniq;
            }
        }
        else if (marketSaleData.m_iRewardType == 1)
        {
            eBoxType = LobbyScene_RewardResultPanel.BoxType.Gold;
        }
        else if (marketSaleData.m_iRewardType == 2)
        {
            eBoxType = LobbyScene_RewardResultPanel.BoxType.Ruby;
        }
        else
        {
            eBoxType = LobbyScene_RewardResultPanel.BoxType.Default;
        }

        // marketType 1 opens the result in StaterLeadPopUp state; any other market type uses
        // LobbyMarket.
        if (int.Parse(request["marketType"].ToString()) == 1)
        {
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.StaterLeadPopUp, eBoxType);
        }
        else
        {
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.LobbyMarket, eBoxType);
        }
    }

    /// <summary>
    /// 마켓 구매 실패
    /// </summary>
    public void MarketBuyFail(int failType, Dictionary<string, object> request)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("MARKET_BUY_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);

        // For fail type 2, the pending store purchase is still confirmed by the sale's in-app
        // name, after the error dialog opens. request["id"] must hold the sale id that was sent.
        if (failType == 2) // 상품 받기 실패
        {
            MarketManager.MarketSaleData marketSaleData = MarketManager.GetInst().GetMarketSaleData(int.Parse(request["id"].ToString()));
            // Pending으로 바뀐것 처리
            InAppManager.Instance.ConfirmPendingPurchase(marketSaleData.m_strInAppName);
        }
    }

    #endregion

    #region 시민 정보 팝업

    /// <summary>
    /// rp치료 요청
    /// </summary>
    public void RpCure(int id, int type)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // type is sent and read back in RpCureComplete to decide which panel refreshes.
        request.Add("srl", id);
        request.Add("type", type);
        WebServer.Instance.StartWebRequest("character/cureRp", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// rp치료 성공
    /// </summary>
    public void RpCureComplete(Dictionary<string, object> request)
    {
        // Type 1 reopens the citizen info panel in its current state. Type 2 refreshes only the
        // instantiated citizen list row whose character id matches srl. Other types refresh no
        // panel. The sound and goods refresh run for every type.
        int id = int.Parse(request["srl"].ToString());
        int type = int.Parse(request["type"].ToString());
        // 능력치 창에서 치료
        if (type == 1)
        {
            LobbyScene_CitizenInfoPanel panel = m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
            panel.OpenPanel(panel.GetPanelState());
        }
        // 시민 리스트에서 치료
        else if (type == 2)
        {
            LobbyScene_CitizenListPanel panel = m_pLobbyScene.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>();
            for (int i = 0; i < panel.m_pReuseGrid.transform.childCount; i++)
            {
                LobbyScene_CitizenListContent citizenListContent = panel.m_pReuseGrid.transform.GetChild(i).GetComponent<LobbyScene_CitizenListContent>();
                if (citizenListContent.GetCharacterOwn().m_iId == id)
                {
                    citizenListContent.UpdateData(citizenListContent.GetCellData());
                    break;
                }
            }
        }

        SoundManager.Instance.PlayShot("etc-sound0005");

        m_pLobbyScene.SetGoodsUI();
    }

    /// <summary>
    /// rp치료 실패
    /// </summary>
    public void RpCureFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("CURE_RP_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 설정 관련

    /// <summary>
    /// 드롭아웃 요청
    /// </summary>
    public void DropOut()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("user/dropout", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 드롭아웃 성공
    /// </summary>
    public void DropOutComplete()
    {
        // Google Play Games sign-out runs only when the social local user is authenticated. The
        // three stored login keys are then cleared to empty strings and the login scene loads.
        if (Social.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        }

        PlayerPrefs.SetString("LoginType", string.Empty);
        PlayerPrefs.SetString("GuestLoginID", string.Empty);
        PlayerPrefs.SetString("GoogleLoginID", string.Empty);

        AutoFade.LoadLevel("LoginScene");
    }

    /// <summary>
    /// 드롭아웃 실패
    /// </summary>
    public void DropOutFail(int failType)
    {
    }

    /// <summary>
    /// 튜토리얼 삭제 요청
    /// </summary>
    public void ClearTutorial(bool isSkip, bool isOnGoing)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // tutorialProcType is 1 for a skip and 2 for a finish. The matching first-tutorial
        // analytics event is logged before the request is sent.
        request.Add("tutorialProcType", isSkip ? 1 : 2);
        request.Add("isOnGoing", isOnGoing);

        if (isSkip)
        {
            // 레티 튜토리얼 스킵
            AnalyticsManager.GetInst().FirstTutorialSkip();
        }
        else
        {
            // 레티 튜토리얼 종료
            AnalyticsManager.GetInst().FirstTutorialComplete();
        }
        WebServer.Instance.StartWebRequest("user/updateTutorialProcType", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 튜토리얼 삭제 성공
    /// </summary>
    public void ClearTutorialComplete(bool isOnGoing)
    {
        // 튜토리얼 진행중인 경우(스킵). 로컬 세팅 필요한 시점에만 함수를 사용해야 함으로 ongoing 여부 확인.
        if (isOnGoing)
        {
            TutorialManager.Instance.SkipTutorial();
        }
        // 튜토리얼 첫진입 취소
        else
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("TUTORIAL_FIRST_CANCEL"), UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// 튜토리얼 삭제 실패
    /// </summary>
    public void ClearTutorialFail(int failType)
    {
    }

    /// <summary>
    /// 캐릭터 이름 변경 요청
    /// </summary>
    public void ChangeCharacterName(int srl, string name)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("srl", srl);
        // The name is sent unchanged under name, with the character serial as srl.
        request.Add("name", name);
        WebServer.Instance.StartWebRequest("character/updateName", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 캐릭터 이름 변경 성공
    /// </summary>
    public void ChangeCharacterNameComplete()
    {
        // The panel state is read after CloseChangeName, so the info panel reopens in whatever
        // state it holds at that moment.
        LobbyScene_CitizenInfoPanel panel = m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        panel.CloseChangeName();
        m_pLobbyScene.OpenCitizenInfoPanel(panel.GetPanelState());
    }

    /// <summary>
    /// 캐릭터 이름 변경 실패
    /// </summary>
    public void ChangeCharacterNameFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("CHANGE_NAME_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 욕망 초기화 요청
    /// </summary>
    public void DesireClear(int srl)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionRubySpend("ClearDesire");

        // The ruby spend above is logged before sending, whether or not the reset then succeeds.
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("srl", srl);
        WebServer.Instance.StartWebRequest("character/desireReset", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 욕망 초기화 성공
    /// </summary>
    public void DesireClearComplete()
    {
        // Goods and creation timers refresh, then the info panel reopens in its current state.
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.CreateTimeCheck();

        m_pLobbyScene.OpenCitizenInfoPanel(m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
    }

    /// <summary>
    /// 욕망 초기화 실패
    /// </summary>
    public void DesireClearFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("CHANGE_NAME_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 프로모션 관련

    /// <summary>
    /// 유저코드 확인
    /// </summary>
    public void PromoWithChemi(string code)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The code is sent as typed, under userCode.
        request.Add("userCode", code);
        WebServer.Instance.StartWebRequest("event/promoUwOpenWithChemi", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 유저코드 확인 성공
    /// </summary>
    public void PromoWithChemiComplete()
    {
        m_pLobbyScene.ClosePromoCodeInputPanel();
        m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("CHEMI_PROMO_COMPLETE"), UI_Ok.State.Normal);
    }

    /// <summary>
    /// 유저코드 확인 실패
    /// </summary>
    public void PromoWithChemiFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("PROMO_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 계정 연동

    /// <summary>
    /// 게스트계정 연동 요청
    /// </summary>
    public void GetUser(int channelType, string channelId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The channel is sent as a two-element list [channelType, channelId], for example [1,
        // "abc"]. UpdateChannel builds the same shape for its own endpoint.
        List<object> channel = new List<object>();
        channel.Add(channelType);
        channel.Add(channelId);
        request.Add("channel", channel);
        WebServer.Instance.StartWebRequest("user/getNameByChannel", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 게스트계정 연동 성공
    /// </summary>
    public void GetUserComplete()
    {
        // On success, the confirm dialog uses MAPPING_ALLREADY with PlayerManager's
        // m_strTempNickName, in GoogleMapping state.
        m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MAPPING_ALLREADY", PlayerManager.GetInst().m_strTempNickName), UI_OkCancel.State.GoogleMapping, false, null);
    }

    /// <summary>
    /// 게스트계정 연동 실패
    /// </summary>
    public void GetUserFail(int failType)
    {
        // Fail type 1 opens the MAPPING_START confirm in the same GoogleMapping state; other fail
        // types show nothing.
        if (failType == 1)
        {
            m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MAPPING_START"), UI_OkCancel.State.GoogleMapping, false, null);

        }
    }

    /// <summary>
    /// 계정 연동 요청
    /// </summary>
    public void UpdateChannel(int channelType, string channelId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> channel = new List<object>();
        channel.Add(channelType);
        channel.Add(channelId);
        request.Add("channel", channel);
        WebServer.Instance.StartWebRequest("user/updateChannel", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 계정 연동 성공
    /// </summary>
    public void UpdateChannelComplete()
    {
        // The success message opens first, then the settings panel is opened as well.
        m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_SUCCESS"), UI_Ok.State.Normal);
        m_pLobbyScene.OpenSettingPanel();
    }

    /// <summary>
    /// 계정 연동 실패
    /// </summary>
    public void UpdateChannelFail(int failType)
    {
    }

    #endregion


    /// <summary>
    /// 경험치 업데이트 요청
    /// </summary>
    public void UpdateExp(int srl)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The serial is sent as characterSrl and read back in UpdateExpComplete to find the unit.
        request.Add("characterSrl", srl);
        WebServer.Instance.StartWebRequest("shelterFloor/procExpUp", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 경험치 업데이트 성공
    /// </summary>
    public void UpdateExpComplete(Dictionary<string, object> request)
    {
        // Only the unit whose character id equals the sent serial is updated. If none matches,
        // nothing happens, including the timer check.
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();

                if (m_pLobbyScene.m_lCharacterUnitList[i].GetUnitState() == LobbyScene_CharacterUnit.CharacterMoveState.SlotEntry)
                {
                    m_pLobbyScene.m_lCharacterUnitList[i].StartShotAnimation(0, "jump");
                }

                // The level comes from the character's exp via CharacterManager; it is logged and
                // shown as "Lv." plus the number, for example "Lv.7". The floating text then uses
                // the same rise-and-fade sequence as RandomEventComplete.
                int level = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.GetExp());
                AnalyticsManager.GetInst().RetentionCitizenLevelUp("ShelterEntry", level);

                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.GetComponent<TextMesh>().text = "Lv." + level;
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.Init();
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor(new Color(1.0f, 0.92f, 0.0f));
                m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor(new Color(0.15f, 0.15f, 0.0f));
                Transform textTrans = m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.transform;
                textTrans.gameObject.SetActive(true);
                textTrans.localPosition = new Vector3(0.0f, 1.1f, 0.0f);
                textTrans.localScale = new Vector3(1.2f, 1.2f, 1.0f);

                Sequence seq = DOTween.Sequence();
                seq.Append(textTrans.DOLocalMoveY(1.5f, 1.5f));
                float alpha = 1;
                seq.Append(DOTween.To(() => alpha, x => { alpha = x; m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetTextColor(new Color(1.0f, 0.92f, 0.0f, alpha)); m_pLobbyScene.m_lCharacterUnitList[i].m_pTextMesh.SetOutLineColor(new Color(0.15f, 0.15f, 0.0f, alpha)); }, 0, 1.0f).SetEase(Ease.InSine));
                seq.AppendCallback(delegate ()
                {
                    textTrans.gameObject.SetActive(false);
                    seq.Kill();
                });
                seq.Play();
                m_pLobbyScene.CreateTimeCheck();
                break;
            }
        }
    }

    /// <summary>
    /// 경험치 업데이트 실패
    /// </summary>
    public void UpdateExpFail(int failType)
    {
        string strResultMessage = LanguageManager.GetInst().GetText("PROC_EXP_UP_ERROR_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 로비 광고 갱신하기
    /// </summary>
    public void LobbyRandomAdReNew()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The refresh request sends no parameters; on success, MakeLobbyRandomAdBox builds a new
        // lobby random ad box.
        WebServer.Instance.StartWebRequest("lobby/refreshRandomAdTs", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 로비 광고 갱신하기 성공
    /// </summary>
    public void LobbyRandomAdReNewComplete()
    {
        m_pLobbyScene.MakeLobbyRandomAdBox();
    }

    /// <summary>
    /// 로비 광고 갱신하기 실패
    /// </summary>
    public void LobbyRandomAdReNewFail(int failType)
    {
        string strResultMessage = "lobby/refreshRandomAdTs\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #region 습격 관련

    /// <summary>
    /// 점령지 일괄 rp 치료 요청
    /// </summary>
    public void AllCitizenRpCure(int type)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("type", type);
        WebServer.Instance.StartWebRequest("character/cureAllRp", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 점령지 일괄 rp 치료 성공
    /// </summary>
    public void AllCitizenRpCureComplete(Dictionary<string, object> request)
    {
        // Only type 2 refreshes the occupation panel's group info and citizen list; goods refresh
        // for every type.
        int type = int.Parse(request["type"].ToString());
        // 시민 리스트에서 진행중 (어쩔수 없이 분리해야함)
        if (type == 2)
        {
            // 일괄 치료
            m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().UpdateMyGroupInfo();
            m_pLobbyScene.m_pOccupationCitizenListPanel.GetComponent<LobbyScene_OccuaptionCitizenPanel>().UpdateCitizenList();
        }
        m_pLobbyScene.SetGoodsUI();
    }

    /// <summary>
    /// 점령지 일괄 rp 치료 실패
    /// </summary>
    public void AllCitizenRpCureFail(int failType)
    {
        string strResultMessage = "character/cureAllRp\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 습격 시작 요청
    /// </summary>
    public void InvasionStart(int id)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", id);
        WebServer.Instance.StartWebRequest("occupation/captureStart", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 습격 시작 요청 성공
    /// </summary>
    public void InvasionStartComplete(Dictionary<string, object> request)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionOccupationStart(request["id"].ToString());
        // The occupation id from the request is logged before the InvasionScene load starts.
        AutoFade.LoadLevel("InvasionScene");
    }

    /// <summary>
    /// 습격 시작 요청 실패
    /// </summary>
    public void InvasionStartFail(int failType)
    {
        string strResultMessage = "occupation/captureStart\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 레벨업 관련
    /// <summary>
    /// 골드로 레벨업 요청
    /// </summary>
    public void GoldLevelUp(int srl, int failCount)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // failCount is passed through unchanged. The complete handler branches on
        // PlayerManager.m_iLevelUpFailCount, not on this value.
        request.Add("characterSrl", srl);
        request.Add("failCount", failCount);
        WebServer.Instance.StartWebRequest("character/lvUpByGold", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 골드로 레벨업 성공
    /// </summary>
    public void GoldLevelUpComplete(Dictionary<string, object> request)
    {
        // A PlayerManager fail count of 0 is treated as a level-up: the new level is logged and
        // UpdateLevelUpInfoCount gets true. Any other count passes false and logs nothing. The
        // matching unit updates its state either way, and the info panel reopens in its current
        // state.
        int srl = int.Parse(request["characterSrl"].ToString());
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == srl)
            {
                m_pLobbyScene.m_lCharacterUnitList[i].UpdateState();

                if (PlayerManager.GetInst().m_iLevelUpFailCount == 0)
                {
                    int level = CharacterManager.GetInst().GetCitizenLevelByExp(m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.GetExp());
                    AnalyticsManager.GetInst().RetentionCitizenLevelUp("GoldLevelUp", level);
                }

                break;
            }
        }
        m_pLobbyScene.OpenCitizenInfoPanel(m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().GetPanelState());
        m_pLobbyScene.SetGoodsUI();

        if (PlayerManager.GetInst().m_iLevelUpFailCount == 0)
        {
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().UpdateLevelUpInfoCount(true);
        }
        else
        {
            m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().UpdateLevelUpInfoCount(false);
        }
    }

    /// <summary>
    /// 골드로 레벨업 실패
    /// </summary>
    public void GoldLevelUpFail(int failType)
    {
        string strResultMessage = "character/lvUpByGold\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 랭킹
    /// <summary>
    /// 이번주 랭킹 정보
    /// </summary>
    public void GetPvPRank()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("pvp/getWeeklyRank", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 이번주 랭킹 정보 성공
    /// </summary>
    public void GetPvPRankComplete()
    {
        // With previous season rank data present, the PvP panel closes and the reward panel opens;
        // without it, the PvP panel opens.
        if (PvPManager.GetInst().m_pPrevSeasonRankData != null)
        {
            m_pLobbyScene.m_pLobbyPvP.ClosePvPPanel();
            m_pLobbyScene.m_pLobbyPvP.OpenPvPRewardPanel();
        }
        else
        {
            m_pLobbyScene.m_pLobbyPvP.OpenPvPPanel();
        }
    }

    /// <summary>
    /// 이번주 랭킹 정보 실패
    /// </summary>
    public void GetPvPRankFail(int failType)
    {
        string strResultMessage = "pvp/getWeeklyRank\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 매핑 관련
    /// <summary>
    /// 매핑 등록 요청
    /// </summary>
    public void MappingRegist(string id, string pw)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // id and pw are sent as given; MappingGet and MappingLogin send the same two keys to their
        // own endpoints.
        request.Add("id", id);
        request.Add("pw", pw);
        WebServer.Instance.StartWebRequest("user/setIdPw", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 매핑 등록 성공
    /// </summary>
    public void MappingRegistComplete()
    {
        m_pLobbyScene.CloseMappingRegistPanel();
        m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("MAPPING_REGIST_SUCCESS"), UI_Ok.State.Normal);
    }

    /// <summary>
    /// 매핑 등록 실패
    /// </summary>
    public void MappingRegistFail(int failType)
    {
        // The message joins the endpoint path with the localized USER_MAPPING_SET_ID_PW_ text for
        // the fail code.
        string strResultMessage = "user/setIdPw\n" + LanguageManager.GetInst().GetText("USER_MAPPING_SET_ID_PW_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 매핑 프로필 가져오기 요청
    /// </summary>
    public void MappingGet(string id, string pw)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", id);
        request.Add("pw", pw);
        WebServer.Instance.StartWebRequest("user/findAccount", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 매핑 프로필 가져오기 성공
    /// </summary>
    public void MappingGetComplete(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // The id and pw from the request are repacked into a JsonObjectCollection and handed to
        // the confirm dialog in MappingLogin state. The dialog text uses the nickName field of the
        // response data.
        JsonObjectCollection objectCollection = new JsonObjectCollection();
        objectCollection.Add(new JsonStringValue("id", request["id"].ToString()));
        objectCollection.Add(new JsonStringValue("pw", request["pw"].ToString()));
        m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("MAPPING_GET_SUCCESS", data["nickName"].GetValue().ToString()), UI_OkCancel.State.MappingLogin, false, objectCollection);
    }

    /// <summary>
    /// 매핑 프로필 가져오기 실패
    /// </summary>
    public void MappingGetFail(int failType)
    {
        string strResultMessage = "user/findAccount\n" + LanguageManager.GetInst().GetText("USER_MAPPING_GET_ACCOUNT_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 매핑 프로필 로그인 요청
    /// </summary>
    public void MappingLogin(string id, string pw)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", id);
        request.Add("pw", pw);
        WebServer.Instance.StartWebRequest("user/changeAccount", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 매핑 프로필 로그인 성공
    /// </summary>
    public void MappingLoginComplete()
    {
        // A successful account change reloads the login scene.
        AutoFade.LoadLevel("LoginScene");
    }

    /// <summary>
    /// 매핑 프로필 로그인 실패
    /// </summary>
    public void MappingLoginFail(int failType)
    {
        string strResultMessage = "user/changeAccount\n" + LanguageManager.GetInst().GetText("USER_MAPPING_CHANGE_ACCOUNT_" + failType);
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 광고 보상 준비 회수
    /// <summary>
    /// 광고 보상으로 남은 준비 회수 증가 요청
    /// </summary>
    public void AdRewardPrepareBuff(int id)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("id", id);
        WebServer.Instance.StartWebRequest("lobby/rewardAdPick", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 광고 보상으로 남은 준비 회수 증가 성공
    /// </summary>
    public void AdRewardPrepareBuffComplete()
    {
        LobbyScene_CitizenInfoPanel panel = m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>();
        // Every prepare buff entry under the explore back's Grid child refreshes its count;
        // Find("Grid") is repeated on each iteration.
        for (int i = 0; i < panel.m_pExploreBack.transform.Find("Grid").childCount; i++)
        {
            panel.m_pExploreBack.transform.Find("Grid").GetChild(i).GetComponent<LobbyScene_PrepareBuffContent>().CountUpdate();
        }
    }

    /// <summary>
    /// 광고 보상으로 남은 준비 회수 증가 실패
    /// </summary>
    public void AdRewardPrepareBuffFail(int failType)
    {
        string strResultMessage = "lobby/rewardAdPick\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 추방 포인트
    /// <summary>
    /// 추방 포인트 뽑기 요청
    /// </summary>
    public void BanishPointGacha()
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        WebServer.Instance.StartWebRequest("lobby/rewardBanish", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 추방 포인트 뽑기 성공
    /// </summary>
    public void BanishPointGachaComplete()
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionBanishPointGacha();

        // Goods and both waiting alarms refresh, and the banish panel closes through
        // OnlyClosePanel before the BanishPointGacha result opens.
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pLobbyAlarm.WaitMutationCheck();
        m_pLobbyScene.m_pLobbyAlarm.WaitCitizenCheck();
        m_pLobbyScene.m_pBanishPointPanel.GetComponent<LobbyScene_BanishPointPanel>().OnlyClosePanel();
        m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.BanishPointGacha, LobbyScene_RewardResultPanel.BoxType.Default);
    }

    /// <summary>
    /// 추방 포인트 뽑기 실패
    /// </summary>
    public void BanishPointGachaFail(int failType)
    {
        string strResultMessage = "lobby/rewardBanish\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 자동 탐험 시스템
    /// <summary>
    /// 자동 탐험 시작 요청
    /// </summary>
    public void AutoExploreStart(int characterSrl, int themaId, int type)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionAutoExploreStart(themaId.ToString());

        // The start is logged before sending. type is read back in AutoExploreStartComplete to
        // choose the panel state.
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        request.Add("type", type);
        WebServer.Instance.StartWebRequest("autoExplore/start", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동 탐험 시작 리턴
    /// </summary>
    public void AutoExploreStartComplete(Dictionary<string, object> request)
    {
        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel>().OnlyClosePanel();
        m_pLobbyScene.m_pLobbyAlarm.AutoExploreCheck();
        // Type 1 opens the auto explore panel in Explore state; any other type opens it in List
        // state. Both use the theme id that was sent.
        if (int.Parse(request["type"].ToString()) == 1)
        {
            m_pLobbyScene.OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState.Explore, int.Parse(request["themaId"].ToString()));
        }
        else
        {
            m_pLobbyScene.OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState.List, int.Parse(request["themaId"].ToString()));
        }

        int characterSrl = int.Parse(request["characterSrl"].ToString());
        // The character leaving for auto explore loses its lobby unit. It is first cleared from
        // the elevator, as the rider or from the wait list, then the unit is destroyed and removed
        // from the scene list.
        for (int i = 0; i < m_pLobbyScene.m_lCharacterUnitList.Count; i++)
        {
            if (m_pLobbyScene.m_lCharacterUnitList[i].m_pCharacterOwn.m_iId == characterSrl)
            {
                LobbyScene_CharacterUnit characterUnit = m_pLobbyScene.m_lCharacterUnitList[i];
                // 엘리베이터 탑승 유닛 처리
                if (m_pLobbyScene.m_pLobbyElevator.m_pElevatorInCitizen != null && characterUnit.m_pCharacterOwn.m_iId == m_pLobbyScene.m_pLobbyElevator.m_pElevatorInCitizen.m_pCharacterOwn.m_iId)
                {
                    // If the unit was riding while the elevator moved, the elevator timer and
                    // moving flag are reset and it checks its next move.
                    m_pLobbyScene.m_pLobbyElevator.m_pElevatorInCitizen = null;
                    if (m_pLobbyScene.m_pLobbyElevator.m_isElevatorMoving == true)
                    {
                        m_pLobbyScene.m_pLobbyElevator.m_fElevatorTimer = 0.0f;
                        m_pLobbyScene.m_pLobbyElevator.m_isElevatorMoving = false;
                        m_pLobbyScene.m_pLobbyElevator.ElevatorLeaveNextMoveCheck();
                    }
                }
                //엘리베이터 대기 유닛 처리
                for (int j = 0; j < m_pLobbyScene.m_pLobbyElevator.m_lElevatorWaitCitizenList.Count; j++)
                {
                    if (characterUnit.m_pCharacterOwn.m_iId == m_pLobbyScene.m_pLobbyElevator.m_lElevatorWaitCitizenList[j].m_pCharacterOwn.m_iId)
                    {
                        m_pLobbyScene.m_pLobbyElevator.m_lElevatorWaitCitizenList.RemoveAt(j);
                        m_pLobbyScene.m_pLobbyElevator.ElevatorLeaveNextMoveCheck();
                        break;
                    }
                }
                // Destroy takes effect at the end of the frame, unlike the DestroyImmediate in
                // ChangeMutationComplete; the list entry is removed at once.
                Destroy(characterUnit.gameObject);
                m_pLobbyScene.m_lCharacterUnitList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// 자동 탐험 시작 실패
    /// </summary>
    public void AutoExploreStartFail(int failType)
    {
        string strResultMessage = "autoExplore/start\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동 탐험 갱신 요청
    /// </summary>
    public void AutoExploreUpdate(List<MapManager.AutoExploreInfo> autoExplores, int type)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // Each entry becomes a dictionary with characterSrl and themaId; the complete handler
        // casts these back to Dictionary<string, object>.
        List<object> autoExploreDatas = new List<object>();

        for (int i = 0; i < autoExplores.Count; i++)
        {
            Dictionary<string, object> autoExploreData = new Dictionary<string, object>();
            autoExploreData.Add("characterSrl", autoExplores[i].m_iCharacterSrl);
            autoExploreData.Add("themaId", autoExplores[i].m_iThemaId);
            autoExploreDatas.Add(autoExploreData);
        }

        request.Add("autoExploreDatas", autoExploreDatas);
        request.Add("type", type);
        WebServer.Instance.StartWebRequest("autoExplore/check", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동 탐험 갱신 성공
    /// </summary>
    public void AutoExploreUpdateComplete(JsonObjectCollection data, Dictionary<string, object> request)
    {
        // Types 1 and 2 use only the first entry's theme, because the loop breaks after one pass;
        // an empty list opens nothing. Type 1 closes map select and opens Explore, type 2 closes
        // the auto explore list and opens List, 3 unlocks the per-second update and refreshes
        // characters, 4 opens map select, 5 opens the auto explore list. Other types do nothing.
        int type = int.Parse(request["type"].ToString());
        if (type == 1)
        {
            List<object> autoExploreDatas = (List<object>)request["autoExploreDatas"];
            for (int i = 0; i < autoExploreDatas.Count; i++)
            {
                Dictionary<string, object> autoExploreData = (Dictionary<string, object>)autoExploreDatas[i];
                int themaId = int.Parse(autoExploreData["themaId"].ToString());
                m_pLobbyScene.CloseMapSelectPanel();
                m_pLobbyScene.OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState.Explore, themaId);
                break;
            }
        }
        else if (type == 2)
        {
            List<object> autoExploreDatas = (List<object>)request["autoExploreDatas"];
            for (int i = 0; i < autoExploreDatas.Count; i++)
            {
                Dictionary<string, object> autoExploreData = (Dictionary<string, object>)autoExploreDatas[i];
                int themaId = int.Parse(autoExploreData["themaId"].ToString());
                m_pLobbyScene.CloseAutoExploreListPanel();
                m_pLobbyScene.OpenAutoExplorePanel(LobbyScene_AutoExploreInfoPanel.PanelState.List, themaId);
                break;
            }
        }
        else if (type == 3)
        {
            LobbyScene_AutoExploreInfoPanel autoExploreInfoPanel = m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>();
            autoExploreInfoPanel.SetSecondUpdateLock(false);
            autoExploreInfoPanel.CharacterStateUpdate();
        }
        else if (type == 4)
        {
            m_pLobbyScene.OpenMapSelectPanel();
        }
        else if (type == 5)
        {
            m_pLobbyScene.OpenAutoExploreListPanel();
        }
    }

    /// <summary>
    /// 자동 탐험 갱신 실패
    /// </summary>
    public void AutoExploreUpdateFail(int failType)
    {
        string strResultMessage = "autoExplore/check\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 국가 코드 설정
    /// </summary>
    public void SetNationCode(int nationCode)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The nation code is sent under countryCode.
        request.Add("countryCode", nationCode);
        WebServer.Instance.StartWebRequest("user/updateCountryCode", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 국가 코드 설정 성공
    /// </summary>
    public void SetNationCodeComplete()
    {
        m_pLobbyScene.m_pNationSelectPanel.GetComponent<LobbyScene_FlagSelectPanel>().NowFlagSet();
    }

    /// <summary>
    /// 국가 코드 설정 실패
    /// </summary>
    public void SetNationCodeFail(int failType)
    {
        string strResultMessage = "user/updateCountryCode\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동탐험 귀환 요청
    /// </summary>
    public void AutoExploreReturnStart(int characterSrl, int themaId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/return", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동탐험 귀환 성공
    /// </summary>
    public void AutoExploreReturnStartComplete()
    {
        // SetSecondUpdateLock(false) is called before CharacterStateUpdate; the reExplore and
        // resurrection handlers use the same pair in the same order.
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().SetSecondUpdateLock(false);
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().CharacterStateUpdate();
    }

    /// <summary>
    /// 자동탐험 귀환 실패
    /// </summary>
    public void AutoExploreReturnStartFail(int failType)
    {
        string strResultMessage = "autoExplore/return\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동탐험 다시 선택한 레벨 탐험 요청
    /// </summary>
    public void AutoExploreReExplore(int characterSrl, int themaId)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionAutoExploreReStart(themaId.ToString());
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/reExplore", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동탐험 다시 선택한 레벨 탐험 성공
    /// </summary>
    public void AutoExploreReExploreComplete()
    {
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().SetSecondUpdateLock(false);
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().CharacterStateUpdate();
    }

    /// <summary>
    /// 자동탐험 다시 선택한 레벨 탐험 실패
    /// </summary>
    public void AutoExploreReExploreFail(int failType)
    {
        string strResultMessage = "autoExplore/reExplore\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동탐험 성공 후 귀환 요청
    /// </summary>
    public void AutoExploreReturnEnd(int characterSrl, int themaId)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionAutoExploreEnd(themaId.ToString());
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/end", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동탐험 성공 후 귀환 성공
    /// </summary>
    public void AutoExploreReturnEndComplete(Dictionary<string, object> request)
    {
        // The returning character is looked up in PlayerManager's full character list by the sent
        // serial. It gets a new lobby unit in its start state and is appended to the explore wait
        // list. If no character matches, no unit is created.
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                GameObject objCharacter = Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().Init(PlayerManager.GetInst().m_lCharacterList[i], m_pLobbyScene);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
                m_pLobbyScene.m_lCharacterUnitList.Add(objCharacter.GetComponent<LobbyScene_CharacterUnit>());
                // 몇개를 인터럽트할지 모름으로 db를 다시 갱신해주지 않음
                PlayerManager.GetInst().m_lExploreWaitList.Add(PlayerManager.GetInst().m_lCharacterList[i]);

                break;
            }
        }

        // 자동 탐험 창이 열린 상태라면
        if (m_pLobbyScene.m_pAutoExplorePanel.activeSelf)
        {
            // The black background and the auto explore panel are hidden only if the panel is
            // open; m_isAutoExploreReturnEndCheck is set either way.
            m_pLobbyScene.m_pBlackBG.SetActive(false);
            m_pLobbyScene.m_pAutoExplorePanel.SetActive(false);
        }

        // 로비 씬 나갈 때 refresh 처리
        m_pLobbyScene.m_isAutoExploreReturnEndCheck = true;

        m_pLobbyScene.m_pLobbyAlarm.AutoExploreCheck();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /// <summary>
    /// 자동탐험 성공 후 귀환 실패
    /// </summary>
    public void AutoExploreReturnEndFail(int failType)
    {
        string strResultMessage = "autoExplore/end\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// Requests the fast return of an auto explore; a ruby spend is logged before the request is
    /// sent with the character serial and theme id.
    /// </summary>
    public void AutoExploreFastReturnEnd(int characterSrl, int themaId)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionRubySpend("AutoExploreFastReturn");

        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/fastReturn", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// Rebuilds the returning unit the same way AutoExploreReturnEndComplete does. Then goods
    /// refresh, and the auto explore panel and black background are hidden without checking whether
    /// the panel is open.
    /// </summary>
    public void AutoExploreFastReturnEndComplete(Dictionary<string, object> request)
    {
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                GameObject objCharacter = Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().Init(PlayerManager.GetInst().m_lCharacterList[i], m_pLobbyScene);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
                m_pLobbyScene.m_lCharacterUnitList.Add(objCharacter.GetComponent<LobbyScene_CharacterUnit>());
                // 몇개를 인터럽트할지 모름으로 db를 다시 갱신해주지 않음
                PlayerManager.GetInst().m_lExploreWaitList.Add(PlayerManager.GetInst().m_lCharacterList[i]);

                break;
            }
        }

        m_pLobbyScene.SetGoodsUI();
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pLobbyScene.m_pAutoExplorePanel.SetActive(false);

        m_pLobbyScene.m_pLobbyAlarm.AutoExploreCheck();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /// <summary>
    /// Shows the endpoint path and the raw fail code, like the other auto explore Fail handlers.
    /// </summary>
    public void AutoExploreFastReturnEndFail(int failType)
    {
        string strResultMessage = "autoExplore/fastReturn\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동탐험 재시작 부활 요청
    /// </summary>
    public void AutoExploreRevival(int characterSrl, int themaId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/resurrection", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동탐험 재시작 부활 성공
    /// </summary>
    public void AutoExploreRevivalComplete()
    {
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().SetSecondUpdateLock(false);
        m_pLobbyScene.m_pAutoExplorePanel.GetComponent<LobbyScene_AutoExploreInfoPanel>().CharacterStateUpdate();
    }

    /// <summary>
    /// 자동탐험 재시작 부활 실패
    /// </summary>
    public void AutoExploreRevivalFail(int failType)
    {
        string strResultMessage = "autoExplore/resurrection\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    /// <summary>
    /// 자동탐험 포기 요청
    /// </summary>
    public void AutoExploreGiveUp(int characterSrl, int themaId)
    {
        // 레티 Retention
        AnalyticsManager.GetInst().RetentionAutoExploreGiveUp(themaId.ToString());
        Dictionary<string, object> request = new Dictionary<string, object>();
        request.Add("characterSrl", characterSrl);
        request.Add("themaId", themaId);
        WebServer.Instance.StartWebRequest("autoExplore/giveup", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 자동탐험 포기 성공
    /// </summary>
    public void AutoExploreGiveUpComplete(Dictionary<string, object> request)
    {
        // Same unit rebuild and explore wait list addition as the return handlers. Goods are not
        // refreshed here, and the panel is hidden unconditionally.
        for (int i = 0; i < PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
            if (PlayerManager.GetInst().m_lCharacterList[i].m_iId == int.Parse(request["characterSrl"].ToString()))
            {
                GameObject objCharacter = Instantiate(m_pLobbyScene.m_pCharacterUnitRes);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().Init(PlayerManager.GetInst().m_lCharacterList[i], m_pLobbyScene);
                objCharacter.GetComponent<LobbyScene_CharacterUnit>().SetStartState();
                m_pLobbyScene.m_lCharacterUnitList.Add(objCharacter.GetComponent<LobbyScene_CharacterUnit>());
                PlayerManager.GetInst().m_lExploreWaitList.Add(PlayerManager.GetInst().m_lCharacterList[i]);

                break;
            }
        }

        m_pLobbyScene.m_pBlackBG.SetActive(false);
        m_pLobbyScene.m_pAutoExplorePanel.SetActive(false);

        m_pLobbyScene.m_pLobbyAlarm.AutoExploreCheck();
        m_pLobbyScene.m_pLobbyAlarm.ExploreWaitCharacterCheck();
    }

    /// <summary>
    /// 자동탐험 포기 실패
    /// </summary>
    public void AutoExploreGiveUpFail(int failType)
    {
        string strResultMessage = "autoExplore/giveup\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }

    #endregion

    #region 도전 보상
    /// <summary>
    /// 도전 보상 요청
    /// </summary>
    public void ChallengeRewardGet(int themaId, int rewardId)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The reward id is sent under challengeReward, together with the theme id.
        request.Add("themaId", themaId);
        request.Add("challengeReward", rewardId);
        WebServer.Instance.StartWebRequest("lobby/rewardChallenge", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 도전 보상 성공
    /// </summary>
    public void ChallengeRewardGetComplete()
    {
        m_pLobbyScene.CloseMapSelectPanel();
        m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.ChallengeReward, LobbyScene_RewardResultPanel.BoxType.Default);
    }

    /// <summary>
    /// 도전 보상 실패
    /// </summary>
    public void ChallengeRewardGetFail(int failType)
    {
        string strResultMessage = "lobby/rewardChallenge\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }
    #endregion

    #region 재결제
    /// <summary>
    /// 재결제 처리 요청
    /// </summary>
    public void RemainInAppProductGet()
    {
        // One product entry per purchase held in InAppManager.m_lBuyProductData: the market sale
        // id found from the store product id, the paid object, and platformType 1. An empty
        // purchase list still sends an empty products list.
        Dictionary<string, object> request = new Dictionary<string, object>();
        List<object> products = new List<object>();
        for (int i = 0; i < InAppManager.Instance.m_lBuyProductData.Count; i++)
        {
            Dictionary<string, object> product = new Dictionary<string, object>();
            product.Add("id", MarketManager.GetInst().GetMarketSaleData(InAppManager.Instance.m_lBuyProductData[i].m_strProductId).m_iId);
            product.Add("inAppPaidObj", InAppManager.Instance.m_lBuyProductData[i].m_strInAppPaidObj);
            product.Add("platformType", 1);
            products.Add(product);
        }
        request.Add("products", products);
        WebServer.Instance.StartWebRequest("lobby/rePayment", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 재결제 처리 요청 성공
    /// </summary>
    public void RemainInAppProductGetComplete(Dictionary<string, object> request)
    {
        // Each product sent is confirmed with the store by its sale's in-app name. The notice then
        // opens, and LobbySceneStepCheck runs after it.
        List<object> datas = (List<object>)request["products"];
        for (int i = 0; i < datas.Count; i++)
        {
            Dictionary<string, object> product = (Dictionary<string, object>)datas[i];
            InAppManager.Instance.ConfirmPendingPurchase(MarketManager.GetInst().GetMarketSaleData(int.Parse(product["id"].ToString())).m_strInAppName);
        }

        m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("INAPP_FAIL_ITEM_STORAGE_GET"), UI_Ok.State.Normal);
        m_pLobbyScene.LobbySceneStepCheck();
    }

    /// <summary>
    /// 재결제 처리 요청 실패
    /// </summary>
    public void RemainInAppProductGetFail(int failType)
    {
        string strResultMessage = "lobby/rePayment\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }
    #endregion

    #region 가이드
    /// <summary>
    /// 가이드 미션 보상 요청
    /// </summary>
    public void GetGuideMissionReward(int id)
    {
        Dictionary<string, object> request = new Dictionary<string, object>();
        // The guide id is sent as tutorialDepth and read back to find the guide step data.
        request.Add("tutorialDepth", id);
        WebServer.Instance.StartWebRequest("lobby/rewardTutorial", request, true, WebServer.RequestData.Type.Play);
    }

    /// <summary>
    /// 가이드 미션 보상 성공
    /// </summary>
    public void GetGuideMissionRewardComplete(Dictionary<string, object> request)
    {
        m_pLobbyScene.CloseMissionPanel();
        GuideManager.GuideStepData guide = GuideManager.GetInst().GetGuideStepData(int.Parse(request["tutorialDepth"].ToString()));

        // The mission panel is already closed before these checks, so a reward type other than 1
        // or 2 closes it without opening a result.
        if (guide.m_iRewardType == 1)
        {
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.GuideMissionReward, LobbyScene_RewardResultPanel.BoxType.Gold);
        }
        if (guide.m_iRewardType == 2)
        {
            m_pLobbyScene.OpenRewardResultPanel(LobbyScene_RewardResultPanel.PanelState.GuideMissionReward, LobbyScene_RewardResultPanel.BoxType.Ruby);
        }
    }

    /// <summary>
    /// 가이드 미션 보상 실패
    /// </summary>
    public void GetGuideMissionRewardFail(int failType)
    {
        string strResultMessage = "lobby/rewardTutorial\n" + failType;
        m_pLobbyScene.OpenOkPanel(strResultMessage, UI_Ok.State.Normal);
    }
    #endregion
}
