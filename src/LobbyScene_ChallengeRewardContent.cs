/*
 * Fills one challenge reward row and sends a claim request when its button is pressed. Init stores
 * the theme id and reward record, then sets the star sprite, the button state, the reward icon and
 * name by type, and the count. GetReward uses those stored values and asks the lobby web request
 * to claim the reward unless m_isGet is already set.
 */
using UnityEngine;

public class LobbyScene_ChallengeRewardContent : MonoBehaviour
{
	int m_iThemaId;

	MapManager.ChallengeRewardData m_pChallengeRewardData;

	public void Init(int nowStarCnt, int themaId, MapManager.ChallengeRewardData rewardData)
	{
		// nowStarCnt : 해당 테마의 별 갯수
		// m_pChallengeRewardData.m_iStar : 별 갯수로 열리는 보상
		// m_pChallengeRewardData.m_isGet : 해당 보상을 받았는지 안받았는지

		m_iThemaId = themaId;
		m_pChallengeRewardData = rewardData;

		// The sprite name ends with the star threshold, e.g. m_iStar 3 gives
		// "challenge_reward_star3".
		transform.Find("Star").GetComponent<UISprite>().spriteName = "challenge_reward_star" + m_pChallengeRewardData.m_iStar;
		// The green sprite, white label and claim text are set first as defaults, and the branches
		// below override them.
		transform.Find("GetBtn").GetComponent<UIButton>().normalSprite = "challenge_btn_green";
		transform.Find("GetBtn/Label").GetComponent<UILabel>().color = new Color(1.0F, 1.0f, 1.0f);
		transform.Find("GetBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GET");

		if (nowStarCnt < m_pChallengeRewardData.m_iStar)
		{
			transform.Find("GetBtn/Label").GetComponent<UILabel>().color = new Color(0.2f, 0.2f, 0.2f);
			// Too few stars: the label is greyed and the collider is disabled so the button cannot
			// be clicked; the sprite stays green.
			transform.Find("GetBtn").GetComponent<BoxCollider>().enabled = false;
		}
		else
		{
			transform.Find("GetBtn").GetComponent<BoxCollider>().enabled = true;

			// An already claimed reward gets the blue sprite and other text, but its collider
			// stays enabled; GetReward's check stops a second request.
			if (m_pChallengeRewardData.m_isGet == true)
			{
				transform.Find("GetBtn").GetComponent<UIButton>().normalSprite = "challenge_btn_blue";
				transform.Find("GetBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_ALLREADY_GET");
			}
		}
		
		// Reward types other than 1, 2, 5 and 7 leave Img and Label as they were.
		if (m_pChallengeRewardData.m_iRewardType == 1)
		{
			transform.Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("NORMAL_GOODS");
		}
		else if (m_pChallengeRewardData.m_iRewardType == 2)
		{
			transform.Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SPECIAL_GOODS");
		}
		else if (m_pChallengeRewardData.m_iRewardType == 5)
		{
			transform.Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
			transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("REWARD_GACHA_NAME_" + m_pChallengeRewardData.m_iRewardRefId);
		}
		else if (m_pChallengeRewardData.m_iRewardType == 7)
		{
			var item = ItemManager.GetInst().GetItemData(m_pChallengeRewardData.m_iRewardRefId);

			var name = LanguageManager.GetInst().GetText("ITEM_" + item.m_iId);

			// Items of type 4 get the "BOT" text appended after their name.
			if (item.m_iType == 4)
			{
                name += " " + LanguageManager.GetInst().GetText("BOT");
			}

			transform.Find("Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
			transform.Find("Label").GetComponent<UILabel>().text = name;
		}

		transform.Find("Img").GetComponent<UISprite>().MakePixelPerfect();
		// The count comes from m_iRewardRef, e.g. 100 gives "x 100".
		transform.Find("Count").GetComponent<UILabel>().text = "x " + m_pChallengeRewardData.m_iRewardRef.ToString();
	}

	public void GetReward()
	{
		// m_isGet is not changed here, so this row still looks unclaimed until Init runs again
		// with new data.
		if (m_pChallengeRewardData.m_isGet == false)
		{
			var pSceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

			pSceneController.m_pLobbyWebRequest.ChallengeRewardGet(m_iThemaId, m_pChallengeRewardData.m_iId);
		}
	}
}
