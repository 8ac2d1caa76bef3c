/*
 * Drives one lobby floor's room view from the floor data handed to Init, which every other method
 * then reads. Rooms whose type is 4 rebuild a gate view and its HP bar, and rooms of type 6 start
 * in the looping "out_idle" animation. All other types get a skin by level. SetRoom then applies
 * the name, icon and lock markers. For those other types, UpgradeAnim plays "lv_up" and a
 * coroutine waits out its length before restoring the loop and re-running SetRoom.
 */
using UnityEngine;
using System.Collections;
using Spine;
using System.Collections.Generic;
using DG.Tweening;




/// <summary>
/// 
/// 로비 호실 스크립트
/// 
/// </summary>
public class LobbyScene_Room : MonoBehaviour {

    /// <summary>
    /// Ground height for walkers on this floor, returned unchanged by GetWalkYPos.
    /// </summary>
    public float m_fWalkGroundYPos = 0.0f;

    /// <summary>
    /// Assigned by Init; methods reading it before Init would dereference null.
    /// </summary>
    [HideInInspector]
    public RoomManager.RoomFloorData m_pFloorData = null;

    /// <summary>
    /// For type 4 rooms UpdateGateState overwrites this with the skeleton of whichever gate child
    /// it activates.
    /// </summary>
    public Spine.Unity.SkeletonAnimation m_pElevatorDoorAnim = null;

    public Spine.Unity.SkeletonAnimation m_pRoomAnim = null;

    public GameObject m_pNextOpen = null;

    public GameObject m_pLock = null;

    public TextMesh m_pName = null;

    public tk2dSprite m_pIcon = null;

    /// <summary>
    /// 초기화
    /// </summary>
    public void Init(RoomManager.RoomFloorData floorData) {
        this.m_pFloorData = floorData;

        if (RoomManager.GetInst().GetRoomData(this.m_pFloorData.m_iShelterRoomId).m_iType == 4) {
            this.UpdateGateState();
        }

        if (RoomManager.GetInst().GetRoomData(this.m_pFloorData.m_iShelterRoomId).m_iType == 6) {
            this.UpdateTrainState();
        }

        this.SetRoom();
    }

    public void UpdateTrainState() {
        this.TrainOutIdleAnim();
    }


    //정문 업데이트 
    public void UpdateGateState() {
        // All three gates are hidden first so that at most one stays active after the slot count
        // is checked.
        this.transform.Find("gate1").gameObject.SetActive(false);
        this.transform.Find("gate2").gameObject.SetActive(false);
        this.transform.Find("gate3").gameObject.SetActive(false);

        // Gate choice by slot count: 1 gives gate1, 2 gives gate2, and 3 or more (say 5) gives
        // gate3; with 0 slots none is shown and the door animation field keeps its previous
        // skeleton.
        int slotCnt = RoomManager.GetInst().GetRoomLevelDataByLevel(m_pFloorData.m_iShelterRoomId, m_pFloorData.m_iLevel).m_aSlot.Length;
        if (slotCnt == 1) {
            this.transform.Find("gate1").gameObject.SetActive(true);
            this.m_pElevatorDoorAnim = this.transform.Find("gate1").GetComponent<Spine.Unity.SkeletonAnimation>();
        } else if (slotCnt == 2) {
            this.transform.Find("gate2").gameObject.SetActive(true);
            this.m_pElevatorDoorAnim = this.transform.Find("gate2").GetComponent<Spine.Unity.SkeletonAnimation>();
        } else if (3 <= slotCnt) {
            this.transform.Find("gate3").gameObject.SetActive(true);
            this.m_pElevatorDoorAnim = this.transform.Find("gate3").GetComponent<Spine.Unity.SkeletonAnimation>();
        }

        // Resets four tracks, 0 through 3, to a non-looping "idle".
        for (int i = 0; i <= 3; ++i) {
            this.m_pElevatorDoorAnim.state.SetAnimation(i, "idle", false);
        }

        // Each occupied slot overrides the track numbered by its key, e.g. key 2 plays "idle_2_on"
        // on track 2; null entries keep "idle".
        foreach(KeyValuePair<int, CharacterManager.CharacterOwn> kv in this.m_pFloorData.m_dWorkSlotList) {
            if (kv.Value != null) {
                string animName = "idle_" + kv.Key + "_on";
                this.m_pElevatorDoorAnim.state.SetAnimation(kv.Key, animName, false);
            }
        }

        //체력바
        this.UpdateGateHpBar();
    }



