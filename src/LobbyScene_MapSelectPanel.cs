/*
 * Drives the lobby's map selection screen, built on NGUI widgets. OpenPanel restores the last
 * chosen map id from PlayerPrefs (map 1 during the tutorial) and turns on that map's toggle in the
 * theme list. UpdatePanel then rebuilds the detail area from MapManager's selected map: for a
 * locked map it shows the unlock cost and conditions, and for an open map it shows the jobs and
 * materials gathered from the map's stages. The explore-type and challenge-reward sub-panels
 * rebuild their star icons from half-star counts each time they open. Unlocking and starting an
 * explore are handed to LobbyScene_Controller, which OpenPanel looks up and every later call
 * relies on.
 */
using System.Net.Json;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LobbyScene_MapSelectPanel : MonoBehaviour
{

    /// <summary>
    /// Looked up again on every OpenPanel call. ClosePanel, UnlockMap, the explore and guide
    /// buttons and UpdatePanel's guide focus all use it, so OpenPanel must run before any of them.
    /// </summary>
    LobbyScene_Controller _LobbyScene; //<- それぞれのパネルから使う用
    /// <summary>
    /// Holds the map toggle last found on in OpenPanel or last turned on in SelectToggle.
    /// </summary>
    UIToggle _currentToggle;

	/// <summary>
	/// Each child row is a theme with a "Maps" child, and each entry under "Maps" has both
	/// LobbyScene_MapSelectContent and UIToggle; every loop in this class walks this two-level
	/// layout.
	/// </summary>
	public UITable m_pMapListTable;//リストのUITable

	public UIGrid m_pUnlockConditionGrid; //解除条件アイコンのリスト
	public UIGrid m_pJobGrid; //職業アイコンのリスト
    public UIGrid m_pMaterialGrid; //開示素材アイコンのリスト
	/// <summary>
	/// Holds the theme id last passed to OpenChallengeRewardPanel.
	/// </summary>
	[HideInInspector] public int m_iSelectThemaId;
    public UIGrid m_pChallengeStarGrid; //チャレンジ星アイコンリスト

    public GameObject m_pUnlockConditionContent;
    public GameObject m_pJobContent;
    public GameObject m_pMaterialContent;

    public GameObject m_pExploreTypeSelectPanel;

    public GameObject m_pChallengeRewardPanel;
    public UIGrid m_pChallengeRewardGrid;
    public GameObject m_pChaalengeRewardContent;
    /// <summary>
    /// This is a plain GameObject rather than a UIGrid, so OpenChallengeRewardPanel places its
    /// stars by setting their local positions instead of calling Reposition.
    /// </summary>
    public GameObject m_pTotalStarGrid;
    public GameObject m_pChallengeStarContent;




    public void OpenPanel()
	{
        // Found by name on each open, so a scene without an object named "SceneController" that
        // carries LobbyScene_Controller fails here.
        _LobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		gameObject.SetActive(true);
        // Both sub-panels are hidden so that reopening always starts on the map list itself.
        CloseExploreTypeSelectPanel();
        CloseChallengeRewardPanel();

        // Falls back to map 1 when nothing is stored. The tutorial forces map 1, and SelectToggle
        // does not save during the tutorial, so the player's stored choice is kept untouched.
        int preSelectMapId = PlayerPrefs.GetInt("LastSelectMapId",1);
        if (TutorialManager.Instance.isEnable)
        {
            preSelectMapId = 1;
        }
        // The selection is set in MapManager before any toggle changes, so UpdatePanel reads the
        // right map whichever path below runs.
        MapManager.GetInst().SetNowSelectMap(preSelectMapId);
        for (int i = 0; i < m_pMapListTable.transform.childCount; i++) //テーマのループ
		{
            for (int j = 0; j < m_pMapListTable.transform.GetChild(i).Find("Maps").childCount; j++) //マップのループ
			{
                int refItemId = m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;//アイテムId
                if (refItemId == preSelectMapId)
                {
                    // If the toggle is already on, setting it on again changes nothing and raises
                    // no change, so the panel is refreshed directly. Otherwise, turning it on
                    // leaves the refresh to the toggle's change handling, where SelectToggle reads
                    // UIToggle.current.
                    if (m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<UIToggle>().value)
                    {
                        _currentToggle = m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<UIToggle>();
                        UpdatePanel();
                    }
                    else
                    {
                        m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<UIToggle>().value = true;
                    }
                    // This exits only the map loop, so the remaining theme rows are still scanned.
                    break;
                }
            }
		}
	}




	/// <summary>
	/// Re-initialises every theme row and map entry, then fills the detail area from MapManager's
	/// selected map. It ends by starting the list centering, and is called from OpenPanel and
	/// SelectToggle.
	/// </summary>
	public void UpdatePanel()
	{
        for (int i = 0; i < m_pMapListTable.transform.childCount; i++) //テーマのループ
        {
            // Every row and entry is re-initialised from fresh map data, so lock and selection
            // states in the list follow any change since the last refresh.
            m_pMapListTable.transform.GetChild(i).GetComponent<LobbyScene_MapThemaContent>().InitContent();
            for (int j = 0; j < m_pMapListTable.transform.GetChild(i).Find("Maps").childCount; j++) //マップのループ
            {
                int refItemId = m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;//アイテムId
                m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<LobbyScene_MapSelectContent>().InitContent(MapManager.GetInst().GetMapData(refItemId));
            }
        }


        MapManager.MapData nowMapData = MapManager.GetInst().GetNowSelectMap();


        //マップ名
        transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_" + nowMapData.m_iId) + " (Lv." + nowMapData.m_iLevel + ")";

        if (nowMapData.m_isLock)
        {
            // The unlock area's four children are hidden first. The branches below then show only
            // the ones that apply.
            transform.Find("Start").gameObject.SetActive(false);
            transform.Find("Unlock").gameObject.SetActive(true);
            transform.Find("Unlock/Lock").gameObject.SetActive(false);
            transform.Find("Unlock/UnlockBtn").gameObject.SetActive(false);
            transform.Find("Unlock/Label").gameObject.SetActive(false);
            transform.Find("Unlock/Grid").gameObject.SetActive(false);
            m_pMaterialGrid.gameObject.SetActive(false);


            // Only the map right after the last opened one can be unlocked now; any other locked
            // map shows just the Lock icon.
            if (MapManager.GetInst().GetLastOpenMapData().m_iNextId == nowMapData.m_iId)
            {
                transform.Find("Unlock/UnlockBtn").gameObject.SetActive(true);
                transform.Find("Unlock/Label").gameObject.SetActive(true);
                transform.Find("Unlock/Grid").gameObject.SetActive(true);

                //解除条件
                int childCount = m_pUnlockConditionGrid.transform.childCount;
                // DestroyImmediate takes the child out of the hierarchy at once, so GetChild(0)
                // reaches the next child on each pass. The count is read once beforehand because
                // childCount shrinks as children are removed.
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = m_pUnlockConditionGrid.transform.GetChild(0);
                    Object.DestroyImmediate(child.gameObject);
                }
                for (int i = 0; i < nowMapData.m_aUnlockCondition.Length; i++)
                {
                    GameObject obj = NGUITools.AddChild(m_pUnlockConditionGrid.gameObject, m_pUnlockConditionContent);
                    obj.GetComponent<LobbyScene_MapUnlockConditionContent>().Init(nowMapData.m_aUnlockCondition[i]);
                }
                m_pUnlockConditionGrid.GetComponent<UIGrid>().Reposition();

                //解除ボタン
                transform.Find("Unlock/UnlockBtn").GetComponent<UIButton>().defaultColor = new Color(1, 1, 1);
                transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().text = nowMapData.m_iUnlockGold.ToString();
                // Unmet conditions dim the button, image and price to 0.3 grey. Whether the player
                // can afford it is checked only later, in UnlockMap.
                if (MapManager.GetInst().IsUnlockConditionCheck(nowMapData))
                {
                    transform.Find("Unlock/UnlockBtn/Img").GetComponent<UISprite>().color = new Color(1, 1, 1);
                    transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().color = new Color(1, 1, 1);
                }
                else
                {
                    transform.Find("Unlock/UnlockBtn").GetComponent<UIButton>().defaultColor = new Color(0.3f, 0.3f, 0.3f);
                    transform.Find("Unlock/UnlockBtn/Img").GetComponent<UISprite>().color = new Color(0.3f, 0.3f, 0.3f);
                    transform.Find("Unlock/UnlockBtn/Gold").GetComponent<UILabel>().color = new Color(0.3f, 0.3f, 0.3f);
                }
            }
            else //最後に開放したマップの次のマップではない場合
            {
                transform.Find("Unlock/Lock").gameObject.SetActive(true);
            }
        }
        else
        {
            transform.Find("Start").gameObject.SetActive(true);
            transform.Find("Unlock").gameObject.SetActive(false);

            //出現職業
            List<int> jobIdList = new List<int>();
            // Jobs come from both default character tables of every stage. Column 0 of each row is
            // a character id, and that character's job ids are added in first-seen order, skipping
            // 0 and duplicates.
            for (int i = 0; i < nowMapData.m_aStageData.Length; i++)
            {
                //最初のグループ
                for (int j = 0; j < StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aMutationDefault.GetLength(0); j++)
                {
                    // Only column 0, the character id, is read here; the table's other columns are
                    // not used by this panel.
                    int refCharaId = StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aMutationDefault[j, 0];
                    for(int k = 0; k< CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId.Length; k++)
                    {
                        int refJobId = CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId[k];
                        if (!jobIdList.Contains(refJobId) && refJobId != 0)
                        {
                            jobIdList.Add(CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId[k]);
                        }
                    }
                }

                //二番目のグループ
                for (int j = 0; j < StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aCitizenDefault.GetLength(0); j++)
                {
                    int refCharaId = StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aCitizenDefault[j, 0];
                    for (int k = 0; k < CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId.Length; k++)
                    {
                        int refJobId = CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId[k];
                        if (!jobIdList.Contains(refJobId) && refJobId != 0)
                        {
                            jobIdList.Add(CharacterManager.GetInst().GetDefaultGenData(refCharaId).m_aJobId[k]);
                        }
                    }
                }
            }
			m_pJobGrid.gameObject.SetActive(true);
            int childCount = m_pJobGrid.transform.childCount;
            // The job grid is emptied the same way as the condition grid, by always destroying
            // child 0.
            for (int i = 0; i < childCount; i++)
            {
                Transform child = m_pJobGrid.transform.GetChild(0);
                Object.DestroyImmediate(child.gameObject);
            }
            for (int i = 0; i < jobIdList.Count; i++)
            {
                GameObject iconProfile = NGUITools.AddChild(m_pJobGrid.gameObject, m_pJobContent);
                // The icon sprite name is built from the job id, so job 4 uses
                // "lobby_icon_facilities_4" and the label text key "JOB_4".
                iconProfile.transform.Find("Icon").GetComponent<UISprite>().spriteName = "lobby_icon_facilities_" + jobIdList[i];
                iconProfile.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB_" + jobIdList[i]);
            }
			m_pJobGrid.GetComponent<UIGrid>().Reposition();


            //素材
            List<int> itemIdList = new List<int>();
            // Materials are the type-1 item ids in column 0 of each stage's box and monster drop
            // tables, each kept once in first-seen order.
            for (int i = 0; i < nowMapData.m_aStageData.Length; i++)
            {
                for (int j = 0; j < StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aBoxItemSetRate.GetLength(0); j++) //宝箱系素材
                {
                    int refItemId = StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aBoxItemSetRate[j, 0];
                    if (ItemManager.GetInst().GetItemData(refItemId).m_iType == 1 && !itemIdList.Contains(refItemId))
                    {
                        itemIdList.Add(refItemId);
                    }
                }
                for (int j = 0; j < StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aMonsterItemSetRate.GetLength(0); j++) //モンスター系素材
                {
                    int refItemId = StageManager.GetInst().GetStageById(nowMapData.m_aStageData[i]).m_aMonsterItemSetRate[j, 0];
                    if (ItemManager.GetInst().GetItemData(refItemId).m_iType == 1 && !itemIdList.Contains(refItemId))
                    {
                        itemIdList.Add(refItemId);
                    }
                }
                // The map's first-clear and repeat-clear tables are read inside the stage loop, so
                // they are scanned once per stage. The Contains check keeps each item only once.
                if(nowMapData.m_iBossRate != 0)//ボス素材
                {
                    for (int j = 0; j < nowMapData.m_aFirstClearItemSetRate.GetLength(0); j++) //初回クリア素材
                    {
                        int refItemId = nowMapData.m_aFirstClearItemSetRate[j, 0];
                        if (ItemManager.GetInst().GetItemData(refItemId).m_iType == 1 && !itemIdList.Contains(refItemId))
                        {
                            itemIdList.Add(refItemId);
                        }
                    }
                    for (int j = 0; j < nowMapData.m_aSecondClearItemSetRate.GetLength(0); j++) //二回目以降のクリア素材
                    {
                        int refItemId = nowMapData.m_aSecondClearItemSetRate[j, 0];
                        if(ItemManager.GetInst().GetItemData(refItemId).m_iType == 1 && !itemIdList.Contains(refItemId))
                        {
                            itemIdList.Add(refItemId);
                        }
                    }
                }
            }
            m_pMaterialGrid.gameObject.SetActive(true);
            {
                childCount = m_pMaterialGrid.transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = m_pMaterialGrid.transform.GetChild(0);
                    Object.DestroyImmediate(child.gameObject);
                }
                // Items are sorted by ascending grade. Equal grades return 0, and the order within
                // a grade is not stable.
                itemIdList.Sort((a,b) => {
                    if(ItemManager.GetInst().GetItemData(a).m_iGrade > ItemManager.GetInst().GetItemData(b).m_iGrade)
                    {
                        return 1;
                    }
                    else if(ItemManager.GetInst().GetItemData(a).m_iGrade < ItemManager.GetInst().GetItemData(b).m_iGrade)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });
                for (int i = 0; i < itemIdList.Count; i++)
                {
                    GameObject iconProfile = NGUITools.AddChild(m_pMaterialGrid.gameObject, m_pMaterialContent);
                    // Each material icon is scaled to 0.4 of the prefab size in x and y.
                    iconProfile.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
                    ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(itemIdList[i]);
                    // Grades 1, 2 and 3 pick the frame sprite. Any other grade keeps whatever
                    // sprite the prefab has.
                    if(itemData.m_iGrade == 1)
                    {
                        iconProfile.GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
                    }
                    else if(itemData.m_iGrade == 2)
                    {
                        iconProfile.GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
                    }
                    else if(itemData.m_iGrade == 3)
                    {
                        iconProfile.GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
                    }
                    iconProfile.transform.Find("Img").GetComponent<UISprite>().spriteName = "item_" + ItemManager.GetInst().GetItemData(itemIdList[i]).m_strResName;
                }
                m_pMaterialGrid.GetComponent<UIGrid>().Reposition();
            }


            //チュートリアルのポイント
            if (TutorialManager.Instance.isEnable == false && PlayerPrefs.GetInt("ExploreStart",0) == 0 && PlayerPrefs.GetInt("GuideStep",1) == 1)
            {
                _LobbyScene.GuideFocusOn(transform.Find("Start/StartBtn"), true);
            }

        }
        // Centering runs on every refresh, including when the refresh came from a click in the
        // list itself.
        StartCoroutine(DelayCenterPos());
    }

    /// <summary>
    /// Waits for the end of the frame, so the list and grids laid out during this frame have
    /// settled. It then centres the theme row holding the selected map, not the map entry itself.
    /// The flag is needed because each break leaves only one loop.
    /// </summary>
    IEnumerator DelayCenterPos()
    {
        yield return new WaitForEndOfFrame();
        bool findMap = false;
        for (int i = 0; i < m_pMapListTable.transform.childCount; i++) //テーマのループ
        {
            for (int j = 0; j < m_pMapListTable.transform.GetChild(i).Find("Maps").childCount; j++) //マップのループ
            {
                int refItemId = m_pMapListTable.transform.GetChild(i).Find("Maps").GetChild(j).GetComponent<LobbyScene_MapSelectContent>().m_iMapId;//アイテムId
                if (refItemId == MapManager.GetInst().GetNowSelectMap().m_iId)
                {
                    findMap = true;
                    m_pMapListTable.GetComponent<UICenterOnChild>().CenterOn(m_pMapListTable.transform.GetChild(i));
                    break;
                }
            }
            if (findMap)
            {
                break;
            }
        }
    }



    /// <summary>
    /// Handler that reads NGUI's UIToggle.current, so it only works while called from a toggle's
    /// change notification.
    /// </summary>
    public void SelectToggle()
    {
        UIToggle t = UIToggle.current;
        // A toggle being turned off also raises a change. Acting only on "on" means a switch
        // between maps refreshes once, not twice.
        if (t.value)
        {
            _currentToggle = t;
            int refMapId = t.GetComponent<LobbyScene_MapSelectContent>().m_iMapId;
            if (!TutorialManager.Instance.isEnable)
            {
                // The choice is saved only outside the tutorial, so the tutorial's forced map 1
                // never replaces the stored choice.
                PlayerPrefs.SetInt("LastSelectMapId", refMapId);
            }
            MapManager.GetInst().SetNowSelectMap(refMapId);
            UpdatePanel();
        }

    }

	/// <summary>
	/// Only closes this panel and the black background; it opens no other panel.
	/// </summary>
	public void ShowCitizenList()
	{
        ClosePanel();
    }

    /// <summary>
    /// The request is sent only when three checks pass in order: the selected map is the next one
    /// after the last opened map, its conditions are met, and the gold is enough. If either of the
    /// first two fails, nothing happens at all.
    /// </summary>
    public void UnlockMap()
    {
        if(MapManager.GetInst().GetNowSelectMap().m_iId == MapManager.GetInst().GetLastOpenMapData().m_iNextId)
        {
            if (MapManager.GetInst().IsUnlockConditionCheck(MapManager.GetInst().GetNowSelectMap()))
            {
                // Equal gold is enough: a cost of 500 with exactly 500 gold sends the request.
                if (MapManager.GetInst().GetNowSelectMap().m_iUnlockGold <= PlayerManager.GetInst().GetGold())
                {
                    _LobbyScene.m_pLobbyWebRequest.UnlockMap(MapManager.GetInst().GetNowSelectMap().m_iId);
                }
                else
                {
                    // When gold is short, an OK/Cancel dialog offers the market. The JSON data
                    // carries "State" = "MapSelect" along with the GoMarket state.
                    JsonObjectCollection dataCol = new JsonObjectCollection();
                    dataCol.Add(new JsonStringValue("State", "MapSelect"));
                    _LobbyScene.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, dataCol);
                }
            }
        }
    }

    /// <summary>
    /// 普通探索開始ボタン
    /// </summary>
    public void NormalExploreBtn()
    {
        ClosePanel();
        _LobbyScene.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.ExploreStart, true);

        // The tutorial step is advanced only after the citizen list panel has been opened.
        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
    }

    /// <summary>
    /// チャレンジ探索開始ボタン
    /// </summary>
    public void ChallengeExploreBtn()
    {
        ClosePanel();
        _LobbyScene.OpenAutoExploreCitizenListPanel(LobbyScene_AutoExploreCitizenListPanel.PanelState.ChallengeExplore, true);
    }

    /// <summary>
    /// 探索タイプ選択パネルを開く
    /// </summary>
    public void OpenExploreTypeSelectPanel()
    {
        // Fills the sub-panel from the selected map: name, challenge stars, goal and best times,
        // lock state, and the boss widgets.
        m_pExploreTypeSelectPanel.gameObject.SetActive(true);
        MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();
        m_pExploreTypeSelectPanel.transform.Find("MapName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_"+mapData.m_iId);

        int childCount = m_pChallengeStarGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = m_pChallengeStarGrid.transform.GetChild(0);
            Object.DestroyImmediate(child.gameObject);
        }
        // One star per two record entries plus one, rounded up. With 3 entries, (3+1)/2 gives 2
        // stars; with 4 entries, 5/2 = 2.5 rounds up to 3.
        float starCnt = Mathf.CeilToInt((mapData.m_aChallengeRecordData.Length+1) / 2f);
        // m_iNowStar counts half stars, so halving gives whole stars; a value of 3 gives 1.5.
        float nowStarCnt = mapData.m_iNowStar / 2f;
        for (int i = 0; i < starCnt; i++)
        {
            GameObject star = NGUITools.AddChild(m_pChallengeStarGrid.gameObject, m_pChallengeStarContent);
            star.transform.Find("Sprite").gameObject.SetActive(true);

            // Each star uses up 1 from the running count. Starting at 1.5 with 3 stars gives full,
            // then half (0.5), then a hidden sprite (-0.5).
            if (nowStarCnt >= 1)
            {
                star.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_full";
            }
            else if (nowStarCnt > 0 && nowStarCnt < 1)
            {
                star.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_half";
            }
            else
            {
                star.transform.Find("Sprite").gameObject.SetActive(false);
            }
            nowStarCnt -= 1;
        }
        m_pChallengeStarGrid.Reposition();

        // Entry 0 of the record data is shown as the goal time, so the array needs at least one
        // entry.
        m_pExploreTypeSelectPanel.transform.Find("GoalRecord").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(mapData.m_aChallengeRecordData[0]);


        // The best-record label is reset to its default text and 0.94 grey on every open, because
        // the same label is reused for each map.
        m_pExploreTypeSelectPanel.transform.Find("BestRecord").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NOT_EXIST_RECORD");
        m_pExploreTypeSelectPanel.transform.Find("BestRecord").GetComponent<UILabel>().color = new Color(0.94f,0.94f,0.94f);
        m_pExploreTypeSelectPanel.transform.Find("BestRecord/Sprite").GetComponent<UISprite>().color = new Color(0.94f, 0.94f, 0.94f);

        if (MapManager.GetInst().IsChallengeConditionCheck(mapData))
        {
            m_pExploreTypeSelectPanel.transform.Find("Lock").gameObject.SetActive(false);
            m_pExploreTypeSelectPanel.transform.Find("ChallengeReadyBtn").gameObject.SetActive(true);
            m_pExploreTypeSelectPanel.transform.Find("ConditionWarning").gameObject.SetActive(true);
            m_pExploreTypeSelectPanel.transform.Find("BestRecord").gameObject.SetActive(true);
            // A record of 0 means none yet. A record at or under the goal (for example 90 against
            // a goal of 120) turns the label and its sprite yellow.
            if(mapData.m_iNowChallengeRecord != 0)
            {
                m_pExploreTypeSelectPanel.transform.Find("BestRecord").GetComponent<UILabel>().text = SubUtill.GetTimeBySecond(mapData.m_iNowChallengeRecord);
                if(mapData.m_iNowChallengeRecord <= mapData.m_aChallengeRecordData[0])
                {
                    m_pExploreTypeSelectPanel.transform.Find("BestRecord").GetComponent<UILabel>().color = new Color(1f, 1f, 0f);
                    m_pExploreTypeSelectPanel.transform.Find("BestRecord/Sprite").GetComponent<UISprite>().color = new Color(1f, 1f, 0f);
                }
            }
        }
        else
        {
            m_pExploreTypeSelectPanel.transform.Find("Lock").gameObject.SetActive(true);
            m_pExploreTypeSelectPanel.transform.Find("ChallengeReadyBtn").gameObject.SetActive(false);

            // For a boss map, the lock message names this map. Otherwise it names the map in
            // m_iNextId.
            if (mapData.m_iBossRate != 0)
            {
                m_pExploreTypeSelectPanel.transform.Find("Lock/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CHALLENGE_BOSS_CONDITION", LanguageManager.GetInst().GetText("MAP_" + mapData.m_iId));
            }
            else
            {
                m_pExploreTypeSelectPanel.transform.Find("Lock/Label").GetComponent<UILabel>().text = 
                    LanguageManager.GetInst().GetText("CHALLENGE_NORMAL_CONDITION", LanguageManager.GetInst().GetText("MAP_"+mapData.m_iNextId));
            }

            m_pExploreTypeSelectPanel.transform.Find("ConditionWarning").gameObject.SetActive(false);

        }

        // The boss-related widgets are hidden first, so that a map without a boss does not show
        // the previous map's boss.
        m_pExploreTypeSelectPanel.transform.Find("BossImg").gameObject.SetActive(false);
        m_pExploreTypeSelectPanel.transform.Find("RandomBoxImg").gameObject.SetActive(false);
        m_pExploreTypeSelectPanel.transform.Find("IsClear").gameObject.SetActive(false);

        if (mapData.m_iBossRate != 0) //ボスがいたら
        {
            //探索開始ボタンの位置調整
            m_pExploreTypeSelectPanel.transform.Find("ExploreReadyBtn").localPosition = new Vector3(0,-440,0);

            m_pExploreTypeSelectPanel.transform.Find("BossImg").gameObject.SetActive(true);
            m_pExploreTypeSelectPanel.transform.Find("RandomBoxImg").gameObject.SetActive(true);
            m_pExploreTypeSelectPanel.transform.Find("BossImg").GetComponent<UISprite>().spriteName = "thumbnail_monster_" + MonsterManager.GetInst().GetMonsterData(mapData.m_iBossId).m_strThumbnailName;
            m_pExploreTypeSelectPanel.transform.Find("BossImg").GetComponent<UISprite>().MakePixelPerfect();

            if (mapData.m_isClear) //クリアしていたら
            {
                m_pExploreTypeSelectPanel.transform.Find("IsClear").gameObject.SetActive(true);

            }
        }
        else
        {
            //探索開始ボタンの位置調整
            m_pExploreTypeSelectPanel.transform.Find("ExploreReadyBtn").localPosition = new Vector3(0, -315, 0); 
        }

        // In the tutorial, opening this sub-panel advances the tutorial step.
        if (TutorialManager.Instance.isEnable)
        {
            TutorialManager.Instance.NextStep();
        }
    }

    /// <summary>
    /// 探索タイプ選択パネルを閉じる
    /// </summary>
    public void CloseExploreTypeSelectPanel()
    {
        m_pExploreTypeSelectPanel.gameObject.SetActive(false);
    }




    /// <summary>
    /// チャレンジ報酬パネルを開く
    /// </summary>
    public void OpenChallengeRewardPanel(int themaId)
    {
        // Counts the theme's half stars over its maps, lays the total out as star icons in
        // alternating rows, then rebuilds the reward list.
        MapManager.ThemaData themaData = MapManager.GetInst().GetMapThemaData(themaId);

        m_pChallengeRewardPanel.gameObject.SetActive(true);
        m_iSelectThemaId = themaId;
        m_pChallengeRewardPanel.transform.Find("Title").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + themaId);


        int childCount = m_pTotalStarGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = m_pTotalStarGrid.transform.GetChild(0);
            Object.DestroyImmediate(child.gameObject);
        }


        int starCount = 0;
        int nowStarCnt = 0;
        for (int i = 0; i < MapManager.GetInst().m_lMapDataList.Count; i++)
        {
            // Map id 100 is left out of the theme's star totals.
            if (MapManager.GetInst().m_lMapDataList[i].m_iThemaId == themaData.m_iId && MapManager.GetInst().m_lMapDataList[i].m_iId != 100)
            {
                // Each map adds its record entries plus one to the half-star total. Its earned
                // half stars are summed separately.
                starCount += MapManager.GetInst().m_lMapDataList[i].m_aChallengeRecordData.Length+1;
                nowStarCnt += MapManager.GetInst().m_lMapDataList[i].m_iNowStar;
            }
        }
        // Rounding happens after the sum, not per map. Two maps with 3 entries each give 4+4 = 8
        // half stars, so 4 icons.
        int challengeStarCnt = Mathf.CeilToInt(starCount / 2f);
        float nowStarCount = nowStarCnt / 2f;

        // Rows alternate between 4 and 5 stars, starting with 4. Stars are 60 apart, and each new
        // row sits 60 lower, starting at y 220.
        float topPosY = 220;
        float starPosX4 = -90;
        float starPosX5 = -120;
        float starPos = 60;
        float star2 = 60;
        int starCnt = 4;
        int heightCnt = 0;
        int totalStarCnt = 0;
        while(true)
        {
            bool exit = false;
            for (int i = 0; i < starCnt; i++)
            {
                GameObject star = NGUITools.AddChild(m_pTotalStarGrid.gameObject, m_pChallengeStarContent);
                star.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                if (starCnt == 4)
                {
                    // A 4-star row starts at x -90, giving -90, -30, 30, 90; a 5-star row starts
                    // at -120, giving -120 to 120. Both rows are centred on 0.
                    star.transform.localPosition = new Vector3(starPosX4 + starPos * i, topPosY - star2 * heightCnt, 0);
                }
                else if (starCnt == 5)
                {
                    star.transform.localPosition = new Vector3(starPosX5 + starPos * i, topPosY - star2 * heightCnt, 0);
                }

                star.transform.Find("Sprite").gameObject.SetActive(true);

                // The same full, half or hidden rule as the explore panel applies, spending 1
                // whole star per icon.
                if (nowStarCount >= 1)
                {
                    star.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_full";
                }
                else if (nowStarCount > 0 && nowStarCount < 1)
                {
                    star.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_half";
                }
                else
                {
                    star.transform.Find("Sprite").gameObject.SetActive(false);
                }
                nowStarCount -= 1;

                totalStarCnt += 1;
                // The loop ends the moment the placed count reaches the rounded star total, which
                // can leave the last row partly filled.
                if (challengeStarCnt == totalStarCnt)
                {
                    exit = true;
                    break;
                }
            }
            if (exit)
            {
                break;
            }
            else
            {
                // Switches the size of the next row between 4 and 5.
                if(starCnt == 4)
                {
                    starCnt = 5;
                }else if(starCnt == 5)
                {
                    starCnt = 4;
                }
            }
            heightCnt++;
        }



        childCount = m_pChallengeRewardGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = m_pChallengeRewardGrid.transform.GetChild(0);
            Object.DestroyImmediate(child.gameObject);
        }

        for(int i = 0; i < themaData.m_lChallengeRewardData.Count; i++)
        {
            GameObject content = NGUITools.AddChild(m_pChallengeRewardGrid.gameObject, m_pChaalengeRewardContent);
            // Each reward entry receives the raw half-star total, not the halved star count used
            // for the icons.
            content.GetComponent<LobbyScene_ChallengeRewardContent>().Init(nowStarCnt,themaId,themaData.m_lChallengeRewardData[i]);
        }

        m_pChallengeRewardGrid.Reposition();

    }
    /// <summary>
    /// チャレンジ報酬パネルを閉じる
    /// </summary>
    public void CloseChallengeRewardPanel()
    {
        m_pChallengeRewardPanel.gameObject.SetActive(false);
    }

    public void ClosePanel()
	{
		// The shared black background is hidden together with the panel. Every button that leaves
		// this screen goes through here.
		_LobbyScene.m_pBlackBG.SetActive(false);
		gameObject.SetActive(false);
    }


    public void GuideBtn()
    {
        ClosePanel();
        // The guide list opens in its MapSelect state after this panel is closed.
        _LobbyScene.OpenGuideListPanel(LobbyScene_GuideListPanel.PanelState.MapSelect);
    }
}
