/*
 * Builds one row of a crafting list showing the product's name, grade frame, icon and nonzero
 * stats, the recipe's gold and time cost, and one slot per required material with owned versus
 * needed counts. Init must run before SelectRecipe, because it stores the recipe and counts how
 * many material rows are already satisfied in m_iCompleteConditionCnt. SelectRecipe uses that
 * count with a fresh gold check. It then either asks the lobby web request to start production or
 * offers a trip to the market when gold is short. All lookups go through the ItemManager,
 * InventoryManager and PlayerManager singletons.
 */
using UnityEngine;

public class LobbyScene_ItemRecipeListContent : MonoBehaviour
{

    /// <summary>
    /// Recipe shown by this row; Init sets it and SelectRecipe reads it again.
    /// </summary>
    private ItemManager.ItemRecipeData m_pItemRecipeData;

    /// <summary>
    /// Icons of type 1 items come from m_pItemAtlas; every other type draws from this atlas.
    /// </summary>
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;


    /// <summary>
    /// Init sets this true only when the player has enough gold and every material row is
    /// satisfied; otherwise it is false.
    /// </summary>
    private bool m_isProduct;
    /// <summary>
    /// Number of material rows whose owned count meets the required count; SelectRecipe compares it
    /// with the row count of m_aNeedItems.
    /// </summary>
    private int m_iCompleteConditionCnt;