    //체력바
    public void UpdateGateHpBar() {
        Transform bar = this.transform.Find("HPBar");
        
        RoomManager.RoomLevelData levelData = RoomManager.GetInst().GetRoomNowLevelData(this.m_pFloorData);
        // Ratio of current gate HP to the level's maximum, e.g. 50 of 200 gives 0.25.
        float per = (float)SceneTransManager.GetInst().GetGateHp() / (float)levelData.m_iHp;

        // The bar hides only at full HP in player view; any damage, or any other view point, shows
        // it with the ratio as its value.
        if (per < 1.0f || SceneTransManager.GetInst().GetLobbyViewPoint() != SceneTransManager.ViewPoint.ePlayerView) {
            bar.gameObject.SetActive(true);
            bar.GetChild(0).GetComponent<tk2dUIProgressBar>().Value = per;
        }
        else {
            bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 호실 업그레이드 연출
    /// </summary>
    public void UpgradeAnim() {
        bool isPlay = true;

        // Type 4 rebuilds the gate instead of animating, and type 6 skips animation too; both fall
        // through to SetRoom.
        if(RoomManager.GetInst().GetRoomData(m_pFloorData.m_iShelterRoomId).m_iType == 4) {
            this.UpdateGateState();
            isPlay = false;
        }

        if (RoomManager.GetInst().GetRoomData(m_pFloorData.m_iShelterRoomId).m_iType == 6) {
            isPlay = false;
        }

        if (isPlay) {
            this.m_pRoomAnim.loop = false;
            this.m_pRoomAnim.AnimationName = "lv_up";
            this.m_pElevatorDoorAnim.AnimationName = "lv_up";

            // The wait equals the "lv_up" clip length from skeleton data, so idle resumes right as
            // the one-shot ends.
            StartCoroutine(this.StartLevelUpAnim(this.m_pRoomAnim.Skeleton.Data.FindAnimation("lv_up").Duration));

        }
        else {
            this.SetRoom();
        }
    }

    IEnumerator StartLevelUpAnim(float delay) {
        yield return new WaitForSeconds(delay);

        this.m_pRoomAnim.loop = true;
        this.m_pRoomAnim.AnimationName = "idel";

        this.SetRoom();
    }
    


    /// <summary>
    /// 플로어 업그레이드 연출 
    /// </summary>
    public void TrainUpAnim() {
        this.m_pRoomAnim.loop = false;
        this.m_pRoomAnim.AnimationName = "train_up";
    }

    public void TrainOutAnim() {
        this.m_pRoomAnim.loop = false;
        this.m_pRoomAnim.AnimationName = "train_out";
    }

    public void TrainInAnim() {
        this.m_pRoomAnim.loop = false;
        this.m_pRoomAnim.AnimationName = "train_in";
    }

    /// <summary>
    /// Waits the given time, then switches to the looping "in_idle" animation.
    /// </summary>
    IEnumerator StartTrainIdleAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.TrainInIdleAnim();
    }

    public void TrainInIdleAnim()
    {
        this.m_pRoomAnim.loop = true;
        this.m_pRoomAnim.AnimationName = "in_idle";
    }

    public void TrainOutIdleAnim()
    {
        this.m_pRoomAnim.loop = true;
        this.m_pRoomAnim.AnimationName = "out_idle";
    }


    /// <summary>
    /// 호실, 잠금 설정 
    /// </summary>
    public void SetRoom() {
        //스킨 
        if(RoomManager.GetInst().GetRoomData(m_pFloorData.m_iShelterRoomId).m_iType != 4
            && RoomManager.GetInst().GetRoomData(m_pFloorData.m_iShelterRoomId).m_iType != 6) {
            // Only room types other than 4 and 6 take a skin, read from the level data for the
            // floor's current level.
            this.m_pRoomAnim.Skeleton.SetSkin(RoomManager.GetInst().GetRoomLevelDataByLevel(m_pFloorData.m_iShelterRoomId, m_pFloorData.m_iLevel).m_strSkinName);
        }

        //텍스트
        this.m_pName.gameObject.SetActive(false);
        this.m_pIcon.gameObject.SetActive(false);
        // Name and icon show only on locked floors whose room id is not 3; they are hidden first
        // so an unlocked floor clears them.
        if (this.m_pFloorData.m_isLock == true && this.m_pFloorData.m_iShelterRoomId != 3) {
            this.m_pName.gameObject.SetActive(true);
            this.m_pIcon.gameObject.SetActive(true);

            this.m_pName.text = LanguageManager.GetInst().GetText("SHELTER_ROOM_NAME_" + m_pFloorData.m_iShelterRoomId);
            this.m_pIcon.SetSprite("lobby_icon_" + m_pFloorData.m_iShelterRoomId);
        }


        //잠금해제 여부 
        if (this.m_pFloorData.m_isLock == true) {
            // Only the floor right above the last opened one shows the next-open marker; e.g. with
            // floor 4 last open, floor 5 shows it and floor 6 shows the lock.
            if (m_pFloorData.m_iNowFloor == RoomManager.GetInst().GetLastOpenFloor() + 1) {
                this.m_pNextOpen.SetActive(true);
                this.m_pLock.SetActive(false);
            }
            else {
                this.m_pNextOpen.SetActive(false);
                this.m_pLock.SetActive(true);
            }
        }
        else {
            this.m_pNextOpen.SetActive(false);
            this.m_pLock.SetActive(false);
        }
    }

    public void SetElevatorSkin(string name) {
        this.m_pElevatorDoorAnim.Skeleton.SetSkin(name);
    }



    /// <summary>
    /// 서있는 땅 위치 
    /// </summary>
    public float GetWalkYPos() {
        return m_fWalkGroundYPos;
    }

    /// <summary>
    /// 잠금해제 연출 
    /// </summary>
    /// <param name="ok"></param>
    public void SetUnlockCondition(bool ok) {
        if (ok == true) {
            // Pulses the room between full size and 0.97 scale every half second, yoyo-looping
            // with no end.
            base.transform.DOScale(0.97f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        else {
            // Scale is reset to 1 and tweens on this transform are killed so the pulse stops.
            base.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            base.transform.DOKill();
        }
    }
}
