/*
 * Configures one map node on the map-select screen by picking a locked, boss, cleared or normal
 * stage icon. It starts an endless pulse on a locked map that can be unlocked next and rebuilds
 * the node's row of challenge stars. InitContent can run repeatedly on the same node, so it stops
 * any earlier pulse and clears old stars before building new ones.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_MapSelectContent : MonoBehaviour
{
    private MapManager.MapData m_pMapData;
    public int m_iMapId;
    private Sequence m_pSeq;

    public UIGrid m_pChallengeStarGrid;

    public void InitContent(MapManager.MapData data)
    {
	m_pMapData = data;

	// A running pulse is killed and the scale reset to 1, so a node that no longer qualifies does
	// not stay enlarged.
	if(m_pSeq != null)
	{
	    if (m_pSeq.IsPlaying())
	    {
		this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_pSeq.Kill();
	    }
	}


	if (data.m_isLock)
	{
	    if (data.m_iBossRate != 0)
	    {
		this.GetComponent<UISprite>().spriteName = "lobby_map_boss_lockstage_icon";
	    }
	    else
	    {
		this.GetComponent<UISprite>().spriteName = "lobby_map_lockstage_icon";
	    }

	    // Pulses only when this map follows the last open map, the player has the unlock gold and
	    // MapManager's unlock conditions pass.
	    if (MapManager.GetInst().GetLastOpenMapData().m_iNextId == m_pMapData.m_iId
		&& PlayerManager.GetInst().GetGold() >= m_pMapData.m_iUnlockGold
		&& MapManager.GetInst().IsUnlockConditionCheck(m_pMapData))
	    {
		m_pSeq = DOTween.Sequence();
		m_pSeq.Append(this.transform.DOScale(1.15f, 0.5f)).SetLoops(-1, LoopType.Yoyo);
	    }
	}
	else
	{
	    if (data.m_iBossRate != 0)
	    {
		if (data.m_isClear)
		{
		    this.GetComponent<UISprite>().spriteName = "lobby_map_boss_clearstage_icon";
		}
		else
		{
		    this.GetComponent<UISprite>().spriteName = "lobby_map_boss_stage_icon";
		}
	    }
	    else
	    {
		this.GetComponent<UISprite>().spriteName = "lobby_map_stage_icon";
	    }
	}

	int childCount = m_pChallengeStarGrid.transform.childCount;
	for (int i = 0; i < childCount; i++)
	{
	    // Always takes child 0, because DestroyImmediate detaches it at once and the next child
	    // shifts into index 0.
	    Transform tm = m_pChallengeStarGrid.transform.GetChild(0);
	    DestroyImmediate(tm.gameObject);
	}


	// Star slots number half of the record count plus one, rounded up, and each slot holds two
	// points. With 5 records that is 3 slots; m_iNowStar 3 gives force 1.5, so the slots read
	// full, half (0.5), then hidden (-0.5).
	float total = Mathf.CeilToInt((float)(m_pMapData.m_aChallengeRecordData.Length+1)/(float)2);
	float force = (float)((float)m_pMapData.m_iNowStar / 2.0f);
	GameObject obj = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pMapSelectPanel.GetComponent<LobbyScene_MapSelectPanel>().m_pChallengeStarContent;

	for (int i = 0; i < total; i++)
	{
	    GameObject addObj = NGUITools.AddChild(m_pChallengeStarGrid.gameObject, obj);
	    addObj.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
	    addObj.transform.Find("Sprite").gameObject.SetActive(true);
	    if (force >= 1f)
	    {
		addObj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_full";
	    }
	    else if (force > 0 && force < 1)
	    {
		addObj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = "challenge_star_half";
	    }
	    else
	    {
		addObj.transform.Find("Sprite").gameObject.SetActive(false);
	    }

	    force--;
	}
	m_pChallengeStarGrid.Reposition();
    }
}
