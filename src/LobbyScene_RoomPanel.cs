/*
 * Shows a lobby popup for the selected room, with its level stats and its worker slots. OpenPanel
 * finds the scene controller, stores the mode and then fills the header (name, linked ability,
 * current and next level stats, upgrade button). It then fills the slot lists. RoomSet fills one
 * of two reusable grids according to the mode and turns the other off, and SlotInfoSet then hides
 * the scroll bar of whichever grid is inactive. The button handlers read the selected room through
 * m_pLobbyScene, so OpenPanel must have run before any of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class LobbyScene_RoomPanel : MonoBehaviour {
    /// <summary>
    /// The mode picks the slot grid and the extra widgets in RoomSet. Create, Live, Product and
    /// Gate use the citizen grid, and Cure uses the mutation grid. Create adds the gold total and
    /// fitness stars, Product adds the recipe button, and Gate adds the summed gate HP.
    /// </summary>
    public enum PanelState
    {
        Live,
        Create,
        Cure,
        Product,
        Gate
    }
    /// <summary>
    /// Written by OpenPanel and read by RoomSet and GetPanelState.
    /// </summary>
    PanelState m_ePanelState;
    /// <summary>
    /// Looked up again on every OpenPanel call and null until the first call.
    /// </summary>
    LobbyScene_Controller m_pLobbyScene;
    /// <summary>
    /// Rebuilt by RoomDetailInfoSet with one row per nonzero stat of the current level.
    /// </summary>
    public UIGrid m_pNowLevelGrid;
    /// <summary>
    /// Filled only when a next level exists, otherwise left as it was.
    /// </summary>
    public UIGrid m_pNextLevelGrid;
    public UIReuseGrid m_pCitizenReuseGrid;
    public UIReuseGrid m_pMutationReuseGrid;
    /// <summary>
    /// Each scroll bar is hidden by SlotInfoSet whenever its grid ends up inactive.
    /// </summary>
    public GameObject m_pCitizenScrollBar;
    public GameObject m_pMutationScrollBar;
    /// <summary>
    /// Prefab added once per stat row inside the level grids.
    /// </summary>
    public GameObject m_pRoomInfoContent;
    /// <summary>
    /// Popup for one worker's gold breakdown, filled by OpenProductGoldInfo.
    /// </summary>
    public GameObject m_pProductGoldInfoBack;

    /// <summary>
    /// The controller must be found before RoomBaseInfoSet, and the mode stored before SlotInfoSet,
    /// because both read these fields.
    /// </summary>
    public void OpenPanel(PanelState state) {
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        m_ePanelState = state;
        gameObject.SetActive(true);
        RoomBaseInfoSet();
        SlotInfoSet();
    }

    /// <summary>
    /// The room name comes from a language key built from the shelter room id, followed by the
    /// current level.
    /// </summary>
    void RoomBaseInfoSet()
    {
        RoomManager.RoomFloorData roomFloorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;
        RoomManager.RoomLevelData roomLevelData = RoomManager.GetInst().GetRoomNowLevelData(roomFloorData);
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + roomFloorData.m_iShelterRoomId) + " [Lv." + roomLevelData.m_iLevel + "]";

        // Maps the room's linked ability to a lowercase label; if it matches none of the four
        // types the label is left empty.
        string abilityType = string.Empty;
        if (RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iRelationAbilityType == (int)CharacterManager.AbilityType.CON)
            abilityType = "con";
        else if (RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iRelationAbilityType == (int)CharacterManager.AbilityType.DEX)
            abilityType = "dex";
        else if (RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iRelationAbilityType == (int)CharacterManager.AbilityType.STR)
            abilityType = "str";
        else if (RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iRelationAbilityType == (int)CharacterManager.AbilityType.LUCK)
            abilityType = "luck";
        transform.Find("AbilityType/Label").GetComponent<UILabel>().text = abilityType;

        // A null next level means the room is at max level. The arrow and next label are hidden,
        // the current label is centred and reads "Lv.MAX", and only the current grid is rebuilt.
        if (RoomManager.GetInst().GetRoomNextLevelData(roomFloorData) == null) {
            transform.Find("State").Find("Sprite").gameObject.SetActive(false);
            transform.Find("State").Find("Next").gameObject.SetActive(false);
            transform.Find("State").Find("Now").gameObject.SetActive(true);
            transform.Find("State").Find("Now").transform.localPosition = new Vector3(0.0f, 60.0f, 0.0f);
            transform.Find("State").Find("Now").GetComponent<UILabel>().text = "Lv.MAX";
            RoomDetailInfoSet(m_pNowLevelGrid, roomLevelData);
            transform.Find("UpgradeBtn").GetComponent<UIButton>().defaultColor = new Color(1.0f,1.0f,1.0f);
            transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(false);
            transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(true);
        }
        else {
            // Here the now label moves left to (-150, 65) so the next label can sit beside it with
            // the arrow between.
            RoomManager.RoomLevelData nextRoomLevelData = RoomManager.GetInst().GetRoomNextLevelData(roomFloorData);

            transform.Find("State").Find("Sprite").gameObject.SetActive(true);
            transform.Find("State").Find("Next").gameObject.SetActive(true);
            transform.Find("State").Find("Now").gameObject.SetActive(true);
            transform.Find("State").Find("Now").transform.localPosition = new Vector3(-150.0f, 65.0f, 0.0f);
            transform.Find("State").Find("Now").GetComponent<UILabel>().text = "Lv." + roomLevelData.m_iLevel;
            RoomDetailInfoSet(m_pNowLevelGrid, roomLevelData);
            transform.Find("State").Find("Next").GetComponent<UILabel>().text = "Lv." + nextRoomLevelData.m_iLevel;
            RoomDetailInfoSet(m_pNextLevelGrid, nextRoomLevelData);
            transform.Find("UpgradeBtn").Find("Upgrade").gameObject.SetActive(true);
            // The cost shown is the current level's m_iUpgradeGold, the same value UpgradeFloor
            // checks against the player's gold.
            transform.Find("UpgradeBtn").Find("Upgrade").Find("Gold").GetComponent<UILabel>().text = roomLevelData.m_iUpgradeGold.ToString();
            transform.Find("UpgradeBtn").Find("Max").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the grid, then adds one row for each nonzero stat in a fixed order: slots, output,
    /// population, happiness, HP. For example, a level with 2 slots, 0 gold, 0 population, 0
    /// happiness and 50 HP gets two rows: Slot 2 and Hp 50.
    /// </summary>
    void RoomDetailInfoSet(UIGrid grid, RoomManager.RoomLevelData levelData)
    {
        int childCount = grid.transform.childCount;
        for(int i = 0; i < childCount; i++)
        {
            // Child 0 is taken every time because DestroyImmediate removes it at once and shifts
            // the rest down. The count is read before the loop, so with 3 children each of the
            // three passes destroys the current first one.
            Transform pChild = grid.transform.GetChild(0);
            DestroyImmediate(pChild.gameObject);
        }

        // The slot row shows how many slots the level has (the array length), while the other rows
        // show the raw stat value.
        if(levelData.m_aSlot.Length != 0)
        {
            GameObject infoContent = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
            infoContent.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Slot, levelData.m_aSlot.Length);
            infoContent.transform.localScale = new Vector3(0.7f, 0.7f);
        }
        if (levelData.m_iCreateGold != 0)
        {
            GameObject infoContent = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
            infoContent.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Output, levelData.m_iCreateGold);
            infoContent.transform.localScale = new Vector3(0.7f, 0.7f);
        }
        if (levelData.m_iPlusCitizenLive != 0)
        {
            GameObject infoContent = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
            infoContent.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Population, levelData.m_iPlusCitizenLive);
            infoContent.transform.localScale = new Vector3(0.7f, 0.7f);
        }
        if (levelData.m_iPlusHappiness != 0)
        {
            GameObject infoContent = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
            infoContent.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Happiness, levelData.m_iPlusHappiness);
            infoContent.transform.localScale = new Vector3(0.7f, 0.7f);
        }
        if (levelData.m_iHp != 0)
        {
            GameObject infoContent = NGUITools.AddChild(grid.gameObject, m_pRoomInfoContent);
            infoContent.GetComponent<LobbyScene_RoomInfoContent>().Init(LobbyScene_RoomInfoContent.Type.Hp, levelData.m_iHp);
            infoContent.transform.localScale = new Vector3(0.7f, 0.7f);
        }
        // Lays out the new children; without it the rows would overlap.
        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Both grids and bars are switched on first so RoomSet can turn off the one this mode does not
    /// use. The bars are then matched to whichever grid stayed active.
    /// </summary>
    void SlotInfoSet()
    {
        m_pCitizenReuseGrid.gameObject.SetActive(true);
        m_pMutationReuseGrid.gameObject.SetActive(true);
        m_pCitizenScrollBar.SetActive(true);
        m_pMutationScrollBar.SetActive(true);

        // Must run before UpdateAllCellData so the grids refresh with the items just added.
        RoomSet();

        m_pCitizenReuseGrid.UpdateAllCellData();
        m_pMutationReuseGrid.UpdateAllCellData();

        if(!m_pCitizenReuseGrid.gameObject.activeSelf)
            m_pCitizenScrollBar.SetActive(false);
        if(!m_pMutationReuseGrid.gameObject.activeSelf)
            m_pMutationScrollBar.SetActive(false);
    }

    /// <summary>
    /// Every optional widget is hidden and both grids are emptied first, so nothing from an earlier
    /// mode stays visible. The switch then turns on only what this mode needs.
    /// </summary>
    void RoomSet()
    {
        RoomManager.RoomFloorData roomFloorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;
        // The slot list is looked up by shelter room id, so every floor of the same room type gets
        // the same list.
        List<RoomManager.RoomSlotData> roomSlotData = RoomManager.GetInst().GetRoomSlotData(roomFloorData.m_iShelterRoomId);

        transform.Find("GateHp").gameObject.SetActive(false);
        transform.Find("TotalGold").gameObject.SetActive(false);
        transform.Find("RecipeListBtn").gameObject.SetActive(false);
        transform.Find("FitnessStateGrid").gameObject.SetActive(false);
        m_pCitizenReuseGrid.ClearItem(true);
        m_pMutationReuseGrid.ClearItem(true);

        switch (m_ePanelState)
        {
            case PanelState.Create:
                transform.Find("TotalGold").gameObject.SetActive(true);
                transform.Find("TotalGold").Find("Label").GetComponent<UILabel>().text = RoomManager.GetInst().GetProductionAmount(m_pLobbyScene.m_pSelectRoom.m_pFloorData).ToString();
                // Each slot becomes one cell that holds its index and slot data but no character.
                // m_eListType tells the cell which way to draw itself.
                for (int i = 0; i < roomSlotData.Count; i++)
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                    cellData.Index = i;
                    cellData.m_pCharacterOwn = null;
                    cellData.m_pSlotData = roomSlotData[i];
                    cellData.m_eListType = LobbyScene_CitizenListContent.State.SlotCreate;
                    m_pCitizenReuseGrid.AddItem(cellData, false);
                }
                m_pMutationReuseGrid.gameObject.SetActive(false);

                transform.Find("FitnessStateGrid").gameObject.SetActive(true);

                // Fitness counts the workers on this floor whose job id matches the room's linked
                // job id.
                int recommendedJobNum = RoomManager.GetInst().GetRoomData(roomFloorData.m_iShelterRoomId).m_iRelationJobId;
                int fitnessNum = 0;

                foreach (KeyValuePair<int, CharacterManager.CharacterOwn> workCharacterData in roomFloorData.m_dWorkSlotList)
                {
                    if (recommendedJobNum == workCharacterData.Value.m_pData.m_iJobId)
                        ++fitnessNum;
                }

                // The first fitnessNum stars turn yellow and the rest gray. For example, with 3
                // star children and 2 matching workers, stars 0 and 1 are yellow and star 2 is
                // gray.
                for (int i = 0; i < transform.Find("FitnessStateGrid").childCount; ++i)
                {
                    if (i < fitnessNum)
                        transform.Find("FitnessStateGrid").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_star_yellow";
                    else
                        transform.Find("FitnessStateGrid").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_star_gray";
                }
                break;
            case PanelState.Live:
                for (int i = 0; i < roomSlotData.Count; i++)
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                    cellData.Index = i;
                    cellData.m_pCharacterOwn = null;
                    cellData.m_pSlotData = roomSlotData[i];
                    cellData.m_eListType = LobbyScene_CitizenListContent.State.SlotLive;
                    m_pCitizenReuseGrid.AddItem(cellData, false);
                }
                m_pMutationReuseGrid.gameObject.SetActive(false);
                break;
            case PanelState.Cure:
                for (int i = 0; i < roomSlotData.Count; i++)
                {
                    LobbyScene_MutationListContent.MutationListItemCellData cellData = new LobbyScene_MutationListContent.MutationListItemCellData();
                    cellData.Index = i;
                    cellData.m_pCharacterOwn = null;
                    cellData.m_pSlotData = roomSlotData[i];
                    cellData.m_eListType = LobbyScene_MutationListContent.State.Slot;
                    m_pMutationReuseGrid.AddItem(cellData, false);
                }
                m_pCitizenReuseGrid.gameObject.SetActive(false);
                break;
            case PanelState.Product:
                transform.Find("RecipeListBtn").gameObject.SetActive(true);
                // The New badge shows only when the stored "NewRecipe" int is 1; it is hidden when
                // the key is missing, since the default is 0.
                if (PlayerPrefs.GetInt("NewRecipe", 0) == 1)
                    transform.Find("RecipeListBtn/New").gameObject.SetActive(true);
                else
                    transform.Find("RecipeListBtn/New").gameObject.SetActive(false);

                for (int i = 0; i < roomSlotData.Count; i++) {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                    cellData.Index = i;
                    cellData.m_pCharacterOwn = null;
                    cellData.m_pSlotData = roomSlotData[i];
                    cellData.m_eListType = LobbyScene_CitizenListContent.State.SlotProduct;
                    m_pCitizenReuseGrid.AddItem(cellData, false);
                }
                m_pMutationReuseGrid.gameObject.SetActive(false);
                break;
            case PanelState.Gate:
                transform.Find("GateHp").gameObject.SetActive(true);

                // Gate HP is the sum of each unlocked floor's HP at its own level, so locked
                // floors add nothing. For example, two unlocked floors with 100 and 50 HP show
                // 150.
                int gateHp = 0;
                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; i++)
                {
                    if (!RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
                    {
                        gateHp += RoomManager.GetInst().GetRoomLevelDataByLevel(RoomManager.GetInst().m_lRoomFloorData[i].m_iShelterRoomId,
                            RoomManager.GetInst().m_lRoomFloorData[i].m_iLevel).m_iHp;
                    }
                }

                transform.Find("GateHp").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GATE_HP") + " : " + gateHp;

                for (int i = 0; i < roomSlotData.Count; i++)
                {
                    LobbyScene_CitizenListContent.CitizenListItemCellData cellData = new LobbyScene_CitizenListContent.CitizenListItemCellData();
                    cellData.Index = i;
                    cellData.m_pCharacterOwn = null;
                    cellData.m_pSlotData = roomSlotData[i];
                    cellData.m_eListType = LobbyScene_CitizenListContent.State.SlotGate;
                    m_pCitizenReuseGrid.AddItem(cellData, false);
                }
                m_pMutationReuseGrid.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Does nothing at max level. If the player's gold covers the current level's upgrade cost, the
    /// upgrade goes through the web request. Otherwise a go-to-market confirm dialog opens, with a
    /// JSON payload tagging it as coming from "UpgradeRoom". No gold is taken here.
    /// </summary>
    public void UpgradeFloor()
    {
        if (!RoomManager.GetInst().IsRoomMaxLevel(m_pLobbyScene.m_pSelectRoom.m_pFloorData))
        {
            if (PlayerManager.GetInst().GetGold() >= RoomManager.GetInst().GetRoomNowLevelData(m_pLobbyScene.m_pSelectRoom.m_pFloorData).m_iUpgradeGold)
                m_pLobbyScene.m_pLobbyWebRequest.UpgradeFloor();
            else
            {
                JsonObjectCollection jsonObjectCollection = new JsonObjectCollection();
                jsonObjectCollection.Add(new JsonStringValue("State", "UpgradeRoom"));
                m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, jsonObjectCollection);
            }
        }
    }

    /// <summary>
    /// Repair cost is (this level's HP minus the current gate HP) times the per-HP constant. For
    /// example, level HP 100, gate HP 70 and a price of 5 give 150. int.Parse throws
    /// FormatException if the constant text is not an integer.
    /// </summary>
    public void RepairGate()
    {
        int hp = RoomManager.GetInst().GetRoomNowLevelData(m_pLobbyScene.m_pSelectRoom.m_pFloorData).m_iHp;
        int needGateHp = hp - SceneTransManager.GetInst().GetGateHp();
        int repairPrice = needGateHp * int.Parse(GlobalManager.GetInst().GetConstValue("GATE_REPAIR_PRICE_PER_HP"));

        // The check is strictly greater, so gold equal to the price still reaches the confirm
        // dialog.
        if (repairPrice > PlayerManager.GetInst().GetGold())
        {
            m_pLobbyScene.OpenOkPanel(LanguageManager.GetInst().GetText("LACK_GOLD"), UI_Ok.State.Normal);
            return;
        }

        // The repair itself is not done here; the dialog opens in the GateRepair state with the
        // price in its text.
        m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("GATE_REPAIR", repairPrice.ToString()), UI_OkCancel.State.GateRepair, true, null);
    }

    /// <summary>
    /// Also turns off the shared dark background that sits behind the panel.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The panel closes first, so the recipe list opens with this panel already hidden.
    /// </summary>
    public void ItemRecipeListBtn()
    {
        ClosePanel();
        m_pLobbyScene.OpenItemRecipeList(false);
    }

    /// <summary>
    /// Finds the worker by id among this floor's work slots and works out three gold bonuses. The
    /// ability bonus comes from the stat table for the room's linked ability, taken at the worker's
    /// value in that stat. The other two come from happiness rate and from the level worked out
    /// from experience. If no worker matches, all three stay 0 and the popup shows +0.
    /// </summary>
    public void OpenProductGoldInfo(CharacterManager.CharacterOwn characterOwn)
    {
        m_pProductGoldInfoBack.SetActive(true);
        int iAbilityCreateGold = 0;
        int iHappyCreateGold = 0;
        int iLevelCreateGold = 0;

        foreach (KeyValuePair<int, CharacterManager.CharacterOwn> workCharacterData in m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_dWorkSlotList)
        {
            if (workCharacterData.Value.m_iId == characterOwn.m_iId)
            {
                RoomManager.RoomsData roomData = RoomManager.GetInst().GetRoomData(m_pLobbyScene.m_pSelectRoom.m_pFloorData.m_iShelterRoomId);
                if (roomData.m_iRelationAbilityType == (int)CharacterManager.AbilityType.CON)
                    iAbilityCreateGold = CharacterManager.GetInst().GetConData(workCharacterData.Value.GetCon()).m_iPlusCreateGold;
                else if (roomData.m_iRelationAbilityType == (int)CharacterManager.AbilityType.DEX)
                    iAbilityCreateGold = CharacterManager.GetInst().GetDexData(workCharacterData.Value.GetDex()).m_iPlusCreateGold;
                else if (roomData.m_iRelationAbilityType == (int)CharacterManager.AbilityType.STR)
                    iAbilityCreateGold = CharacterManager.GetInst().GetStrData(workCharacterData.Value.GetStr()).m_iPlusCreateGold;
                else if (roomData.m_iRelationAbilityType == (int)CharacterManager.AbilityType.LUCK)
                    iAbilityCreateGold = CharacterManager.GetInst().GetLuckData(workCharacterData.Value.GetLuck()).m_iPlusCreateGold;

                iHappyCreateGold = CharacterManager.GetInst().GetCreateGoldByHappinessRate(CharacterManager.GetInst().GetNowHappinessRate(workCharacterData.Value));
                iLevelCreateGold = CharacterManager.GetInst().GetCitizenLevelData(CharacterManager.GetInst().GetCitizenLevelByExp(workCharacterData.Value.GetExp())).m_iPlusCreateGold;
                // Stops at the first match, so a duplicate id later in the list would not be used.
                break;
            }
        }

        // The total is the sum of the three parts; for example, 3 ability, 2 happiness and 1 level
        // give "+6".
        m_pProductGoldInfoBack.transform.Find("TotalGold/Label").GetComponent<UILabel>().text = "+" + (iAbilityCreateGold + iHappyCreateGold + iLevelCreateGold);
        m_pProductGoldInfoBack.transform.Find("Grid/HappyGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_HAPPINESS_PLUS") + " +" + iHappyCreateGold;
        m_pProductGoldInfoBack.transform.Find("Grid/AbilityGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_ABILITY_PLUS") + " +" + iAbilityCreateGold;
        m_pProductGoldInfoBack.transform.Find("Grid/LevelGold/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOLD_LEVEL_PLUS") + " +" + iLevelCreateGold;
    }

    /// <summary>
    /// Hides only the breakdown popup and leaves the room panel open.
    /// </summary>
    public void CloseProductGoldInfo()
    {
        m_pProductGoldInfoBack.SetActive(false);
    }

    // GuideBtn
    public void GuideBtn()
    {
        // Closes this panel and the background, then opens the guide list on its room list page.
        ClosePanel();
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.RoomList);
    }

    /// <summary>
    /// Returns the mode last set by OpenPanel; before any call this is Live, the enum's default
    /// value.
    /// </summary>
    public PanelState GetPanelState()
    {
        return m_ePanelState;
    }
}
