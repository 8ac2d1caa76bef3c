/*
 * Drives one fighter in the invasion battle as a state machine. Init dresses the Spine skeleton
 * and enters FirstMove. UnitUpdate advances everything by Time.deltaTime, so it must run once per
 * frame. The unit walks to m_vFirstDestinationPos, then picks the nearest living opponent and
 * walks until within 0.3 units. At that point it switches to Attack, which also pulls a
 * still-walking target into fighting back. Hits fire on a separate timer gated by the scene's
 * m_isAttacking flag: the target's avoidance and this unit's critical chance are rolled, and
 * damage goes to the scene through SufferAp with this unit's team.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class InvasionScene_Unit : MonoBehaviour
{
    //--상태 정보--
    public enum UnitState {
        FirstMove, //첫 이동
        TargetMove, //적 근처로 이동중
        Attack, //공격중
        Victory, //승리
        Dead, //죽음
        Stun, //기절
    }
    
    public SkeletonAnimation m_pSkeletonAnim;
    /// <summary>
    /// m_pMyTargetUnit is the unit whose avoidance is rolled on each hit, and SetMyRealTarget fills
    /// it only while it is null. m_pMyTempTargetUnit is the unit walked toward and faced, and it is
    /// replaced on every selection.
    /// </summary>
    public InvasionScene_Unit m_pMyTargetUnit;
    public InvasionScene_Unit m_pMyTempTargetUnit;
    
    [HideInInspector]
    public int m_iAp;
    [HideInInspector]
    public int m_iDp;
    [HideInInspector]
    public int m_iAvoidRate;
    [HideInInspector]
    public int m_iCriticalRate;
    [HideInInspector]
    public Vector2 m_vFirstDestinationPos; //처음에 이동할 위치
    [HideInInspector]
    public int m_iTeam;

    /// <summary>
    /// Counts of guaranteed outcomes: each forced avoid or critical uses up one count before any
    /// random roll happens.
    /// </summary>
    [HideInInspector]
    public int m_iUnconditionalAvoidCnt;
    [HideInInspector]
    public int m_iUnconditionalCriticalCnt;
    /// <summary>
    /// StunStart sets both stun fields: m_fStunTimer counts up toward the duration in m_fStunTime.
    /// </summary>
    [HideInInspector]
    public float m_fStunTimer;
    [HideInInspector]
    public float m_fStunTime;

    private UnitState m_eState;
    private UnitState m_eStunBeforeState;

    /// <summary>
    /// Speed is in world units per second and is scaled by deltaTime; SetMoveSpeed replaces it.
    /// </summary>
    private float m_fMoveSpeed = 0.5f;
    private float m_fAttackDelay = 1.0f;
    private float m_fAttackTimer = 0;

    private Vector3 m_vFinalPos;

    private InvasionScene_Controller m_pInvasionScene;

    public int tempSrl;

    public void Init(CharacterManager.CharacterOwn characterOwn, InvasionScene_Controller invasionScene)
    {
        CharacterManager.GetInst().SetBaseCostume(m_pSkeletonAnim, characterOwn.m_pData);
        CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, characterOwn.m_pData, "nomal");
        CharacterManager.GetInst().SetEquipItemCostume(m_pSkeletonAnim, characterOwn.m_pData, characterOwn.m_lEquipItem);

        m_pInvasionScene = invasionScene;

        //랜덤으로 공격 타이머 조정
        m_fAttackTimer = Random.Range(0.0f, m_fAttackDelay);

        SetUnitState(UnitState.FirstMove);
    }

    public void UnitUpdate()
    {
        bool attackAction = false;

        //공격 타이머 체크
        m_fAttackTimer += Time.deltaTime;
        // The timer runs in every state. For example, a start offset of 0.4 with a delay of 1.0
        // gives the first tick after 0.6 seconds. Damage needs only the scene flag and a
        // non-stunned state, so a unit still walking can hit once the flag is set. attackAction
        // also drives the Attack-state effect roll below.
        if (m_fAttackTimer >= m_fAttackDelay)
        {
            m_fAttackTimer = 0;
            attackAction = true;
            if (m_pInvasionScene.m_isAttacking && m_eState != UnitState.Stun)
            {
                AttackUnit();
            }
        }

        if (m_eState == UnitState.FirstMove)
        {
            // The skeleton flips to face right when the destination lies to the right of the unit.
            if (transform.position.x - m_vFirstDestinationPos.x < 0)
            {
                m_pSkeletonAnim.Skeleton.FlipX = true;
            }
            else
            {
                m_pSkeletonAnim.Skeleton.FlipX = false;
            }

            m_vFinalPos = Vector2.MoveTowards(transform.position, m_vFirstDestinationPos, Time.deltaTime * m_fMoveSpeed);

            // Depth is derived from height, so y = -2 gives z = -0.2 and units sort by vertical
            // position.
            m_vFinalPos.z = m_vFinalPos.y * 0.1f;

            transform.position = m_vFinalPos;

            // MoveTowards clamps at the destination, so exact equality is eventually reached. The
            // Vector2 cast ignores the z that was just set.
            if ((Vector2)transform.position == m_vFirstDestinationPos)
            {
                SetUnitState(UnitState.TargetMove);
            }
        }
        else if (m_eState == UnitState.TargetMove)
        {
            if (transform.position.x - m_pMyTempTargetUnit.transform.position.x < 0)
            {
                m_pSkeletonAnim.Skeleton.FlipX = true;
            }
            else
            {
                m_pSkeletonAnim.Skeleton.FlipX = false;
            }
            // The normalized direction keeps speed independent of distance. SelectTarget must have
            // set m_pMyTempTargetUnit on entering this state.
            Vector2 direction = m_pMyTempTargetUnit.transform.position - transform.position;
            transform.Translate(direction.normalized * Time.deltaTime * m_fMoveSpeed);

            m_vFinalPos = transform.position;

            m_vFinalPos.z = m_vFinalPos.y * 0.1f;

            transform.position = m_vFinalPos;

            // Both units may be closing in, so 0.3 units of separation is reached from either
            // side.
            if (Vector2.Distance(transform.position, m_pMyTempTargetUnit.transform.position) <= 0.3f)
            {
                SetUnitState(UnitState.Attack);
            }
        }
        else if (m_eState == UnitState.Attack)
        {
            //자신이 공격 시도했을때만 판정
            if (attackAction)
            {
                //10%확률로 타격 이펙트 생성
                if (Random.Range(0.0f, 100.0f) < 10)
                {
                    // The effect is a free-standing copy placed at this unit's position rather
                    // than parented to it. It is destroyed after the length of its "on" animation
                    // by a sequence that then kills itself.
                    GameObject fightEffect = Instantiate(m_pInvasionScene.m_pAttackEffect.gameObject);
                    fightEffect.transform.position = transform.position;
                    fightEffect.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
                    fightEffect.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "on", false);
                    Sequence seq = DOTween.Sequence();
                    seq.AppendInterval(m_pInvasionScene.m_pAttackEffect.Skeleton.Data.FindAnimation("on").Duration);
                    seq.AppendCallback(() =>
                    {
                        Destroy(fightEffect);
                        seq.Kill();
                    });

                    seq.Play();
                }
            }
        }
        else if (m_eState == UnitState.Stun)
        {
            // For example, StunStart(2) returns the unit to TargetMove after 2 seconds, which
            // re-selects the nearest target.
            m_fStunTimer += Time.deltaTime;
            if (m_fStunTimer >= m_fStunTime)
            {
                // Going back to TargetMove picks a new target and ends the stun; m_eStunBeforeState
                // is never used.
                SetUnitState(UnitState.TargetMove);
            }
        }
    }

    //회피 확률 체크 후, 회피됬다면 true, 회피한게 아니라면 false
    private bool AvoidCheck()
    {
        bool avoid = false;
        // A guaranteed avoid is used first. Otherwise a rate of 25 avoids when the roll in [0,
        // 100) is below 25.
        if (m_iUnconditionalAvoidCnt > 0)
        {
            m_iUnconditionalAvoidCnt--;
            avoid = true;
        }
        else if (Random.Range(0.0f, 100.0f) < m_iAvoidRate)
        {
            avoid = true;
        }

        //회피 성공했을때는 회피 이펙트 출력
        if (avoid && m_eState != UnitState.Dead)
        {
            GameObject unitEffect = Instantiate(m_pInvasionScene.m_pUnitEffect.gameObject, transform);
            unitEffect.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("evasion");
            unitEffect.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "on", false);
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(m_pInvasionScene.m_pUnitEffect.Skeleton.Data.FindAnimation("on").Duration);
            seq.AppendCallback(()=> {
                Destroy(unitEffect);
                seq.Kill();
            });

            seq.Play();
        }
        return avoid;
        
    }

    //치명타 체크 후, 치명타시 true 치명타 아닐시 false
    private bool CriticalCheck()
    {
        // Same order as AvoidCheck: a forced critical uses up one count before the rate is rolled.
        if (m_iUnconditionalCriticalCnt > 0)
        {
            m_iUnconditionalCriticalCnt--;
            return true;
        }
        else if (Random.Range(0.0f, 100.0f) < m_iCriticalRate)
        {
            return true;
        }
        return false;
    }

    //자신공격(공격자 체크는 인베이젼 씬 컨트롤러에서)
    private void AttackUnit()
    {
        //회피 유무 체크해서 회피 안했다면, 데미지
        if (!m_pMyTargetUnit.AvoidCheck())
        {
            int damage = m_iAp;
 
            //치명타 유무 체크해서 치명타라면 공격력 2배, 치명타 이펙트 출력
            if (CriticalCheck())
            {
                if (m_eState != UnitState.Dead)
                {
                    GameObject unitEffect = Instantiate(m_pInvasionScene.m_pUnitEffect.gameObject, transform);
                    unitEffect.GetComponent<SkeletonAnimation>().Skeleton.SetSkin("awaken");
                    unitEffect.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "on", false);
                    Sequence seq = DOTween.Sequence();
                    seq.AppendInterval(m_pInvasionScene.m_pUnitEffect.Skeleton.Data.FindAnimation("on").Duration);
                    seq.AppendCallback(() => {
                        Destroy(unitEffect);
                        seq.Kill();
                    });

                    seq.Play();
                }

                damage = m_iAp * 2;
            }
            m_pInvasionScene.SufferAp(m_iTeam, damage);
        }
        
    }

    private void SelectTarget()
    {
        List<InvasionScene_Unit> tempUnitList;
        // Team 1 searches the enemy team's list; any other team value searches my team's list.
        if (m_iTeam == 1)
        {
            tempUnitList = m_pInvasionScene.GetEnemyTeam().m_lUnitList;
        }
        else
        {
            tempUnitList = m_pInvasionScene.GetMyTeam().m_lUnitList;
        }
        // Linear scan for the nearest unit that is not dead. The strict comparison keeps the
        // earlier index on ties. If no unit is alive, null is passed on.
        float minDistance = 0;
        InvasionScene_Unit targetUnit = null;
        for (int i = 0; i < tempUnitList.Count; i++)
        {
            if (tempUnitList[i].GetUnitState() != UnitState.Dead)
            {
                float tempDistance = Vector2.Distance(transform.position, tempUnitList[i].transform.position);
                if (targetUnit == null)
                {
                    minDistance = tempDistance;
                    targetUnit = tempUnitList[i];
                }
                else
                {
                    if (minDistance > tempDistance)
                    {
                        minDistance = tempDistance;
                        targetUnit = tempUnitList[i];
                    }
                }
            }
        }

        SetMyRealTarget(targetUnit);
    }

    public void SetMyRealTarget(InvasionScene_Unit target)
    {
        m_pMyTempTargetUnit = target;

        if (m_pMyTargetUnit == null)
        {
            m_pMyTargetUnit = target;
        }
    }

    //타겟이 선정되었을때, 불러옴
    public void AttackStart()
    {
        // Runs from SetUnitState(Attack), after m_eState is already Attack, and faces the walk
        // target.
        if (transform.position.x - m_pMyTempTargetUnit.transform.position.x < 0)
        {
            m_pSkeletonAnim.Skeleton.FlipX = true;
        }
        else
        {
            m_pSkeletonAnim.Skeleton.FlipX = false;
        }
        //이동중에 타겟이 공격하지 않는다면
        if (m_pMyTempTargetUnit.GetUnitState() == UnitState.FirstMove || m_pMyTempTargetUnit.GetUnitState() == UnitState.TargetMove)
        {
            m_pMyTempTargetUnit.SetMyRealTarget(this);
            m_pMyTempTargetUnit.SetUnitState(UnitState.Attack);
        }

        // The scene is notified each time a unit enters Attack.
        m_pInvasionScene.AllAttackCheck();
    }

    public void StunStart(float second)
    {
        // Resetting the timer makes a repeated stun restart its full duration.
        m_fStunTime = second;
        m_fStunTimer = 0.0f;
        SetUnitState(UnitState.Stun);
    }

    public void SetUnitState(UnitState state)
    {
        // The state is stored before the switch so that SelectTarget and AttackStart, called
        // inside it, already see the new state.
        m_eState = state;

        switch(state)
        {
            //시작시
            case UnitState.FirstMove:
                m_pSkeletonAnim.AnimationState.SetAnimation(0, "run", true);
                break;   
            //타겟 설정중
            case UnitState.TargetMove:
                m_pSkeletonAnim.AnimationState.SetAnimation(0, "run", true);
                SelectTarget();
                break;
            //공격시
            case UnitState.Attack:
                string[] attackMotion = { "attack_bat", "attack_pipewrench", "attack_powersaw" };
                // The integer overload of Random.Range excludes its maximum, so the index is 0 to
                // 2.
                m_pSkeletonAnim.AnimationState.SetAnimation(0, attackMotion[Random.Range(0,3)], true);
                AttackStart();
                break;
            //승리
            case UnitState.Victory:
                m_pSkeletonAnim.AnimationState.SetAnimation(0, "jump", true);
                break;
            //사망
            case UnitState.Dead:
                // The death animation plays once without looping, unlike every other state.
                m_pSkeletonAnim.AnimationState.SetAnimation(0, "dead", false);
                break;
            //기절중
            case UnitState.Stun:
                m_pSkeletonAnim.AnimationState.SetAnimation(0, "stun", true);
                break;
        }
    }

    public UnitState GetUnitState()
    {
        return m_eState;
    }

    public void SetMoveSpeed(float speed)
    {
        m_fMoveSpeed = speed;
    }

    
}
