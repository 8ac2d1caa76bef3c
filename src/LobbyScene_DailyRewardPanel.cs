/*
 * Shows the daily reward list by giving each RewardManager entry to the matching child slot of a
 * fixed grid and marking the day just granted. ClosePanel hides the panel and its background, then
 * reopens the settings panel if OpenPanel was told it had been open.
 */
using UnityEngine;

public class LobbyScene_DailyRewardPanel : MonoBehaviour 
{
	//パブリック変数
	//------------------------------------
	//GameObject型 デイリー報酬リストグリッド
	public GameObject m_pDailyRewardGrid;
	//------------------------------------
	
	
	//ローカル変数
	//------------------------------------
	//LobbyScene_Controller型 ロビーシーンのコントローラー
	private LobbyScene_Controller m_pLobbyScene;
	//bool型 セッティングパネルが開いてるかどうか
	private bool m_isSettingOpen;
	//------------------------------------
	
	
	
	//-------------------------------------------------------------------
	//--効果　:デイリー報酬パネルを開く（シーンから呼び出し）
	//--引数1:bool型 isSettingOpen
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void OpenPanel(bool isSettingOpen)
	{
		m_pLobbyScene = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

		m_isSettingOpen = isSettingOpen;

		gameObject.SetActive(true);
		
		for(int i =0; i < RewardManager.GetInst().m_lDailyRewardDataList.Count; i++)
		{
			bool isNow = false;
			// The player's pending-reward flag is cleared at the first entry whose day equals the
			// last reward day, so only that entry is marked, and reopening the panel marks none.
			if(PlayerManager.GetInst().m_isGetDailyReward)
			{
				if(RewardManager.GetInst().m_lDailyRewardDataList[i].m_iDay == PlayerManager.GetInst().m_iLastDailyRewardDay)
				{
					isNow = true;
					PlayerManager.GetInst().m_isGetDailyReward = false;
				}
			}
			
			// Grid child i receives entry i, so the grid needs at least as many children as there
			// are reward entries.
			m_pDailyRewardGrid.transform.GetChild(i).GetComponent<LobbyScene_DailyRewardContent>().Init(RewardManager.GetInst().m_lDailyRewardDataList[i], isNow);
		}
	}

	//-------------------------------------------------------------------
	//--効果　:デイリー報酬パネルを閉じる（인스펙터에서 호출）
	//--引数1:なし
	//--戻り値:なし
	//-------------------------------------------------------------------
	public void ClosePanel()
	{
		m_pLobbyScene.m_pBlackBG.SetActive(false);
		
		gameObject.SetActive(false);

		if(m_isSettingOpen)
		{
			m_pLobbyScene.OpenSettingPanel();
		}
	}
}
