/*
 * Builds the individual entries that fill the lobby's lists and grids: citizen sort buttons,
 * collection cards for items, named citizens and monsters, daily reward rows, nation flags and
 * guide list rows. Each populating component is filled through an Init call that reads data from
 * singleton managers such as ItemManager, CharacterManager and LanguageManager. Init then finds
 * child objects by fixed names with transform.Find and sets NGUI sprite, label and slider values.
 * Click handlers look up the "SceneController" object on each call and forward the entry's stored
 * value to LobbyScene_Controller or one of the panels it holds. The only per-entry state is what
 * Init or the inspector stores in each component's fields.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Sort option button in the citizen list; clicking it hands its sort type to the citizen list
/// panel.
/// </summary>
public class LobbyScene_CitizenListSortContent : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class assigns this value, so it must be set on each button instance, for
    /// example in the inspector.
    /// </summary>
    public LobbyScene_CitizenListPanel.SortType m_eSortType;

    public void OnClick()
    {
        // The controller is found by GameObject name on every click rather than cached, so the
        // scene must contain an object named exactly "SceneController" carrying a
        // LobbyScene_Controller.
        var citizenPanel = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>();
        // The sort type is stored on the panel first, and SortTypeBtn is called on the same panel
        // right after it.
        citizenPanel.SetSortType(m_eSortType);
        citizenPanel.SortTypeBtn();
    }
}

/// <summary>
/// Collection card that shows one item, named citizen or monster, either revealed or as a locked
/// placeholder.
/// </summary>
public class LobbyScene_CollectionContent : MonoBehaviour
{
    /// <summary>
    /// Id passed to the matching manager lookup: item id, named citizen id or monster id, depending
    /// on the type given to Init.
    /// </summary>
    private int m_iRefId;

    /// <summary>
    /// Child groups cached by Init; exactly one of them is made visible when the type is 1, 2 or 3.
    /// </summary>
    private GameObject m_pItemSet;
    private GameObject m_pNamedCitizenSet;
    private GameObject m_pMonsterSet;

    /// <summary>
    /// Atlases assigned from outside. Revealed cards draw from the thumbnail, inventory or item
    /// atlases, while locked placeholders draw from the lobby atlas.
    /// </summary>
    public UIAtlas m_pLobbyAtlas;
    public UIAtlas m_pCharacterThumbnailAtlas;
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    public UIAtlas m_pMonsterThumbnilaAtlas;

    /// <summary>
    /// Must run before any of the Set methods, since they use the cached child groups and m_iRefId.
    /// A type other than 1, 2 or 3 leaves all three groups hidden, with only the plain frame
    /// applied.
    /// </summary>
    public void Init(int type, int id)
    {
        // 타입은 1 : Item , 2 : NamedCitizen, 3 : Monster
        m_iRefId = id;

        // Resets the frame to the plain sprite first, so grades other than 2 and 3 keep it. The
        // Set methods only overwrite the frame for those two grades.
        GetComponent<UISprite>().spriteName = "lobby_content_box_small";

        // 아이템 설정
        m_pItemSet = transform.Find("Item").gameObject;
        m_pNamedCitizenSet = transform.Find("NamedCitizen").gameObject;
        m_pMonsterSet = transform.Find("Monster").gameObject;

        // All groups are hidden before one is enabled, so a card never shows two groups at once.
        m_pItemSet.SetActive(false);
        m_pNamedCitizenSet.SetActive(false);
        m_pMonsterSet.SetActive(false);

        if (type == 1)
        {
            ItemSet();
        }
        else if(type == 2)
        {
            NamedCitizenSet();
        }
        else if(type == 3)
        {
            MonsterSet();
        }
    }

    /// <summary>
    /// Fills the item group. The frame follows the item's grade, and the collected flag decides
    /// between the real name, stats and icon or a locked category placeholder.
    /// </summary>
    private void ItemSet()
    {
        m_pItemSet.SetActive(true);

        var itemData = ItemManager.GetInst().GetItemData(m_iRefId);

        // Pillage is hidden and the icon background reset before the grade and collection checks,
        // which may turn them back on or change them.
        m_pItemSet.transform.Find("Pillage").gameObject.SetActive(false);
        m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        // Grade 2 uses the rare frame and background, grade 3 the unique ones, and any other grade
        // keeps the plain sprites set above.
        if (itemData.m_iGrade == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(itemData.m_iGrade == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            m_pItemSet.transform.Find("ImgBack").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        if (itemData.m_isCollect)
        {
            // The Pillage marker shows only for a collected item whose m_isPillage is false.
            if (!itemData.m_isPillage)
            {
                m_pItemSet.transform.Find("Pillage").gameObject.SetActive(true);
            }
            m_pItemSet.transform.Find("Name").gameObject.SetActive(true);
            m_pItemSet.transform.Find("Name").GetComponent<UILabel>().text ="[ " + LanguageManager.GetInst().GetText("ITEM_"+ itemData.m_iId)+ " ]";
            
            // Maps a stat label to its displayed value. Keys must be distinct, since
            // Dictionary.Add throws on a duplicate key.
            Dictionary<string, string> dicItemAbility = new Dictionary<string, string>();
            // Clothing and Mask read the same six stats from different tables. Stats equal to zero
            // are skipped, so only nonzero stats reach the labels.
            if (itemData.m_iType == (int)ItemManager.ItemType.Clothing)
            {
                var suitItemData = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
                if (suitItemData.m_iPlusRp != 0)
                {
                    dicItemAbility.Add("Rp", suitItemData.m_iPlusRp.ToString());
                }
                if (suitItemData.m_iCon != 0)
                {
                    dicItemAbility.Add("Con", suitItemData.m_iCon.ToString());
                }
                if (suitItemData.m_iDex != 0)
                {
                    dicItemAbility.Add("Dex", suitItemData.m_iDex.ToString());
                }
                if (suitItemData.m_iStr != 0)
                {
                    dicItemAbility.Add("Str", suitItemData.m_iStr.ToString());
                }
                if (suitItemData.m_iLuck != 0)
                {
                    dicItemAbility.Add("Luck", suitItemData.m_iLuck.ToString());
                }
                if (suitItemData.m_iPlusSpeed != 0)
                {
                    dicItemAbility.Add("Speed", suitItemData.m_iPlusSpeed.ToString());
                }
            }
            else if(itemData.m_iType == (int)ItemManager.ItemType.Mask)
            {
                var suitItemData = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);
                if (suitItemData.m_iPlusRp != 0)
                {
                    dicItemAbility.Add("Rp", suitItemData.m_iPlusRp.ToString());
                }
                if (suitItemData.m_iCon != 0)
                {
                    dicItemAbility.Add("Con", suitItemData.m_iCon.ToString());
                }
                if (suitItemData.m_iDex != 0)
                {
                    dicItemAbility.Add("Dex", suitItemData.m_iDex.ToString());
                }
                if (suitItemData.m_iStr != 0)
                {
                    dicItemAbility.Add("Str", suitItemData.m_iStr.ToString());
                }
                if (suitItemData.m_iLuck != 0)
                {
                    dicItemAbility.Add("Luck", suitItemData.m_iLuck.ToString());
                }
                if (suitItemData.m_iPlusSpeed != 0)
                {
                    dicItemAbility.Add("Speed", suitItemData.m_iPlusSpeed.ToString());
                }
            }
            else if (itemData.m_iType == (int)ItemManager.ItemType.Bot)
            {
                // Bot stats use localized texts as keys, unlike the fixed English keys used for
                // clothing and masks.
                var botItemData = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);
                if (botItemData.m_iAttackDamage != 0)
                    dicItemAbility.Add(LanguageManager.GetInst().GetText("ATTACK_DAMAGE"), botItemData.m_iAttackDamage.ToString());
                if (botItemData.m_fAttackDelay != 0)
                    dicItemAbility.Add(LanguageManager.GetInst().GetText("ATTACK_DELAY"), botItemData.m_fAttackDelay.ToString());
                if (botItemData.m_fDetectRagne != 0)
                    dicItemAbility.Add(LanguageManager.GetInst().GetText("DETECT_RANGE"), botItemData.m_fDetectRagne.ToString());

                // Missile features are gathered as localized words and later joined into a single
                // stat entry.
                var missileData = MissileManager.GetInst().GetMissileData(botItemData.m_iMissileId);
                List<string> strMissileAbility = new List<string>();
                // At most one movement word is added, Pass or Guided. Explosion and knockback each
                // add a word only when their value is positive.
                if(missileData.m_iMoveType == (int)MissileManager.MoveType.Pass)
                {
                    strMissileAbility.Add(LanguageManager.GetInst().GetText("MISSILE_PASS"));
                }
                else if(missileData.m_iMoveType == (int)MissileManager.MoveType.Guided)
                {
                    strMissileAbility.Add(LanguageManager.GetInst().GetText("MISSILE_GUIDED"));
                }

                if(missileData.m_fExplosionRange > 0f)
                {
                    strMissileAbility.Add(LanguageManager.GetInst().GetText("MISSILE_EXPLOSION"));
                }

                if (missileData.m_fKnockbackPower > 0f)
                {
                    strMissileAbility.Add(LanguageManager.GetInst().GetText("MISSILE_KNOCKBACK"));
                }

                // The feature entry is added only when at least one word was gathered. For
                // example, the words Guided and Explosion become "Guided/Explosion", with the
                // localized texts in place of these names.
                if(strMissileAbility.Count !=0)
                {
                    string missileAbilityStr = string.Empty;

                    // A slash goes between words but not after the last one.
                    for(int i = 0;i < strMissileAbility.Count; ++i)
                    {
                        missileAbilityStr += strMissileAbility[i];
                        if (i < strMissileAbility.Count - 1)
                        {
                            missileAbilityStr += "/";
                        }
                    }
                    dicItemAbility.Add(LanguageManager.GetInst().GetText("MISSILE_FEATURE_FEATURE"), missileAbilityStr);
                }
            }

            // Splits the stats across two label columns: the first three entries go to column 1
            // and the rest to column 2.
            int labelIndex = 1;
            string ability1 = string.Empty;
            string abilityValue1 = string.Empty;            
            string ability2 = string.Empty;
            string abilityValue2 = string.Empty;

            // Worked example with 5 entries: indices 1 and 2 add a newline, index 3 adds none
            // because it closes column 1, index 4 adds one since 5 > 4, and index 5 adds none
            // since 5 > 5 is false. With 2 entries, only index 1 adds a newline. Neither column
            // ends with a trailing newline, and each value is prefixed with ": ".
            foreach (var temp in dicItemAbility)
            {
                if (labelIndex <= 3)
                {
                    ability1 += temp.Key;
                    abilityValue1 += ": " + temp.Value;
                    if(dicItemAbility.Count > labelIndex && labelIndex != 3)
                    {
                        ability1 += "\n";
                        abilityValue1 += "\n";
                    }
                }
                else
                {
                    ability2 += temp.Key;
                    abilityValue2 +=  ": " + temp.Value;
                    if (dicItemAbility.Count > labelIndex)
                    {
                        ability2 += "\n";
                        abilityValue2 += "\n";
                    }        
                }
                labelIndex += 1;
            }
            // All four labels are activated even when their text is empty, for example a column 2
            // with three or fewer stats.
            m_pItemSet.transform.Find("AbilityName1").gameObject.SetActive(true);
            m_pItemSet.transform.Find("AbilityValue1").gameObject.SetActive(true);
            m_pItemSet.transform.Find("AbilityName2").gameObject.SetActive(true);
            m_pItemSet.transform.Find("AbilityValue2").gameObject.SetActive(true);

            m_pItemSet.transform.Find("AbilityName1").GetComponent<UILabel>().text = ability1;
            m_pItemSet.transform.Find("AbilityValue1").GetComponent<UILabel>().text = abilityValue1;
            m_pItemSet.transform.Find("AbilityName2").GetComponent<UILabel>().text = ability2;
            m_pItemSet.transform.Find("AbilityValue2").GetComponent<UILabel>().text = abilityValue2;

            transform.Find("Lock").gameObject.SetActive(false);

            m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
            // Materials use the item atlas with the prefix "item_". Clothing, masks and bots use
            // the inventory atlas with the prefixes "inven_", "inven_mask_" and "inven_pet_". Any
            // other type keeps the icon's current sprite name.
            if (itemData.m_iType == (int)ItemManager.ItemType.Material)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
            }
            else
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;

                if (itemData.m_iType == (int)ItemManager.ItemType.Clothing)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
                }
                else if (itemData.m_iType == (int)ItemManager.ItemType.Mask)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
                }
                else if (itemData.m_iType == (int)ItemManager.ItemType.Bot)
                {
                    m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
                }
            }
        }
        else
        {
            // Locked state: the name and stat labels are hidden, the card-level Lock overlay is
            // shown, and a generic category icon is drawn from the lobby atlas.
            m_pItemSet.transform.Find("Name").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityName1").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityValue1").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityName2").gameObject.SetActive(false);
            m_pItemSet.transform.Find("AbilityValue2").gameObject.SetActive(false);

            transform.Find("Lock").gameObject.SetActive(true);

            m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            if (itemData.m_iType == (int)ItemManager.ItemType.Material)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_material";
            }
            else if (itemData.m_iType == (int)ItemManager.ItemType.Clothing)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_clothing";
            }
            else if (itemData.m_iType == (int)ItemManager.ItemType.Mask)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_mask";
            }
            else if (itemData.m_iType == (int)ItemManager.ItemType.Bot)
            {
                m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_bot";
            }
        }

        // Runs after both branches because the revealed and placeholder icons can differ in size.
        // NGUI's MakePixelPerfect resizes the widget to the sprite's own dimensions.
        m_pItemSet.transform.Find("ImgBack").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Fills the named citizen group. A collected citizen is drawn as layered Body, Hair, Suit,
    /// Mask and Face sprites with name, job and stat bars. An uncollected one shows a single
    /// placeholder sprite.
    /// </summary>
    private void NamedCitizenSet()
    {
        m_pNamedCitizenSet.SetActive(true);

        var namedData = CharacterManager.GetInst().GetCitizenNamedData(m_iRefId);

        m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        // Rare type 2 and 3 pick the rare and unique frames, mirroring the item grades.
        if (namedData.m_iRareType == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }
        else if(namedData.m_iRareType == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            m_pNamedCitizenSet.transform.Find("CitizenImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        if (namedData.m_isCollect)
        {
            transform.Find("Lock").gameObject.SetActive(false);

            // Hair is reactivated and moved back to the thumbnail atlas because the locked branch
            // reuses it as the placeholder with the lobby atlas. It is hidden again just below
            // unless a hair id is set.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().atlas = m_pCharacterThumbnailAtlas;
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").gameObject.SetActive(true);

            // The face layer always uses the "_happy" variant of the face resource.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").GetComponent<UISprite>().spriteName = "thumbnail_" + CharacterManager.GetInst().GetFaceData(namedData.m_iFaceId).m_strCitizenResName + "_happy";

            // The "_w" suffix is added for female citizens and is empty otherwise. It selects the
            // body sprite and any suit that is not shared between sexes.
            string sexType = string.Empty;
            if (namedData.m_iSexType == (int)CharacterManager.SexType.Female)
                sexType = "_w";

            // A skin color id matching none of the three tones leaves the body sprite name
            // unchanged.
            if (namedData.m_iSkinColorId == (int)CharacterManager.SkinTone.Caucasian)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_caucasian" + sexType;
            }
            else if (namedData.m_iSkinColorId == (int)CharacterManager.SkinTone.Asian)
            {                               
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_asian" + sexType;
            }
            else if (namedData.m_iSkinColorId == (int)CharacterManager.SkinTone.African)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().spriteName = "thumbnail_african" + sexType;
            }

            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(false);
            // A hair id of 0 means the citizen has no hair layer.
            if (namedData.m_iHairId != 0)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "thumbnail_hair_" + CharacterManager.GetInst().GetHairData(namedData.m_iHairId).m_strCitizenResName;
            }

            // Suit and mask start hidden and are shown only when the id is nonzero and the
            // referenced item has the matching type.
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
            if (namedData.m_iSuitItemId != 0 && ItemManager.GetInst().GetItemData(namedData.m_iSuitItemId).m_iType == (int)ItemManager.ItemType.Clothing)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(true);

                // For example, a suit resource named coat on a female citizen gives
                // "thumbnail_coat_w" when the suit is not shared between sexes, and
                // "thumbnail_coat" when it is.
                if (ItemManager.GetInst().GetSuitItemDataByItemId(namedData.m_iSuitItemId).m_isSexSharing == false)
                {
                    m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(namedData.m_iSuitItemId).m_strResName + sexType;
                }
                else
                {
                    m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().spriteName = "thumbnail_" + ItemManager.GetInst().GetItemData(namedData.m_iSuitItemId).m_strResName;
                }
            }

            if (namedData.m_iMaskItemId != 0 && ItemManager.GetInst().GetItemData(namedData.m_iMaskItemId).m_iType == (int)ItemManager.ItemType.Mask)
            {
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(true);
                m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().spriteName = "thumbnail_mask_" + ItemManager.GetInst().GetItemData(namedData.m_iMaskItemId).m_strResName;
            }

            m_pNamedCitizenSet.transform.Find("Name").gameObject.SetActive(true);
            // Shown as the localized "NAME" text, then " : ", then the citizen's name.
            m_pNamedCitizenSet.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NAME") +" : "+ namedData.m_strName;

            m_pNamedCitizenSet.transform.Find("Job").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("Job").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("JOB") + " : " + LanguageManager.GetInst().GetText("JOB_" + namedData.m_iJobId);

            m_pNamedCitizenSet.transform.Find("AbilityGrid").gameObject.SetActive(true);
            // Each slider is the stat divided by its maximum, which is parsed from the string
            // constant. For example, Con 30 with ABILITY_CON_MAX "100" gives 0.3.
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Con").Find("Slider").GetComponent<UISlider>().value = (float)namedData.m_iCon / (float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX")));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Dex").Find("Slider").GetComponent<UISlider>().value = (float)namedData.m_iDex / (float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX")));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Str").Find("Slider").GetComponent<UISlider>().value = (float)namedData.m_iStr / (float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX")));
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Luck").Find("Slider").GetComponent<UISlider>().value = (float)namedData.m_iLuck / (float.Parse(GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX")));

            // The labels show the raw stat and the unparsed maximum string, for example "30/100".
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Con").Find("Label").GetComponent<UILabel>().text = namedData.m_iCon + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Dex").Find("Label").GetComponent<UILabel>().text = namedData.m_iDex + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_DEX_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Str").Find("Label").GetComponent<UILabel>().text = namedData.m_iStr + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_STR_MAX");
            m_pNamedCitizenSet.transform.Find("AbilityGrid").Find("Luck").Find("Label").GetComponent<UILabel>().text = namedData.m_iLuck + "/" + GlobalManager.GetInst().GetConstValue("ABILITY_LUCK_MAX");
        }
        else
        {
            // The Hair sprite doubles as the placeholder silhouette, and every other layer and
            // text is hidden.
            transform.Find("Lock").gameObject.SetActive(true);

            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").gameObject.SetActive(true);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().spriteName = "lobby_collection_citizen";
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Face").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("Name").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("Job").gameObject.SetActive(false);
            m_pNamedCitizenSet.transform.Find("AbilityGrid").gameObject.SetActive(false);
        }

        // Resizes the four layers to their new sprites' native sizes after either branch.
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Hair").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Body").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Suit").GetComponent<UISprite>().MakePixelPerfect();
        m_pNamedCitizenSet.transform.Find("CitizenImg").Find("Mask").GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Fills the monster group. The frame follows the monster's grade, and the name and thumbnail
    /// are revealed only once m_isKill is set.
    /// </summary>
    private void MonsterSet()
    {
        m_pMonsterSet.SetActive(true);

        var monsterData = MonsterManager.GetInst().GetMonsterData(m_iRefId);
        m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
        if (monsterData.m_iGrade == 2)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_rare";
            m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
        }else if(monsterData.m_iGrade == 3)
        {
            GetComponent<UISprite>().spriteName = "lobby_content_box_small_uniq";
            m_pMonsterSet.transform.Find("MonsterImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
        }

        // An unkilled monster shows the lobby atlas placeholder with its name hidden.
        if (monsterData.m_isKill)
        {
            m_pMonsterSet.transform.Find("Name").gameObject.SetActive(true);
            m_pMonsterSet.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MONSTER_"+monsterData.m_iId);
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().atlas = m_pMonsterThumbnilaAtlas;
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().spriteName = "thumbnail_monster_" + MonsterManager.GetInst().GetMonsterData(m_iRefId).m_strThumbnailName;
            transform.Find("Lock").gameObject.SetActive(false);
        }
        else
        {
            m_pMonsterSet.transform.Find("Name").gameObject.SetActive(false);
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().atlas = m_pLobbyAtlas;
            m_pMonsterSet.transform.Find("MonsterImg").Find("Img").GetComponent<UISprite>().spriteName = "lobby_collection_monster";
            transform.Find("Lock").gameObject.SetActive(true);
        }

    }

}

    /// <summary>
    /// Daily reward row: sets the title, description, day number, reward count and reward icon,
    /// then shows the claimed checkmark either animated or static.
    /// </summary>
    public class LobbyScene_DailyRewardContent : MonoBehaviour
    {
        public void Init(RewardManager.DailyRewardData data, bool isTodayGet)
        {
            // The day number is passed to GetText as an extra argument alongside the
            // DAILY_REWARD_TITLE key.
            transform.Find("Title").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("DAILY_REWARD_TITLE", data.m_iDay.ToString())+ " ]";
            transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("DAILY_REWARD_EXPLAIN_" + data.m_iDay.ToString());
            // Produces text such as "DAY3", with no space.
            transform.Find("Day").GetComponent<UILabel>().text = "DAY"+(data.m_iDay);
            // The count label shows m_iRef for every reward type.
            transform.Find("RewardImg/Count").GetComponent<UILabel>().text = data.m_iRef.ToString();
            // A reward type not listed here leaves the icon's sprite name unchanged.
            switch (data.m_eType)
            {
                case RewardManager.Type.Gold:
                    transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
                    break;
                case RewardManager.Type.Ruby:
                    transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
                    break;
                case RewardManager.Type.Package:
                    transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
                    break;
                case RewardManager.Type.Gacha:
                    transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
                    break;
            }
            // Resizes the icon after its sprite may have changed.
            transform.Find("RewardImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();

            if (isTodayGet)
            {
               
                    // Claim animation: the checker starts invisible at double scale, then over 1.5
                    // seconds shrinks to scale 1 while fading to full alpha, both at once through
                    // Join.
                    GameObject checker = transform.Find("Checker").gameObject;
                    checker.SetActive(true);
                    checker.GetComponent<UISprite>().alpha = 0f;
                    checker.transform.localScale = new Vector3(2f, 2f, 1f);
                    Sequence seq = DOTween.Sequence();
                    // The local float is captured by the tween's getter and setter. Each tween
                    // update writes the new value to the sprite's alpha.
                    float alpha = 0;
                    seq.Append(checker.transform.DOScale(1f, 1.5f));
                    seq.Join(DOTween.To(() => alpha, (float x) =>
                    {
                        alpha = x;
                        checker.GetComponent<UISprite>().alpha = alpha;
                    }, 1f, 1.5f));
                    // The callback runs once both joined tweens finish and then kills the
                    // sequence.
                    seq.AppendCallback(() =>
                    {
                        seq.Kill();
                    });
                    seq.Play();
                
            }
            else
            {
                // Without the claim animation, the checker shows statically on every day up to the
                // last claimed day. For example, with last day 3, days 1 to 3 are checked and
                // later days are hidden.
                if (PlayerManager.GetInst().m_iLastDailyRewardDay >= data.m_iDay)
                {
                    transform.Find("Checker").gameObject.SetActive(true);
                }
                else
                {
                    transform.Find("Checker").gameObject.SetActive(false);
                }
            }
        }

  
}

/// <summary>
/// Nation flag button. Its sprite is named by the numeric id, and clicking it passes that id on as
/// the nation code.
/// </summary>
public class LobbyScene_FlagContent : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector but still public. It is set only through Init.
    /// </summary>
    [HideInInspector]
    public int m_iId;
    public void Init( int id)
    {
        m_iId = id;
        // The atlas must contain a sprite named by the id's decimal text. For example, id 5 shows
        // the sprite "5".
        GetComponent<UISprite>().spriteName = m_iId.ToString();
    }
    public void OnClick()
    {
        // The controller is found by name on each click, like the other click handlers here.
        var lobbyFuntion = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        lobbyFuntion.m_pLobbyWebRequest.SetNationCode(m_iId);
    }

}


/// <summary>
/// Guide list row that stores one guide's data and opens that guide when clicked.
/// </summary>
public class LobbyScene_GuideListContent : MonoBehaviour
{
    private GuideManager.GuideData m_pGuideData;
    public void Init(GuideManager.GuideData data)
    {
        m_pGuideData = data;

        // The title key is "GUIDE_TITLE_" followed by the guide id.
        transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GUIDE_TITLE_"+ m_pGuideData.m_iId);
    }

    /// <summary>
    /// Hides the guide list panel first, then asks the controller to open the guide panel with this
    /// row's data and PanelState.GuideList.
    /// </summary>
    public void OpenGuide()
    {
        var lobby = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
        lobby.m_pGuideListPanel.SetActive(false);
        lobby.OpenGuidePanel(m_pGuideData, LobbyScene_GuidePanel.PanelState.GuideList);
    }
}
