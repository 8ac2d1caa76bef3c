/*
 * Runs one shared lobby elevator that carries one character at a time and keeps a sorted queue of
 * waiting characters. Update moves the car one floor per interval toward its target and then calls
 * ArriveElevator, which unloads the rider or loads the queue head, may open the door and schedules
 * the close. When the close coroutine finishes, ElevatorLeaveNextMoveCheck picks the next target:
 * the rider's destination, else the queue head's floor. Each floor change repaints every room's
 * elevator skin. Init must run first, since it creates the queue and needs m_pLobbyScene assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class LobbyScene_Elevator : MonoBehaviour
{
    [HideInInspector]
    public bool m_isElevatorMoving;
    [HideInInspector]
    public bool m_isElevatorOpenDoor;
    [HideInInspector]
    public int m_iNowElevatorFloor;
    [HideInInspector]
    public int m_iNextElevatorFloor;
    [HideInInspector]
    public float m_fElevatorTimer;
    /// <summary>
    /// Seconds the car spends on each floor; Update compares the accumulated timer against this
    /// value.
    /// </summary>
    float m_fElevatorMoveSpeed = 0.5f;
    /// <summary>
    /// Handle to the pending close coroutine, kept so CloseElevator can stop an earlier one and
    /// only one close sequence runs.
    /// </summary>
    IEnumerator m_cElevatorCloseCoroutine;
    [HideInInspector]
    public LobbyScene_CharacterUnit m_pElevatorInCitizen;
    [HideInInspector]
    public List<LobbyScene_CharacterUnit> m_lElevatorWaitCitizenList;

    public LobbyScene_Controller m_pLobbyScene;

    public void Init()
    {
        m_lElevatorWaitCitizenList = new List<LobbyScene_CharacterUnit>();
        m_isElevatorMoving = false;
        m_isElevatorOpenDoor = false;
        m_pElevatorInCitizen = null;
        m_iNextElevatorFloor = 0;
        // SetNowElevatorFloor walks m_pLobbyScene's rooms, so the scene reference must already be
        // set.
        SetNowElevatorFloor(RoomManager.GetInst().GetRandomFloor());
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isElevatorMoving)
        {
            m_fElevatorTimer += Time.deltaTime;
            // Example: going from floor 2 to 5 steps to 3, 4 and 5, and arrival fires on the
            // fourth tick, about 2 seconds after start.
            if (m_fElevatorTimer > m_fElevatorMoveSpeed)
            {
                // The timer resets to zero instead of subtracting the interval, so frame time left
                // over past 0.5 s is dropped.
                m_fElevatorTimer = 0f;
                if(m_iNowElevatorFloor < m_iNextElevatorFloor)
                {
                    SetNowElevatorFloor(m_iNowElevatorFloor + 1);
                }
                else if(m_iNowElevatorFloor > m_iNextElevatorFloor)
                {
                    SetNowElevatorFloor(m_iNowElevatorFloor - 1);
                }
                else
                {
                    // Arrival is only reached on a timer tick, so the car waits one more interval
                    // on the target floor.
                    ArriveElevator();
                }
            }
        }
    }

    void SetNowElevatorFloor(int floor)
    {
        m_iNowElevatorFloor = floor;
        for(int i = 0; i < m_pLobbyScene.m_pRooms.transform.childCount; ++i)
        {
            LobbyScene_Room _room = m_pLobbyScene.m_pRooms.transform.GetChild(i).GetComponent<LobbyScene_Room>();
            // Every child of m_pRooms is expected to carry a LobbyScene_Room. The current floor
            // shows green and all others red.
            if (_room.m_pFloorData.m_iNowFloor == m_iNowElevatorFloor)
                _room.SetElevatorSkin("green");
            else
                _room.SetElevatorSkin("red");
        }
    }

    void ElevatorWaitCitizenSort()
    {
        // Sorts descending by the next-position move state (B is compared to A), so larger enum
        // values go first. List.Sort is not stable, so ties may reorder.
        m_lElevatorWaitCitizenList.Sort((LobbyScene_CharacterUnit A, LobbyScene_CharacterUnit B) => B.GetNextPos().m_eMoveState.CompareTo(A.GetNextPos().m_eMoveState));
    }

    public void ElevatorWaitBtnPush(LobbyScene_CharacterUnit character)
    {
        m_lElevatorWaitCitizenList.Add(character);
        ElevatorWaitCitizenSort();
        // Dispatches only when the elevator is idle, its door is closed, it is empty, and the
        // caller sorted to the front. Otherwise the request waits until ElevatorLeaveNextMoveCheck
        // serves it.
        if(!m_isElevatorMoving && !m_isElevatorOpenDoor && m_pElevatorInCitizen == null && m_lElevatorWaitCitizenList[0].m_pCharacterOwn.m_iId == character.m_pCharacterOwn.m_iId)
        {
            // For a pickup, the target is the waiting character's current floor.
            m_iNextElevatorFloor = m_lElevatorWaitCitizenList[0].m_iNowFloor;
            if (m_iNextElevatorFloor == m_iNowElevatorFloor)
            {
                ArriveElevator();
            }
            else
            {
                m_isElevatorMoving = true;
            }
        }
    }

    public void ElevatorCloseBtnPush()
    {

    }

    public void ElevatorLeaveNextMoveCheck()
    {
        if (m_pElevatorInCitizen != null)
        {
            // With a rider aboard, the target is the rider's destination floor.
            m_iNextElevatorFloor = m_pElevatorInCitizen.GetNextPos().m_iFloor;
            if (m_iNextElevatorFloor == m_iNowElevatorFloor)
            {
                ArriveElevator();
            }
            else
            {
                m_isElevatorMoving = true;
            }
        }
        else
        {
            // With no rider and an empty queue, nothing is set and the elevator stays idle until
            // the next ElevatorWaitBtnPush.
            if(m_lElevatorWaitCitizenList.Count != 0)
            {
                ElevatorWaitCitizenSort();
                m_iNextElevatorFloor = m_lElevatorWaitCitizenList[0].m_iNowFloor;
                if (m_iNextElevatorFloor == m_iNowElevatorFloor)
                {
                    ArriveElevator();
                }
                else
                {
                    m_isElevatorMoving = true;
                }
            }
        }
    }

    public void ArriveElevator()
    {
        m_isElevatorMoving = false;
        m_iNextElevatorFloor = 0;
        LobbyScene_Room _nowRoom = m_pLobbyScene.GetRoomByNowFloor(m_iNowElevatorFloor);
        // The open animation's length is used for the character's timing and the close delay, even
        // when the door is not opened.
        float fAnimDuration = _nowRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().Skeleton.Data.FindAnimation("open").duration;
        m_isElevatorOpenDoor = false;
        if (m_pElevatorInCitizen != null)
        {
            m_pElevatorInCitizen.transform.SetParent(_nowRoom.transform);
            m_pElevatorInCitizen.transform.localPosition = new Vector3(_nowRoom.m_pElevatorDoorAnim.transform.localPosition.x, _nowRoom.m_pElevatorDoorAnim.transform.localPosition.y - 0.4f, -0.5f);
            m_pElevatorInCitizen.m_iNowFloor = m_iNowElevatorFloor;
            // The door stays shut when the rider's destination is a GateSlotEntry.
            if (m_pElevatorInCitizen.GetNextPos().m_eMoveState != LobbyScene_CharacterUnit.NextPos.DestinationType.GateSlotEntry)
            {
                m_isElevatorOpenDoor = true;
                _nowRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "open", false);
            }
            m_pElevatorInCitizen.OutElevator(fAnimDuration);
            // Clearing the rider makes the next check serve the queue.
            m_pElevatorInCitizen = null;
        }
        else
        {
            if(m_lElevatorWaitCitizenList.Count != 0)
            {
                m_pElevatorInCitizen = m_lElevatorWaitCitizenList[0];
                m_lElevatorWaitCitizenList.RemoveAt(0);
                // A character already in the ElevatorGateWait state boards without the door
                // opening.
                if (m_pElevatorInCitizen.GetUnitState() != LobbyScene_CharacterUnit.CharacterMoveState.ElevatorGateWait)
                {
                    m_isElevatorOpenDoor = true;
                    _nowRoom.m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "open", false);
                }
                m_pElevatorInCitizen.InElevator(fAnimDuration);
            }
        }
        // Example: a 1-second open animation schedules the close 5 seconds later.
        CloseElevator(fAnimDuration + 4f);
    }

    public void CloseElevator(float delay)
    {
        // A new call restarts the countdown instead of stacking close sequences.
        if (m_cElevatorCloseCoroutine != null)
        {
            StopCoroutine(m_cElevatorCloseCoroutine);
            m_cElevatorCloseCoroutine = null;
        }
        m_cElevatorCloseCoroutine = LeaveElevator(delay);
        StartCoroutine(m_cElevatorCloseCoroutine);
    }

    IEnumerator LeaveElevator(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (m_isElevatorOpenDoor)
        {
            SkeletonAnimation elevatorSkeltonAnim = m_pLobbyScene.GetRoomByNowFloor(m_iNowElevatorFloor).m_pElevatorDoorAnim.GetComponent<SkeletonAnimation>();
            elevatorSkeltonAnim.state.SetAnimation(0, "close", false);
            yield return new WaitForSeconds(elevatorSkeltonAnim.Skeleton.Data.FindAnimation("close").duration);
            // The flag clears only after the close animation's full length.
            m_isElevatorOpenDoor = false;
        }
        // This runs whether or not the door was open, so it chains the next trip.
        ElevatorLeaveNextMoveCheck();
    }
}
