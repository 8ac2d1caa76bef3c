/*
 * Drives one enemy unit in a stage. Start loads its stats by id, builds its HP bar and icons, and
 * puts it in StandBy. Each UnitUpdate then picks the animation, leaves pollution splatters and
 * runs a two-state machine: StandBy wanders, and Detect reacts to the player's character once it
 * comes within range with no untagged collider in between. Move turns the current mode into a
 * rigidbody velocity, with knockback and SpeedDown buffs applied in SetVelocity, and all fire
 * actions share one attack timer. When HP reaches zero through SetHp, MonsterDead stops pending
 * delay coroutines, grants rewards and drops unless the death came from a suicide collision,
 * checks achievements and stage clear, and hides the object after the dead animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
public class Monster : UnitBase {
    /// <summary>
    /// Current mode of the state machine. Change it through SetMonsterState so that entering
    /// StandBy also resets speed and direction.
    /// </summary>
    public MonsterState m_eMonsterState;

    //StandByMove
    public StandByMove m_eStandByMove;
    /// <summary>
    /// Fire action tried in StandBy on each update once play has started, gated by the shared
    /// attack timer.
    /// </summary>
    public Action m_eStandByAction;
    /// <summary>
    /// When false, a StandBy monster never switches to Detect, because DetectionRangeCheck is
    /// skipped.
    /// </summary>
    public bool m_isDetection;
    /// <summary>
    /// Used as a diameter: the check compares distance against half of it, so 6 detects within 3
    /// units.
    /// </summary>
    public float m_fDetectionRange;

    //DetectionAfterMove
    public DetectionAfterMove m_eDetectionAfterMove;
    /// <summary>
    /// Fire action tried on each update while in Detect.
    /// </summary>
    public Action m_eDetectionAfterAction;
    /// <summary>
    /// Halved like the detection range. Leaving this radius returns the KeepStandByMove, Stop and
    /// Trace modes to StandBy.
    /// </summary>
    public float m_fDetectionkStopRange;

    public int m_iAttackDamage;
    /// <summary>
    /// Seconds between fire actions. m_fAttackTimer is capped at this value.
    /// </summary>
    public float m_fAttackDelay;
    public float m_fMissileSpeed;

    /// <summary>
    /// Decides what CharacterSufferDamage does to this monster after it hits the character.
    /// </summary>
    public CollisionAction m_eCollisionAction;

    /// <summary>
    /// Enables PollutionMove while the monster is alive.
    /// </summary>
    public bool m_isPollutionMove;
    public SplatterData m_pSplatterData;
    public float m_fPollutionTime;
    /// <summary>
    /// Seconds since the last splatter. It is reset each time one is dropped.
    /// </summary>
    float m_fPollutionTimer = 0;

    /// <summary>
    /// Jump length, fixed at the jump's start as the distance to the character.
    /// </summary>
    float m_fTagetDistance = 0.0f;
    /// <summary>
    /// Distance travelled so far in the current jump, summed from per-move position deltas.
    /// </summary>
    float m_fAccrueDistance = 0.0f;
    /// <summary>
    /// Position at the previous jump move, used to measure each step.
    /// </summary>
    Vector2 m_fStartPos;

    tk2dUIProgressBar m_pHpProgress;
    /// <summary>
    /// Seconds the HP bar stays visible after the last ShowStartHpBar.
    /// </summary>
    float m_fHpProgressShowTime = 2.0f;
    float m_fHpProgressShowTimer = 0.0f;

    /// <summary>
    /// While set, SetVelocity pushes along m_vKnockbackDir instead of the move direction.
    /// </summary>
    bool m_isKnockBack = false;
    Vector2 m_vKnockbackDir = Vector2.zero;
    /// <summary>
    /// Decays by 10 percent per SetVelocity call. Knockback ends once it reaches 20 or below.
    /// </summary>
    float m_fKnockbackPower = 0.0f;

    int m_iId;
    /// <summary>
    /// Set by a suicide collision so that MonsterDead skips rewards, drops and kill counts.
    /// </summary>
    bool m_isSuicide;

    /// <summary>
    /// Must run before Start, since Start looks up this monster's data by this id.
    /// </summary>
    public void SetId(int id) {
        m_iId = id;
    }
    /// <summary>
    /// Order matters: stats come from the data looked up by m_iId, max HP is set before HP is
    /// filled, and StandBy is entered after SetMoveSpeed because it reads GetMoveSpeed for its
    /// starting speed.
    /// </summary>
    public override void Start() {
        base.Start();
        m_fPollutionTimer = 0;
        m_pHpProgress = transform.Find("ProgressBar").GetComponent<tk2dUIProgressBar>();

        m_pMonsterData = MonsterManager.GetInst().GetMonsterData(m_iId);
        SetMaxHp(m_pMonsterData.m_iHp);
        SetHp(GetMaxHp());
        SetMoveSpeed(m_pMonsterData.m_iSpeed);
        SetMonsterState(Monster.MonsterState.StandBy);
        SetHpBar();

        // Bosses get a red "Boss" label and a first volley time drawn between 2 and 5 seconds.
        if (m_isBoss) {
            m_fBossTimer = 0.0f;
            m_fBossAttackTime = Random.Range(2.0f, 5.0f);
            GameObject text = Instantiate(m_pPlayScene.m_pTextMesh, transform) as GameObject;
            text.name = "Boss";
            text.layer = gameObject.layer;
            text.transform.localPosition = new Vector3(0, 0, -1);
            text.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            text.GetComponent<TextMesh>().text = "Boss";
            text.GetComponent<TextMesh>().color = new Color(1, 0, 0);
            text.GetComponent<TextMeshOutLine>().Init();
        }

        // The "!" icon shown while in Detect. It takes the DebuffGird's x offset with the sign
        // flipped to sit on the opposite side, and z -5 places it in front.
        m_pTargetDetect = Instantiate(m_pPlayScene.m_pTextMesh, transform) as GameObject;
        Vector3 p = transform.Find("DebuffGird").localPosition;
        p.x = -p.x;
        p.z = -5;
        m_pTargetDetect.name = "DetectIcon";
        m_pTargetDetect.gameObject.layer = gameObject.layer;
        m_pTargetDetect.transform.localPosition = p;
        m_pTargetDetect.GetComponent<TextMesh>().text = "!";
        m_pTargetDetect.GetComponent<TextMesh>().color = new Color(1, 0, 0);
        m_pTargetDetect.transform.localScale = new Vector3(0.75f, 0.75f, 1);
        m_pTargetDetect.GetComponent<TextMeshOutLine>().Init();
        m_pTargetDetect.SetActive(false);
    }

    public void SetHpBar() {
        // Sets the bar to the fraction of max HP that remains.
        m_pHpProgress.Value = GetHp() / GetMaxHp();
    }


    public override void UnitUpdate() {
        base.UnitUpdate();
        // Animation only changes in Normal and Dead. Other states, such as Etc, keep whatever the
        // jump or landing code set.
        switch (GetUnitState()) {
            case UnitState.Normal:
                if (GetNowSpeed() == 0) {
                    SetSkeletonAnimation("idle");
                }
                else {
                    SetSkeletonAnimation("run");
                }
                break;
            case UnitState.Dead:
                SetSkeletonAnimation("dead");
                break;
        }

        // Dead monsters stop polluting and skip all state logic, but the HP bar timer below still
        // runs so a visible bar can hide.
        if (GetUnitState() != UnitState.Dead) {
            if (m_isPollutionMove)
                PollutionMove();

            MonsterStateUpdate();
        }

        // Counts up only while the bar is shown, and hides it once more than m_fHpProgressShowTime
        // has passed since ShowStartHpBar reset the timer.
        if (m_pHpProgress.gameObject.activeSelf) {
            m_fHpProgressShowTimer += Time.fixedDeltaTime;

            if (m_fHpProgressShowTime < m_fHpProgressShowTimer) {
                m_pHpProgress.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// A same-type buff is merged into the existing one instead of stacked, unless the new data is
    /// value-accruing. Existing Condition consume-type buffs are never merge targets.
    /// </summary>
    public override void AddBuff(BuffManager.buffData buffData, float changeValue = 0) {
        base.AddBuff(buffData);
        bool isAccrue = false;
        // Only the first matching existing buff is considered, because the loop breaks after it.
        if (!buffData.m_isValueAccrue) {
            for (int i = 0; i < m_lBuffList.Count; i++) {
                if (m_lBuffList[i].m_pBuffData.m_eType == buffData.m_eType &&
                    m_lBuffList[i].m_pBuffData.m_iConsumeType != BuffManager.ConsumeType.Condition) {
                    isAccrue = true;

                    // A Lock buff blocks the new one entirely: isAccrue is already true, so
                    // nothing is added and the existing entry is left as is.
                    if (m_lBuffList[i].m_pBuffData.m_iConsumeAccrueType == BuffManager.ConsumeAccrueType.Lock)
                        break;

                    m_lBuffList[i].m_isActive = false;

                    // Consume-value merge rules: a new value of 0 clears the count; an existing 0
                    // takes the new count; matching Accrue types add (3 plus 2 gives 5, keeping
                    // progress); anything else replaces the count and restarts progress.
                    if (buffData.m_iConsumeValue == 0) {
                        m_lBuffList[i].m_iConsumeValue = 0;
                        m_lBuffList[i].m_fNowConsumeValue = 0.0f;
                    } else if (m_lBuffList[i].m_pBuffData.m_iConsumeValue == 0) {
                        m_lBuffList[i].m_iConsumeValue = buffData.m_iConsumeValue;
                        m_lBuffList[i].m_fNowConsumeValue = 0.0f;
                    } else if (buffData.m_iConsumeAccrueType == BuffManager.ConsumeAccrueType.Accrue
                        && buffData.m_iConsumeType == m_lBuffList[i].m_pBuffData.m_iConsumeType) {
                        m_lBuffList[i].m_iConsumeValue += buffData.m_iConsumeValue;
                    }
                    else {
                        m_lBuffList[i].m_iConsumeValue = buffData.m_iConsumeValue;
                        m_lBuffList[i].m_fNowConsumeValue = 0.0f;
                    }

                    // The merged entry takes the new buff data and base value. changeValue is not
                    // applied on this path.
                    m_lBuffList[i].m_pBuffData = buffData;
                    m_lBuffList[i].m_fValue = buffData.m_fValue;
                    m_lBuffList[i].m_isActive = false;
                    break;
                }
            }
        }

        if (!isAccrue) {
            Buff buff = new Buff();
            buff.m_fNowConsumeValue = 0;
            buff.m_pBuffData = buffData;
            buff.m_iConsumeValue = buffData.m_iConsumeValue;
            buff.m_fNowConsumeValue = 0;

            buff.m_fValue = buffData.m_fValue;

            // A nonzero changeValue overrides the data's value, for a newly added buff only.
            if (changeValue == 0) {
                buff.m_fValue = buffData.m_fValue;
            } else {
                buff.m_fValue = changeValue;
            }

            buff.m_isActive = false;
            buff.m_isEnd = false;
            buff.m_pBuffUiObj = null;
            buff.m_pUnitBase = this;

            // Only debuffs that are not Condition type get an icon in the debuff grid. Reposition
            // re-lays out the grid after the icon is added.
            if (buffData.m_isDebuff && buffData.m_iConsumeType != BuffManager.ConsumeType.Condition) {
                GameObject debuffObj = NGUITools.AddChild(m_pDebuffGrid.gameObject, m_pPlayScene.m_pDebuffIcon);
                debuffObj.GetComponent<DebuffIcon>().Init(buffData);
                debuffObj.gameObject.layer = gameObject.layer;
                debuffObj.GetComponent<tk2dSprite>().scale = new Vector3(0.6f, 0.6f, 1);
                m_pDebuffGrid.GetComponent<UIGrid>().Reposition();
            }

            m_lBuffList.Add(buff);
        }
    }

    /// <summary>
    /// Restarts the display timer. The timer resets even for a dead monster, though the bar is only
    /// shown while the monster is alive.
    /// </summary>
    public void ShowStartHpBar() {
        if (GetUnitState() != UnitState.Dead)
            m_pHpProgress.gameObject.SetActive(true);
        m_fHpProgressShowTimer = 0;
    }

    /// <summary>
    /// Drops a splatter each time m_fPollutionTime seconds have built up. For example, 0.5 with a
    /// 0.02 step gives one roughly every 25 calls, and a time of 0 or less drops one every call.
    /// </summary>
    void PollutionMove() {
        m_fPollutionTimer += Time.fixedDeltaTime;
        if (m_fPollutionTimer >= m_fPollutionTime) {
            SplatterSystem.Instance.LeaveSplatter(m_pSplatterData, transform.position,
                m_pPlayScene.GetNowStage().m_pMap, m_pMonsterData.m_iPollutionDamage);
            m_fPollutionTimer = 0;
        }
    }




    /// <summary>
    /// In Normal, StandBy uses plain velocity and Detect uses the detect-mode movement. A jumping
    /// monster in Etc keeps moving through DetectAfterMove, and every other state falls back to
    /// SetVelocity, which still applies knockback.
    /// </summary>
    public override void Move(Vector2 dir) {
        base.Move(dir);
        if (GetUnitState() == UnitState.Normal) {
            switch (m_eMonsterState) {
                case MonsterState.StandBy:
                    SetVelocity();
                    break;
                case MonsterState.Detect:
                    DetectAfterMove();
                    break;
            }
        } else if (m_isJumping && GetUnitState() == UnitState.Etc) {
            DetectAfterMove();
        } else {
            SetVelocity();
        }
    }

    /// <summary>
    /// A boss volley is 9 missiles 40 degrees apart (0 to 320), covering a full circle. The next
    /// volley time is then redrawn between 2 and 5 seconds.
    /// </summary>
    void MonsterStateUpdate() {
        if (m_isBoss) {
            m_fBossTimer += Time.fixedDeltaTime;
            if(m_fBossTimer >= m_fBossAttackTime) {
                for (int i = 0; i < 9; i++) {
                    MissileFire(3, Quaternion.Euler(0, 0, i* 40) * Vector2.right);
                }
                m_fBossTimer = 0;
                m_fBossAttackTime = Random.Range(2.0f, 5.0f);
            }
        }
        // The attack timer is capped at m_fAttackDelay so it stays ready without growing, and
        // ActionCheck fires once it reaches the delay.
        m_fAttackTimer += Time.fixedDeltaTime;
        if(m_fAttackTimer >= m_fAttackDelay) {
            m_fAttackTimer = m_fAttackDelay;
        }
        // StandBy hides the "!" icon and looks for the character. Detect shows the icon and checks
        // whether the character has left the stop range. Actions in both states run only after
        // play has started.
        switch (m_eMonsterState) {
            case MonsterState.StandBy:
                m_pTargetDetect.SetActive(false);
                if (m_isDetection) {
                    DetectionRangeCheck();
                }
                if (m_pPlayScene.IsStart()) {
                    ActionCheck(m_eStandByAction);
                }
                break;
            case MonsterState.Detect:
                m_pTargetDetect.SetActive(true);
                DetectAfterMoveCheck();
                if (m_pPlayScene.IsStart()) {
                    ActionCheck(m_eDetectionAfterAction);
                }
                break;
        }
    }

    /// <summary>
    /// Starts a push that SetVelocity applies and decays. Power is multiplied by
    /// Time.fixedDeltaTime there, so it is a per-second value.
    /// </summary>
    public void StartKnockback(Vector2 dir, float power) {
        m_isKnockBack = true;
        m_vKnockbackDir = dir;
        m_fKnockbackPower = power;
    }

    public bool GetIsKnockBack() {
        return m_isKnockBack;
    }
    public Vector2 GetKnockBackDir() {
        return m_vKnockbackDir;
    }
    public void SetKnockBackDir(Vector2 dir) {
        m_vKnockbackDir = dir;
    }

    /// <summary>
    /// Knockback example: power 100 becomes 90, then 81, and so on, dropping to about 18.5 on the
    /// 16th call, which ends the knockback.
    /// </summary>
    public void SetVelocity() {
        if (m_isKnockBack) {
            GetRigidbody().velocity = m_vKnockbackDir * m_fKnockbackPower * Time.fixedDeltaTime;
            m_fKnockbackPower = m_fKnockbackPower * 0.9f;

            if(m_fKnockbackPower <= 20) {
                m_isKnockBack = false;
            }
        }
        else {
            // SpeedDown's value is a percent of current speed. Speed 200 with 25 gives a slow of
            // 50 and an effective speed of 150. A slow at or above the speed clamps to 0 rather
            // than reversing.
            float slow = 0.0f;
            if (GetBuff(BuffManager.Type.SpeedDown) != null)
            {
                slow = GetNowSpeed() * (GetBuff(BuffManager.Type.SpeedDown).m_fValue / 100f);
            }

            GetRigidbody().velocity = GetMoveDir() * ((GetNowSpeed() - slow) <= 0 ? 0: (GetNowSpeed() - slow)) * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// How the monster moves after detecting the character.
    /// </summary>
    public enum DetectionAfterMove {
        KeepStandByMove, Trace, Rush, Stop, Jump, Dig
    }
    /// <summary>
    /// Called from Move on each step while detecting. Stop and Dig set no velocity here.
    /// </summary>
    void DetectAfterMove() {
        switch (m_eDetectionAfterMove) {
            case DetectionAfterMove.KeepStandByMove:
                SetVelocity();
                break;
            case DetectionAfterMove.Stop:
                break;
            case DetectionAfterMove.Trace:
                // Trace re-aims at the character on every step, while Rush keeps the direction set
                // once in StartDetectAfterMove.
                SetMoveDir(((Vector2)(m_pPlayScene.m_pChar.transform.position - transform.position)).normalized);
                SetVelocity();
                break;
            case DetectionAfterMove.Rush:
                SetVelocity();
                break;
            case DetectionAfterMove.Jump:
                SetVelocity();
                // Jump progress is the sum of per-step distances. When it reaches the distance
                // measured at jump start, the monster lands.
                m_fAccrueDistance += Vector2.Distance(m_fStartPos, transform.position);
                m_fStartPos = transform.position;
                // Landing plays attack once. AppearDelay restores Normal and the body collider
                // after the attack animation, and StandByDelay returns to StandBy after the attack
                // plus m_fLongAttackDelay.
                if (m_isJumping && m_fTagetDistance <= m_fAccrueDistance) {
                    m_isJumping = false;
                    SetUnitState(UnitState.Etc);
                    SetSkeletonAnimationLoop(false);
                    SetSkeletonAnimation("attack");
                    SetNowSpeed(0.0f);
                    StartAppearDelay(GetNowSkeleton().Skeleton.Data.FindAnimation("attack").Duration);
                    StartStandbyDelay(GetNowSkeleton().Skeleton.Data.FindAnimation("attack").Duration + 
                        m_pMonsterData.m_fLongAttackDelay);
                }
                break;
            case DetectionAfterMove.Dig:
                break;
        }
    }

    /// <summary>
    /// Called once on entering Detect to set speed and direction for the chosen mode. Rush doubles
    /// move speed and locks its direction toward the character at this moment.
    /// </summary>
    void StartDetectAfterMove() {
        switch (m_eDetectionAfterMove) {
            case DetectionAfterMove.KeepStandByMove:
                SetNowSpeed(GetMoveSpeed());
                break;
            case DetectionAfterMove.Stop:
                SetNowSpeed(0);
                break;
            case DetectionAfterMove.Trace:
                SetNowSpeed(GetMoveSpeed());
                break;
            case DetectionAfterMove.Rush:
                SetNowSpeed(GetMoveSpeed() * 2);
                SetMoveDir(((Vector2)(m_pPlayScene.m_pChar.transform.position - transform.position)).normalized);
                break;
            // A jump starts in place, with speed 0 during the jump animation. DisAppearDelay then
            // disables the body collider and restores move speed, so the monster travels to the
            // landing point.
            case DetectionAfterMove.Jump:
                m_isJumping = true;
                SetNowSpeed(0.0f);
                SetMoveDir((m_pPlayScene.m_pChar.transform.position - transform.position).normalized);
                SetUnitState(UnitState.Etc);
                SetSkeletonAnimationLoop(false);
                SetSkeletonAnimation("jump");
                m_fTagetDistance = Vector2.Distance(m_pPlayScene.m_pChar.transform.position, transform.position);
                m_fAccrueDistance = 0;
                m_fStartPos = transform.position;
                StartDisAppearDelay(GetNowSkeleton().Skeleton.Data.FindAnimation("jump").Duration);
                break;
            case DetectionAfterMove.Dig:
                break;
        }
    }

    /// <summary>
    /// Each Start...Delay stops its previous coroutine first, so at most one of each kind is
    /// pending. MonsterDead stops all three.
    /// </summary>
    public void StartStandbyDelay(float delay) {
        if (m_cStandbyCoroutine != null) {
            StopCoroutine(m_cStandbyCoroutine);
            m_cStandbyCoroutine = null;
        }
        m_cStandbyCoroutine = StandByDelay(delay);
        StartCoroutine(m_cStandbyCoroutine);
    }
    IEnumerator m_cStandbyCoroutine;
    IEnumerator StandByDelay(float delay) {
        yield return new WaitForSeconds(delay);
        SetMonsterState(MonsterState.StandBy);
    }
    
    public void StartAppearDelay(float delay) {
        if (m_cAppearCoroutine != null) {
            StopCoroutine(m_cAppearCoroutine);
            m_cAppearCoroutine = null;
        }
        m_cAppearCoroutine = AppearDelay(delay);
        StartCoroutine(m_cAppearCoroutine);
    }
    IEnumerator m_cAppearCoroutine;
    /// <summary>
    /// Ends a jump landing: back to Normal, with looping animations and the body collider enabled.
    /// </summary>
    IEnumerator AppearDelay(float delay) {
        yield return new WaitForSeconds(delay);
        SetUnitState(UnitState.Normal);
        SetSkeletonAnimationLoop(true);
        GetComponent<CapsuleCollider2D>().enabled = true;
    }
    public void StartDisAppearDelay(float delay) {
        if (m_cDisAppearCoroutine != null) {
            StopCoroutine(m_cDisAppearCoroutine);
            m_cDisAppearCoroutine = null;
        }
        m_cDisAppearCoroutine = DisAppearDelay(delay);
        StartCoroutine(m_cDisAppearCoroutine);
    }
    IEnumerator m_cDisAppearCoroutine;
    /// <summary>
    /// Starts the jump's travel phase with the body collider off.
    /// </summary>
    IEnumerator DisAppearDelay(float delay) {
        yield return new WaitForSeconds(delay);
        GetComponent<CapsuleCollider2D>().enabled = false;
        SetNowSpeed(GetMoveSpeed());
    }

    /// <summary>
    /// Only these three modes leave Detect by distance. Rush leaves through CollisionCheck and Jump
    /// through StandByDelay.
    /// </summary>
    void DetectAfterMoveCheck() {
        switch (m_eDetectionAfterMove) {
            case DetectionAfterMove.KeepStandByMove:
                DetectionStopRangeCheck();
                break;
            case DetectionAfterMove.Stop:
                DetectionStopRangeCheck();
                break;
            case DetectionAfterMove.Trace:
                DetectionStopRangeCheck();
                break;
            case DetectionAfterMove.Rush:
                break;
            case DetectionAfterMove.Jump:
                break;
            case DetectionAfterMove.Dig:
                break;
        }
    }

    /// <summary>
    /// True from jump start until landing. It lets Move drive the jump while the unit state is Etc.
    /// </summary>
    bool m_isJumping = false;
    public enum Action {
        None, TargetFire, RandomFire, LeftFire, RightFire, BottomFire, TopFire
    }

    public enum CollisionAction {
        None, Suicide
    }

    public enum MonsterState {
        StandBy, Detect
    }

    public enum StandByMove {
        Stop, FreeMove, StraightMove, DiagonalMove
    }

    /// <summary>
    /// Fires only when the shared timer is full. None leaves the timer untouched, so the next real
    /// action can fire at once.
    /// </summary>
    void ActionCheck(Action action) {
        if (m_fAttackTimer >= m_fAttackDelay) {
            switch (action) {
                case Action.None:
                    break;
                // RandomFire aims in any whole-degree direction from GetRandomMoveDir.
                case Action.RandomFire:
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, GetRandomMoveDir());
                    break;
                case Action.TargetFire:
                    Character character = m_pPlayScene.m_pChar;
                    // Aims from this monster's TargetCollider center to the character's, both
                    // taken as offsets from their transforms.
                    Vector2 targetPos = (Vector2)character.transform.position + character.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
                    Vector2 monsterPos = (Vector2)this.transform.position + this.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, (targetPos - monsterPos).normalized);
                    break;
                case Action.LeftFire:
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, Vector2.left);
                    break;
                case Action.RightFire:
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, Vector2.right);
                    break;
                case Action.BottomFire:
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, Vector2.down);
                    break;
                case Action.TopFire:
                    MissileFire(m_pMonsterData.m_iLongAttackMissileId, Vector2.up);
                    break;
            }

            if (action != Action.None)
                m_fAttackTimer = 0;
        }
    }
    /// <summary>
    /// Each missile is added to the stage's list and parented to the map. It spawns at this
    /// monster's TargetCollider center on the same layer, targets the character and carries the
    /// long-attack damage.
    /// </summary>
    void MissileFire(int missileId, Vector2 dir) {
        MissileManager.MissileData mData = MissileManager.GetInst().GetMissileData(missileId);
        GameObject obj = Instantiate(ResourcesManager.GetInst().GetMissileResources(mData.m_strResName)) as GameObject;
        MissileObj m = obj.GetComponent<MissileObj>();
        m_pPlayScene.GetNowStage().m_pMissileObjs.Add(m);
        m.transform.parent = m_pPlayScene.GetNowStage().m_pMap.transform;
        m.transform.position = transform.position + (Vector3)transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
        m.gameObject.layer = transform.gameObject.layer;
        m.Init(missileId, m_pPlayScene.m_pChar.gameObject, dir, m_pMonsterData.m_iLongAttackDamage, this, m_pPlayScene);
    }

    /// <summary>
    /// Casts from this monster toward the character over exactly the distance between them. Any hit
    /// on an Untagged collider blocks sight. The Ray2D is used only for its origin.
    /// </summary>
    bool WallCheck() {
        Ray2D ray = new Ray2D(transform.position, Vector2.zero);
        Vector2 targetOffset = m_pPlayScene.m_pChar.transform.position;
        Vector2 monsterOffset = transform.position;
        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetOffset - monsterOffset, Vector2.Distance(targetOffset, monsterOffset));
        bool check = true;
        for (int i = 0; i < hits.Length; i++) {
            if (hits[i].collider.CompareTag("Untagged")) {
                check = false;
                break;
            }
        }
        return check;
    }

    void DetectionRangeCheck() {
        // Detection needs play started, the character within half of m_fDetectionRange, and a
        // clear line. SetMonsterState runs first, then StartDetectAfterMove sets the mode's speed.
        if (m_pPlayScene.IsStart() && Vector2.Distance(m_pPlayScene.m_pChar.transform.position, transform.position) <= m_fDetectionRange * 0.5f && WallCheck()) {
            SetMonsterState(MonsterState.Detect);
            StartDetectAfterMove();
        }
    }

    void DetectionStopRangeCheck() {
        // Distance is compared to half the stop range, so a stop range of 10 gives a 5-unit leash.
        if (Vector2.Distance(m_pPlayScene.m_pChar.transform.position, transform.position) >= m_fDetectionkStopRange * 0.5f) {
            SetMonsterState(MonsterState.StandBy);
        }
    }

    /// <summary>
    /// Reflection example: 10 damage with a 30 percent DamageReflection buff hits this monster for
    /// 3, truncated to an int, before the character takes the full 10.
    /// </summary>
    void CharacterSufferDamage(int damage) {
        Buff buff = m_pPlayScene.m_pChar.GetBuff(BuffManager.Type.DamageReflection);
        if (buff != null) {
            float hp = damage * (buff.m_fValue / 100);
            SufferHp((int)hp, true);
        }
        m_pPlayScene.m_pChar.SufferHp(damage, true, true);

        switch (m_eCollisionAction) {
            case CollisionAction.None:
                break;
            // Suicide kills this monster after its hit. The state check stops repeated contacts
            // from triggering a second death, and m_isSuicide makes MonsterDead skip rewards.
            case CollisionAction.Suicide:
                if (GetUnitState() != UnitState.Dead) {
                    m_isSuicide = true;
                    SetHp(0);
                }
                break;
        }
    }
    /// <summary>
    /// Character contact does damage only while the character is Normal or Dig, not invincible, and
    /// play has started. Contacts with monsters, Untagged colliders and boxes steer through
    /// CollisionCheck.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col) {
        if (col.collider.CompareTag("Character")) {
            if (m_pPlayScene.m_pChar.GetUnitState() == UnitState.Normal ||
                m_pPlayScene.m_pChar.GetUnitState() == UnitState.Dig) {
                if (!m_pPlayScene.m_pChar.m_isInvincible && m_pPlayScene.IsStart()) {
                    CharacterSufferDamage(m_pMonsterData.m_iCollisionDamage);
                }
            }
        } else if (col.collider.CompareTag("Monster")) {
            CollisionCheck(col);
        } else if (col.collider.CompareTag("Untagged")) {
            CollisionCheck(col);
        } else if (col.collider.CompareTag("Box")) {
            CollisionCheck(col);
        }
    }

    /// <summary>
    /// Repeats the contact-damage check on every physics step the character stays in contact, with
    /// no interval of its own here.
    /// </summary>
    void OnCollisionStay2D(Collision2D col) {
        if (col.collider.CompareTag("Character")) {
            if (m_pPlayScene.m_pChar.GetUnitState() == UnitState.Normal ||
                m_pPlayScene.m_pChar.GetUnitState() == UnitState.Dig) {
                if (!m_pPlayScene.m_pChar.m_isInvincible && m_pPlayScene.IsStart()) {
                    CharacterSufferDamage(m_pMonsterData.m_iCollisionDamage);
                }
            }
        }
    }

    /// <summary>
    /// In StandBy, the movement mode picks a bounce. In Detect, KeepStandByMove bounces and Rush
    /// ends detection, while the other modes ignore the hit.
    /// </summary>
    void CollisionCheck(Collision2D col) {
        if (m_eMonsterState == MonsterState.StandBy) {
            if (col.contacts.Length == 0) return;
            switch (m_eStandByMove) {
                case StandByMove.Stop:
                    break;
                case StandByMove.FreeMove:
                    // Range(0, 2) on ints yields 0 or 1, so FreeMove mirrors or reverses with
                    // equal chance.
                    ReflectionMove(col.contacts[0].normal, Random.Range(0, 2));
                    break;
                case StandByMove.StraightMove:
                    ReflectionMove(col.contacts[0].normal, 1);
                    break;
                case StandByMove.DiagonalMove:
                    ReflectionMove(col.contacts[0].normal, 1);
                    break;
            }
        } else if (m_eMonsterState == MonsterState.Detect) {
            switch (m_eDetectionAfterMove) {
                case DetectionAfterMove.KeepStandByMove:
                    ReflectionMove(col.contacts[0].normal, Random.Range(0, 2));
                    break;
                case DetectionAfterMove.Stop:
                    break;
                case DetectionAfterMove.Trace:
                    break;
                case DetectionAfterMove.Rush:
                    SetMonsterState(MonsterState.StandBy);
                    break;
                case DetectionAfterMove.Jump:
                    break;
                case DetectionAfterMove.Dig:
                    break;
            }
        }
    }

    /// <summary>
    /// Type 0 mirrors the direction across the contact normal: moving right into a wall whose
    /// normal points left gives left, and a diagonal keeps its parallel part. Type 1 simply
    /// reverses the direction, and any other type gives a zero direction.
    /// </summary>
    public void ReflectionMove(Vector2 normalVec, int type) {
        Vector2 moveDir = Vector2.zero;
        switch (type) {
            case 0:
                moveDir = Vector2.Reflect(GetMoveDir(), normalVec);
                break;
            case 1:
                moveDir = -GetMoveDir();
                break;
        }
        SetMoveDir(moveDir.normalized);
        UpdateDirection();
    }

    /// <summary>
    /// An int Range(0, 361) gives 0 to 360 degrees, used to rotate the up vector around z.
    /// </summary>
    Vector2 GetRandomMoveDir() {
        Vector3 defaultVector = Vector3.up;
        Vector3 moveVector = Quaternion.Euler(0, 0, Random.Range(0, 361)) * defaultVector;
        return moveVector;
    }

    Vector2 GetRandomStraightDir() {
        Vector3[] vec = new Vector3[4];
        vec[0] = Vector3.right;
        vec[1] = Vector3.left;
        vec[2] = Vector3.up;
        vec[3] = Vector3.down;
        return vec[Random.Range(0, 4)];
    }

    /// <summary>
    /// Four diagonals at 45, 135, 225 and 315 degrees from right.
    /// </summary>
    Vector2 GetRandomDiagonalDir() {
        Vector3[] vec = new Vector3[4];
        vec[0] = Quaternion.Euler(0, 0, 45) * Vector3.right;
        vec[1] = Quaternion.Euler(0, 0, 135) * Vector3.right;
        vec[2] = Quaternion.Euler(0, 0, 225) * Vector3.right;
        vec[3] = Quaternion.Euler(0, 0, 315) * Vector3.right;
        return vec[Random.Range(0, 4)];
    }

    /// <summary>
    /// Entering StandBy redraws a random direction for the wander mode every time, such as after a
    /// Rush collision or a landed jump. Detect sets nothing here and leaves speed to
    /// StartDetectAfterMove.
    /// </summary>
    public void SetMonsterState(MonsterState state) {
        m_eMonsterState = state;
        switch (m_eMonsterState) {
            case MonsterState.StandBy:
                switch (m_eStandByMove) {
                    case StandByMove.Stop:
                        SetNowSpeed(0);
                        break;
                    case StandByMove.FreeMove:
                        SetNowSpeed(GetMoveSpeed());
                        SetMoveDir(GetRandomMoveDir());
                        break;
                    case StandByMove.StraightMove:
                        SetNowSpeed(GetMoveSpeed());
                        SetMoveDir(GetRandomStraightDir());
                        break;
                    case StandByMove.DiagonalMove:
                        SetNowSpeed(GetMoveSpeed());
                        SetMoveDir(GetRandomDiagonalDir());
                        break;
                }
                break;
            case MonsterState.Detect:
                break;
        }
    }

    /// <summary>
    /// Every SetHp that leaves HP at or below 0 runs MonsterDead, including calls from SufferHp and
    /// the suicide path.
    /// </summary>
    public override void SetHp(float value) {
        base.SetHp(value);
        if(GetHp() <= 0) {
            MonsterDead();
        }
    }

    /// <summary>
    /// The delay coroutines are stopped first so that a pending AppearDelay or StandByDelay cannot
    /// change state after death.
    /// </summary>
    void MonsterDead() {
        SoundManager.Instance.PlayShot("death");
        if (m_cStandbyCoroutine != null) {
            StopCoroutine(m_cStandbyCoroutine);
            m_cStandbyCoroutine = null;
        }
        if (m_cAppearCoroutine != null) {
            StopCoroutine(m_cAppearCoroutine);
            m_cAppearCoroutine = null;
        }
        if (m_cDisAppearCoroutine != null) {
            StopCoroutine(m_cDisAppearCoroutine);
            m_cDisAppearCoroutine = null;
        }
        SetSkeletonAnimationLoop(false);
        SetUnitState(UnitState.Dead);
        GetComponent<CapsuleCollider2D>().enabled = false;
        transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().enabled = false;
        SetNowSpeed(0);
        // Applies the new zero speed through SetVelocity, unless a knockback is still running.
        Move(GetMoveDir());

        if (m_pHpProgress.gameObject.activeSelf) {
            m_pHpProgress.gameObject.SetActive(false);
        }
        m_pDebuffGrid.gameObject.SetActive(false);

        for (int i = 0; i < m_lBuffList.Count; i++) {
            m_lBuffList[i].m_isEnd = true;
        }

        if (m_pTargetDetect.activeSelf) {
            m_pTargetDetect.SetActive(false);
        }

        // Rewards, kill counts and drops are granted only for non-suicide deaths while the
        // character is alive.
        if (!m_isSuicide) {
            if (m_pPlayScene.m_pChar.GetUnitState() != UnitState.Dead) {
                m_pPlayScene.AddExpBar(m_pMonsterData.m_iExp);
                m_pPlayScene.KillMonster(m_iId);
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.SpecificMonster, m_iId, 1, PlayerManager.GetInst().m_iLastQuestId);
                MissionManager.GetInst().IncreaseActiveMissionData(MissionManager.MissionType.TotalMonster, 0, 1, PlayerManager.GetInst().m_iLastQuestId);
                m_pPlayScene.m_pChar.m_pCharacterOwn.IncreaseDesireCondition(CharacterManager.DesireType.eSpecificEnemyKill, m_iId);
                m_pPlayScene.DropGold(transform);
                m_pPlayScene.DropRuby(transform);

                if (m_isBoss) { // main clear check
                    int clearMap = 0; // current clear map count
                    int bossMap = 0; // current boss stage count
                    List<int> bossList = new List<int>(); // boss stage not yet cleared

                    // Counts active maps with a nonzero m_iBossRate as boss maps, and splits them
                    // into cleared and not-yet-cleared.
                    for (int i = 0; i < MapManager.GetInst().m_lMapDataList.Count; i++) {
                        if (MapManager.GetInst().m_lMapDataList[i].m_iBossRate != 0
                            && MapManager.GetInst().m_lMapDataList[i].m_isActive) {
                            bossMap++;
                            if (MapManager.GetInst().m_lMapDataList[i].m_isClear) {
                                clearMap++;
                            } else {
                                bossList.Add(MapManager.GetInst().m_lMapDataList[i].m_iId);
                            }
                        }
                    }

                    // No boss map cleared yet means this kill is the first boss clear.
                    if (clearMap == 0) {
                        SocialManager.GetInst().ReportProgress("Achievement_3", 100, null);
                    }

                    // If exactly one boss map is left uncleared and it is the current map, this
                    // kill clears the last one.
                    if (bossMap - 1 == clearMap && bossList.Contains(MapManager.GetInst().GetNowSelectMap().m_iId)) {
                        SocialManager.GetInst().ReportProgress("Achievement_4", 100, null);
                    }
                }

                if (m_isBoss) { // boss item drop
                    MapManager.MapData mapData = MapManager.GetInst().GetNowSelectMap();

                    int[,] cntZeroRate;
                    int[,] setRateSheet;

                    if (mapData.m_isClear) { // use 2nd has item table 
                        // Count tables are cloned so that the luck adjustment below does not
                        // change map data. The set-rate table is used as is.
                        cntZeroRate = (int[,])mapData.m_aSecondClearItemCntRate.Clone();
                        setRateSheet = mapData.m_aSecondClearItemSetRate;
                    }
                    else { // use 1st has item table
                        cntZeroRate = (int[,])mapData.m_aFirstClearItemCntRate.Clone();
                        setRateSheet = mapData.m_aFirstClearItemSetRate;
                        m_pPlayScene.SetClear(true); // first clear
                    }

                    // adjust first item count probability
                    for (int i = 0; i < cntZeroRate.GetLength(0); i++) {
                        // Luck lowers the rate in the first row whose first column is 0, floored
                        // at 0. For example, a rate of 40 with a luck reduction of 15 becomes 25.
                        if (cntZeroRate[i, 0] == 0) {
                            cntZeroRate[i, 1] -= CharacterManager.GetInst().GetLuckData(m_pPlayScene.m_pChar.m_pCharacterOwn.m_pData.m_iLuck).m_iMinusItemZeroCntRate;
                            if (cntZeroRate[i, 1] <= 0) {
                                cntZeroRate[i, 1] = 0;
                            }
                            break;
                        }
                    }

                    m_pPlayScene.DropItemSet(transform, cntZeroRate, setRateSheet);

                    // if factory first boss kill
                    if (MapManager.GetInst().GetNowSelectMap().m_iId == 3) {
                        AnalyticsManager.GetInst().FirstBossKillFactory3();
                    }

                    AnalyticsManager.GetInst().RetentionBossKill(m_iId.ToString());
                } else {
                    // Normal monsters use their stage's drop tables, with the same clone and luck
                    // adjustment as bosses.
                    StageManager.StageData stageData = StageManager.GetInst().GetStageById(m_pPlayScene.GetNowStage().m_iId);
                    int[,] cntZeroRate = (int[,])stageData.m_aMonsterItemCntRate.Clone();

                    // adjust first item count probability
                    for (int i = 0; i < cntZeroRate.GetLength(0); i++) {
                        if (cntZeroRate[i, 0] == 0) {
                            cntZeroRate[i, 1] -= CharacterManager.GetInst().GetLuckData(m_pPlayScene.m_pChar.m_pCharacterOwn.m_pData.m_iLuck).m_iMinusItemZeroCntRate;
                            if (cntZeroRate[i, 1] <= 0) {
                                cntZeroRate[i, 1] = 0;
                            }
                            break;
                        }
                    }

                    m_pPlayScene.DropItemSet(transform, cntZeroRate, stageData.m_aMonsterItemSetRate);
                }

                // Scans every stage's monsters. The achievement is reported only if none of them
                // is still alive.
                bool allMonsterKilled = true;
                foreach (KeyValuePair<int, PlayScene_Controller.Stage> map in m_pPlayScene.GetStageMap()) {
                    for (int i = 0; i < map.Value.m_pMonsters.Count; i++) {
                        if (map.Value.m_pMonsters[i].GetUnitState() != UnitState.Dead) {
                            allMonsterKilled = false;
                            break;
                        }
                    }
                    if (!allMonsterKilled) {
                        break;
                    }
                }

                if (allMonsterKilled) {
                    SocialManager.GetInst().ReportProgress("Achievement_9", 100, null);
                }
            }
        }

        // Counts survivors in the current stage only. This runs for suicide deaths too, so any
        // death can clear the stage.
        int aliveCount = 0;
        for (int i = 0; i < m_pPlayScene.GetNowStage().m_pMonsters.Count; i++) {
            if (m_pPlayScene.GetNowStage().m_pMonsters[i].GetUnitState() != UnitState.Dead) {
                aliveCount++;
            }
        }
        if (aliveCount == 0) {
            m_pPlayScene.GetNowStage().m_isClear = true;
            m_pPlayScene.SetPollutionLabel();
            m_pPlayScene.AllMissileDestory(m_pPlayScene.GetNowStage());

            // With an end tile, input and the character are stopped, updates are paused and the
            // camera moves to the tile. Otherwise the clear effect plays directly.
            if (m_pPlayScene.GetNowStage().m_pMapGenerator.m_pEndTile != null) {
                m_pPlayScene.m_pJoyStick.Release();
                m_pPlayScene.m_pJoyStick.gameObject.SetActive(false);
                m_pPlayScene.m_pChar.SetNowSpeed(0);
                m_pPlayScene.m_pChar.Move(m_pPlayScene.m_pChar.GetMoveDir());
                m_pPlayScene.SetUpdate(false);
                m_pPlayScene.MoveCameraEndTile();
            } else {
                m_pPlayScene.StageClearEffect();
            }
        }
        // Deactivates the object after the dead animation's length, or with no wait if the
        // skeleton has no dead animation.
        Sequence deadSeq = DOTween.Sequence();
        float delay = 0;

        if (GetNowSkeleton().Skeleton.Data.FindAnimation("dead") != null) {
            delay = GetNowSkeleton().Skeleton.Data.FindAnimation("dead").Duration;
        }

        deadSeq.AppendInterval(delay);
        deadSeq.AppendCallback(() => {
            gameObject.SetActive(false);
            deadSeq.Kill(false);
        });
        deadSeq.Play();

        m_pPlayScene.RemainMonsterCheck();
        m_pPlayScene.SetMonsterLabel();
    }

    /// <summary>
    /// Shows a floating "HP -damage" text above the HP bar, with a brown outline for reflected
    /// damage and red otherwise, then lowers HP and refreshes and shows the bar.
    /// </summary>
    public void SufferHp(int damage, bool isReflection) {
        PlayScene_Controller.ShowUpMessage msg = new PlayScene_Controller.ShowUpMessage();
        msg.m_str = "HP -" + damage;
        msg.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
        Color outlineColor;
        Color fontColor;
        if (isReflection) {
            outlineColor = new Color(0.392f, 0.196f, 0.0f);
            fontColor = new Color(1, 1, 1);
        } else {
            outlineColor = new Color(0.973f, 0, 0);
            fontColor = new Color(0.176f, 0, 0);
        }
        m_pPlayScene.ShowUpStringEffect(transform, transform.Find("ProgressBar").localPosition + new Vector3(0, 0.1f, 0), new Vector3(0.5f, 0.5f, 1.0f), msg, outlineColor, fontColor);

        // HP is lowered after the text is spawned, so a killing hit still shows its number before
        // MonsterDead hides the bar.
        SetHp(GetHp() - damage);
        SetHpBar();
        ShowStartHpBar();
    }

    /// <summary>
    /// Read in Start to add the boss label and volley timer, and in MonsterDead to choose the boss
    /// drop tables and achievements.
    /// </summary>
    [HideInInspector]
    public bool m_isBoss;
    float m_fBossTimer;
    float m_fBossAttackTime;
    /// <summary>
    /// Shared by all fire actions. Boss volleys use m_fBossTimer instead.
    /// </summary>
    float m_fAttackTimer = 0;
    /// <summary>
    /// The "!" detect icon created in Start.
    /// </summary>
    GameObject m_pTargetDetect;
    MonsterManager.MonsterData m_pMonsterData;
    [HideInInspector]
    public CapsuleCollider2D m_pTargetCollider;

    /// <summary>
    /// Returns the first buff of the type that passes its condition check, scanning in insertion
    /// order.
    /// </summary>
    public override Buff GetBuff(BuffManager.Type buffType, int conditionValue = 0, bool isLock = false)
    {
        for (int i = 0; i < m_lBuffList.Count; i++) {
            if (m_lBuffList[i].m_pBuffData.m_eType == buffType &&
                m_lBuffList[i].ConditionCheck(conditionValue) &&
                m_lBuffList[i].m_isLock == isLock) {
                if (!m_lBuffList[i].m_isLock)
                    return m_lBuffList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Collects every matching buff in list order. The list is empty when none match.
    /// </summary>
    public override List<Buff> GetBuffList(BuffManager.Type buffType, int conditionValue = 0, bool isLock = false)
    {
        List<Buff> buffList = new List<Buff>();
        for (int i = 0; i < m_lBuffList.Count; i++) {
            if (m_lBuffList[i].m_pBuffData.m_eType == buffType &&
                m_lBuffList[i].ConditionCheck(conditionValue) &&
                m_lBuffList[i].m_isLock == isLock) {
                if (!m_lBuffList[i].m_isLock)
                    buffList.Add(m_lBuffList[i]);
            }
        }
        return buffList;
    }
    public int GetId() {
        return m_iId;
    }
}
