/*
 * Drives one row of the lobby item lists for an owned item. Init stores the item, list state and
 * equip slot, hides the optional widgets, and BaseSet fills background, name, count, icon and
 * stats through AbilitySet. In the Equip state EquipSet adds an upgrade marker and OnClick opens
 * an equip confirmation; Return and Inventory rows switch into a bundle-sale counter through
 * SellCountOpen or FuelCountOpen and back through CountClose. BundleItemCountUp and
 * BundleItemCountDown keep the chosen count between zero and the owned count, wrapping at both
 * ends, and ask the owning panel to recompute its total.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;

public class LobbyScene_ItemListContent : MonoBehaviour
{
    /// <summary>
    /// Owned item: its id keys the ItemManager lookups and its count is the upper bound of the sale
    /// counter.
    /// </summary>
    [HideInInspector]
    public ItemManager.Item m_pItemOwn;

    /// <summary>
    /// The three atlases are chosen by item type in BaseSet.
    /// </summary>
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    public UIAtlas m_pLobbyAtlas;
    /// <summary>
    /// Found by object name in Init; the calls into the selected character, the panels and the
    /// dialogs go through it, so Init must run before them.
    /// </summary>
    LobbyScene_Controller m_pLobbyScene;

    /// <summary>
    /// Equip slot passed to the selected character's equip queries in OnClick; 0 when the caller
    /// omits it.
    /// </summary>
    int m_iItemType;
    /// <summary>
    /// Quantity chosen for bundle sale, kept between 0 and the owned count by the up and down
    /// methods.
    /// </summary>
    int m_iCount;

    /// <summary>
    /// Decides the extra setup in Init, whether OnClick acts, and which panel gets total updates.
    /// </summary>
    State m_eListState;

    public void Init( ItemManager.Item itemOwn , State listState , int itemType = 0 )
    {        
        m_pItemOwn = itemOwn;
        m_iItemType = itemType;

        m_eListState = listState;

        // Looked up by the name SceneController, so the scene must hold an object of that name
        // carrying a LobbyScene_Controller.
        m_pLobbyScene = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
        // Decompose button, sale counter and upgrade marker start hidden; later steps turn on only
        // what the state needs.
        transform.Find( "DecomposeBtn" ).gameObject.SetActive( false );

        transform.Find( "SellCount" ).gameObject.SetActive( false );

        transform.Find( "Up" ).gameObject.SetActive( false );

        // Item List Content 부분 셋팅 
        BaseSet();

        // List 종류에 따른 추가 셋팅 
        if( State.Equip == m_eListState )
        {
            // Equip rows never show a price.
            EquipSet();
            transform.Find( "Gold" ).gameObject.SetActive( false );
            transform.Find( "Sprite" ).gameObject.SetActive( false );
        }
        else if( m_eListState != State.ChallengeCondtion )
        {
            // Every state but Equip and ChallengeCondtion starts in closed counter mode; for
            // Inventory this also shows the decompose button on types 2 to 4.
            CountClose();
        }
    }

    // 보유 아이템 리스트 셋팅 
    void EquipSet()
    {
        // 업그레이드 아이템 여부 확인 
        bool upCheck = false;

        // Types 2 and 3 compare m_iPlusRp with the item in the same slot, type 4 compares damage
        // rate, and an empty slot counts as an upgrade; other types never get the marker.
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        if( 2 == itemData.m_iType )
        {
            if( null != m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 2 ) )
            {
                ItemManager.ItemData equipItem = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 2 );

                if( ItemManager.GetInst().GetSuitItemDataByItemId( itemData.m_iId ).m_iPlusRp >
                    ItemManager.GetInst().GetSuitItemDataByItemId( equipItem.m_iId ).m_iPlusRp )
                {
                    upCheck = true;
                }
            }
            else
            {
                upCheck = true;
            }
        }
        else if( 3 == itemData.m_iType )
        {
            if( null != m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 3 ) )
            {
                ItemManager.ItemData equipItem = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 3 );

                if( ItemManager.GetInst().GetMaskItemDataByItemId( itemData.m_iId ).m_iPlusRp >
                    ItemManager.GetInst().GetMaskItemDataByItemId( equipItem.m_iId ).m_iPlusRp )
                {
                    upCheck = true;
                }
            }
            else
            {
                upCheck = true;
            }
        }
        else if( 4 == itemData.m_iType )
        {
            if( null != m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 4 ) )
            {
                ItemManager.ItemData equipItem = m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( 4 );

                // Damage rate is damage divided by attack delay: damage 10 with delay 0.5 gives
                // 20, which beats an equipped 12 damage with delay 1 at 12, so the marker shows.
                float itemDPS = 1f / ItemManager.GetInst().GetBotItemDataByItemId( itemData.m_iId ).m_fAttackDelay * 
                    ItemManager.GetInst().GetBotItemDataByItemId( itemData.m_iId ).m_iAttackDamage;

                float equipItemDPS = 1f / ItemManager.GetInst().GetBotItemDataByItemId( equipItem.m_iId ).m_fAttackDelay *
                    ItemManager.GetInst().GetBotItemDataByItemId( equipItem.m_iId ).m_iAttackDamage;

                // Strictly greater, so an equal rate gives no marker.
                if( itemDPS > equipItemDPS )
                {
                    upCheck = true;
                }
            }
            else
            {
                upCheck = true;
            }
        }

        // 무기가 업그레이드 되면 체크표시 추가    
        if( upCheck )
        {
            transform.Find( "Up" ).gameObject.SetActive( true );
        }
    }

    // 보유 아이템 리스트 셋팅 
    void BaseSet()
    {
        // 아이템 데이터 로드 
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        // 1. List 배경 등급 셋팅 
        GetComponent<UISprite>().spriteName = "lobby_content_box_small";
        transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        // Grades 2 and 3 swap both the row box and the icon frame to the rare or uniq sprites; any
        // other grade keeps the plain pair set just above.
        if( 2 == itemData.m_iGrade )
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if( 3 == itemData.m_iGrade )
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            transform.Find( "ItemImg" ).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // 2. Name 셋팅 
        transform.Find( "Name" ).GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText( "ITEM_" + itemData.m_iId ) + " ]";

        // 3. 수량 Count 셋팅 
        transform.Find( "Count" ).GetComponent<UILabel>().text = "X " + m_pItemOwn.m_iCount;

        // 4. 가격 셋팅 
        transform.Find( "Gold" ).gameObject.SetActive( false );
        // Price widgets start hidden; SellCountOpen and FuelCountOpen show them.
        transform.Find( "Sprite" ).gameObject.SetActive( false );

        // Pillage icon set
        if( itemData.m_isPillage )
        {
            // The pillage icon is hidden when m_isPillage is true and shown when it is false;
            // SellCountOpen and CountClose later toggle it only for items whose flag is false.
            transform.Find( "Pillage" ).gameObject.SetActive( false );
        }
        else
        {
            transform.Find( "Pillage" ).gameObject.SetActive( true );
        }

        // 아이템 이미지 셋팅       
        transform.Find( "ItemImg" ).gameObject.SetActive( true );

        // Atlas follows type: 1 and 5 use the item atlas, 6 the lobby atlas, anything else the
        // inventory atlas.
        if( 1 == itemData.m_iType || 5 == itemData.m_iType )
        {
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pItemAtlas;
        }
        else if( 6 == itemData.m_iType )
        {
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pLobbyAtlas;
        }
        else
        {
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pInvenAtlas;
        }
        // Sprite name is a type prefix plus m_strResName, so a type 3 item with name R uses
        // inven_mask_R; type 6 always uses the random box icon, and types outside 1 to 6 keep the
        // sprite already on the image.
        if( 1 == itemData.m_iType )
        {            
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        }
        else if( 2 == itemData.m_iType )
        {         
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
        }
        else if( 3 == itemData.m_iType )
        {            
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
        }
        else if( 4 == itemData.m_iType )
        {            
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
        }
        else if( 5 == itemData.m_iType )
        {
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
        }
        else if( 6 == itemData.m_iType )
        {
            transform.Find( "ItemImg" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
        }

        // 아이템 능력치 셋팅 
        AbilitySet();
    }

    void AbilitySet()
    {
        // 아이템 능력치 셋팅
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        // Maps label text to value text; the display loop walks it in enumeration order. Add
        // throws on a repeated key, so the bot branch needs its localized labels to differ.
        Dictionary<string , string> abilityList = new Dictionary<string , string>();

        // 아이템 능력치 리스트 
        if( 2 == itemData.m_iType )
        {
            // Types other than 2, 3 and 4 add nothing, so all four ability labels end up empty.
            ItemManager.ItemSuitData suitData = ItemManager.GetInst().GetSuitItemDataByItemId( itemData.m_iId );
            // Each stat is added only when non-zero.
            if( suitData.m_iPlusRp != 0 )
            {
                abilityList.Add( "Rp" , suitData.m_iPlusRp.ToString() );
            }
            if( suitData.m_iCon != 0 )
            {
                abilityList.Add( "Con" , suitData.m_iCon.ToString() );
            }
            if( suitData.m_iDex != 0 )
            {
                abilityList.Add( "Dex" , suitData.m_iDex.ToString() );
            }
            if( suitData.m_iStr != 0 )
            {
                abilityList.Add( "Str" , suitData.m_iStr.ToString() );
            }
            if( suitData.m_iLuck != 0 )
            {
                abilityList.Add( "Luck" , suitData.m_iLuck.ToString() );
            }
            if( suitData.m_iPlusSpeed != 0 )
            {
                abilityList.Add( "Speed" , suitData.m_iPlusSpeed.ToString() );
            }
        }
        else if( 3 == itemData.m_iType )
        {
            ItemManager.ItemMaskData maskData = ItemManager.GetInst().GetMaskItemDataByItemId( itemData.m_iId );
            // Same stats and keys as the suit branch, read from mask data.
            if( maskData.m_iPlusRp != 0 )
            {
                abilityList.Add( "Rp" , maskData.m_iPlusRp.ToString() );
            }
            if( maskData.m_iCon != 0 )
            {
                abilityList.Add( "Con" , maskData.m_iCon.ToString() );
            }
            if( maskData.m_iDex != 0 )
            {
                abilityList.Add( "Dex" , maskData.m_iDex.ToString() );
            }
            if( maskData.m_iStr != 0 )
            {
                abilityList.Add( "Str" , maskData.m_iStr.ToString() );
            }
            if( maskData.m_iLuck != 0 )
            {
                abilityList.Add( "Luck" , maskData.m_iLuck.ToString() );
            }
            if( maskData.m_iPlusSpeed != 0 )
            {
                abilityList.Add( "Speed" , maskData.m_iPlusSpeed.ToString() );
            }
        }
        else if( 4 == itemData.m_iType )
        {
            ItemManager.ItemBotData botData = ItemManager.GetInst().GetBotItemDataByItemId( itemData.m_iId );
            // Bot labels are localized text rather than fixed keys.
            if( botData.m_iAttackDamage != 0 )
            {
                abilityList.Add( LanguageManager.GetInst().GetText( "ATTACK_DAMAGE" ) , botData.m_iAttackDamage.ToString() );
            }
            if( botData.m_fAttackDelay != 0 )
            {
                abilityList.Add( LanguageManager.GetInst().GetText( "ATTACK_DELAY" ) , botData.m_fAttackDelay.ToString() );
            }
            if( botData.m_fDetectRagne != 0 )
            {
                abilityList.Add( LanguageManager.GetInst().GetText( "DETECT_RANGE" ) , botData.m_fDetectRagne.ToString() );
            }

            // Missile traits are gathered and joined with slashes, so a guided missile with an
            // explosion range above zero yields the guided and explosion texts as A/B.
            MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData( botData.m_iMissileId );

            List<string> missileFeature = new List<string>();

            // Move types 2 and 3 exclude each other since m_iMoveType holds one value; explosion
            // and knockback add only for values above zero.
            if( 2 == missileData.m_iMoveType )
            {
                missileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_PASS" ) );
            }

            if( 3 == missileData.m_iMoveType )
            {
                missileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_GUIDED" ) );
            }

            if( missileData.m_fExplosionRange > 0 )
            {
                missileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_EXPLOSION" ) );
            }

            if( missileData.m_fKnockbackPower > 0 )
            {
                missileFeature.Add( LanguageManager.GetInst().GetText( "MISSILE_KNOCKBACK" ) );
            }

            if( missileFeature.Count > 0 )
            {
                string missileFeatureText = string.Empty;
                // A slash goes between entries, not after the last.
                for( int i = 0; i < missileFeature.Count; i++ )
                {
                    missileFeatureText += missileFeature[i];
                    if( i < missileFeature.Count - 1 )
                    {
                        missileFeatureText += "/";
                    }
                }
                // The joined traits become one ability entry, added only when at least one trait
                // applies.
                abilityList.Add( LanguageManager.GetInst().GetText( "MISSILE_FEATURE_FEATURE" ) , missileFeatureText );
            }
        }

        // 능력치가 3개를 넘으면 네 번째부터 두 번째 리스트에 표시
        int i2 = 1;
        // i2 is the 1-based position of the current entry. Entries 1 to 3 fill column 1 and the
        // rest column 2; a newline follows each entry except the last overall and the third. With
        // five entries, column 1 gets entries 1 to 3 with breaks after 1 and 2, and column 2 gets
        // 4 and 5 with a break after 4.
        string abilityName1 = string.Empty;
        string abilityValue1 = string.Empty;

        string abilityName2 = string.Empty;
        string abilityValue2 = string.Empty;

        foreach( KeyValuePair<string , string> ability in abilityList )
        {
            if( i2 <= 3 )
            {
                abilityName1 += ability.Key;
                // Values carry a colon prefix so each value line reads ": 12" beside its name.
                abilityValue1 += ": " + ability.Value;

                if( abilityList.Count > i2 && i2 != 3 )
                {
                    abilityName1 += "\n";
                    abilityValue1 += "\n";
                }
            }
            else
            {
                abilityName2 += ability.Key;
                abilityValue2 += ": " + ability.Value;

                if( abilityList.Count > i2 )
                {
                    abilityName2 += "\n";
                    abilityValue2 += "\n";
                }
            }

            i2++;
        }

        // All four labels are written even when empty, so an unused column shows no text.
        transform.Find( "AbilityName1" ).GetComponent<UILabel>().text = abilityName1;
        transform.Find( "AbilityValue1" ).GetComponent<UILabel>().text = abilityValue1;
        transform.Find( "AbilityName2" ).GetComponent<UILabel>().text = abilityName2;
        transform.Find( "AbilityValue2" ).GetComponent<UILabel>().text = abilityValue2;
    }

    // Item list click
    void OnClick()
    {
        // 보유아이템 리스트 클릭 
        if( State.Equip == m_eListState )
        {
            // Reached only for Equip rows; other states ignore the click. The chosen item data is
            // stored on the scene controller before any dialog opens.
            SoundManager.Instance.PlayShot( "uw_button" );

            // 선택 아이템 데이터 저장 
            m_pLobbyScene.m_pSelectItem = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

            string itemName = LanguageManager.GetInst().GetText( "ITEM_" + m_pItemOwn.m_iId );

            // 변경시 OkCancelPanel 셋팅 
            if( m_pLobbyScene.m_pSelectCharacter.isEquipItem( m_iItemType ) )
            {
                // Occupied slot: the same id gives an already-equipped notice, a different id a
                // change confirmation naming the old and new items.
                string beforeItemName = LanguageManager.GetInst().GetText( "ITEM_" + m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iId );

                // 만약 같은 아이템일 경우 
                if( m_pLobbyScene.m_pSelectItem.m_iId == m_pLobbyScene.m_pSelectCharacter.GetEquipItemData( m_iItemType ).m_iId )
                {                    
                    m_pLobbyScene.OpenOkPanel( LanguageManager.GetInst().GetText( "ALLREADY_SAME_EQUIP_ITEM" ) , UI_Ok.State.Normal );
                }
                else
                {
                    m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "CHANGE_ITEM" , beforeItemName , itemName ) , UI_OkCancel.State.EquipItem , true , null );
                }
            }
            else
            {
                // Empty slot: the confirmation names the selected character and the item instead.
                string characterName = m_pLobbyScene.m_pSelectCharacter.m_pData.m_strName;

                m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "EQUIP_ITEM" , characterName , itemName ) , UI_OkCancel.State.EquipItem , true , null );
            }
        }
    }

    // 아이템 분해 
    public void DecomposeItem()
    {
        // Blocked when the current item count is above the slot count of the current inventory
        // level; an equal count still passes.
        if( InventoryManager.GetInst().GetNowItemCount() > InventoryManager.GetInst().GetInventoryData( InventoryManager.GetInst().m_iNowInventoryLevel ).m_iCount )
        {
            m_pLobbyScene.m_pFeedBackPanel.OpenOkPanel( LanguageManager.GetInst().GetText( "LACK_INVENTORY" ) , UI_Ok.State.Normal );
        }
        else
        {
            // OkCancel Json 데이터 입력 
            JsonObjectCollection jSon = new JsonObjectCollection();
            // The item id travels as a JSON payload to the OK/cancel panel in DecomposeItem state.
            jSon.Add( new JsonNumericValue( "id" , m_pItemOwn.m_iId ) );

            // OkCancelPanel 셋팅 
            m_pLobbyScene.OpenOkCancelPanel( LanguageManager.GetInst().GetText( "DECOMPOSE_ITEM" , LanguageManager.GetInst().GetText( "ITEM_" + m_pItemOwn.m_iId ) ) , UI_OkCancel.State.DecomposeItem , true , jSon );
        }
    }

    // 아이템 리스트 타입 
    public enum State
    {
        Equip, // 보유 아이템, 장착 기능 
        Return, // 귀환 
        Inventory, // 인벤토리, 판매 기능 
        Fuel,   // 귀환 output, fuel - 여기서 연료팩 판매
        Decompose,      // 무기/방어구/펫 해체 
        /// <summary>
        /// Besides Equip, the only state for which Init skips CountClose.
        /// </summary>
        ChallengeCondtion, // 도전 조건 
    };

    // Count --------------------
    public void SellCountOpen()
    {
        // Shows the gold sale price for sellable items, hides the pillage icon for items whose
        // flag is false, then opens the counter for Return and Inventory rows; other states get
        // only the price. It does not zero m_iCount itself.
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        if( true == itemData.m_isSell )
        {
            transform.Find( "Sprite" ).gameObject.SetActive( true );
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_gold";
            transform.Find( "Gold" ).gameObject.SetActive( true );            
            // Price comes from the grade table keyed by type, grade and grade level, not by item
            // id.
            transform.Find( "Gold" ).GetComponent<UILabel>().text = ItemManager.GetInst().GetItemGrade( itemData.m_iType , itemData.m_iGrade , itemData.m_iGradeLevel ).m_iSellGold.ToString();
        }

        if( itemData.m_isPillage == false )
        {
            transform.Find( "Pillage" ).gameObject.SetActive( false );
        }

        if( State.Return == m_eListState )
        {
            ReturnCountOpen();
        }
        else if( State.Inventory == m_eListState )
        {
            InventoryCountOpen();
        }
    }
    /// <summary>
    /// Works like SellCountOpen but with the fuel icon and m_iSellFuel, and it zeroes m_iCount
    /// first, so a Return row of an unsellable item also starts at 0.
    /// </summary>
    public void FuelCountOpen()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        if( true == itemData.m_isSell )
        {
            transform.Find( "Sprite" ).gameObject.SetActive( true );
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_fuel";
            transform.Find( "Gold" ).gameObject.SetActive( true );
            transform.Find( "Gold" ).GetComponent<UILabel>().text = ItemManager.GetInst().GetItemGrade( itemData.m_iType , itemData.m_iGrade , itemData.m_iGradeLevel ).m_iSellFuel.ToString();
        }

        if( itemData.m_isPillage == false )
        {
            transform.Find( "Pillage" ).gameObject.SetActive( false );
        }

        m_iCount = 0;

        if( State.Return == m_eListState )
        {
            ReturnCountOpen();
        }
        else if( State.Inventory == m_eListState )
        {
            InventoryCountOpen();
        }
    }
    // Count close 
    public void CountClose()
    {
        // Hides the price, shows the pillage icon again for items whose flag is false, then leaves
        // counter mode by state; m_iCount keeps its value.
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );
        transform.Find( "Gold" ).gameObject.SetActive( false );
        transform.Find( "Sprite" ).gameObject.SetActive( false );

        if( itemData.m_isPillage == false )
        {
            transform.Find( "Pillage" ).gameObject.SetActive( true );
        }

        if( State.Return == m_eListState )
        {
            ReturnCountClose();
        }
        else if( State.Inventory == m_eListState )
        {
            InventoryCountClose();
        }
    }

    public int GetCount()
    {
        return m_iCount;
    }
    /// <summary>
    /// Neither clamps nor refreshes the labels, so callers must run BundleItemCountUpdate and
    /// CountColorUpdate to show the new value.
    /// </summary>
    public void SetCount( int count )
    {
        m_iCount = count;
    }

    // 판매 아이템 Count 개수 변경 
    public void CountColorUpdate()
    {
        // A non-zero count is drawn yellow with a dark outline and zero in near-white, so selected
        // rows stand out.
        if( m_iCount != 0 )
        {
            transform.Find( "SellCount" ).Find( "Count" ).GetComponent<UILabel>().color = new Color( 1f , 0.92f , 0f );
            transform.Find( "SellCount" ).Find( "Count" ).GetComponent<UILabel>().effectColor = new Color( 0.15f , 0.15f , 0f );
        }
        else
        {
            transform.Find( "SellCount" ).Find( "Count" ).GetComponent<UILabel>().color = new Color( 0.94f , 0.94f , 0.94f );
            transform.Find( "SellCount" ).Find( "Count" ).GetComponent<UILabel>().effectColor = new Color( 0.06f , 0.06f , 0.06f );
        }
    }
    // count 숫자 업데이트 
    public void BundleItemCountUpdate()
    {
        transform.Find( "SellCount" ).Find( "Count" ).GetComponent<UILabel>().text = m_iCount.ToString();     
    }
    // 선택 animation , Bundle Sell Price Update
    public void BundleItemCountUp()
    {
        // Counting up wraps past the owned count to zero: with 3 owned, 0, 1, 2, 3, then 0.
        m_iCount++;

        if( m_pItemOwn.m_iCount < m_iCount )
        {
            m_iCount = 0;
        }

        BundleItemCountUpdate();
        CountColorUpdate();

        // 해당 가격 업데이트 
        if( State.Return == m_eListState )
        {
            // Only Return and Inventory rows notify a panel: the explore return panel for Return,
            // the item list panel for Inventory.
            m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().UpdateBundleTotal();
        }
        else if( State.Inventory == m_eListState )
        {
            m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdateBundleTotal();
        }
    }
    // 선택 animation
    public void BundleItemCountDown()
    {
        // Counting down wraps below zero to the owned count: with 3 owned, 0 goes to 3.
        m_iCount--;

        if( 0 > m_iCount )
        {
            m_iCount = m_pItemOwn.m_iCount;
        }

        BundleItemCountUpdate();
        CountColorUpdate();

        // 해당 가격 업데이트 
        if( State.Return == m_eListState )
        {
            // Same panel routing as BundleItemCountUp.
            m_pLobbyScene.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().UpdateBundleTotal();
        }
        else if( State.Inventory == m_eListState )
        {
            m_pLobbyScene.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel>().UpdateBundleTotal();
        }
    }

    // 귀환 확인창 open animation
    void ReturnCountOpen()
    {
        // In Return rows unsellable items get no counter and keep their current count.
        if( ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId ).m_isSell )
        {            
            m_iCount = 0;
            transform.Find( "SellCount" ).gameObject.SetActive( true );
            BundleItemCountUpdate();
            CountColorUpdate();
        }
    }
    // 귀환 확인창 close
    void ReturnCountClose()
    {        
        transform.Find( "SellCount" ).gameObject.SetActive( false );
    }

    void InventoryCountOpen()
    {
        // count 초기화 
        m_iCount = 0;
        // The decompose button is hidden while the counter shows; InventoryCountClose brings it
        // back for types 2 to 4.
        transform.Find( "DecomposeBtn" ).gameObject.SetActive( false );
        transform.Find( "SellCount" ).gameObject.SetActive( true );
        BundleItemCountUpdate();
        CountColorUpdate();
    }
    void InventoryCountClose()
    {
        ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData( m_pItemOwn.m_iId );

        // 무기/방어구/펫 해체 가능     
        if( itemData.m_iType == 2 ||
            itemData.m_iType == 3 ||
            itemData.m_iType == 4 )
        {
            transform.Find( "DecomposeBtn" ).gameObject.SetActive( true );
        }
        else
        {
            transform.Find( "DecomposeBtn" ).gameObject.SetActive( false );
        }
        transform.Find( "SellCount" ).gameObject.SetActive( false );
    }
}