    /// <summary>
    /// isProduct only toggles the ProductBtn child; it has no effect on the material or gold checks
    /// below.
    /// </summary>
    public void Init(ItemManager.ItemRecipeData itemRecipe,bool isProduct)
    {

	if(isProduct)
	    this.transform.Find("ProductBtn").gameObject.SetActive(true);
	else
	    this.transform.Find("ProductBtn").gameObject.SetActive(false);
	

	m_pItemRecipeData = itemRecipe;
	ItemManager.ItemData itemData = ItemManager.GetInst().GetItemData(m_pItemRecipeData.m_iProductItemId);

	this.transform.Find("Name").GetComponent<UILabel>().text = "[" + LanguageManager.GetInst().GetText("ITEM_" + itemData.m_iId) + "]";
	// Grade 2 and 3 swap in rare and unique frames; any other grade keeps this default frame.
	this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
	if (itemData.m_iGrade == 2)
	{
	    this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
	}
	else if(itemData.m_iGrade == 3)
	{
	    this.transform.Find("ItemImg").GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
	}
		
	// Type 1 icons use the item atlas with an "item_" prefix. Types 2 to 5 use the inventory atlas
	// with a type-specific prefix. Any other type gets the inventory atlas but keeps its previous
	// sprite name.
	if (itemData.m_iType == 1)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
	}
	else
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;
	}

	if (itemData.m_iType == 1)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "item_" + itemData.m_strResName;
	    
	}
	else if (itemData.m_iType == 2)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_" + itemData.m_strResName;
	    
	}
	else if (itemData.m_iType == 3)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_" + itemData.m_strResName;
	}
	else if (itemData.m_iType == 4)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_" + itemData.m_strResName;
	}
	else if(itemData.m_iType == 5)
	{
	    this.transform.Find("ItemImg").Find("Img").GetComponent<UISprite>().spriteName = "inven_product_print_" + itemData.m_strResName;
	}
	    

        // Names and values are built as two parallel strings, one line per nonzero stat, so the
        // AbilityName and AbilityValue labels stay row-aligned. For a suit with Con 5 and Luck 2
        // they become "Con\nLuck\n" and ": 5\n: 2\n". Types 1 and 5 leave both strings empty.
        string abilityName = string.Empty;
        string abilityValue = string.Empty;

        if (itemData.m_iType == 2)
        {
	    ItemManager.ItemSuitData suitItem = ItemManager.GetInst().GetSuitItemDataByItemId(itemData.m_iId);
	    
	    if (suitItem.m_iCon != 0)
	    {		
		abilityName += "Con\n";
		abilityValue += ": " + suitItem.m_iCon + "\n";
	    }
	    if (suitItem.m_iDex != 0)
	    {
		
		abilityName += "Dex\n";
		abilityValue += ": " + suitItem.m_iDex + "\n";
	    }
	    if (suitItem.m_iStr != 0)
	    {
		
		abilityName += "Str\n";
		
		abilityValue += ": " + suitItem.m_iStr + "\n";
	    }
	    if (suitItem.m_iLuck != 0)
	    {
		
		abilityName += "Luck\n";
		
		abilityValue += ": " + suitItem.m_iLuck + "\n";
	    }
	    if (suitItem.m_iPlusSpeed != 0)
	    {
		
		abilityName += "Speed\n";
		
		abilityValue += ": " + suitItem.m_iPlusSpeed + "\n";
	    }
	    if (suitItem.m_iPlusRp != 0)
	    {
		
		abilityName += "Rp\n";
		
		abilityValue += ": " + suitItem.m_iPlusRp + "\n";
	    }
	   
	}
	else if (itemData.m_iType == 3)
	{
	    ItemManager.ItemMaskData maskItem = ItemManager.GetInst().GetMaskItemDataByItemId(itemData.m_iId);
	    
	    if (maskItem.m_iCon != 0)
	    {
		
		abilityName += "Con\n";
		
		abilityValue += ": " + maskItem.m_iCon + "\n";
	    }
	    if (maskItem.m_iDex != 0)
	    {
		
		abilityName += "Dex\n";
		
		abilityValue += ": " + maskItem.m_iDex + "\n";
	    }
	    if (maskItem.m_iStr != 0)
	    {
		
		abilityName += "Str\n";
		
		abilityValue += ": " + maskItem.m_iStr + "\n";
	    }
	    if (maskItem.m_iLuck != 0)
	    {
		
		abilityName += "Luck\n";
		
		abilityValue += ": " + maskItem.m_iLuck + "\n";
	    }
	    if (maskItem.m_iPlusSpeed != 0)
	    {
		
		abilityName += "Speed\n";
		
		abilityValue += ": " + maskItem.m_iPlusSpeed + "\n";
	    }
	    if (maskItem.m_iPlusRp != 0)
	    {
		
		abilityName += "Rp\n";
		
		abilityValue += ": " + maskItem.m_iPlusRp + "\n";
	    }
	}
	else if (itemData.m_iType == 4)
	{
	    // Bot stats use localized names, where suits and masks use fixed English labels.
	    ItemManager.ItemBotData botItem = ItemManager.GetInst().GetBotItemDataByItemId(itemData.m_iId);

	    if (botItem.m_iAttackDamage != 0)
	    {
		
		abilityName += LanguageManager.GetInst().GetText("ATTACK_DAMAGE")+"\n";
		
		abilityValue +=": "+ botItem.m_iAttackDamage + "\n";
	    }
	    if (botItem.m_fAttackDelay != 0)
	    {
		
		abilityName += LanguageManager.GetInst().GetText("ATTACK_DELAY")+"\n";
		
		abilityValue += ": "+botItem.m_fAttackDelay + "\n";
	    }
	    if (botItem.m_fDetectRagne != 0)
	    {
		
		abilityName += LanguageManager.GetInst().GetText("DETECT_RANGE")+"\n";
		
		abilityValue += ": " + botItem.m_fDetectRagne + "\n";
	    }
	}

	this.transform.Find("AbilityName").GetComponent<UILabel>().text = abilityName;
	this.transform.Find("AbilityValue").GetComponent<UILabel>().text = abilityValue;

	this.transform.Find("Gold").GetComponent<UILabel>().text = m_pItemRecipeData.m_iNeedGold.ToString();
	// The required time is stored in seconds and formatted by SubUtill.
	this.transform.Find("RemainTime").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(m_pItemRecipeData.m_iNeedTime);

	// Every material slot is hidden first, so slots left over from a previously shown recipe with
	// more materials do not stay visible.
	for (int i=0;i < this.transform.Find("MaterialItems").childCount; i++)
	{
	    this.transform.Find("MaterialItems").GetChild(i).gameObject.SetActive(false);
	}

	// Reset on every call, so running Init again for another recipe recounts from zero.
	m_isProduct = false;
	m_iCompleteConditionCnt = 0;
	// Each row of m_aNeedItems is one material: column 0 is the item id and column 1 the required
	// count. Row i is drawn into the i-th child of MaterialItems.
	for (int i = 0; i < m_pItemRecipeData.m_aNeedItems.GetLength(0); i++)
	{
	    this.transform.Find("MaterialItems").GetChild(i).gameObject.SetActive(true);
	    ItemManager.ItemData item = ItemManager.GetInst().GetItemData(m_pItemRecipeData.m_aNeedItems[i,0]);

	    this.transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox";
	    if (item.m_iGrade == 2)
	    {
		this.transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_rare";
	    }
	    else if (item.m_iGrade == 3)
	    {
		this.transform.Find("MaterialItems").GetChild(i).GetComponent<UISprite>().spriteName = "lobby_content_profilebox_uniq";
	    }

	    // Material icons handle types 1 to 4 only; a type 5 material gets the inventory atlas with
	    // its sprite name unchanged.
	    if (item.m_iType == 1)
	    {
		this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().atlas = m_pItemAtlas;
		this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "item_"+item.m_strResName;
	    }
	    else
	    {
		this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().atlas = m_pInvenAtlas;

		if (item.m_iType == 2)
		{
		    this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_"+ item.m_strResName;

		}
		else if (item.m_iType == 3)
		{
		    this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_mask_"+ item.m_strResName;
		}
		else if (item.m_iType == 4)
		{
		    this.transform.Find("MaterialItems").GetChild(i).Find("Img").GetComponent<UISprite>().spriteName = "inven_pet_"+ item.m_strResName;
		}
	    }

	    // This holds the player's owned count: the count of the first inventory entry whose id
	    // matches, or 0 if the item is absent.
	    int need = 0;
	    for (int j = 0; j < InventoryManager.GetInst().m_lItemInventory.Count; j++)
	    {
		if (InventoryManager.GetInst().m_lItemInventory[j].m_iId == m_pItemRecipeData.m_aNeedItems[i,0])
		{
		    need = InventoryManager.GetInst().m_lItemInventory[j].m_iCount;
		    break;
		}
		
	    }

	    // Shown as owned/required, e.g. "2/5", coloured green when owned reaches required and red
	    // otherwise.
	    this.transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().text = need + "/"+ m_pItemRecipeData.m_aNeedItems[i,1];

	    if (need >= m_pItemRecipeData.m_aNeedItems[i,1])
	    {
		m_iCompleteConditionCnt++;
		this.transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().color = new Color(0, 1, 0);
	    }
	    else
	    {
		this.transform.Find("MaterialItems").GetChild(i).Find("Count").GetComponent<UILabel>().color = new Color(1, 0, 0);
	    }
        }

	// Production is possible only when gold covers the cost and every material row counted as
	// complete; an empty material list counts as complete.
	if (PlayerManager.GetInst().GetGold() >= m_pItemRecipeData.m_iNeedGold)
	{
	    if (m_iCompleteConditionCnt == m_pItemRecipeData.m_aNeedItems.GetLength(0))
	    {
		m_isProduct = true;
	    }
        }
    }

    /// <summary>
    /// Does nothing unless every material row was satisfied at Init. Gold is checked again here
    /// against the current balance.
    /// </summary>
    public void SelectRecipe()
    {        
        LobbyScene_Controller controller = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

	if (m_iCompleteConditionCnt == m_pItemRecipeData.m_aNeedItems.GetLength(0))
	{
	    if (PlayerManager.GetInst().GetGold() >= m_pItemRecipeData.m_iNeedGold)
	    {
		controller.m_pLobbyWebRequest.ProductItemStart(m_pItemRecipeData.m_iId);
	    }
	    else
	    {
		// When gold is short, no request is sent; an OK/Cancel dialog in GoMarket state opens
		// instead, carrying State "ProductItem" as its payload.
		System.Net.Json.JsonObjectCollection pJsonData = new System.Net.Json.JsonObjectCollection();
		pJsonData.Add(new System.Net.Json.JsonStringValue("State", "ProductItem"));

		controller.OpenOkCancelPanel(LanguageManager.GetInst().GetText("LACK_GOLD_GO_MARKET"), UI_OkCancel.State.GoMarket, true, pJsonData);
		
	    }
	}
    }
}
