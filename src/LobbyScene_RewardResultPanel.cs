/*
 * Plays a reward-box opening sequence that reveals queued rewards one per touch, applies gold and
 * ruby amounts to the player, reports them to analytics, and returns to the screen that opened it.
 * OpenPanel picks the box skin and shows how many rewards are queued. Each accepted touch into
 * UpdateRewardResult copies the head of RewardManager's m_lParseRewardDataList into m_pRewardData,
 * removes it from the list, and starts BoxOpen. BoxOpen waits for the open animation before
 * UpdatePanel fills the reward card. A touch flag, re-armed by TouchDelay, stops touches from
 * overlapping the animation. Once the list is empty, the next touch calls ClosePanel, which may
 * show a gold-cap warning, destroys this object and reopens the panel that m_ePanelState points
 * to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Json;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Runs in either the lobby or the play scene. Every scene-dependent step looks up the object named
/// SceneController and checks which controller component it carries, so behaviour forks on that
/// lookup rather than on a stored reference.
/// </summary>
public class LobbyScene_RewardResultPanel : MonoBehaviour
{
    /// <summary>
    /// Only chooses the Spine skin that OpenPanel applies to the box animation. It has no effect on
    /// which rewards are shown; those come only from RewardManager's list.
    /// </summary>
    public enum BoxType
    {
        Starter1,
        Starter2,
        Normal,
        Rare,
        Uniq,
        Gold,
        Ruby,
        Default,
        AdBox,
        Halloween
    }

    /// <summary>
    /// Records which screen or event opened the panel. It decides whether gold is capped (the two
    /// market states are not), which analytics label is sent, whether the gold-cap warning can
    /// repeat, and which panel ClosePanel reopens.
    /// </summary>
    public enum PanelState
    {
        StorageDefault,
        StorageDaily,
        StorageRePayment,
        LobbyRandomAdBox,
        LobbyMarket,
        PlayMarket,
        BossReward,
        InvasionReward,
        PvPRankReward,
        StaterLeadPopUp,
        BanishPointGacha,
        ChallengeReward,
        GuideMissionReward,
    }

    private PanelState m_ePanelState;
    private BoxType m_eBoxType;
    /// <summary>
    /// The shop atlas supplies gold, fuel, ruby, ad-removal and shield icons. The lobby atlas
    /// supplies prepare-buff icons, the item atlas supplies type 1 items, and the inven atlas
    /// supplies every other item type.
    /// </summary>
    public UIAtlas m_pShopAtlas;
    public UIAtlas m_pLobbyAtlas;
    public UIAtlas m_pInvenAtlas;
    public UIAtlas m_pItemAtlas;
    /// <summary>
    /// Root of the reward card. UpdatePanel looks up its children (RewardBack, RewardTypeName,
    /// Name, Item, Character) by name, and it must carry a TweenScale component for the pop-in.
    /// </summary>
    public GameObject m_pRewardContent;
    /// <summary>
    /// Parent of the RemainCount label, which shows how many rewards are still queued.
    /// </summary>
    public GameObject m_pRemainReward;
    public UILabel m_pMessageLabel;
    public SkeletonAnimation m_pBoxAnim;

    /// <summary>
    /// True until the first reward of this opening is revealed. It makes the first touch play the
    /// "open" animation and later touches play "open_re".
    /// </summary>
    private bool m_isFirstOpen;
    /// <summary>
    /// Handle to the pending BoxOpen coroutine. It is kept so a new touch can stop that coroutine
    /// first, leaving at most one reveal scheduled.
    /// </summary>
    private IEnumerator m_cOpenCorutine;

    /// <summary>
    /// Reward currently on display, copied from the head of the queue before it is removed.
    /// UpdatePanel reads it once the animation delay has passed.
    /// </summary>
    private RewardManager.RewardData m_pRewardData;

    /// <summary>
    /// Gate for UpdateRewardResult. OpenPanel and TouchDelay set it, and an accepted touch clears
    /// it.
    /// </summary>
    private bool m_isTouch = false;
    /// <summary>
    /// Set when a gold reward has been shown since OpenPanel. ClosePanel uses it to decide whether
    /// to check the gold cap at all.
    /// </summary>
    private bool m_isGetGold = false;

    /// <summary>
    /// Resets the per-opening state and shows the box closed. It does not take anything from the
    /// queue; the first reward appears only when UpdateRewardResult runs. Because m_isTouch is set
    /// here, the very first touch is accepted at once.
    /// </summary>
    public void OpenPanel( PanelState panelType, BoxType boxType )
    {
        m_ePanelState = panelType;
        m_eBoxType = boxType;
        m_isGetGold = false;

        gameObject.SetActive( true );

        // The dark backdrop is switched on here only in the lobby scene. ClosePanel hides it in
        // both the lobby and the play scene.
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
        {
            LobbyScene_Controller pController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
            pController.m_pRewardBackPanel.transform.Find("BlackBack").gameObject.SetActive( true );
        }

        m_isTouch = true;

        // Each BoxType maps to one skin name in the box skeleton's data. The skin is applied
        // before any animation has played.
        switch ( m_eBoxType )
        {
            case BoxType.Starter1:
                m_pBoxAnim.Skeleton.SetSkin( "starter1" );
                break;
            case BoxType.Starter2:
                m_pBoxAnim.Skeleton.SetSkin( "starter2" );
                break;
            case BoxType.Normal:
                m_pBoxAnim.Skeleton.SetSkin( "nomal" );
                break;
            case BoxType.Rare:
                m_pBoxAnim.Skeleton.SetSkin( "rare" );
                break;
            case BoxType.Uniq:
                m_pBoxAnim.Skeleton.SetSkin( "uniq" );
                break;
            case BoxType.Gold:
                m_pBoxAnim.Skeleton.SetSkin( "coin" );
                break;
            case BoxType.Ruby:
                m_pBoxAnim.Skeleton.SetSkin( "cube" );
                break;
            case BoxType.Default:
                m_pBoxAnim.Skeleton.SetSkin( "basic" );
                break;
            case BoxType.AdBox:
                m_pBoxAnim.Skeleton.SetSkin( "ad" );
                break;
			case BoxType.Halloween:
                m_pBoxAnim.Skeleton.SetSkin("halloween");
                break;
        }

        // The card stays hidden until BoxOpen reveals the first reward.
        m_pRewardContent.SetActive( false );
        m_pMessageLabel.gameObject.SetActive( false );

        // Shows the full queue size, since nothing has been taken yet. For example, 3 queued
        // rewards show 3 here.
        m_pRemainReward.transform.Find( "RemainCount" ).GetComponent<UILabel>().text = ( RewardManager.GetInst().m_lParseRewardDataList.Count ).ToString();
        // The prompt asks for a touch before anything is revealed.
        m_pMessageLabel.gameObject.SetActive( true );
        m_pMessageLabel.text = LanguageManager.GetInst().GetText( "REWARD_BOX_TOUCH" );

        m_isFirstOpen = true;
    }

    /// <summary>
    /// Handles one touch on the box. If the gate is open and rewards remain, it takes the head
    /// reward, plays an open animation, and schedules BoxOpen to fill the card when that animation
    /// ends. It then removes the reward from the queue and keeps the gate shut for the animation
    /// length plus 0.7 s. If the queue is empty, the touch closes the panel instead.
    /// </summary>
    public void UpdateRewardResult()
    {
        if ( m_isTouch == false )
        {
            return;
        }

        // Shut at once, so a second touch during the animation is ignored until TouchDelay reopens
        // the gate.
        m_isTouch = false;

        if ( RewardManager.GetInst().m_lParseRewardDataList.Count != 0 )
        {
            float delayTime = 0;

            SoundManager.Instance.PlayShot( "boxopen" );
            // Copied before the RemoveAt below. The delayed UpdatePanel still needs this entry
            // after it has left the list.
            m_pRewardData = RewardManager.GetInst().m_lParseRewardDataList[0];
            // Shows the count minus one because the head is removed later in this method. With 3
            // queued, the label reads 2 while the first reward is revealed.
            m_pRemainReward.transform.Find( "RemainCount" ).GetComponent<UILabel>().text = ( RewardManager.GetInst().m_lParseRewardDataList.Count - 1 ).ToString();

            if ( m_isFirstOpen == true )
            {
                m_isFirstOpen = false;
                m_pBoxAnim.AnimationState.SetAnimation( 0, "open", false );

                // Stopping any pending BoxOpen keeps a single reveal scheduled, so UpdatePanel
                // runs once per accepted touch and shows the newest m_pRewardData.
                if (m_cOpenCorutine != null)
                {
                    StopCoroutine( m_cOpenCorutine );
                    m_cOpenCorutine = null;
                }

                // The delay is the open animation's duration in seconds, so the card appears as
                // the box finishes opening.
                delayTime = m_pBoxAnim.Skeleton.Data.FindAnimation( "open" ).Duration;
                m_cOpenCorutine = BoxOpen( delayTime );
                StartCoroutine( m_cOpenCorutine );
            }
            else
            {
                // Later touches play open_re on the box that is already open, with the same
                // stop-then-restart handling of BoxOpen.
                m_pBoxAnim.AnimationState.SetAnimation( 0, "open_re", false );

                if (m_cOpenCorutine != null)
                {
                    StopCoroutine( m_cOpenCorutine );
                    m_cOpenCorutine = null;
                }

                delayTime = m_pBoxAnim.Skeleton.Data.FindAnimation( "open_re" ).Duration;
                m_cOpenCorutine = BoxOpen( delayTime );
                StartCoroutine( m_cOpenCorutine );                
            }

            // Removed only after m_pRewardData was copied. UpdatePanel still has the reward and
            // sees the shortened count when it picks its prompt.
            RewardManager.GetInst().m_lParseRewardDataList.RemoveAt( 0 );

            // The gate reopens 0.7 s after the card appears. For example, a 1.3 s open animation
            // means touches are ignored for 2.0 s. This coroutine is not stored, so the
            // StopCoroutine calls above never cancel it.
            StartCoroutine( TouchDelay( delayTime + 0.2f + 0.5f ) );
        }
        else
        {
            // Reached on the touch after the last reward, so the final card stays on screen until
            // the player touches once more.
            ClosePanel();
        }
    }

    /// <summary>
    /// Waits for the open animation, then loops open_idle so the open box keeps moving while the
    /// card is shown. It collapses the card to zero scale so the TweenScale started in UpdatePanel
    /// grows it from nothing, and then fills the card.
    /// </summary>
    public IEnumerator BoxOpen(float delay)
    {
        yield return new WaitForSeconds( delay );
        m_pBoxAnim.AnimationState.SetAnimation( 0, "open_idle", true );
        m_pRewardContent.transform.localScale = new Vector3( 0, 0, 0 );
        UpdatePanel();

    }

    /// <summary>
    /// Fills the card from m_pRewardData and, for currency rewards, applies the amount and
    /// refreshes the goods display. Optional children are hidden first so each case turns on only
    /// what it needs. Anything a case leaves unset, such as a sprite name, keeps its value from the
    /// previous reward.
    /// </summary>
    public void UpdatePanel()
    {
        // The queue was already shortened in UpdateRewardResult, so a count of zero means this is
        // the last reward. In that case REWARD_BOX_ALL_TOUCH is shown instead of REWARD_BOX_TOUCH.
        if ( RewardManager.GetInst().m_lParseRewardDataList.Count == 0 )
        {
            m_pMessageLabel.text = LanguageManager.GetInst().GetText( "REWARD_BOX_ALL_TOUCH" );
        }
        else
        {
            m_pMessageLabel.text = LanguageManager.GetInst().GetText( "REWARD_BOX_TOUCH" );
        }        

        m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( false );
        m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityName" ).gameObject.SetActive( false );
        m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityValue" ).gameObject.SetActive( false );
        m_pRewardContent.transform.Find( "Item" ).Find( "Count" ).gameObject.SetActive( false );
        m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( false );
        m_pRewardContent.transform.Find( "Character" ).gameObject.SetActive( false );

        // m_strRef carries the amount as text for currencies, the count for items, JSON for
        // characters and a second count for shields. m_iRefId picks the buff, item or entity kind.
        switch ( m_pRewardData.m_eType )
        {
            case RewardManager.Type.Gold:
                // Recorded for ClosePanel's gold-cap check.
                m_isGetGold = true;
                m_pRewardContent.transform.Find( "RewardBack" ).GetComponent<UISprite>().spriteName = "shop_gacha_bg_coin";
                m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "GOODS" );
                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "NORMAL_GOODS" );

                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pShopAtlas;

                // int.Parse throws on non-numeric or out-of-range text. That ends this method
                // before the card is made visible.
                int goldValue = int.Parse(m_pRewardData.m_strRef);

                // Picks one of five icon sizes by amount, with inclusive lower bounds. For
                // example, 30000 is at least 25000 but below 50000, giving shop_gold_2; exactly
                // 500000 gives shop_gold_5.
                if (goldValue >= 500000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_gold_5";
                }
                else if (goldValue >= 250000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_gold_4";
                }
                else if (goldValue >= 50000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_gold_3";
                }
                else if (goldValue >= 25000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_gold_2";
                }
                else
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_gold_1";
                }

                // Market purchases add the full amount with no cap.
                if (m_ePanelState == PanelState.LobbyMarket || m_ePanelState == PanelState.PlayMarket)
                {
                    PlayerManager.GetInst().SetGold( PlayerManager.GetInst().GetGold() + goldValue );
                }
                else
                {
                    // Other sources add gold only while the balance is below LIMITED_GOLD, and
                    // clamp the result to it. With a limit of 1000: a balance of 900 plus 300
                    // becomes 1000, a balance of 1000 gets nothing, and 200 plus 300 becomes 500.
                    if (PlayerManager.GetInst().GetGold() < int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")))
                    {
                        if (PlayerManager.GetInst().GetGold() + goldValue >= int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")))
                        {
                            PlayerManager.GetInst().SetGold(int.Parse(GlobalManager.GetInst().GetConstValue("LIMITED_GOLD")));
                        }
                        else
                        {
                            PlayerManager.GetInst().SetGold(PlayerManager.GetInst().GetGold() + goldValue);
                        }
                    }
                }

                // Analytics(부가정보 세팅)                
                if (m_ePanelState == PanelState.StorageDefault)
                {
                    // Each source state sends its own label together with the amount.
                    // StaterLeadPopUp matches none of these branches and sends no gold event,
                    // while both market states share the last branch.
                    AnalyticsManager.GetInst().RetentionGoldGet("StorageDefualt", goldValue);
                }
                else if (m_ePanelState == PanelState.StorageDaily)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("StorageDaliy", goldValue);
                }
                else if (m_ePanelState == PanelState.StorageRePayment)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("StorageRePayment", goldValue);
                }
                else if (m_ePanelState == PanelState.LobbyRandomAdBox)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("LobbyAdReward", goldValue);
                }
                else if (m_ePanelState == PanelState.BossReward)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("BossClearReward", goldValue);
                }
                else if (m_ePanelState == PanelState.InvasionReward)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("OccupationReward", goldValue);
                }
                else if (m_ePanelState == PanelState.PvPRankReward)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("PvPReward", goldValue);
                }
                else if (m_ePanelState == PanelState.BanishPointGacha)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("BanishPointReward", goldValue);
                }
                else if (m_ePanelState == PanelState.ChallengeReward)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("ChallengeReward", goldValue);
                }
                else if (m_ePanelState == PanelState.GuideMissionReward)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("GuideMissionReward", goldValue);
                }
                else if (m_ePanelState == PanelState.LobbyMarket || m_ePanelState == PanelState.PlayMarket)
                {
                    AnalyticsManager.GetInst().RetentionGoldGet("Market", goldValue);
                }

                // In the lobby this refreshes the currency display. In the play scene it calls
                // GameOver(0) on the play controller instead. The fuel and ruby cases end with the
                // same lookup.
                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
                }
                else
                {
                    if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0);
                    }
                }
                break;

            // Shows fuel with five icon tiers, for example 7000 gives shop_fuel_2. Unlike gold and
            // ruby, this case changes no player balance itself.
            case RewardManager.Type.Fuel:
                m_pRewardContent.transform.Find( "RewardBack" ).GetComponent<UISprite>().spriteName = "shop_gacha_bg_fuel";
                m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "GOODS" );
                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "FUEL" );

                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pShopAtlas;

                int fuelValue = int.Parse(m_pRewardData.m_strRef);

                if (fuelValue >= 100000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_fuel_5";
                }
                else if (fuelValue >= 50000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_fuel_4";
                }
                else if (fuelValue >= 10000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_fuel_3";
                }
                else if (fuelValue >= 5000)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_fuel_2";
                }
                else
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_fuel_1";
                }

                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
                }
                else
                {
                    if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0);
                    }
                }
                break;

            case RewardManager.Type.Ruby:
                m_pRewardContent.transform.Find( "RewardBack" ).GetComponent<UISprite>().spriteName = "shop_gacha_bg_cube";
                m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "GOODS" );
                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "SPECIAL_GOODS" );

                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pShopAtlas;

                int rubyValue = int.Parse(m_pRewardData.m_strRef);

                // Six icon tiers with inclusive lower bounds. For example, 405 gives shop_ruby_4,
                // 404 gives shop_ruby_3, and 59 gives shop_ruby_1.
                if (rubyValue >= 1500)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_6";
                }
                else if (rubyValue >= 700)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_5";
                }
                else if (rubyValue >= 405)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_4";
                }
                else if (rubyValue >= 130)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_3";
                }
                else if (rubyValue >= 60)
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_2";
                }
                else
                {
                    m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_ruby_1";
                }

                // Ruby is added in full from every source, with no cap and no market distinction.
                PlayerManager.GetInst().SetRuby( PlayerManager.GetInst().GetRuby() + rubyValue );

                // Analytics(부가정보 세팅)                
                if (m_ePanelState == PanelState.StorageDefault)
                {
                    // Uses the same per-source labels as gold. The market states and
                    // StaterLeadPopUp send no ruby event because no branch here matches them.
                    AnalyticsManager.GetInst().RetentionRubyGet("StorageDefualt", rubyValue);
                }
                else if (m_ePanelState == PanelState.StorageDaily)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("StorageDaliy", rubyValue);
                }
                else if (m_ePanelState == PanelState.StorageRePayment)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("StorageRePayment", rubyValue);
                }
                else if (m_ePanelState == PanelState.LobbyRandomAdBox)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("LobbyAdReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.BossReward)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("BossClearReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.InvasionReward)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("OccupationReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.PvPRankReward)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("PvPReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.BanishPointGacha)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("BanishPointReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.ChallengeReward)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("ChallengeReward", rubyValue);
                }
                else if (m_ePanelState == PanelState.GuideMissionReward)
                {
                    AnalyticsManager.GetInst().RetentionRubyGet("GuideMissionReward", rubyValue);
                }

                if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null)
                {
                    GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().SetGoodsUI();
                }
                else
                {
                    if (GameObject.Find("SceneController").GetComponent<PlayScene_Controller>() != null)
                    {
                        GameObject.Find("SceneController").GetComponent<PlayScene_Controller>().GameOver(0);
                    }
                }
                break;

            case RewardManager.Type.PrepareBuff:
                m_pRewardContent.transform.Find( "RewardBack" ).GetComponent<UISprite>().spriteName = "shop_gacha_bg_buff";
                m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "PREPARE_BUFF" );
                // The name's text key is built from the buff id; for example, id 3 looks up
                // PREPARE_BUFF_NAME_3.
                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "PREPARE_BUFF_NAME_" + m_pRewardData.m_iRefId );

                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).GetComponent<UILabel>().text = "+" + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pLobbyAtlas;

                // Ids 1 to 5 each pick a lobby-atlas icon. Any other id leaves the Img sprite name
                // from the previous reward.
                if ( m_pRewardData.m_iRefId == 1 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_start_item_radioactivity";
                }
                else if ( m_pRewardData.m_iRefId == 2 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_start_item_concentration";
                }
                else if ( m_pRewardData.m_iRefId == 3 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_start_item_psychokinesis";
                }
                else if ( m_pRewardData.m_iRefId == 4 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_start_item_masterkey";
                }
                else if ( m_pRewardData.m_iRefId == 5 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "lobby_start_item_gps";
                }
                break;

            // Builds a character from the JSON in m_strRef through
            // CharacterManager.CreateCharacterOwn, then shows it on one of two Spine rigs with
            // either pollution info or ability bars.
            case RewardManager.Type.Character:
                m_pRewardContent.transform.Find( "Character" ).gameObject.SetActive( true );

                System.Net.Json.JsonTextParser jsonParser = new System.Net.Json.JsonTextParser();

                // The cast assumes the JSON root is an object. Any other root type makes the cast
                // throw InvalidCastException.
                JsonObjectCollection indexCharData = (JsonObjectCollection)jsonParser.Parse(m_pRewardData.m_strRef);

                CharacterManager.CharacterOwn pCharacterOwn = CharacterManager.GetInst().CreateCharacterOwn( indexCharData );
                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = pCharacterOwn.m_pData.m_strName;

                // The background starts as the normal frame and is upgraded for rare type 2 or 3.
                // Any other rare type keeps the normal frame.
                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal";
                if (pCharacterOwn.m_pData.m_iRareType == 2)
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_rare";
                }
                else if (pCharacterOwn.m_pData.m_iRareType == 3)
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_uniq";
                }

                // 스킬 정보 안보이게 세팅
                m_pRewardContent.transform.Find("Character/SkillBack").gameObject.SetActive(false);

                // Grade 1 characters use the mutation rig and all other grades use the citizen
                // rig. pTargetSpine is assigned on both paths, and the costumes below are applied
                // to it.
                SkeletonAnimation pTargetSpine;
                if ( pCharacterOwn.m_pData.m_iGrade == 1 )
                {
                    // For grade 1, the background is replaced again by a star frame named from the
                    // start pollution level. For example, level 2 gives shop_gacha_bg_star2, which
                    // overrides the rarity frame chosen above.
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_star" + pCharacterOwn.m_pData.m_iStartPollutionLevel;
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MUTATION");
                    m_pRewardContent.transform.Find("Character").Find("MutationSpine").gameObject.SetActive( true );
                    m_pRewardContent.transform.Find("Character").Find("CitizenSpine").gameObject.SetActive( false );
                    pTargetSpine = m_pRewardContent.transform.Find("Character").Find("MutationSpine").GetComponent<SkeletonAnimation>();
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").gameObject.SetActive( false );
                    m_pRewardContent.transform.Find("Character").Find("PollutionImg").gameObject.SetActive( true );
                    m_pRewardContent.transform.Find("Character").Find("PollutionLabel").gameObject.SetActive(true);

                    // Both sides of the label use the start level, so level 2 reads "2 / 2".
                    m_pRewardContent.transform.Find("Character").Find("PollutionLabel").GetComponent<UILabel>().text = pCharacterOwn.m_pData.m_iStartPollutionLevel + " / " + pCharacterOwn.m_pData.m_iStartPollutionLevel;

                }
                else
                {
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CITIZEN");
                    m_pRewardContent.transform.Find( "Character" ).Find( "MutationSpine" ).gameObject.SetActive( false );
                    m_pRewardContent.transform.Find( "Character" ).Find( "CitizenSpine" ).gameObject.SetActive( true );
                    pTargetSpine = m_pRewardContent.transform.Find("Character").Find("CitizenSpine").GetComponent<SkeletonAnimation>();
                    m_pRewardContent.transform.Find("Character").Find("PollutionImg").gameObject.SetActive( false );
                    m_pRewardContent.transform.Find("Character").Find("PollutionLabel").gameObject.SetActive(false);

                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").gameObject.SetActive( true );
                    // Each slider is the stat divided by its configured maximum. For example, Con
                    // 30 with ABILITY_CON_MAX 100 gives 0.3 and the label 30/100. The maximum is
                    // parsed as a float for the slider but shown as raw text in the label.
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Con").Find("Slider").GetComponent<UISlider>().value = (float)pCharacterOwn.GetCon() / float.Parse( GlobalManager.GetInst().GetConstValue( "ABILITY_CON_MAX" ) );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Dex").Find("Slider").GetComponent<UISlider>().value = (float)pCharacterOwn.GetDex() / float.Parse( GlobalManager.GetInst().GetConstValue( "ABILITY_DEX_MAX" ) );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Str").Find("Slider").GetComponent<UISlider>().value = (float)pCharacterOwn.GetStr() / float.Parse( GlobalManager.GetInst().GetConstValue( "ABILITY_STR_MAX" ) );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Luck").Find("Slider").GetComponent<UISlider>().value = (float)pCharacterOwn.GetLuck() / float.Parse( GlobalManager.GetInst().GetConstValue( "ABILITY_LUCK_MAX" ) );

                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Con").Find("Label").GetComponent<UILabel>().text = pCharacterOwn.GetCon() + "/" + GlobalManager.GetInst().GetConstValue( "ABILITY_CON_MAX" );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Dex").Find("Label").GetComponent<UILabel>().text = pCharacterOwn.GetDex() + "/" + GlobalManager.GetInst().GetConstValue( "ABILITY_DEX_MAX" );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Str").Find("Label").GetComponent<UILabel>().text = pCharacterOwn.GetStr() + "/" + GlobalManager.GetInst().GetConstValue( "ABILITY_STR_MAX" );
                    m_pRewardContent.transform.Find("Character").Find("AbilityGrid").Find("Luck").Find("Label").GetComponent<UILabel>().text = pCharacterOwn.GetLuck() + "/" + GlobalManager.GetInst().GetConstValue( "ABILITY_LUCK_MAX" );

                    // A non-zero named id reveals the skill box. Every loop pass writes the same
                    // name, explanation and icon, so the last buff id in m_aBuffIds is the one
                    // left showing. An empty array leaves the box visible with its previous text.
                    if (pCharacterOwn.m_iNamedId != 0 )
                    {
                        CharacterManager.CitizenNamedData citizenNamedData = CharacterManager.GetInst().GetCitizenNamedData(pCharacterOwn.m_iNamedId);
                        m_pRewardContent.transform.Find("Character/SkillBack").gameObject.SetActive(true);
                        for (int i = 0; i < citizenNamedData.m_aBuffIds.Length; ++i)
                        {
                            BuffManager.buffData buffData = BuffManager.GetInst().GetBuffData(citizenNamedData.m_aBuffIds[i]);
                            m_pRewardContent.transform.Find("Character/SkillBack/Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_NAME_" + citizenNamedData.m_aBuffIds[i]);
                            m_pRewardContent.transform.Find("Character/SkillBack/Explain").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("BUFF_EXPLAIN_" + citizenNamedData.m_aBuffIds[i]);
                            m_pRewardContent.transform.Find("Character/SkillBack/SkillImg/Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_" + buffData.m_strResName;
                        }
                    }
                }

                // Costumes are applied in base, face, equipment order to whichever rig was chosen,
                // with the face set to the happy expression.
                CharacterManager.GetInst().SetBaseCostume( pTargetSpine, pCharacterOwn.m_pData );
                CharacterManager.GetInst().SetFaceCostume( pTargetSpine, pCharacterOwn.m_pData,"happy" );
                CharacterManager.GetInst().SetEquipItemCostume( pTargetSpine, pCharacterOwn.m_pData, pCharacterOwn.m_lEquipItem );

                // Analytics(부가정보 세팅)                
                if (m_ePanelState == PanelState.StorageDefault)
                {
                    // Citizen analytics report the rarity type rather than an amount. The market
                    // states and StaterLeadPopUp send none.
                    AnalyticsManager.GetInst().RetentionCitizenGet("StorageDefualt", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.StorageDaily)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("StorageDaliy", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.StorageRePayment)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("StorageRePayment", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.LobbyRandomAdBox)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("LobbyAdReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.BossReward)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("BossClearReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.InvasionReward)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("OccupationReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.PvPRankReward)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("PvPReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.BanishPointGacha)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("BanishPointReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.ChallengeReward)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("ChallengeReward", pCharacterOwn.m_pData.m_iRareType);
                }
                else if (m_ePanelState == PanelState.GuideMissionReward)
                {
                    AnalyticsManager.GetInst().RetentionCitizenGet("GuideMissionReward", pCharacterOwn.m_pData.m_iRareType);
                }
                break;

            // Shows an item with its count as "X n", plus a two-column stat list for the equipment
            // types.
            case RewardManager.Type.Item:
                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Count" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Count" ).GetComponent<UILabel>().text = "X " + m_pRewardData.m_strRef;
                m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityName" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityValue" ).gameObject.SetActive( true );

                string strAbilityName = string.Empty;
                string strAbilityValue = string.Empty;
                ItemManager.ItemData pItemData = ItemManager.GetInst().GetItemData( m_pRewardData.m_iRefId );

                m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal";
                // A grade of 2 or 3 upgrades the normal background, as for characters.
                if (pItemData.m_iGrade == 2)
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_rare";
                }
                else if (pItemData.m_iGrade == 3)
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_uniq";
                }

                m_pRewardContent.transform.Find( "Name" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "ITEM_" + ( pItemData.m_iId ) );

                // Type 1 icons come from the item atlas with an item_ prefix. Types 2, 3 and 4 use
                // the inven atlas with inven_, inven_mask_ and inven_pet_ prefixes. For any other
                // type, the sprite name and RewardTypeName keep their previous values and both
                // stat labels end empty.
                if ( pItemData.m_iType == 1 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pItemAtlas;
                }
                else
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pInvenAtlas;
                }

                if (pItemData.m_iType == 1)
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "item_" + pItemData.m_strResName;
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("MATERIAL");
                }

                if ( pItemData.m_iType == 2 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_" + pItemData.m_strResName;
                    m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "SUIT" );

                    ItemManager.ItemSuitData pItemSuitData = ItemManager.GetInst().GetSuitItemDataByItemId( pItemData.m_iId );

                    // Non-zero stats are appended one per line to parallel name and value strings,
                    // so the two labels line up. For example, Con 5 and Luck 2 give "Con\nLuck\n"
                    // and ": 5\n: 2\n". Zero stats are skipped, so a suit whose stats are all zero
                    // shows empty lists.
                    if ( pItemSuitData.m_iCon != 0 )
                    {
                        strAbilityName += "Con\n";
                        strAbilityValue += ": " + pItemSuitData.m_iCon + "\n";
                    }

                    if ( pItemSuitData.m_iDex != 0 )
                    {
                        strAbilityName += "Dex\n";
                        strAbilityValue += ": " + pItemSuitData.m_iDex + "\n";
                    }

                    if ( pItemSuitData.m_iStr != 0 )
                    {
                        strAbilityName += "Str\n";
                        strAbilityValue += ": " + pItemSuitData.m_iStr + "\n";
                    }

                    if ( pItemSuitData.m_iLuck != 0 )
                    {
                        strAbilityName += "Luck\n";
                        strAbilityValue += ": " + pItemSuitData.m_iLuck + "\n";
                    }

                    if ( pItemSuitData.m_iPlusSpeed != 0 )
                    {
                        strAbilityName += "Speed\n";
                        strAbilityValue += ": " + pItemSuitData.m_iPlusSpeed + "\n";
                    }

                    if ( pItemSuitData.m_iPlusRp != 0 )
                    {
                        strAbilityName += "Rp\n";
                        strAbilityValue += ": " + pItemSuitData.m_iPlusRp + "\n";
                    }
                }
                else if ( pItemData.m_iType == 3 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_mask_" + pItemData.m_strResName;
                    m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "MASK" );

                    // Mask stats use the same six-line layout as suits, read from the mask table
                    // for this item id.
                    ItemManager.ItemMaskData pItemMaskData = ItemManager.GetInst().GetMaskItemDataByItemId( pItemData.m_iId );

                    if ( pItemMaskData.m_iCon != 0 )
                    {
                        strAbilityName += "Con\n";
                        strAbilityValue += ": " + pItemMaskData.m_iCon + "\n";
                    }

                    if ( pItemMaskData.m_iDex != 0 )
                    {
                        strAbilityName += "Dex\n";
                        strAbilityValue += ": " + pItemMaskData.m_iDex + "\n";
                    }

                    if ( pItemMaskData.m_iStr != 0 )
                    {
                        strAbilityName += "Str\n";
                        strAbilityValue += ": " + pItemMaskData.m_iStr + "\n";
                    }

                    if ( pItemMaskData.m_iLuck != 0 )
                    {
                        strAbilityName += "Luck\n";
                        strAbilityValue += ": " + pItemMaskData.m_iLuck + "\n";
                    }

                    if ( pItemMaskData.m_iPlusSpeed != 0 )
                    {
                        strAbilityName += "Speed\n";
                        strAbilityValue += ": " + pItemMaskData.m_iPlusSpeed + "\n";
                    }

                    if ( pItemMaskData.m_iPlusRp != 0 )
                    {
                        strAbilityName += "Rp\n";
                        strAbilityValue += ": " + pItemMaskData.m_iPlusRp + "\n";
                    }
                }
                else if ( pItemData.m_iType == 4 )
                {
                    m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "inven_pet_" + pItemData.m_strResName;
                    m_pRewardContent.transform.Find( "RewardTypeName" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "BOT" );

                    ItemManager.ItemBotData pItemBotData = ItemManager.GetInst().GetBotItemDataByItemId( pItemData.m_iId );

                    // Bot stats use localized names. Attack delay and detect range are floats,
                    // printed with default float formatting.
                    if ( pItemBotData.m_iAttackDamage != 0 )
                    {
                        strAbilityName += LanguageManager.GetInst().GetText( "ATTACK_DAMAGE" ) + "\n";
                        strAbilityValue += ": " + pItemBotData.m_iAttackDamage + "\n";
                    }

                    if ( pItemBotData.m_fAttackDelay != 0 )
                    {
                        strAbilityName += LanguageManager.GetInst().GetText( "ATTACK_DELAY" ) + "\n";
                        strAbilityValue += ": " + pItemBotData.m_fAttackDelay + "\n";
                    }

                    if ( pItemBotData.m_fDetectRagne != 0.0f )
                    {
                        strAbilityName += LanguageManager.GetInst().GetText( "DETECT_RANGE" ) + "\n";
                        strAbilityValue += ": " + pItemBotData.m_fDetectRagne + "\n";
                    }
                }
                // Written for every item type, so types without stats clear any text left from a
                // previous item.
                m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityName" ).GetComponent<UILabel>().text = strAbilityName;
                m_pRewardContent.transform.Find( "Item" ).Find( "ItemAbilityValue" ).GetComponent<UILabel>().text = strAbilityValue;
                break;

            case RewardManager.Type.Entity:
                m_pRewardContent.transform.Find( "Item" ).gameObject.SetActive( true );
                m_pRewardContent.transform.Find( "Item" ).Find( "Message" ).gameObject.SetActive( false );
                m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().atlas = m_pShopAtlas;

                // Entity ids 1 and 2 are ad-removal goods. Every other id is shown as a PvP shield
                // whose length comes from m_strRef.
                if ( m_pRewardData.m_iRefId == 1 || m_pRewardData.m_iRefId == 2 )
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal_ad";
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("AD_DELETE");

                    if (m_pRewardData.m_iRefId == 1)
                    {
                        m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("FRONT_AD_DELETE");
                        m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "shop_ad_1";
                    }
                    else
                    {
                        m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("VIDEO_AD_DELETE");
                        m_pRewardContent.transform.Find( "Item" ).Find( "Img" ).GetComponent<UISprite>().spriteName = "shop_ad_2";
                    }
                }
                else
                {
                    m_pRewardContent.transform.Find("RewardBack").GetComponent<UISprite>().spriteName = "shop_gacha_bg_nomal_shield";
                    m_pRewardContent.transform.Find("RewardTypeName").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("PVP_SHIELD");

                    // SubUtill.GetStringTimeBySecond takes the value as seconds, so the tier
                    // bounds are 30, 10 and 5 days. For example, 604800 (seven days) is at least
                    // 432000 but below 864000, giving shop_shield_2.
                    int shieldValue = int.Parse(m_pRewardData.m_strRef);
                    m_pRewardContent.transform.Find("Name").GetComponent<UILabel>().text = SubUtill.GetStringTimeBySecond(shieldValue);
                    if (shieldValue >= 2592000)
                    {
                        m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_shield_4";
                    }
                    else if (shieldValue >= 864000)
                    {
                        m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_shield_3";
                    }
                    else if (shieldValue >= 432000)
                    {
                        m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_shield_2";
                    }
                    else
                    {
                        m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().spriteName = "shop_shield_1";
                    }
                }
                break;
        }

        // Resizes the icon to its new sprite's native size; this runs for every type, including
        // characters whose Item node is hidden. Resetting and replaying the TweenScale grows the
        // card from the zero scale set in BoxOpen.
        m_pRewardContent.transform.Find("Item").Find("Img").GetComponent<UISprite>().MakePixelPerfect();
        m_pRewardContent.SetActive(true);
        m_pRewardContent.GetComponent<TweenScale>().ResetToBeginning();
        m_pRewardContent.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Reopens the touch gate after the given number of seconds. UpdateRewardResult starts it once
    /// for each accepted touch.
    /// </summary>
    private IEnumerator TouchDelay(float delay)
    {
        yield return new WaitForSeconds( delay );
        m_isTouch = true;
    }

    /// <summary>
    /// Tears the panel down. It hides the backdrop and clears the controller's reference to this
    /// panel, and in the lobby only it may warn about the gold cap. It then destroys this object
    /// and reopens the screen implied by m_ePanelState.
    /// </summary>
    public void ClosePanel()
    {
        if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null )
        {
            LobbyScene_Controller pController = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
            pController.m_pRewardBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
            // Clearing the reference tells the lobby controller that no reward panel is open any
            // more.
            pController.m_pRewardResultPanel = null;

            bool isOpenPanel = false;
			string strMessageTitle = string.Empty;

            // 막을 열지 않고 바로 구입한 경우 처리
            if (m_ePanelState == PanelState.PlayMarket || m_ePanelState == PanelState.LobbyMarket)
            {
                // For market purchases, the warning appears every time gold was received and the
                // balance is at or above the cap. Market gold is never clamped, so the balance can
                // already exceed the cap.
                if ( m_isGetGold == true )
                {
                    if ( PlayerManager.GetInst().GetGold() >= (int.Parse( GlobalManager.GetInst().GetConstValue( "LIMITED_GOLD" ) )) )
                    {
                        isOpenPanel = true;
                    }
                }
                strMessageTitle = LanguageManager.GetInst().GetText( "GOLD_LIMITED" );
            }
            else
            {
                // For other sources, the warning appears only the first time the cap is reached.
                // The PlayerPrefs key GOLD_LIMITED is set to 1 to suppress it on later closings.
                if ( m_isGetGold == true )
                {
                    if ( PlayerManager.GetInst().GetGold() >= (int.Parse( GlobalManager.GetInst().GetConstValue( "LIMITED_GOLD" ) )) )
                    {
                        // 최초 처리 한 번만 헤줌.
                        if ( PlayerPrefs.GetInt( "GOLD_LIMITED", 0 ) == 0 )
                        {
                            PlayerPrefs.SetInt( "GOLD_LIMITED", 1 );
                            isOpenPanel = true;
                        }
                    }
                }
                strMessageTitle = LanguageManager.GetInst().GetText( "GOLD_LIMITED2" );
            }

            // 골드가 최대치일 때 경고 창을 띄움.
            if ( isOpenPanel == true )
            {
                // The warning text is filled with the LIMITED_GOLD value and shown on the lobby
                // feedback panel. The play-scene branch below never shows this warning.
                pController.m_pFeedBackPanel.OpenImgOkPanel( strMessageTitle, LanguageManager.GetInst().GetText( "GOLD_LIMITED_WARNING", GlobalManager.GetInst().GetConstValue( "LIMITED_GOLD" ) ), "lobby_1_caution_7", UI_ImgOk.State.Normal );
            }
        }
        else if( GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>() != null )
        {
            PlayScene_Controller pController = GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>();
            pController.m_pRewardBackPanel.transform.Find( "BlackBack" ).gameObject.SetActive( false );
            pController.m_pRewardResultPanel = null;
        }

        // Destroyed before routing, so the next panel opens without this one on screen. The
        // routing below reads only m_ePanelState and the scene controller.
        DestroyImmediate( gameObject );

        // Storage states reopen the storage list only while StorageManager still holds entries;
        // otherwise nothing is reopened here.
        if ( m_ePanelState == PanelState.StorageDefault || m_ePanelState == PanelState.StorageDaily || m_ePanelState == PanelState.StorageRePayment )
        {
            // 물품을 한 개만 수령시 닫아버릴 경우 처리
            if ( StorageManager.GetInst().m_lStorageDataList.Count != 0 )
            {
                GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().OpenStorageListPanel();
            }
        }
        else if ( m_ePanelState == PanelState.LobbyMarket)
        {
            // Lobby market purchases return to the lobby market panel.
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().OpenMarketPanel();
        }
        else if ( m_ePanelState == PanelState.PlayMarket )
        {
            // Only this state routes through the play-scene controller; every other branch expects
            // the lobby controller.
            GameObject.Find( "SceneController" ).GetComponent<PlayScene_Controller>().OpenMarketPanel();
        }
        else if ( m_ePanelState == PanelState.LobbyRandomAdBox )
        {
            // Ad box, boss and invasion rewards all hand control back to LobbySceneStepCheck.
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if ( m_ePanelState == PanelState.BossReward )
        {
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if ( m_ePanelState == PanelState.InvasionReward )
        {
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().LobbySceneStepCheck();
        }
        else if ( m_ePanelState == PanelState.PvPRankReward )
        {
            // PvP rank rewards return to the PvP panel held by the lobby controller.
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().m_pLobbyPvP.OpenPvPPanel();
        }
        else if (m_ePanelState == PanelState.StaterLeadPopUp )
        {
            // The starter pop-up continues to map selection.
            GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>().OpenMapSelectPanel();
        }
        else if (m_ePanelState == PanelState.BanishPointGacha)
        {
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenBanishPointPanel(LobbyScene_BanishPointPanel.PanelState.Menu);
        }
        else if (m_ePanelState == PanelState.ChallengeReward)
        {
            // Opens map selection first, then the challenge reward view on it for the theme id
            // stored in m_iSelectThemaId.
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenMapSelectPanel();
            LobbyScene_MapSelectPanel mapSelectPanel = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>();
            mapSelectPanel.OpenChallengeRewardPanel(mapSelectPanel.m_iSelectThemaId);
        }
        else if (m_ePanelState == PanelState.GuideMissionReward)
        {
            // Guide mission rewards return to the mission panel, opened with false as its
            // argument.
            GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenMissionPanel(false);
        }
    }
}
