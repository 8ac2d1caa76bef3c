/*
 * Fills one guide mission entry from a GuideStepData record and lets it request that mission's
 * reward. Init stores the record, sets the localized title, spawns the step's guide prefab, picks
 * the reward icon and amount, then compares the step id with the player's current guide step to
 * choose between the reward button and a complete or locked overlay. GetReward reads the stored
 * record, so Init must run first.
 */
using UnityEngine;

public class LobbyScene_GuideMissionContent : MonoBehaviour
{
    GuideManager.GuideStepData m_pGuideStepData;

    public void Init( GuideManager.GuideStepData guideMission )
    {
        m_pGuideStepData = guideMission;
        // Missio Title 
        transform.Find( "Title" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "GUIDE_MISSION_TITLE_" + m_pGuideStepData.m_iId );

        // Guide image load 
        GameObject uiRes = ResourcesManager.GetInst().GetUIResources( "Guide_" + m_pGuideStepData.m_iId ) as GameObject;
        GameObject guideMissionRes = (GameObject)GameObject.Instantiate( uiRes , gameObject.transform );
        // The spawned guide image is parented to this entry and shifted 30 units down.
        guideMissionRes.transform.localPosition = new Vector3( 0 , -30 , 0 );

        // Reward image change
        if( 1 == m_pGuideStepData.m_iRewardType )
        {
            // Reward type 1 shows gold and 2 shows ruby; any other type keeps the sprite already
            // set.
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_gold";
        }
        else if( 2 == m_pGuideStepData.m_iRewardType )
        {
            transform.Find( "Sprite" ).GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
        }
        // Reward value 
        transform.Find( "RewardValue" ).GetComponent<UILabel>().text = m_pGuideStepData.m_iRewardValue.ToString();


        // Btn and Black Back set 
        transform.Find( "RewardBtn" ).gameObject.SetActive( true );
        // Defaults before the step check: button shown, overlay hidden.
        transform.Find( "LockBack" ).gameObject.SetActive( false );

        if( m_pGuideStepData.m_iId == PlayerManager.GetInst().m_iGuideStep )
        {
            // On the current step the button stays hidden until the player's clear flag is set.
            if( false == PlayerManager.GetInst().m_isGuideClear )
            {
                transform.Find( "RewardBtn" ).gameObject.SetActive( false );
            }            
        }
        else
        {
            transform.Find( "LockBack" ).gameObject.SetActive( true );
            
            // With current step 3, entry 2 gets the complete overlay and entry 4 the lock overlay.
            if( m_pGuideStepData.m_iId < PlayerManager.GetInst().m_iGuideStep )
            {
                transform.Find( "LockBack" ).GetComponent<UISprite>().spriteName = "mission_black_complete";
                transform.Find( "LockBack/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "COMPLETE" );
            }
            else if( m_pGuideStepData.m_iId > PlayerManager.GetInst().m_iGuideStep )
            {
                transform.Find( "LockBack" ).GetComponent<UISprite>().spriteName = "mission_black_lock";
                transform.Find( "LockBack/Label" ).GetComponent<UILabel>().text = LanguageManager.GetInst().GetText( "NEXT_GUIDE_MISSION" );
            }
        }
    }

    public void GetReward()
    {
        // Only the player-wide clear flag gates the request; the step id sent comes from the
        // record stored by Init.
        if( PlayerManager.GetInst().m_isGuideClear )
        {
            LobbyScene_Controller pLobbyScene_Controller = GameObject.Find( "SceneController" ).GetComponent<LobbyScene_Controller>();
            // Reward click , webrequest 
            pLobbyScene_Controller.m_pLobbyWebRequest.GetGuideMissionReward( m_pGuideStepData.m_iId );
        }        
    }
}
