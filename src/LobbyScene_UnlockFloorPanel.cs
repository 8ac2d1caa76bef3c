/*
 * Drives the lobby panel that shows what a selected room floor needs before it can be unlocked,
 * and carries out the unlock. OpenPanel reads the floor from the lobby controller's selected room,
 * picks one of two layouts, rebuilds the job and item condition grids from the floor's unlock
 * condition ids, and tints the open button by whether RoomManager reports the floor unlockable.
 * UnLockFloorBtn then unlocks locally during the tutorial, sends an unlock request through the
 * lobby web request otherwise, or offers the market when gold is short. OpenJobExplain and
 * OpenItemExplain fill side panels with the map themes that supply the needed jobs or items, and
 * like the other buttons they rely on OpenPanel having set the controller and floor fields first.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;
using System.Net.Json;

public class LobbyScene_UnlockFloorPanel : MonoBehaviour
{
    /// <summary>
    /// Found by name in OpenPanel; every other method reads it, so none of them can run before the
    /// panel has been opened once.
    /// </summary>
    private LobbyScene_Controller m_pLobbyScene;
    /// <summary>
    /// Floor whose conditions are shown, taken from the controller's selected room on each
    /// OpenPanel and then read by the unlock and explain methods.
    /// </summary>
    private RoomManager.RoomFloorData m_pRoomFloorData;

    /// <summary>
    /// Prefabs cloned into the grids: the item content into the main item grid, the thema variant
    /// into the item explain grid (it needs a child named Grid), the job content into both job
    /// grids, and the label content for theme names.
    /// </summary>
    public GameObject m_pItemConditionContent;
    public GameObject m_pItemConditionThemaContent;
    public GameObject m_pJobConditionContent;
    public GameObject m_pLabelContent; 

    public UIGrid m_pItemConditionGrid;
    public UIGrid m_pJobConditionGrid;

    /// <summary>
    /// Explain side panels shown and hidden by the Open and Close explain methods; their grids are
    /// emptied and refilled on every open.
    /// </summary>
    public GameObject m_pJobConditionExplainPanel;
    public UIGrid m_pJobConditionExplainGrid;
    public UIGrid m_pJobConditionThemaGrid;
    public GameObject m_pItemConditionExplainPanel;
    public UIGrid m_pItemConditionExplainGrid;

    public void OpenPanel()
    {
        // Looked up again on each open rather than kept from an earlier open.
        m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

        gameObject.SetActive(true);

        m_pRoomFloorData = m_pLobbyScene.m_pSelectRoom.m_pFloorData;

        // Both backgrounds are switched off first so that only the one matching the chosen layout
        // is switched back on below.
        transform.Find("NormalBackGround").gameObject.SetActive(false);
        transform.Find("ExplainBackGround").gameObject.SetActive(false);

        //두번째의 경우는 텍스트가 3줄인 관계로 크기가 팽창해 있다.
        if (m_pRoomFloorData.m_iShelterRoomId == 2)
        {
            transform.Find("Explain").gameObject.SetActive(true);
            transform.Find("ExplainBackGround").gameObject.SetActive(true);

            // These offsets stretch the layout for the taller text; for example the close button
            // moves from y 255 in the normal layout to y 600 here, and the room name from 290 to
            // 560.
            transform.Find("RoomInfo").transform.localPosition = new Vector3(0, -240);
            transform.Find("CloseBtn").transform.localPosition = new Vector3(315, 600);
            transform.Find("RoomName").transform.localPosition = new Vector3(0, 560);
            transform.Find("RoomName").GetComponent<UISprite>().enabled = false;
        }
        else
        {
            //Explain이 true로 되어있으면 팽창해져서 미리 꺼준다.
            transform.Find("Explain").gameObject.SetActive(false);
            transform.Find("NormalBackGround").gameObject.SetActive(true);

            transform.Find("RoomInfo").transform.localPosition = new Vector3(0, 0);
            transform.Find("CloseBtn").transform.localPosition = new Vector3(315, 255);
            transform.Find("RoomName").transform.localPosition = new Vector3(0, 290);
            transform.Find("RoomName").GetComponent<UISprite>().enabled = true;
        }

        // Text keys are built by appending the shelter room id, so room id 3 reads
        // SHELTER_ROOM_NAME_3 and SHELTER_ROOM_EXPLAIN_3.
        transform.Find("RoomName/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + m_pRoomFloorData.m_iShelterRoomId);
        transform.Find("RoomInfo/RoomExplain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_EXPLAIN_" + m_pRoomFloorData.m_iShelterRoomId);

        // The gold cost is read fresh from RoomManager by the floor's id, not from the cached
        // floor data.
        transform.Find("RoomInfo/OpenBtn/Gold").GetComponent<UILabel>().text = RoomManager.GetInst().GetRoomFloorData(m_pRoomFloorData.m_iId).m_iUnlockGold.ToString();


        // Counts job conditions added; zero leaves the Empty marker under JobCondition visible.
        int l_iCount = 0;
        // The child count is taken once before the loop and index 0 is destroyed on each pass;
        // DestroyImmediate removes it at once, so the next child moves to index 0. With three
        // children, three passes each remove child 0 and the grid ends empty.
        for (int i = 0, l_iChildCount = m_pJobConditionGrid.transform.childCount; i < l_iChildCount; ++i)
        {
            //모두 처음의 것을 지워버린다. 어차피 하나씩 당겨질 테니.
            Transform child = m_pJobConditionGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        // Counts item conditions and drives the ItemCondition Empty marker the same way.
        int l_iCount2 = 0;
        for (int i = 0, l_iChildCount = m_pItemConditionGrid.transform.childCount; i < l_iChildCount; ++i)
        {
            //모두 처음의 것을 지워버린다. 어차피 하나씩 당겨질 테니.
            Transform child = m_pItemConditionGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        for (int i = 0; i < m_pRoomFloorData.m_aUnlockConditionId.Length; ++i)
        {
            RoomManager.FloorUnlockCondition l_pCondition = RoomManager.GetInst().GetFloorUnlockCondition(m_pRoomFloorData.m_aUnlockConditionId[i]);
            // Type 1 conditions are jobs and type 2 are items; any other type is skipped and
            // counted in neither total.
            if (l_pCondition.m_iType == 1)
            {
                l_iCount++;

                //job
                GameObject go = NGUITools.AddChild(m_pJobConditionGrid.gameObject, m_pJobConditionContent);
                go.GetComponent<LobbyScene_UnlockFloorJobContent>().Init(l_pCondition);
                // Each clone is scaled to 80 percent on x and y while z stays 1.
                go.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
            else if (l_pCondition.m_iType == 2)
            {
                l_iCount2++;

                //item
                GameObject go = NGUITools.AddChild(m_pItemConditionGrid.gameObject, m_pItemConditionContent);
                go.GetComponent<LobbyScene_UnlockFloorItemContent>().Init(l_pCondition);
                go.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            }
        }
        // Lays out the children just added; without it the new entries stay where AddChild placed
        // them.
        m_pJobConditionGrid.Reposition();
        m_pItemConditionGrid.Reposition();


        if (l_iCount != 0)
        {
            transform.Find("RoomInfo/JobCondition/Empty").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("RoomInfo/JobCondition/Empty").gameObject.SetActive(true);
        }
        if (l_iCount2 != 0)
        {
            transform.Find("RoomInfo/ItemCondition/Empty").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("RoomInfo/ItemCondition/Empty").gameObject.SetActive(true);
        }

        
        // Guide focus on the open button is cleared first, so it only returns when the unlockable
        // branch below turns it on again.
        m_pLobbyScene.GuideFocusOff(transform.Find("RoomInfo/OpenBtn"));

        // Unlockable floors hide IsLock and paint the button parts white (1,1,1); otherwise IsLock
        // shows and the same parts are dimmed to 0.6 grey.
        if (RoomManager.GetInst().IsFloorUnlock(m_pRoomFloorData))
        {
            transform.Find("RoomInfo/IsLock").gameObject.SetActive(false);
            transform.Find("RoomInfo/OpenBtn").GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
            transform.Find("RoomInfo/OpenBtn/Img").GetComponent<UISprite>().color = new Color(1, 1, 1);
            transform.Find("RoomInfo/OpenBtn/Label").GetComponent<UILabel>().color = new Color(1, 1, 1);
            transform.Find("RoomInfo/OpenBtn/Gold").GetComponent<UILabel>().color = new Color(1, 1, 1);

            if (!TutorialManager.Instance.isEnable)
            {
                // Outside the tutorial, focus is put on the open button only when the CreateGold
                // pref is 0 (default 0) and GuideStep is 5 (default 1).
                if (PlayerPrefs.GetInt("CreateGold", 0) == 0 && PlayerPrefs.GetInt("GuideStep", 1) == 5)
                {
                    m_pLobbyScene.GuideFocusOn(transform.Find("RoomInfo/OpenBtn"), true);
                }
            }
        }
        else
        {
            transform.Find("RoomInfo/IsLock").gameObject.SetActive(true);
            transform.Find("RoomInfo/OpenBtn").GetComponent<UIButton>().defaultColor = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("RoomInfo/OpenBtn/Img").GetComponent<UISprite>().color = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("RoomInfo/OpenBtn/Label").GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f);
            transform.Find("RoomInfo/OpenBtn/Gold").GetComponent<UILabel>().color = new Color(0.6f, 0.6f, 0.6f);
        }
    }

    /// <summary>
    /// Does nothing at all unless RoomManager reports the floor unlockable.
    /// </summary>
    public void UnLockFloorBtn()
    {
        if (RoomManager.GetInst().IsFloorUnlock(m_pRoomFloorData))
        {
            // In tutorial mode the unlock is applied locally with no server call; otherwise it
            // goes through the lobby web request after a gold check.
            if (TutorialManager.Instance.isEnable)
            {
                //튜토리얼일때는 해제시키는 거나 한개밖에 없다.
                //튜토리얼이 끝나고 나서 해금할때는 .

                int l_iFloor = 0;
                // Finds the highest m_iNowFloor among unlocked floors; with floors 1 and 2
                // unlocked the result is 2, so the next loop unlocks the floor whose m_iNowFloor
                // is 3, which is chosen by floor order rather than by the panel's floor data.
                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
                {
                    if (!RoomManager.GetInst().m_lRoomFloorData[i].m_isLock)
                    {
                        if (l_iFloor < RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor)
                        {
                            l_iFloor = RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor;
                        }
                    }
                }
                for (int i = 0; i < RoomManager.GetInst().m_lRoomFloorData.Count; ++i)
                {
                    if (l_iFloor + 1 == RoomManager.GetInst().m_lRoomFloorData[i].m_iNowFloor)
                    {
                        // The first floor one above the highest unlocked one takes the cost and
                        // the unlock, and the break stops any further match.
                        RoomManager.RoomFloorData l_pFloorData = RoomManager.GetInst().GetRoomFloorData(RoomManager.GetInst().m_lRoomFloorData[i].m_iId);

                        //잠금풀어주고 골드도 감소시키기
                        PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() - l_pFloorData.m_iUnlockGold);
                        l_pFloorData.m_isLock = false;
                        break;
                    }
                }


                // After the unlock every room under m_pRooms is refreshed, then goods, next room,
                // unlock state and the panel are updated in that order before the tutorial step
                // advances.
                SoundManager.Instance.PlayShot("uw_snd_roomup");
                for (int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i)
                {
                    m_pLobbyScene.m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>().SetRoom();
                }
                m_pLobbyScene.SetGoodsUI();
                m_pLobbyScene.AddNextRoom();
                m_pLobbyScene.FloorUnlockStateCheck();
                m_pLobbyScene.CloseUnLockRoomPanel();

                if (TutorialManager.Instance.isEnable)
                {
                    TutorialManager.Instance.NextStep();
                }
            }
            else
            {
                // Only the gold check happens here; the request is sent with the floor id and gold
                // is not changed on the client in this branch.
                if (PlayerManager.GetInst().GetGold() >= m_pRoomFloorData.m_iUnlockGold)
                {
                    // 서버에 요청
                    m_pLobbyScene.m_pLobbyWebRequest.UnlockFloor(m_pRoomFloorData.m_iId);
                }
                else
                {
                    // A payload with State set to UnlockRoom is handed to the OK/Cancel panel
                    // along with the GoMarket prompt.
                    JsonObjectCollection sendData = new JsonObjectCollection();
                    sendData.Add(new JsonStringValue("State", "UnlockRoom"));
                    m_pLobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, sendData);
                }
            }
        }
    }

    /// <summary>
    /// Lists the floor's job conditions and the distinct map themes whose stages have a default
    /// mutation or citizen character holding any of those jobs.
    /// </summary>
    public void OpenJobExplain()
    {
        m_pJobConditionExplainPanel.SetActive(true);

        //다 삭제해버림.
        for (int i = 0, l_iChildCount = m_pJobConditionExplainGrid.transform.childCount; i < l_iChildCount; ++i)
        {
            //모두 처음의 것을 지워버린다. 어차피 하나씩 당겨질 테니.
            Transform child = m_pJobConditionExplainGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        // Map ids gathered across all job conditions together, each kept once.
        List<int> l_aThema = new List<int>();
        //직업 목록들을 만들어준다.
        for (int i = 0; i < m_pRoomFloorData.m_aUnlockConditionId.Length; ++i)
        {
            RoomManager.FloorUnlockCondition l_pCondition = RoomManager.GetInst().GetFloorUnlockCondition(m_pRoomFloorData.m_aUnlockConditionId[i]);
            if (l_pCondition.m_iType == 1)
            {
                //job
                GameObject go = NGUITools.AddChild(m_pJobConditionExplainGrid.gameObject, m_pJobConditionContent);
                go.GetComponent<LobbyScene_UnlockFloorJobContent>().Init(l_pCondition);
                go.transform.localScale = new Vector3(0.8f, 0.8f, 1);

                //그 해당 직업을 가지고 있는 케릭터들의 테마를 찾는다.
                for (int j = 0; j < MapManager.GetInst().m_lMapDataList.Count; ++j)
                {
                    //리턴을 제외하고
                    if (MapManager.GetInst().m_lMapDataList[j].m_iId != 100)
                    {
                        // Every stage of every map is scanned, apart from the map with id 100
                        // skipped by the check above.
                        for (int k = 0; k < MapManager.GetInst().m_lMapDataList[j].m_aStageData.Length; ++k)
                        {
                            StageManager.StageData l_pStageData = StageManager.GetInst().GetStageById(MapManager.GetInst().m_lMapDataList[j].m_aStageData[k]);
                            // Only column 0 of each mutation row is used, as the character id
                            // passed to GetDefaultGenData.
                            for (int l = 0; l < l_pStageData.m_aMutationDefault.GetLength(0); ++l)
                            {
                                CharacterManager.CharacterGenData l_pGenData = CharacterManager.GetInst().GetDefaultGenData(l_pStageData.m_aMutationDefault[l, 0]);

                                for (int m = 0; m < l_pGenData.m_aJobId.Length; ++m)
                                {
                                    if (l_pCondition.m_iRefId == l_pGenData.m_aJobId[m])
                                    {
                                        //찾으면 추가해준다.
                                        if (!l_aThema.Contains(MapManager.GetInst().m_lMapDataList[j].m_iId))
                                        {
                                            l_aThema.Add(MapManager.GetInst().m_lMapDataList[j].m_iId);
                                        }
                                    }
                                }
                            }
                            // Citizen rows are checked the same way, so a map counts if either
                            // list has a character with the job.
                            for (int l = 0; l < l_pStageData.m_aCitizenDefault.GetLength(0); ++l)
                            {
                                CharacterManager.CharacterGenData l_pGenData = CharacterManager.GetInst().GetDefaultGenData(l_pStageData.m_aCitizenDefault[l, 0]);

                                for (int m = 0; m < l_pGenData.m_aJobId.Length; ++m)
                                {
                                    if (l_pCondition.m_iRefId == l_pGenData.m_aJobId[m])
                                    {
                                        //찾으면 추가해준다.
                                        if (!l_aThema.Contains(MapManager.GetInst().m_lMapDataList[j].m_iId))
                                        {
                                            l_aThema.Add(MapManager.GetInst().m_lMapDataList[j].m_iId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        m_pJobConditionExplainGrid.Reposition();

        // The theme grid is emptied with the same take-index-0 pattern before new labels go in.
        for (int i = 0, l_iChildCount = m_pJobConditionThemaGrid.transform.childCount; i < l_iChildCount; ++i)
        {
            //모두 처음의 것을 지워버린다. 어차피 하나씩 당겨질 테니.
            Transform child = m_pJobConditionThemaGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        //그리고 그 테마들을 보여준다.

        List<int> l_aThema2 = new List<int>();
        // Map ids become theme ids here; two maps sharing an m_iThemaId give a single label.
        for (int i = 0; i < l_aThema.Count; ++i)
        {
            if (!l_aThema2.Contains(MapManager.GetInst().GetMapData(l_aThema[i]).m_iThemaId))
            {
                l_aThema2.Add(MapManager.GetInst().GetMapData(l_aThema[i]).m_iThemaId);
            }
        }

        for (int i = 0; i < l_aThema2.Count; ++i)
        {
            GameObject go = NGUITools.AddChild(m_pJobConditionThemaGrid.gameObject, m_pLabelContent);
            // The label key is MAP_THEMA_NAME_ plus the theme id, so theme 4 reads
            // MAP_THEMA_NAME_4.
            go.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + l_aThema2[i]);
        }

        m_pJobConditionThemaGrid.Reposition();
    }

    public void CloseJobExplain()
    {
        m_pJobConditionExplainPanel.SetActive(false);
    }

    /// <summary>
    /// Unlike the job explain, themes are collected per item condition and shown inside each item
    /// entry's own Grid child rather than in one shared list.
    /// </summary>
    public void OpenItemExplain()
    {
        m_pItemConditionExplainPanel.SetActive(true);

        //다 삭제해버림.
        for (int i = 0, l_iChildCount = m_pItemConditionExplainGrid.transform.childCount; i < l_iChildCount; ++i)
        {
            //모두 처음의 것을 지워버린다. 어차피 하나씩 당겨질 테니.
            Transform child = m_pItemConditionExplainGrid.transform.GetChild(0);
            DestroyImmediate(child.gameObject);
        }
        for (int i = 0; i < m_pRoomFloorData.m_aUnlockConditionId.Length; ++i)
        {
            RoomManager.FloorUnlockCondition l_pCondition = RoomManager.GetInst().GetFloorUnlockCondition(m_pRoomFloorData.m_aUnlockConditionId[i]);
            if (l_pCondition.m_iType == 2)
            {
                //item

                GameObject go = NGUITools.AddChild(m_pItemConditionExplainGrid.gameObject, m_pItemConditionThemaContent);
                go.GetComponent<LobbyScene_UnlockFloorItemContent>().Init(l_pCondition);
                go.transform.localScale = new Vector3(0.8f, 0.8f, 1);

                //그 아이템이 가진 테마 보여주기
                List<int> l_aThema = new List<int>();

                for (int j = 0; j < MapManager.GetInst().m_lMapDataList.Count; ++j)
                {
                    //리턴을 제외하고
                    if (MapManager.GetInst().m_lMapDataList[j].m_iId != 100)
                    {
                        for (int k = 0; k < MapManager.GetInst().m_lMapDataList[j].m_aStageData.Length; ++k)
                        {
                            StageManager.StageData l_pStageData = StageManager.GetInst().GetStageById(MapManager.GetInst().m_lMapDataList[j].m_aStageData[k]);
                            // Column 0 of each box item set row, and below of each monster item
                            // set row, is compared with the item's reference id; a match in either
                            // adds the map.
                            for (int l = 0; l < l_pStageData.m_aBoxItemSetRate.GetLength(0); ++l)
                            {
                                if (l_pCondition.m_iRefId == l_pStageData.m_aBoxItemSetRate[l, 0])
                                {
                                    //찾으면 추가해준다.
                                    if (!l_aThema.Contains(MapManager.GetInst().m_lMapDataList[j].m_iId))
                                    {
                                        l_aThema.Add(MapManager.GetInst().m_lMapDataList[j].m_iId);
                                    }
                                }
                            }
                            for (int l = 0; l < l_pStageData.m_aMonsterItemSetRate.GetLength(0); ++l)
                            {
                                if (l_pCondition.m_iRefId == l_pStageData.m_aMonsterItemSetRate[l, 0])
                                {
                                    //찾으면 추가해준다.
                                    if (!l_aThema.Contains(MapManager.GetInst().m_lMapDataList[j].m_iId))
                                    {
                                        l_aThema.Add(MapManager.GetInst().m_lMapDataList[j].m_iId);
                                    }
                                }
                            }
                        }
                    }
                }


                // Map ids are reduced to distinct theme ids, as in the job explain.
                List<int> l_aThema2 = new List<int>();
                for (int i3 = 0; i3 < l_aThema.Count; ++i3)
                {
                    if (!l_aThema2.Contains(MapManager.GetInst().GetMapData(l_aThema[i3]).m_iThemaId))
                    {
                        l_aThema2.Add(MapManager.GetInst().GetMapData(l_aThema[i3]).m_iThemaId);
                    }
                }

                for (int i3 = 0; i3 < l_aThema2.Count; ++i3)
                {
                    // The cloned entry must have a child named Grid; its theme labels are laid out
                    // there before the outer grid is repositioned.
                    GameObject go2 = NGUITools.AddChild(go.transform.Find("Grid").gameObject, m_pLabelContent);
                    go2.GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + l_aThema2[i3]);
                }
                go.transform.Find("Grid").GetComponent<UIGrid>().Reposition();
            }
        }
        // Done last so entries are placed after each inner grid has its final labels.
        m_pItemConditionExplainGrid.Reposition();
    }

    public void CloseItemExplain()
    {
        m_pItemConditionExplainPanel.SetActive(false);
    }

    /// <summary>
    /// Also hides the lobby's black background, which this panel shares with the controller.
    /// </summary>
    public void ClosePanel()
    {
        m_pLobbyScene.m_pBlackBG.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes this panel before opening the guide list on its unlock room page.
    /// </summary>
    public void GuideBtn()
    {
        ClosePanel();
        m_pLobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.UnlockRoom);
    }
}
