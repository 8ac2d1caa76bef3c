/*
 * Shows one character's auto-explore run on a map theme. OpenPanel finds the owned character whose
 * id equals the theme's auto-explore character serial, skins three background layers and the
 * costume, then calls CharacterStateUpdate. CharacterStateUpdate redraws the pet, the buttons, the
 * stats, the item grid and the time according to the theme's auto-explore state. Update scrolls
 * and wraps the background layers and calls SecondUpdate about every 0.5 s. SecondUpdate can send
 * a move request or reprice the ruby button until m_isSecondUpdateLock is set; the button handlers
 * set that lock before they send their own requests. Update reads m_pThemaData without a null
 * check, so OpenPanel has to run before the first Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;
using Spine;
using Spine.Unity;

/// <summary>
/// 로비 씬 자동탐색 종보 패널.
/// </summary>
public class LobbyScene_AutoExploreInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Remembers which panel opened this one; ClosePanel reads it to decide which panel to reopen.
    /// </summary>
    public enum PanelState
    {
        /// <summary>
        /// ClosePanel reopens the auto-explore list panel for this value.
        /// </summary>
        List,
        /// <summary>
        /// ClosePanel reopens the map select panel for this value.
        /// </summary>
        Explore,
    }

    /// <summary>
    /// Each background layer is an array of tiles laid out 1278 units apart; Update moves this
    /// layer at 0.2 per second.
    /// </summary>
    public UISprite[]    m_pScrollBack1; // 스크롤 배경 1.
    /// <summary>
    /// Update moves this layer at 0.3 per second, so it scrolls the fastest of the three.
    /// </summary>
    public UISprite[]    m_pScrollBack2; // 스크롤 배경 2.
    /// <summary>
    /// Only the positions of these tiles are set in code. Update moves this layer at 0.1 per
    /// second, the slowest.
    /// </summary>
    public UISprite[]    m_pScrollBack3; // 스크롤 배경 3.

    public UILabel       m_pItemCntLabel;       // 아이템 갯수 라벨.
    public UILabel       m_pExploreTimeLabel;   // 탐색 시간 라벨.
    /// <summary>
    /// CharacterStateUpdate empties this grid and refills it with one cell per owned item entry
    /// each time it runs.
    /// </summary>
    public UIGrid        m_pGetItemGrid;        // 획득한 아이템 그리드.
    /// <summary>
    /// Template copied into the grid for each owned item entry.
    /// </summary>
    public GameObject    m_pGetItemContent;     // 획득한 아이템 컨텐츠.
    public UIAtlas       m_pInvenAtlas;         // 인벤 아틀라스.
    public UIAtlas       m_pThumbnailItemAtlas; // 썸네일 아이템 아틀라스.

    /// <summary>
    /// OpenPanel uses atlas 1 for CrystalMine and DropSee, atlas 2 for StarPipe and
    /// SandFlowerGarden, atlas 3 for MineArch and AloneGraveyard, and atlas 4 for every other
    /// theme.
    /// </summary>
    public UIAtlas       m_pAutoMapAtlas1;      // 자동탐색 맵 아틀라스 1.
    public UIAtlas       m_pAutoMapAtlas2;      // 자동탐색 맵 아틀라스 2.
    public UIAtlas       m_pAutoMapAtlas3;      // 자동탐색 맵 아틀라스 3.
    public UIAtlas       m_pAutoMapAtlas4;      // 자동탐색 맵 아틀라스 4.

    public UILabel       m_pName;               // 이름.
    /// <summary>
    /// Costume, face and animation are set on this skeleton, and the pet copy is parented under its
    /// transform.
    /// </summary>
    public SkeletonAnimation m_pCitizenSkeleton;     // 시민 스켈레톤.
    /// <summary>
    /// Points into an instantiated pet copy, not into a prefab; it is null while no pet is shown,
    /// and CharacterStateUpdate destroys the copy before it builds a new one.
    /// </summary>
    public SkeletonAnimation m_pPetSkeleton;         // 펫 스켈레톤.

    public GameObject    m_pButtonState;        // 버튼 상태.

    /// <summary>
    /// Set in OpenPanel and read only by ClosePanel and GetPanelState.
    /// </summary>
    private PanelState                                  m_ePanelState;     //패널 상태.
    private MapManager.ThemaData                        m_pThemaData;      //테마 데이터.
    private CharacterManager.CharacterOwn               m_pCharacterOwn;   // 캐릭터 소유 정보.
    /// <summary>
    /// While true, SecondUpdate only refreshes the time label: it sends no move request and leaves
    /// the ruby label alone. OpenPanel and SetSecondUpdateLock(false) are the only places that
    /// clear it.
    /// </summary>
    private bool                                        m_isSecondUpdateLock;  // 초 업데이트 잠금.
    /// <summary>
    /// Collects Time.deltaTime until it reaches 0.5 s.
    /// </summary>
    private float                                       m_fSecondTimer;        // 초 타이머.
    /// <summary>
    /// Cached by OpenPanel for SecondUpdate; the button handlers and ClosePanel look the controller
    /// up again on their own.
    /// </summary>
    private LobbyScene_Controller                       m_pLobbyScene;         // 로비씬 컨트롤러.

    /// <summary>
    /// 자동탐색 종보 패널 열기.
    /// </summary>
    /// <param name="state">패널 상태(리스트/탐색).</param>
    /// <param name="themaId">테마 아이디.</param>
    public void OpenPanel( PanelState state, int themaId)
    {
        // 플래그를 킨다.
        gameObject.SetActive( true);

        // 로비 씬을 가져온다.
        m_pLobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();
        
        /// 패널 상태 저장.
        m_ePanelState   = state;

        // 초 업데이트 잠금을 푼다.
        m_isSecondUpdateLock    = false;
        // 초 타이머를 초기화한다.
        m_fSecondTimer          = 0;

        // 테마 데이터 가져오기.
        m_pThemaData        = MapManager.GetInst().GetMapThemaData( themaId);

        // 캐릭터 가져오기.
        for( int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; ++i)
        {
            // Finds the owned character whose id equals the theme's auto-explore character serial;
            // break keeps the first match.
            if( PlayerManager.GetInst().m_lCharacterList[i].m_iId == m_pThemaData.m_iAECharacterSrl)
            {
                // The name, costume and every later stat, item and request read from this entry.
                m_pCharacterOwn = PlayerManager.GetInst().m_lCharacterList[i];
                break;
            }
        }
        // 이름 등록.
        m_pName.text        = m_pCharacterOwn.m_pData.m_strName;

        // 타이틀 등록.
        transform.Find( "Title").GetComponent<UILabel>().text       = LanguageManager.GetInst().GetText("AUTO_EXPLORE_TITLE", LanguageManager.GetInst().GetText("MAP_THEMA_NAME_" + m_pThemaData.m_iId));


        // 배경 초기화.
        for ( int i = 0; i < m_pScrollBack1.Length; ++i)
        {
            // 배경1 설정.
            if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.CrystalMine  || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.DropSee)
            {
                // Back layer atlas by theme group; layer 2 below uses the same grouping.
                m_pScrollBack1[i].atlas = m_pAutoMapAtlas1;
            }
            else if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.StarPipe || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.SandFlowerGarden)
            {
                m_pScrollBack1[i].atlas = m_pAutoMapAtlas2;
            }
            else if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.MineArch || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.AloneGraveyard)
            {
                m_pScrollBack1[i].atlas = m_pAutoMapAtlas3;
            }
            else
            {
                m_pScrollBack1[i].atlas = m_pAutoMapAtlas4;
            }
            // Sprite name is built from the theme id, so theme 3 uses "automap_bg_back_3".
            m_pScrollBack1[i].spriteName = "automap_bg_back_" + m_pThemaData.m_iId;
            // Tiles start at 0, -1278, -2556 and so on, leftward from the origin; the wrap logic
            // in Update keeps this same 1278 spacing.
            m_pScrollBack1[i].transform.localPosition = new Vector3( -1278 * i, 0, 0);
        }

        // 배경 초기화.
        for ( int i = 0; i < m_pScrollBack2.Length; ++i)
        {
            // 배경2 설정.
            if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.CrystalMine  || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.DropSee)
            {
                m_pScrollBack2[i].atlas = m_pAutoMapAtlas1;
            }
            else if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.StarPipe || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.SandFlowerGarden)
            {
                m_pScrollBack2[i].atlas = m_pAutoMapAtlas2;
            }
            else if (m_pThemaData.m_iId == (int)AppDefine.MapThemaId.MineArch || m_pThemaData.m_iId == (int)AppDefine.MapThemaId.AloneGraveyard)
            {
                m_pScrollBack2[i].atlas = m_pAutoMapAtlas3;
            }
            else
            {
                m_pScrollBack2[i].atlas = m_pAutoMapAtlas4;
            }
            // Front layer sprite comes from the same atlas group, for example "automap_bg_front_3"
            // for theme 3.
            m_pScrollBack2[i].spriteName = "automap_bg_front_" + m_pThemaData.m_iId;
            m_pScrollBack2[i].transform.localPosition = new Vector3( -1278 * i, 0, 0);
        }

        // 배경 초기화.
        for ( int i = 0; i < m_pScrollBack3.Length; ++i)
        {
            // Layer 3 keeps the atlas and sprite set in the inspector; only its tile positions are
            // reset.
            m_pScrollBack3[i].transform.localPosition = new Vector3( -1278 * i, 0, 0);
        }

        // 코스튬 설정.
        CharacterManager.GetInst().SetBaseCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData);
        // Equipped item costumes from m_lEquipItem are applied after the base costume. Both run
        // before CharacterStateUpdate sets the face and adds the pet.
        CharacterManager.GetInst().SetEquipItemCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData, m_pCharacterOwn.m_lEquipItem);

        // 캐릭터 상태 변경.
        CharacterStateUpdate();
    }

    /// <summary>
    /// 캐릭터 상태 업데이트.
    /// </summary>
    public void CharacterStateUpdate()
    {
        // 버튼 상태 초기화.
        m_pButtonState.transform.Find( "Normal").gameObject.SetActive( false);
        // All three button groups are hidden first, so at most the one matching the current state
        // is turned back on below. A state outside the four handled ones leaves all of them
        // hidden.
        m_pButtonState.transform.Find( "Return").gameObject.SetActive( false);
        // The child is looked up by the name "Rivaval" as it stands.
        m_pButtonState.transform.Find( "Rivaval").gameObject.SetActive( false);

        // 펫이 있다면 리소스 삭제.
        if( m_pPetSkeleton != null)
        {
            // The pet skeleton sits at SkeletonObjects/FrontSkeleton, so parent.parent is the root
            // of the pet copy. Removing it stops repeated calls from piling up pets.
            Destroy( m_pPetSkeleton.transform.parent.parent.gameObject);
            m_pPetSkeleton  = null;
        }

        // 아이템 갯수 카운트.
        int itemCount       = 0;
        // Sums stack counts, not entries: two entries of 3 and 5 give 8.
        for( int i=0; i < m_pCharacterOwn.m_lHaveItem.Count; ++i)
            itemCount += m_pCharacterOwn.m_lHaveItem[ i].m_iCount;
        // Compared with the sum below; for example a maximum of 10 shows "8/10" in white and
        // "10/10" in red.
        int itemMax     = CharacterManager.GetInst().GetAutoItemMaxCount( m_pCharacterOwn);
        m_pItemCntLabel.text     = itemCount + "/" + itemMax; // 아이템 갯수 등록.
        // 아이템을 다 차면 글자 색 빨간색 아니면 다시 하얀색 등록.
        if( itemCount >= itemMax)
            m_pItemCntLabel.color       = new Color( 1, 0, 0);
        else
            m_pItemCntLabel.color       = new Color( 1, 1, 1);

        // 펫이 있다면 등록. (4: 펫 장착 타입)
        if( m_pCharacterOwn.GetEquipItemData( 4) != null)
        {
            // Resource name of the item equipped in slot 4, resolved through its item data.
            string petName  = ItemManager.GetInst().GetItemData( m_pCharacterOwn.GetEquipItemData( 4).m_iId).m_strResName;
            // Instantiated as a child of the citizen skeleton, so the pet follows its transform,
            // including the 180 degree flip used in the Return state.
            GameObject pet      = Instantiate(ResourcesManager.GetInst().GetBotResources( petName), m_pCitizenSkeleton.transform) as GameObject;
            // Offset 0.75 to the side of the citizen in the parent's local space.
            pet.transform.localPosition = new Vector3( 0.75f, 0, 0);
            pet.transform.localScale    = new Vector3( 1, 1, 1);
            pet.tag             = "Untagged";
            pet.transform.Find("SkeletonObjects/FrontSkeleton").gameObject.layer   = 15;
            // Destroy takes effect at the end of the frame, so these components still exist for
            // the rest of this call.
            Destroy( pet.GetComponent<Rigidbody2D>());
            Destroy( pet.GetComponent<Bot>());
            Destroy( pet.transform.Find("AttackRange").gameObject);
            // Cached so the state branches below can animate the pet and the next call can remove
            // it.
            m_pPetSkeleton      = pet.transform.Find("SkeletonObjects/FrontSkeleton").GetComponent<SkeletonAnimation>();
        }

        // 자동탐색 대기중일때.
        if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Ready)
        {
            // 캐릭터 애니메이션과 방향을 설정한다.
            CharacterManager.GetInst().SetFaceCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData, "nomal");
            // Ready: loops "run" facing forward while Update scrolls the background right.
            m_pCitizenSkeleton.AnimationState.SetAnimation(0, "run", true);
            if( m_pPetSkeleton != null)
                m_pPetSkeleton.AnimationState.SetAnimation( 0, "run", true);
            // Zero rotation is the forward direction; the Return state mirrors it with 180 on Y.
            m_pCitizenSkeleton.transform.localRotation   = Quaternion.Euler( 0, 0, 0);

            // 대기 상태 버튼을 킨다.
            m_pButtonState.transform.Find( "Normal").gameObject.SetActive( true);
        } 
        // 귀환중 일때.
        else if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Return)
        {
            // 캐릭터 애니메이션과 방향을 설정한다.
            CharacterManager.GetInst().SetFaceCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData, "nomal");
            // Return: same run loop, but mirrored to match the leftward scroll in Update.
            m_pCitizenSkeleton.AnimationState.SetAnimation(0, "run", true);
            if( m_pPetSkeleton != null)
                m_pPetSkeleton.AnimationState.SetAnimation( 0, "run", true);
            // A 180 degree Y rotation flips the citizen and its pet child.
            m_pCitizenSkeleton.transform.localRotation   = Quaternion.Euler( 0, 180, 0);

            // 귀환 상태 버튼을 킨다.
            m_pButtonState.transform.Find( "Return").gameObject.SetActive( true);
            // Price from GetFastRetrunRuby; SecondUpdate refreshes this text every tick while
            // unlocked.
            m_pButtonState.transform.Find( "Return/RubyReturnBtn/Label").GetComponent<UILabel>().text   = LanguageManager.GetInst().GetText("CUBE_RETURN", GetFastRetrunRuby().ToString());

            // 재탐색 활성화 상태 검사.
            if( itemCount >= itemMax)
                m_pButtonState.transform.Find( "Return/ReExploreBtn").gameObject.SetActive( false);
            else
                m_pButtonState.transform.Find( "Return/ReExploreBtn").gameObject.SetActive( true);
        }
        // 라이벌 전투중일때.
        else if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Rival)
        {
            // 캐릭터 애니메이션과 방향을 설정한다.
            CharacterManager.GetInst().SetFaceCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData, "dead");
            // Rival: "dead" face with a looping "death" animation, the pet idles, and Update stops
            // scrolling.
            m_pCitizenSkeleton.AnimationState.SetAnimation(0, "death", true);
            if( m_pPetSkeleton != null)
                m_pPetSkeleton.AnimationState.SetAnimation( 0, "idle", true);
            m_pCitizenSkeleton.transform.localRotation   = Quaternion.Euler( 0, 0, 0);

            // 부활 상태 버튼을 킨다.
            m_pButtonState.transform.Find( "Rivaval").gameObject.SetActive( true);
        }
        else if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Exit) // 라이벌 전투 후 입장중.
        {
            // 캐릭터 애니메이션과 방향을 설정한다.
            CharacterManager.GetInst().SetFaceCostume( m_pCitizenSkeleton, m_pCharacterOwn.m_pData, "nomal");
            // Exit: "walkheavy" loop, the pet idles, and Update does not scroll; the button shown
            // is the same as in Ready.
            m_pCitizenSkeleton.AnimationState.SetAnimation(0, "walkheavy", true);
            if( m_pPetSkeleton != null)
                m_pPetSkeleton.AnimationState.SetAnimation( 0, "idle", true);
            m_pCitizenSkeleton.transform.localRotation   = Quaternion.Euler( 0, 0, 0);

            // 대기 상태 버튼을 킨다.
            m_pButtonState.transform.Find( "Normal").gameObject.SetActive( true);  
        }


        // 캐릭터 레벨을 계산한다.
        int lv      = CharacterManager.GetInst().GetCitizenLevelByExp( m_pCharacterOwn.GetExp());
        // Experience at the start of the current level: the next-level threshold stored for level
        // lv - 1, or 0 when that level has no data.
        int nowLevelExp     = CharacterManager.GetInst().GetCitizenLevelData( lv - 1) == null ? 0 : CharacterManager.GetInst().GetCitizenLevelData( lv - 1).m_iNextExp;
        // Worked example: lv 3, level 2 threshold 300, level 3 threshold 700, current exp 450
        // gives haveExp 150.
        int haveExp         = CharacterManager.GetInst().GetNowExp( m_pCharacterOwn) - nowLevelExp;
        // With the numbers above, maxExp is 700 - 300 = 400; the ratio is then 0.375 and the label
        // reads "150 / 400".
        int maxExp          = CharacterManager.GetInst().GetCitizenLevelData( lv).m_iNextExp - nowLevelExp;

        // 경험치양 비율을 계산한다.
        float expRatio      = (float)haveExp / (float)maxExp;

        // 레벨과 경험치 등록.
        transform.Find( "Level").GetComponent<UILabel>().text        = lv.ToString();
        // The slider value is the fraction of the current level already earned.
        transform.Find( "Exp").GetComponent<UISlider>().value        = expRatio;
        transform.Find( "Exp/Label").GetComponent<UILabel>().text        = haveExp + " / " + maxExp;

        // RP를 등록.
        transform.Find( "Rp").GetComponent<UISlider>().value         = (float)CharacterManager.GetInst().GetNowRp( m_pCharacterOwn) / (float)CharacterManager.GetInst().GetMaxRp( m_pCharacterOwn);
        // RP is shown as a now/max fraction; for example 30 of 50 gives a slider value of 0.6 and
        // the label "30 / 50".
        transform.Find( "Rp/Label").GetComponent<UILabel>().text         = ( CharacterManager.GetInst().GetNowRp( m_pCharacterOwn)) + " / " + ( CharacterManager.GetInst().GetMaxRp( m_pCharacterOwn));

        // HP를 등록.
        transform.Find( "Hp").GetComponent<UISlider>().value         = (float) CharacterManager.GetInst().GetNowHp( m_pCharacterOwn) / (float)CharacterManager.GetInst().GetMaxHp( m_pCharacterOwn);
        // HP uses the same now/max layout as RP.
        transform.Find( "Hp/Label").GetComponent<UILabel>().text         = ( CharacterManager.GetInst().GetNowHp( m_pCharacterOwn)) + " / " + ( CharacterManager.GetInst().GetMaxHp( m_pCharacterOwn));

        // 라이벌 전투 혹은 결계 입장중일때는 붉은색으로 등록함.
        if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Rival || m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Exit)
        {
            // 타임 라벨은 붉은색으로 등록함.
            m_pExploreTimeLabel.color       = new Color( 1, 0, 0);
            // 타이틀 색을 붉은색으로 등록함.
            transform.Find( "Title").GetComponent<UILabel>().color  = new Color( 1, 0, 0);
        }
        else
        {
            // 타임 라벨은 흰색으로 등록함.
            m_pExploreTimeLabel.color       = new Color( 1, 1, 1);
            // 타이틀 색을 흰색으로 등록함.
            transform.Find( "Title").GetComponent<UILabel>().color  = new Color( 1, 1, 1);
        }

        // 획득한 아이템을 등록.
        // 기존 획득한 아이템 그리드 제거.
        int transformEndpoint       = m_pGetItemGrid.transform.childCount;
        // The count is taken before the loop and index 0 is removed each time. DestroyImmediate
        // detaches the child at once, so the next GetChild(0) gets the next child; a deferred
        // Destroy would keep returning the same child.
        for( int i=0; i < transformEndpoint; ++i)
        {
            // 추가한 맴버를 앞에서부터 하나씩 지운다.
            Transform child = m_pGetItemGrid.transform.GetChild(0);
            // The removal also has to be immediate so that Reposition below lays out only the new
            // cells.
            DestroyImmediate(child.gameObject);
        }
        // 획득한 아이템 그리드 등록.
        for( int i=0; i< m_pCharacterOwn.m_lHaveItem.Count; ++i)
        {
            // One grid cell is created for each owned item entry, whatever its count.
            ItemManager.ItemData itemData   = ItemManager.GetInst().GetItemData( m_pCharacterOwn.m_lHaveItem[ i].m_iId);

            // NGUITools.AddChild copies the template under the grid object.
            GameObject cloneObj = NGUITools.AddChild(m_pGetItemGrid.gameObject, m_pGetItemContent);
            // Shows the stack count, for example "X 5".
            cloneObj.transform.Find( "Count").GetComponent<UILabel>().text      = "X " + m_pCharacterOwn.m_lHaveItem[ i].m_iCount;

            // 아이템 등급에 따른 배경 스프라이트 설정.
            if ( itemData.m_iGrade == (int)AppDefine.ItemGrade.Common)  // 일반 등급.
            {
                // Background sprite is chosen by grade; any other grade keeps the template's
                // sprite.
                cloneObj.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
            }
            else if ( itemData.m_iGrade == (int)AppDefine.ItemGrade.Rare)    // 희귀 등급.
            {
                cloneObj.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
            }
            else if ( itemData.m_iGrade == (int)AppDefine.ItemGrade.Uniq)    // 고유 등급.
            {
                cloneObj.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
            }


            // 자동탐색에서 사용하는 썸네일 아이템인지 검사.
            if ( itemData.m_iType == (int)AppDefine.ItemType.AutoUseItem)
            {
                // 탐색에만 사용한다면 아틀라스 변경.
                cloneObj.GetComponent<UISprite>().atlas    = m_pThumbnailItemAtlas;
            }
            else
            {
                // 아니라면 그대로 인벤토리 아틀라스 사용.
                cloneObj.GetComponent<UISprite>().atlas    = m_pInvenAtlas;
            }

            // Sprite name prefix depends on item type: a resource name R becomes "item_R",
            // "inven_R", "inven_mask_R" or "inven_pet_R". Any other type keeps the template sprite
            // name.
            if ( itemData.m_iType == (int)AppDefine.ItemType.AutoUseItem)   // 탐색용 아이템.
            {
                cloneObj.GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == (int)AppDefine.ItemType.EquipItem)    // 장비 아이템.
            {
                cloneObj.GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == (int)AppDefine.ItemType.MaskItem)  // 가면 아이템.
            {
                cloneObj.GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
            }
            else if ( itemData.m_iType == (int)AppDefine.ItemType.Pet)  // 펫 아이템.
            {
                cloneObj.GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
            }

            // Each cell is drawn at 80 percent size.
            cloneObj.transform.localScale = new Vector3( 0.8f, 0.8f, 1f);
        }
        // 그리드 재정렬 요청.
        m_pGetItemGrid.Reposition();

        /// 스크롤 뷰의 위치를 처음 위치로 되돌림.
        m_pGetItemGrid.transform.parent.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);

        /// 시간 업데이트.
        TimeUpdate();
    }

    /// <summary>
    /// 귀환 즉시 완료 필요 루비. 
    /// </summary>
    /// <returns></returns>
    private int GetFastRetrunRuby()
    {
        // Both constants are stored as strings and parsed here; int.Parse throws when a value is
        // not an integer.
        int timeSecond      = int.Parse( GlobalManager.GetInst().GetConstValue("AUTO_FASE_RETURN_SECOND"));
        int rubyAmount      = int.Parse( GlobalManager.GetInst().GetConstValue("AUTO_FASE_RETURN_RUBY"));

        // Every started block of timeSecond costs rubyAmount. With 250 s left, timeSecond 60 and
        // rubyAmount 5: 250 / 60 = 4, plus 1 gives 5 blocks, so 25 rubies. At exactly 0 s left the
        // cost is one block.
        int result      = ( (m_pThemaData.m_iAERetrunCompleteTs - SubUtill.GetServerTime()) / timeSecond + 1) * rubyAmount;

        // Integer division truncates toward zero, so after the deadline the result reaches 0 or
        // goes negative; for example -130 s gives (-2 + 1) * 5 = -5. Such values are clamped to 0.
        if( result < 0) result = 0;

        return result;
    }

    /// <summary>
    /// 스크롤 백 가장 왼쪽 트랜스폼을 가져온다('ㅅ' 을 생각하고 작성함)
    /// </summary>
    /// <param name="scrollBakcs"></param>
    /// <returns></returns>
    private Transform GetFirstScrollBack( UISprite[] scrollBakcs)
    {
        // Returns the tile with the smallest local x; on a tie the earlier tile is kept.
        Transform result    = scrollBakcs[ 0].transform;

        for( int i=0; i < scrollBakcs.Length; ++i)
        {
            // A strict comparison, so only a tile further left replaces the current pick.
            if( result.localPosition.x > scrollBakcs[ i].transform.localPosition.x)
                result      = scrollBakcs[ i].transform;
        }

        return result;
    }

    /// <summary>
    /// 스크롤 백 가장 오른쪽 트랜스폼을 가져온다('ㅅ' 을 생각하고 작성함)
    /// </summary>
    /// <param name="scrollBacks"></param>
    /// <returns></returns>
    private Transform GetLastScrollBack( UISprite[] scrollBacks)
    {
        // Returns the tile with the largest local x, the mirror of GetFirstScrollBack.
        Transform result    = scrollBacks[ 0].transform;

        for( int i=0; i < scrollBacks.Length; ++i)
        {
            // A strict comparison, so on a tie the earlier tile is kept.
            if( result.localPosition.x < scrollBacks[ i].transform.localPosition.x)
                result      = scrollBacks[ i].transform;
        }

        return result;
    }

	// Update is called once per frame
    void Update ()
    {
        // Ready 상태, Return 상태 일때만 방향성 있는 스크롤 백을 이동한다.
        if( m_pThemaData.m_iAECharacterState != (int)AppDefine.CharacterAutoExploreState.Rival && m_pThemaData.m_iAECharacterState != (int)AppDefine.CharacterAutoExploreState.Exit)
        {
            // 스크롤 배경을 이동한다.
            Vector2 dir     = Vector2.zero;
            // Return scrolls left; every other state that gets this far, such as Ready, scrolls
            // right.
            if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Return)
                dir     = Vector2.left;
            else
                dir     = Vector2.right;

            for( int i=0; i < m_pScrollBack1.Length; ++i)
                m_pScrollBack1[ i].transform.Translate( dir * 0.2f * Time.deltaTime);
            for( int i=0; i < m_pScrollBack1.Length; ++i)
            {
                if( dir == Vector2.left)
                {
                    // A tile that passes -1000 moving left jumps 1278 past the rightmost tile.
                    // With tiles at 0 and -1278, the second one is at once moved to 1278.
                    if( m_pScrollBack1[ i].transform.localPosition.x <= - 1000)
                        m_pScrollBack1[ i].transform.localPosition  = new Vector3( GetLastScrollBack( m_pScrollBack1).localPosition.x + 1278, 0, 0);
                }
                else
                {
                    // A tile that passes 1000 moving right jumps 1278 before the leftmost tile;
                    // tiles at 1000 and -278 send the first one to -1556.
                    if( m_pScrollBack1[ i].transform.localPosition.x >= 1000)
                        m_pScrollBack1[ i].transform.localPosition  = new Vector3( GetFirstScrollBack( m_pScrollBack1).localPosition.x - 1278, 0, 0);
                }
            }

            // The middle layer moves at 0.3 per second, which gives the parallax against layers 1
            // and 3.
            for( int i=0; i < m_pScrollBack2.Length; ++i)
                m_pScrollBack2[ i].transform.Translate( dir * 0.3f * Time.deltaTime);
            for( int i=0; i < m_pScrollBack2.Length; ++i)
            {
                if( dir == Vector2.left)
                {
                    // Same left wrap rule as layer 1.
                    if( m_pScrollBack2[ i].transform.localPosition.x <= - 1000)
                        m_pScrollBack2[ i].transform.localPosition  = new Vector3( GetLastScrollBack( m_pScrollBack2).localPosition.x + 1278, 0, 0);
                }
                else
                {
                    // Same right wrap rule as layer 1.
                    if( m_pScrollBack2[ i].transform.localPosition.x >= 1000)
                        m_pScrollBack2[ i].transform.localPosition  = new Vector3( GetFirstScrollBack( m_pScrollBack2).localPosition.x - 1278, 0, 0);
                }
            }

            // Layer 3 is the slowest, at 0.1 per second.
            for( int i=0; i < m_pScrollBack3.Length; ++i)
                m_pScrollBack3[ i].transform.Translate( dir * 0.1f * Time.deltaTime);
            for( int i=0; i < m_pScrollBack3.Length; ++i)
            {
                if( dir == Vector2.left)
                {
                    // Same left wrap rule, applied to layer 3 tiles.
                    if( m_pScrollBack3[ i].transform.localPosition.x <= - 1000)
                        m_pScrollBack3[ i].transform.localPosition  = new Vector3( GetLastScrollBack( m_pScrollBack3).localPosition.x + 1278, 0, 0);
                }
                else
                {
                    // Same right wrap rule, applied to layer 3 tiles.
                    if( m_pScrollBack3[ i].transform.localPosition.x >= 1000)
                        m_pScrollBack3[ i].transform.localPosition  = new Vector3( GetFirstScrollBack( m_pScrollBack3).localPosition.x - 1278, 0, 0);
                }
            }
        }

        // 초 타이머를 증가시킨다.
        m_fSecondTimer      += Time.deltaTime;
        // 0.5초가 경과되면 초 업데이트 한다.
        if( m_fSecondTimer >= 0.5f)
        {
            // This runs in every state, including Rival and Exit, where the background stands
            // still.
            SecondUpdate();

            // The timer is reset to 0 rather than reduced by 0.5, so any time beyond 0.5 s is
            // dropped.
            m_fSecondTimer  = 0;
        }
    }

    /// <summary>
    /// 시간 업데이트
    /// </summary>
    private void TimeUpdate()
    {
        // 경과 시간 표시.
        if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Ready)
        {
            // Ready: elapsed time is the earlier total plus the time since the current start; 600
            // s before plus a start 120 s ago shows 720 s.
            m_pExploreTimeLabel.text = LanguageManager.GetInst().GetText("EXPLORE_TIME") + " : " + SubUtill.GetStringTimeBySecond( m_pThemaData.m_iAETotalExploreTs + ( SubUtill.GetServerTime() - m_pThemaData.m_iAEStartTs));
        }
        else if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Return)
        {
            // Return: shows the seconds left until the return completes, from server time.
            m_pExploreTimeLabel.text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_END_TIME") + " : " + SubUtill.GetStringTimeBySecond( m_pThemaData.m_iAERetrunCompleteTs - SubUtill.GetServerTime());
        }
        else if(m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Rival || m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Exit)
        {
            // Rival and Exit: shows the stored total, which does not grow here.
            m_pExploreTimeLabel.text = LanguageManager.GetInst().GetText("AUTO_EXPLORE_TOTAL_TIME") + " : " + SubUtill.GetStringTimeBySecond( m_pThemaData.m_iAETotalExploreTs);
        }
    }

    /// <summary>
    /// 초 업데이트 메소드.
    /// </summary>
    private void SecondUpdate()
    {
        // 시간 업데이트.
        TimeUpdate();

        // 초 업데이트 상태인지 확인.
        if( m_isSecondUpdateLock == false)
        {
            // 자동탐색 대기중인지 확인.
            if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Ready)
            {
                // 자동탐색 시간이 지나면 자동탐색 업데이트를 요청한다.
                if( SubUtill.GetServerTime() - m_pThemaData.m_iAERefreshTs >= m_pThemaData.m_iAEEventDelayTs)
                {
                    // 초 업데이트를 잠근다.
                    m_isSecondUpdateLock        = true;

                    // Fires once m_iAEEventDelayTs seconds have passed since m_iAERefreshTs, for
                    // example refresh 1000, delay 30 and server time 1030. The lock was set just
                    // before, so later ticks do not resend until OpenPanel or SetSecondUpdateLock
                    // clears it.
                    List<MapManager.AutoExploreInfo> clientAutoInfo   = new List<MapManager.AutoExploreInfo>();
                    
                    // The request list carries a single entry for this character and theme.
                    MapManager.AutoExploreInfo    info    = new MapManager.AutoExploreInfo();
                    info.m_iCharacterSrl    = m_pCharacterOwn.m_iId;
                    info.m_iThemaId         = m_pThemaData.m_iId;
                    clientAutoInfo.Add( info);

                    // 업데이트를 요청한다.
                    m_pLobbyScene.m_pLobbyWebRequest.AutoExploreUpdate( clientAutoInfo, (int)AppDefine.AutoExploreActionType.Move);
                }
            }
            else if( m_pThemaData.m_iAECharacterState == (int)AppDefine.CharacterAutoExploreState.Return)
            {
                // 루비 비용을 계산해서 등록한다..
                m_pButtonState.transform.Find( "Return/RubyReturnBtn/Label").GetComponent<UILabel>().text   = LanguageManager.GetInst().GetText("CUBE_RETURN", GetFastRetrunRuby().ToString());
            }
        }
    }

    /// <summary>
    /// 자동탐색 종보 패널 닫기.
    /// </summary>
    public void ClosePanel()
    {
        // The controller is looked up again here instead of using m_pLobbyScene.
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();
        // The black background is hidden before the panel that opened this one is reopened.
        lobbyScene.m_pBlackBG.SetActive(false);
        
        // 플래그를 끈다.
        gameObject.SetActive( false);

        // 각 상태별 패널을 다시 킨다.
        if( m_ePanelState == PanelState.Explore)
        {
            // Explore returns to map selection.
            lobbyScene.OpenMapSelectPanel();
        }
        else if( m_ePanelState == PanelState.List)
        {
            // List returns to the auto-explore list.
            lobbyScene.OpenAutoExploreListPanel();
        }
    }

    /// <summary>
    /// 패널 상태를 리턴한다.
    /// </summary>
    public PanelState GetPanelState()
    {
        // Returns the value stored by the last OpenPanel call.
        return m_ePanelState;
    }

    /// <summary>
    /// 초 업데이트 의 잠금 상태를 변경한다.
    /// </summary>
    /// <param name="isLock">잠금 상태.</param>
    public void SetSecondUpdateLock( bool isLock)
    {
        // Apart from OpenPanel, this is the only way to clear the lock that the request paths set.
        m_isSecondUpdateLock        = isLock;
    }

    /// <summary>
    /// 귀환 시작 버튼 눌림 이벤트.
    /// </summary>
    public void RetrunStartBtn()
    {
        // 초 업데이트를 잠근다.
        m_isSecondUpdateLock        = true;

        // The lock is set first, so SecondUpdate cannot send a move request while the return start
        // is pending.
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();

        // 귀환 시작 통신 요청.
        lobbyScene.m_pLobbyWebRequest.AutoExploreReturnStart( m_pThemaData.m_iAECharacterSrl, m_pThemaData.m_iId);
    }

    /// <summary>
    /// 재탐색 버튼 눌림 이벤트.
    /// </summary>
    public void ReExploreBtn()
    {
        // 초 업데이트를 잠근다.
        m_isSecondUpdateLock        = true;

        // Same lock-then-request order as the return start button.
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();

        // 재탐색 통신 요청.
        lobbyScene.m_pLobbyWebRequest.AutoExploreReExplore( m_pThemaData.m_iAECharacterSrl, m_pThemaData.m_iId);
    }

    /// <summary>
    /// 귀환 루비 즉시 완료 버튼 눌림 이벤트.
    /// </summary>
    public void RetrunRubyStartBtn()
    {
        // 초 업데이트를 잠근다.
        m_isSecondUpdateLock        = true;

        // Cost is recomputed from the current server time, so it can differ from the label, which
        // refreshes up to half a second apart.
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();
        
        // 루비가 충분한지 검사한다.
        if( GetFastRetrunRuby() <= PlayerManager.GetInst().GetRuby())
        {
            // 루비 비용 통신 요청.
            lobbyScene.m_pLobbyWebRequest.AutoExploreFastReturnEnd( m_pThemaData.m_iAECharacterSrl, m_pThemaData.m_iId);
        }
        else
        {
            // Shows the shortage message; no request is sent on this path.
            lobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_RUBY"), UI_Ok.State.Normal);
        }
    }

    /// <summary>
    /// 부활 광고 버튼 눌림 이벤트.
    /// </summary>
    public void RevivalAdBtn()
    {
        // 초 업데이트를 잠근다.
        m_isSecondUpdateLock        = true;

        // 광고 재생.
        JsonObjectCollection param  = new System.Net.Json.JsonObjectCollection();
        // Character serial and theme id go with the ad request in the revival state.
        param.Add( new System.Net.Json.JsonNumericValue( "characterSrl", m_pThemaData.m_iAECharacterSrl));
        param.Add( new System.Net.Json.JsonNumericValue( "themaId", m_pThemaData.m_iId));
        // The ad manager receives the revival state together with both ids.
        AdManager.Instance.PlayAd( AdManager.State.AdAutoExploreRevival, param);
    }

    /// <summary>
    /// 부활 루비 버튼 눌림 이벤트.
    /// </summary>
    public void RevivalRubyBtn()
    {
    }
    // 포기 버튼 눌림 이벤트.
    public void GirveUpBtn()
    {
        // 초 업데이트를 잠근다.
        m_isSecondUpdateLock        = true;

        // The give-up button sends no request itself; it opens a confirmation panel instead.
        LobbyScene_Controller        lobbyScene;

        // 로비 씬을 가져온다.
        lobbyScene              = GameObject.Find( "SceneController").GetComponent<LobbyScene_Controller>();
        JsonObjectCollection    param  = new System.Net.Json.JsonObjectCollection();
        // The same two ids are passed to the confirmation panel along with the AutoExploreGiveup
        // state.
        param.Add( new System.Net.Json.JsonNumericValue( "characterSrl", m_pThemaData.m_iAECharacterSrl));
        param.Add( new System.Net.Json.JsonNumericValue( "themaId", m_pThemaData.m_iId));
        // Passes the give-up text, state and both ids to the confirmation panel.
        lobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText("AUTO_EXPLORE_GIVEUP"), UI_OkCancel.State.AutoExploreGiveup, true, param);
    }
}
