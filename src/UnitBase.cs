/*
 * A base MonoBehaviour for Spine-animated units that holds movement, facing, HP, state and buffs.
 * Start finds the child parts and picks a random facing. UnitUpdate turns the current move
 * direction into an angle, and Dir2Change maps that angle to Left or Right and flips the skeleton.
 * UpdateBuff ticks each buff and removes ended ones together with their icons and UI objects. The
 * buff lookup and Move members are virtual, and their base versions return null or do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Spine;
using Spine.Unity;

public class UnitBase : MonoBehaviour
{
    public enum Direction
    {
        Left, Right
    }

    public enum UnitState
    {
        Normal,
        Stun,
        Dig,
        Dead,
        Etc
    }

    [HideInInspector] public PlayScene_Controller m_pPlayScene;
    float m_fMoveSpeed;
    float m_fNowSpeed;
    [HideInInspector] public float m_fPlusZPos;
    float m_fUnitAngle;
    Vector2 m_vMoveDir;
    Vector3 m_vUnitPos;
    SkeletonAnimation m_pSkeletonAnim;
    Direction m_eNowDirection;
    Rigidbody2D m_pUnitRigidbody;
    UnitState m_eUnitState;

    float m_fMaxHp;
    float m_fHp;

    public UIGrid m_pDebuffGrid;

    public GameObject m_pShieldObj;

    public List<Buff> m_lBuffList;

    [HideInInspector] public int m_iNowShowUpMessageIndex;

    public virtual void Start()
    {
        // Start needs children named "DebuffGird" and "SkeletonAnim"; if either is missing, Find
        // returns null and the GetComponent call throws.
        m_pDebuffGrid = transform.Find("DebuffGird").GetComponent<UIGrid>();
        m_pSkeletonAnim = transform.Find("SkeletonAnim").GetComponent<SkeletonAnimation>();
        // Spine animation events are forwarded to UnitEventHandler, which is empty here.
        m_pSkeletonAnim.AnimationState.Event += AnimationEventHandler;
        m_pUnitRigidbody = GetComponent<Rigidbody2D>();
        
        m_fPlusZPos = 0.0f;
        m_vUnitPos = Vector3.zero;
        m_eUnitState = UnitState.Normal;

        // Random.Range with ints 0 and 2 returns 0 or 1, so each facing is equally likely;
        // ChanageSkeleton then applies the matching flip.
        m_eNowDirection = (UnityEngine.Random.Range(0, 2) == 1 ? Direction.Left : Direction.Right);
        ChanageSkeleton();
    }

    /// <summary>
    /// The base version returns null, so callers must handle null unless a derived class overrides
    /// it.
    /// </summary>
    public virtual Buff GetBuff(BuffManager.Type buffType, int conditionValue = 0, bool isLock = false)
    {
        return null;
    }

    public virtual List<Buff> GetBuffList(BuffManager.Type buffType, int conditionValue = 0, bool isLock = false)
    {
        return null;
    }

    public virtual void AddBuff(BuffManager.buffData buffData, float changeValue = 0.0f)
    {
        
    }

    public void UpdateBuff()
    {
        // The buff is ticked first, then removed in place if it has ended.
        for(int i = 0; i < m_lBuffList.Count; i++)
        {
            m_lBuffList[i].UpdateBuff(Time.deltaTime);

            if (m_lBuffList[i].m_isEnd)
            {
                if (m_lBuffList[i].m_pBuffData.m_isDebuff)
                {
                    // Destroys only the first debuff icon whose buff id matches. DestroyImmediate
                    // makes the child disappear before Reposition runs.
                    for(int j = 0; j < m_pDebuffGrid.transform.childCount; j++)
                    {
                        if (m_pDebuffGrid.GetChild(j).GetComponent<DebuffIcon>().m_pBuffData.m_iId == m_lBuffList[i].m_pBuffData.m_iId)
                        {
                            DestroyImmediate(m_pDebuffGrid.GetChild(j).gameObject);
                            break;
                        }
                    }
                    m_pDebuffGrid.GetComponent<UIGrid>().Reposition();

                }
                if (m_lBuffList[i].m_pBuffUiObj != null)
                {
                    StartCoroutine(DestroyObj(m_lBuffList[i].m_pBuffUiObj));
                    m_lBuffList[i].m_pBuffUiObj = null;
                }
                m_lBuffList.RemoveAt(i);
                // Steps back so the element shifted into slot i by RemoveAt is not skipped.
                i--;
            }
        }
    }

    public IEnumerator DestroyObj(GameObject go)
    {
        // Destruction and the play scene's buff grid Reposition are delayed to the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        DestroyImmediate(go);
        m_pPlayScene.m_pBuffGrid.Reposition();
    }

    public virtual void UnitUpdate()
    {
        // A stunned unit keeps its current facing.
        if (m_eUnitState != UnitState.Stun)
        {
            UpdateDirection();
        }       
    }

    public void SetPlayScene(PlayScene_Controller scene)
    {
        m_pPlayScene = scene;
    }
    public void UpdateDirection()
    {
        // Without this check, a zero direction gives Dot 0 and Acos 90 degrees, which would turn
        // the unit Left whenever it stops.
        if (GetMoveDir() == Vector2.zero)
            return;
        // The move direction is expected to be unit length. For (0,-1), Dot is 0 and theta is 90;
        // the Cross z is -1, so theta becomes 270.
        float cosTheta = Vector3.Dot(Vector2.right, GetMoveDir());
        Vector3 crossResult = Vector3.Cross(Vector2.right, GetMoveDir());
        float theta = Mathf.Acos(cosTheta) * (180.0f / Mathf.PI);

        if (crossResult.z < 0.0f)
        {
            theta = 360.0f - theta;
        }

        m_fUnitAngle = theta;

        Dir2Change(m_fUnitAngle);
    }

    public float GetNowAngle()
    {
        return m_fUnitAngle;
    }

    void Dir2Change(float angle)
    {
        Direction nowDir;
        // Angles from 90 up to but not including 270 face Left, so straight up is Left and
        // straight down is Right.
        if(angle >= 90.0f && angle < 270.0f)
        {
            nowDir = Direction.Left;
        }
        else
        {
            nowDir = Direction.Right;
        }

        // The skeleton is flipped only when the side actually changes.
        if(m_eNowDirection != nowDir)
        {
            m_eNowDirection = nowDir;

            ChanageSkeleton();
        }
    }

    void ChanageSkeleton()
    {
        switch (m_eNowDirection)
        {
            case Direction.Left:
                // Left is drawn unflipped and Right is drawn with FlipX set.
                m_pSkeletonAnim.Skeleton.FlipX = false;
                break;
            case Direction.Right:
                m_pSkeletonAnim.Skeleton.FlipX = true;
                break;
        }
    }

    public SkeletonAnimation GetNowSkeleton()
    {
        return m_pSkeletonAnim;
    }

    /// <summary>
    /// Spine Set Anim
    /// </summary>
    public void SetSkeletonAnimation(string name)
    {
        m_pSkeletonAnim.AnimationName = name;
    }

    public void SetSkeletonAnimationLoop(bool loop)
    {
        m_pSkeletonAnim.loop = loop;
    }

    public void SetSkeletonColor(float r, float g, float b)
    {
        m_pSkeletonAnim.Skeleton.R = r;
        m_pSkeletonAnim.Skeleton.G = g;
        m_pSkeletonAnim.Skeleton.B = b;
    }

    

    public void SetSkeletonAlpha(float value)
    {
        m_pSkeletonAnim.Skeleton.A = value;
    }


    //--- Spine Event
    void AnimationEventHandler(TrackEntry trackEntry, Spine.Event e)
    {
        UnitEventHandler(trackEntry, e);
    }
    void UnitEventHandler(TrackEntry t, Spine.Event e)
    {
        
    }
    virtual public void Move(Vector2 dir)
    {

    }

    public void SetZPos()
    {
        m_vUnitPos.x = transform.position.x;
        m_vUnitPos.y = transform.position.y;

        // Depth follows height: y 5 with m_fPlusZPos 0 gives z 0.5, so higher units get a larger
        // z. m_fPlusZPos shifts this per unit.
        m_vUnitPos.z = transform.position.y * 0.1f + m_fPlusZPos;                
        transform.position = m_vUnitPos;
    }

    public Vector2 GetMoveDir()
    {
        return m_vMoveDir;
    }

    public void SetMoveDir(Vector2 vec)
    {
        m_vMoveDir = vec;
    }

    public virtual void SetNowSpeed(float speed)
    {
        m_fNowSpeed = speed;
    }
    public virtual float GetNowSpeed()
    {
        return m_fNowSpeed;
    }
    /// <summary>
    /// The integer speed is stored as a float.
    /// </summary>
    public void SetMoveSpeed(int speed)
    {
        m_fMoveSpeed = speed;
    }
    public float GetMoveSpeed()
    {
        return m_fMoveSpeed;
    }

    public Rigidbody2D GetRigidbody()
    {
        return m_pUnitRigidbody;
    }

    public virtual void SetUnitState(UnitState state)
    {
        m_eUnitState = state;
    }
    public UnitState GetUnitState()
    {
        return m_eUnitState;
    }

    public void SetMaxHp(float hp)
    {
        m_fMaxHp = hp;
    }
    public float GetMaxHp()
    {
        return m_fMaxHp;
    }
    public float GetHp()
    {
        return m_fHp;
    }
    public virtual void SetHp(float value)
    {
        // Negative values clamp to 0; there is no upper clamp against m_fMaxHp.
        if(value < 0.0f)
        {
            m_fHp = 0;
        }
        else
        {
            m_fHp = value;
        }
    }
    public Direction GetNowDirection()
    {
        return m_eNowDirection;
    }
}
