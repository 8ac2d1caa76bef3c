/*
 * Two-button dialog with an image whose State decides both the button captions and what OK does.
 * Show fills the text and sprite, resets the button sprites to green and red, and relabels the
 * buttons per state; OkBtn closes the dialog and then rearranges lobby panels reached through the
 * scene's SceneController. Cancel only closes, and every close hides the parent feedback panel's
 * backdrop.
 */
using UnityEngine;

public class UI_ImgOkCanel : MonoBehaviour {

    public enum State
    {
        ExploreLackHp = 0,
        LackPopulation,
        LackInventory,
        LackMutationList,
        LackCitizenList,
    }

    /// <summary>
    /// Chosen in Show and read by OkBtn; it fixes both the captions and the OK action.
    /// </summary>
    private State m_eState;

	public void Show(string str, string warning, string imgName, State state)
	{
		this.gameObject.SetActive(true);
        m_eState = state;
		this.transform.Find("Label").GetComponent<UILabel>().text = str;
        this.transform.Find("Warning").GetComponent<UILabel>().text = warning;
		this.transform.Find("Img").GetComponent<UISprite>().spriteName = imgName;
        // Sprites are reset on every Show, so each opening starts from the same green and red
        // buttons.
        this.transform.Find("OkBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_green";
        this.transform.Find("CancelBtn").GetComponent<UIButton>().normalSprite = "lobby_btn_red";

        // Only ExploreLackHp reaches the final else and keeps the plain OK/Cancel captions.
        if (m_eState == State.LackInventory)
        {
            this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVENTORY");
            this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOBACK");
        }
        else if (m_eState == State.LackPopulation)
        {
            this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_1");
            this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOBACK");
        }
        else if(m_eState == State.LackCitizenList || m_eState == State.LackMutationList)
        {
            this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("LIST");
            this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("GOBACK");
        }
        else
        {
            this.transform.Find("OkBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("OK");
            this.transform.Find("CancelBtn/Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("CANCEL");
        }
	}

	public void OkBtn()
	{
		ClosePanel();
        switch (m_eState)
        {
            // Low HP before exploring: the citizen list is hidden and the citizen info panel
            // reopens in ExploreSelect mode.
            case State.ExploreLackHp:
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
                sceneController.m_pCitizenListPanel.SetActive(false);

                sceneController.OpenCitizenInfoPanel(LobbyScene_CitizenInfoPanel.PanelState.ExploreSelect);
            }
                break;
            case State.LackInventory:
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();


                // The inventory opens in a mode matching the panel that was showing:
                // explore-return gives ExploreRetrun, room gives ProductItem, equip-item list
                // gives EquipItem. The three checks are independent, so if several of these panels
                // are active, OpenItemListPanel is called once for each, each time with a
                // different mode.
                if (sceneController.m_pExploreReturnPanel.activeSelf == true)
                {
                    sceneController.m_pExploreReturnPanel.gameObject.SetActive(false);

                    sceneController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.ExploreRetrun);
                }
                if (sceneController.m_pRoomPanel.activeSelf == true)
                {
                    sceneController.m_pRoomPanel.gameObject.SetActive(false);

                    sceneController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.ProductItem);
                }
                if (sceneController.m_pEquipItemListPanel.activeSelf == true)
                {
                    sceneController.m_pEquipItemListPanel.gameObject.SetActive(false);

                    sceneController.OpenItemListPanel(true, LobbyScene_InventoryPanel.Type.Normal, LobbyScene_InventoryPanel.PanelState.EquipItem);
                }
            }
                break;
            case State.LackPopulation:
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
                // Population shortage: room 2 of the current floor becomes the selected room, the
                // explore-return and citizen-list panels close, and the room panel opens in Live
                // mode.
                sceneController.m_pSelectRoom = sceneController.GetRoomByNowFloor(2);
                sceneController.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().CloseOnlyPanel();
                sceneController.m_pCitizenListPanel.GetComponent<LobbyScene_CitizenListPanel>().CloseOnlyPanel();
                sceneController.OpenRoomPanel(LobbyScene_RoomPanel.PanelState.Live);

            }
            break;
                case State.LackMutationList:
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
                // Mutation list full: the explore-return panel closes and the mutation list opens
                // in InComeWait state.
                sceneController.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel>().CloseOnlyPanel();
                sceneController.OpenMutationListPanel(LobbyScene_MutationListPanel.PanelState.InComeWait, true);

            }
            break;
            case State.LackCitizenList:
            {
                LobbyScene_Controller sceneController = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();
                // Citizen list full: the room panel closes and the citizen list opens in
                // InComeWait state.
                sceneController.m_pRoomPanel.GetComponent<LobbyScene_RoomPanel>().ClosePanel();
                sceneController.OpenCitizenListPanel(LobbyScene_CitizenListPanel.PanelState.InComeWait, true);
            }
            break;
        }
	}

	public void CancelBtn()
	{
		ClosePanel();
	}

	public void ClosePanel()
	{
		this.gameObject.SetActive(false);
		// Assumes the parent carries UI_FeedbackPanel, like the sibling dialogs.
		this.transform.parent.GetComponent<UI_FeedbackPanel>().m_pBlackBack.SetActive(false);
	}
}
