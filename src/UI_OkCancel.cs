/*
 * A reusable confirmation dialog that shows a message with OK and Cancel buttons and, when one is
 * pressed, runs the action tied to the State it was opened with. Show stores the State and an
 * optional JSON payload in fields and sets the text and caution image. The button handlers read
 * those fields back later, so Show must run before OkBtn or CancelBtn. Both handlers first call
 * ClosePanel, then switch on the stored State; most cases find the object named "SceneController"
 * and use its lobby, play or login controller to send a web request or open another panel. Some
 * cases reopen this dialog with a new State, chaining prompts such as Enjoy into Review or
 * Feedback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Json;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;
using System;

public class UI_OkCancel : MonoBehaviour {

	/// <summary>
	/// Each value picks what OkBtn and CancelBtn do; a state with no case in a handler only closes
	/// the panel when that button is pressed.
	/// </summary>
	public enum State {
		Revival,			// 부활여부 선택
		CureMutationKick,	// 돌연변이 탈퇴여부 
		Exit,				// 게임 종료
		ProductCancel,		// 물품제작 취소
		MissionChange,		// 미션 변경 결정
		MissionChangeFree,	// 무료미션 변경 결정
		GateRepair,			// 입구 복구하기
		EquipItem,			// 아이템 착용
		ClearItem,			// 아이템 해제
		RpCureInfo,			// 정화 1단계 진행
		RpCureList,			// 정화 2단계 진행
		AllRpCureOccupationPanel,	// 일괄 정화 1단계 진행
		AllRpCureOccupationCitizenListPanel, //일괄 정화 2단계 진행
		GuestLoginWarning, // 게스트 로그인 경고
		GoMarket, // 마켓 가기
		Dead, // 캐릭터가 죽어서 다시 시작함
		DesireClear, // 욕망 코드격리 해제
		Enjoy, // 게임이 만족한다면
		Feedback, // 불만족시 피드백보내기
		Review, // 졸게임 리뷰 보내기
		DropOut, // 게임 탈퇴하기
		MarketProductConfirm,// 마켓 상품 구매 하기,
		GoogleMapping, // 구글매핑하기
		GoogleMappingQuestion, // 구글 매핑 물음
		CitizenHpAccelCure, // 시민 HP 완치 중에 나가기
		MutationPollutionLevelAccelCure, // 돌변 오염도 완치 중에 나가기
		AccelProductItem, // 제작 가속
		StartTutorial, // 튜토리얼 시작하기
		DecomposeItem, // 제작 분해하기
		ReWebRequest, // 네트워크 연결 실패시 실행되는 UI
		InventoryUp, // 보관소 업그레이드
		LevelUpClose, // 레벨업하고 닫기
		CitizenAllRemoveOk, // 시민 아직까지 실행되는 UI
		MutationAllRemoveOk, // 돌변 아직까지 실행되는 UI
		ReStart, 	// 죵료후에 다시시작하는 ui
		MappingLogin, // 매핑로그인
		PrepareBuffAd,	// 광고 보기 전에 준비
		AdBox, // 광고 박스
		AutoExploreGiveup, // 자동 탐험 그만두기
		GoogleLoginError, // 구글로그인이 되어있떠라면
		RareSell, // 레어 아이템 판매하기
		RareFuel, // 레어 아이템 연료로 사용하기
	}
	/// <summary>
	/// Set by the latest Show call and read by both button handlers, so a second Show before a
	/// click replaces the pending action.
	/// </summary>
	private State m_pState;
	/// <summary>
	/// Optional payload from the caller, which may be null; the cases that read keys such as "id",
	/// "gold", "State", "characterSrl", "themaId", "api" or "pw" rely on the caller having put them
	/// in.
	/// </summary>
	private JsonObjectCollection m_pJsonData;
	/// <summary>
	/// The panel is activated and the state and data are stored first. isImg shows the caution
	/// image and moves the label down to y -30 to make room, or hides it and places the label at y
	/// 20.
	/// </summary>
	public void Show(string str, State state, bool isImg, JsonObjectCollection jsonData){
		gameObject.SetActive (true);

		m_pState = state;
		m_pJsonData = jsonData;

		transform.Find ("Label").GetComponent<UILabel> ().text = str;

		if (isImg) {
			transform.Find ("Label").transform.localPosition = new Vector3 (0, -30);
			transform.Find ("Caution").gameObject.SetActive (true);
		}else{
			transform.Find ("Label").transform.localPosition = new Vector3 (0, 20);
			transform.Find ("Caution").gameObject.SetActive (false);
		}

		// Only GoogleMappingQuestion gets its own OK caption; every other state sets the plain OK
		// text, so a caption from an earlier use does not carry over.
		if (m_pState == State.GoogleMappingQuestion)
			transform.Find ("OkBtn/Label").GetComponent<UILabel> ().text = LanguageManager.GetInst ().GetText ("GOOGLE_MAPPING_GO");
		else
			transform.Find ("OkBtn/Label").GetComponent<UILabel> ().text = LanguageManager.GetInst ().GetText ("OK");
	}

	/// <summary>
	/// The panel closes before the switch, so a case that opens this dialog again, such as Enjoy or
	/// GoogleLoginError, does so after the close and stays visible.
	/// </summary>
	public void OkBtn(){
		ClosePanel ();
		switch (m_pState) {
		case State.Revival:
			// Revival looks up the play scene controller, while most other cases look up the lobby
			// controller on the same object.
			PlayScene_Controller playScene_C = GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ();
			playScene_C.m_pPlayWebRequest.ExploreResurrection ();
			break;
		case State.CureMutationKick:
			// CureMutationKick and ProductCancel send the same RoomSlotExit(false, false) request.
			LobbyScene_Controller lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.RoomSlotExit (false,false);
			break;
		case State.Exit:
			Application.Quit ();
			break;
		case State.ProductCancel:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.RoomSlotExit (false,false);
			break;
		case State.MissionChange:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Sends the selected mission id, the id that PickNextMission returns for it, and
			// whether the change is free.
			int missionId = MissionManager.GetInst ().m_pSelectMissionData.m_iId;
			int changeMissionId = MissionManager.GetInst ().PickNextMission (MissionManager.GetInst ().m_pSelectMissionData.m_iId).m_iId;
			bool isFreeChange = MissionManager.GetInst ().IsFreeChangeMission ();
			lobbyScene_C.m_pLobbyWebRequest.MissionChange (missionId, changeMissionId, isFreeChange);
			break;
		case State.MissionChangeFree:
			break;
		case State.GateRepair:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.RepairGateReq ();
			break;
		case State.EquipItem:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.EquipItem (lobbyScene_C.m_pSelectCharacter.m_iId, lobbyScene_C.m_pSelectItem.m_iType, lobbyScene_C.m_pSelectItem.m_iId, false);
			break;
		case State.ClearItem:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Unequipping uses the item type shown in the equip item list panel, item id 0 and
			// true as the last argument.
			int type = lobbyScene_C.m_pEquipItemListPanel.GetComponent<LobbyScene_EquipItemPanel> ().m_iItemType;
			lobbyScene_C.m_pLobbyWebRequest.EquipItem (lobbyScene_C.m_pSelectCharacter.m_iId, type, 0, true);
			break;
		case State.RpCureInfo:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// RpCureInfo and RpCureList send the same cure request and differ only in the stage
			// number, 1 or 2.
			lobbyScene_C.m_pLobbyWebRequest.RpCure (lobbyScene_C.m_pSelectCharacter.m_iId, 1);
			break;
		case State.RpCureList:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.RpCure (lobbyScene_C.m_pSelectCharacter.m_iId,2);
			break;
		case State.GuestLoginWarning:
			LoginScene_Controller loginScene_C = GameObject.Find ("SceneController").GetComponent<LoginScene_Controller> ();
			// The login type selection panel is hidden before guest login starts.
			loginScene_C.m_pSelectLoginTypePanel.SetActive(false);
			loginScene_C.GuestLogin ();
			break;
		case State.GoMarket:
			// GoMarket works in either scene: the play controller is checked first, then the lobby
			// controller.
			if (GameObject.Find ("SceneController").GetComponent<PlayScene_Controller>()!=null) {
				GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ().OpenMarketPanel ();
            } else if (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>() != null) {
                lobbyScene_C = GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>();

                // With a payload, the black background and the panel named by its "State" string
                // are closed before the market opens; with a null payload only the market opens.
                if (m_pJsonData != null)
                {
                    // 진짜 구매창을 가리기
                    lobbyScene_C.m_pBlackBG.SetActive(false);
                     // 동작을 확인하고 닫기
                    if (m_pJsonData["State"].GetValue().ToString().Equals("MapSelect")) {
						lobbyScene_C.m_pMapSelectPanel.SetActive (false);
					}else if (m_pJsonData["State"].GetValue().ToString().Equals("UnlockRoom")) {
						lobbyScene_C.m_pUnLockRoomPanel.SetActive (false);
					}else if (m_pJsonData["State"].GetValue().ToString().Equals("UpgradeRoom")) {
						lobbyScene_C.m_pRoomPanel.SetActive (false);
					}else if (m_pJsonData["State"].GetValue().ToString().Equals("RpCureInfo")) {
						lobbyScene_C.m_pCitizenInfoPanel.SetActive (false);
					}else if (m_pJsonData["State"].GetValue().ToString().Equals("RpCureList")) {
						lobbyScene_C.m_pCitizenListPanel.SetActive (false);
					}else if (m_pJsonData["State"].GetValue().ToString().Equals("ProductItem")) {
						lobbyScene_C.m_pItemRecipeListPanel.SetActive (false);
                    }
                }

                GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().OpenMarketPanel ();
            }
			break;
		case State.Dead:
			playScene_C = GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ();

            // Collected items and characters are cleared before returning to the lobby.
            playScene_C.m_dGetItemList.Clear();
            playScene_C.m_lGetCharacterList.Clear();

            playScene_C.GoToLobbyScene ();
			break;
		case State.DesireClear:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.DesireClear (lobbyScene_C.m_pSelectCharacter.m_iId);
			break;
		case State.Enjoy:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// A satisfied answer chains to a review prompt; CancelBtn chains Enjoy to the feedback
			// prompt instead.
			lobbyScene_C.OpenOkCancelPanel (LanguageManager.GetInst().GetText("REVIEW_OK"), State.Review, true, null);
			break;
		case State.Review:
			// Opens the store page link built by SubUtill.
			Application.OpenURL (SubUtill.GetGameMarketLink ());
			break;
		case State.Feedback:
			Application.OpenURL ("https://feedback.example/form");
			break;
		case State.DropOut:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.DropOut ();
			break;
		case State.MarketProductConfirm:
			// Finds the market list by its clone name and buys the sale entry whose id is parsed
			// from the payload's "id"; int.Parse throws if that text is not a number.
			GameObject.Find ("MarketListBack(Clone)").GetComponent<LobbyScene_MarketPanel> ().BuyProduct(MarketManager.GetInst().GetMarketSaleData(int.Parse(m_pJsonData["id"].GetValue().ToString())));
			break;
		case State.GoogleMapping:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// The channel is updated only if the local user is already signed in; otherwise OK
			// just closes the panel.
			if (Social.localUser.authenticated) {
				lobbyScene_C.m_pLobbyWebRequest.UpdateChannel (1, Social.localUser.id);
			}
			break;
		case State.GoogleMappingQuestion:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// When not signed in, a loading panel is shown and authentication runs; success
			// fetches the user for channel 1 without closing the loading panel here, and failure
			// closes it and shows a failure notice. When already signed in, loading is closed and
			// the user is fetched at once.
			if (!Social.localUser.authenticated) {
				lobbyScene_C.OpenLoadingPanel	(string.Empty);
				Social.localUser.Authenticate((bool success, string reasen) => {
					if (success) {
						lobbyScene_C.m_pLobbyWebRequest.GetUser (1, Social.localUser.id);
					}
					else {
						lobbyScene_C.CloseLoadingPanel	();
						lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("GOOGLE_LOGIN_FAIL"), UI_Ok.State.Normal);
					}
				});
			}else{
				lobbyScene_C.CloseLoadingPanel	();
				lobbyScene_C.m_pLobbyWebRequest.GetUser (1, Social.localUser.id);
			}
			break;
		case State.CitizenHpAccelCure:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();

			// The accelerated exit is sent only while HP is below max: 80 of 100 sends the
			// request, 100 of 100 shows the cancel notice.
			if (CharacterManager.GetInst ().GetNowHp (lobbyScene_C.m_pSelectCharacter) < CharacterManager.GetInst ().GetMaxHp (lobbyScene_C.m_pSelectCharacter)) {
				lobbyScene_C.m_pLobbyWebRequest.RoomSlotExit (false, true);
			} else {
				lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("CITIZEN_HP_ACCEL_CURE_CANCEL"), UI_Ok.State.Normal);
			}
			break;
		case State.MutationPollutionLevelAccelCure:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Same pattern: the cure request is sent only while the character is not yet cured,
			// otherwise a notice is shown.
			if (!CharacterManager.GetInst ().GetIsCure (lobbyScene_C.m_pSelectCharacter)) {
				lobbyScene_C.m_pLobbyWebRequest.CureMutation (true,false);
			}else{
				lobbyScene_C.OpenOkPanel(LanguageManager.GetInst().GetText("MUTATION_POLLUTION_LEVEL_ACCEL_CURE_CANCEL"), UI_Ok.State.Normal);
			}
			break;
		case State.AccelProductItem:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			ItemManager.ItemRecipeData accelItemRecipe = ItemManager.GetInst ().GetItemRecipeData (lobbyScene_C.m_pSelectCharacter.m_iProductItemRecipeId);

			// Elapsed time is server time minus slot start. Started at 1000, now 1300, need 600:
			// 300 < 600, so production is accelerated; at 1700 the elapsed 700 is not less, so the
			// notice is shown.
			if (SubUtill.GetServerTime() - lobbyScene_C.m_pSelectCharacter.m_iSlotStartTime < accelItemRecipe.m_iNeedTime) {
				lobbyScene_C.m_pLobbyWebRequest.ProductItem (true, lobbyScene_C.m_pSelectCharacter.m_iProductItemRecipeId);
			} else {
				lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("PRODUCT_ITEM_ACCEL_CANCEL"), UI_Ok.State.Normal);
			}
			break;
		case State.StartTutorial:
			AnalyticsManager.GetInst ().FirstTutorialStart ();
			TutorialManager.Instance.StartTutorial ();
			break;
		case State.DecomposeItem:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.DecomposeItem (int.Parse(m_pJsonData["id"].GetValue().ToString()));
			break;
		case State.ReWebRequest:
			// Resends the web request through the shared WebServer instance.
			WebServer.Instance.ReWebRequest ();
			break;
		case State.InventoryUp:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pLobbyWebRequest.InventoryLevelUp ();
			break;
		case State.AllRpCureOccupationPanel:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// The payload "gold" cost is compared with the player's gold and equal passes: cost
			// 500 with 500 gold sends stage 1, with 499 gold shows the lack-of-gold notice.
			if (int.Parse (m_pJsonData ["gold"].GetValue ().ToString ()) <= PlayerManager.GetInst ().GetGold ()) {
				lobbyScene_C.m_pLobbyWebRequest.AllCitizenRpCure (1);
			} else {
				lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("LACK_GOLD"), UI_Ok.State.Normal);
			}
			break;
		case State.AllRpCureOccupationCitizenListPanel:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			if (int.Parse (m_pJsonData ["gold"].GetValue ().ToString ()) <= PlayerManager.GetInst ().GetGold ()) {
				// Stage 2 of the bulk cure, with the same gold check.
				lobbyScene_C.m_pLobbyWebRequest.AllCitizenRpCure (2);
			} else {
				lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("LACK_GOLD"), UI_Ok.State.Normal);
			}
			break;
		case State.LevelUpClose:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.m_pCitizenInfoPanel.GetComponent<LobbyScene_CitizenInfoPanel> ().CloseLevelUp ();
			break;
		case State.CitizenAllRemoveOk:

			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Collects the ids of waiting characters with grade 2 and sends them with type 2; the
			// mutation case below uses grade 1 and type 3. The list is sent even if it is empty.
			List<int> citizenSrlList = new List<int>();

			for (int i = 0; i < PlayerManager.GetInst ().m_lWaitCharacterList.Count; i++) {
				if (PlayerManager.GetInst ().m_lWaitCharacterList[i].m_pData.m_iGrade == 2) {
					citizenSrlList.Add (PlayerManager.GetInst ().m_lWaitCharacterList[i].m_iId);
				}
			}

			lobbyScene_C.m_pLobbyWebRequest.RemoveCharacter (citizenSrlList, 2);
			break;
		case State.MutationAllRemoveOk:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			List<int> mutationSrlList = new List<int>();

			for (int i = 0; i < PlayerManager.GetInst ().m_lWaitCharacterList.Count; i++) {
				if (PlayerManager.GetInst ().m_lWaitCharacterList[i].m_pData.m_iGrade == 1) {
					mutationSrlList.Add (PlayerManager.GetInst ().m_lWaitCharacterList[i].m_iId);
				}
			}
			lobbyScene_C.m_pLobbyWebRequest.RemoveCharacter(mutationSrlList, 3);
			break;
		case State.ReStart:
			// Loads the login scene through AutoFade.
			AutoFade.LoadLevel ("LoginScene");
			break;	
		case State.MappingLogin:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Passes the payload's "id" and "pw" strings to the mapping login request.
			lobbyScene_C.m_pLobbyWebRequest.MappingLogin (m_pJsonData ["id"].GetValue().ToString(),m_pJsonData ["pw"].GetValue().ToString());
			break;
		case State.PrepareBuffAd:
			// The payload goes on to the ad manager; the AdBox case passes null.
			AdManager.Instance.PlayAd (AdManager.State.VideoPrepare, m_pJsonData);
			break;
		case State.AdBox:
			AdManager.Instance.PlayAd (AdManager.State.AdBox, null);
			break;
		case State.AutoExploreGiveup:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Both ids are parsed from the payload as integers.
			int sonSrl = int.Parse(m_pJsonData ["characterSrl"].GetValue().ToString());
			int themaSrl = int.Parse(m_pJsonData["themaId"].GetValue().ToString());
			lobbyScene_C.m_pLobbyWebRequest.AutoExploreGiveUp (sonSrl,themaSrl);

			break;
		case State.GoogleLoginError:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Nothing happens if already signed in. A failed sign-in reopens this dialog with
			// GoogleLoginError, so the user can retry as often as they like.
			if (!Social.localUser.authenticated) {
				lobbyScene_C.OpenLoadingPanel	(string.Empty);
				Social.localUser.Authenticate((bool success, string reasen) => {
					lobbyScene_C.CloseLoadingPanel	();
					if (success) {
						lobbyScene_C.OpenOkPanel (LanguageManager.GetInst ().GetText ("SOCIAL_GOOGLE_LOING_ERROR_CLEAR"), UI_Ok.State.Normal);
					}else{
						lobbyScene_C.OpenOkCancelPanel(LanguageManager.GetInst().GetText("SOCIAL_GOOGLE_LOING_ERROR"), State.GoogleLoginError, true, null);
					}
				});
			}
			break;
		case State.RareSell:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// RareSell and RareFuel do the same thing: confirm the bundle on whichever of the
			// inventory or explore return panels is active, inventory first; if neither is active
			// nothing happens.
			if (lobbyScene_C.m_pItemListPanel.activeSelf) {
				lobbyScene_C.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel> ().BundleOk ();
			} else if (lobbyScene_C.m_pExploreReturnPanel.activeSelf) {
				lobbyScene_C.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel> ().BundleOk ();
			}
			break;

		case State.RareFuel:
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			if (lobbyScene_C.m_pItemListPanel.activeSelf) {
				lobbyScene_C.m_pItemListPanel.GetComponent<LobbyScene_InventoryPanel> ().BundleOk ();
			} else if (lobbyScene_C.m_pExploreReturnPanel.activeSelf) {
				lobbyScene_C.m_pExploreReturnPanel.GetComponent<LobbyScene_ExploreReturnPanel> ().BundleOk ();
			}
			break;
		}
	}

	/// <summary>
	/// Only the states listed below do anything here; every other state just closes the panel.
	/// </summary>
	public void CancelBtn(){
		ClosePanel ();

		switch (m_pState) {
		case State.Dead:
			PlayScene_Controller playScene_C = GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ();
			// Declining to restart after death ends the game with a 0 argument.
			playScene_C.GameOver (0f);
			break;
		case State.Enjoy:
			LobbyScene_Controller lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			lobbyScene_C.OpenOkCancelPanel (LanguageManager.GetInst().GetText("REVIEW_FEEDBACK"), State.Feedback, true, null);
			break;
		case State.GoogleMapping:
			if (Social.localUser.authenticated) {
				// Declining the mapping signs out of Play Games if the user is signed in.
				PlayGamesPlatform.Instance.SignOut ();
			}
			break;
		case State.StartTutorial:
			AnalyticsManager.GetInst ().FirstTutorialCancel ();
			lobbyScene_C = GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ();
			// Declining the tutorial records the cancel and sends a request that marks the
			// tutorial cleared.
			lobbyScene_C.m_pLobbyWebRequest.ClearTutorial (true, false);
			break;
		case State.ReWebRequest:
			// When a failed request is cancelled: if it was a market sale purchase whose sale
			// entry has buy type 1, a failure notice leading to restart is shown in whichever
			// scene controller exists; any other request quits the app.
			bool RWebLoadSceneSetting = false;
			if (m_pJsonData ["api"].GetValue().ToString().Equals("lobby/buyMarketSale"))
			{
				JsonObjectCollection request = (JsonObjectCollection)m_pJsonData["requestData"];

				// The sale id is read from the nested "requestData" collection of the payload.
				if (MarketManager.GetInst ().GetMarketSaleData (int.Parse (request ["id"].GetValue ().ToString ())).m_iBuyType == 1) {
					RWebLoadSceneSetting = true;
				}
			}

			if (RWebLoadSceneSetting) {
				if (GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> () != null) {
					GameObject.Find ("SceneController").GetComponent<LobbyScene_Controller> ().OpenOkPanel (LanguageManager.GetInst ().GetText ("INAPP_PRODUCT_BUY_FAIL"), UI_Ok.State.ReStart);
				} else if (GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> () != null) {
					GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ().OpenOkPanel (LanguageManager.GetInst ().GetText ("INAPP_PRODUCT_BUY_FAIL"), UI_Ok.State.ReStart);
				}
			} else {
				Application.Quit ();
			}
			break;
		case State.AdBox:
			// Declining the ad box restores normal time scale and resets the player's speed to its
			// move speed, using the play scene controller.
			Time.timeScale = 1f;
			playScene_C = GameObject.Find ("SceneController").GetComponent<PlayScene_Controller> ();
			playScene_C.m_pChar.SetNowSpeed (playScene_C.m_pChar.GetMoveSpeed ());
			break;
		}
	}

	/// <summary>
	/// Hides this panel and the shared black backdrop held by the parent's UI_FeedbackPanel
	/// component.
	/// </summary>
	public void ClosePanel(){
		gameObject.SetActive (false);
		transform.parent.GetComponent<UI_FeedbackPanel> ().m_pBlackBack.SetActive (false);
	}
}
