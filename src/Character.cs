/*
 * Extends UnitBase with the character's play-scene behaviour: a recovery pool (Rp) that takes
 * damage before Hp, stats read from CharacterManager at Start, stun and invincibility coroutines,
 * buff stacking, tile effects and death or revival. Damage flows from SufferRp to SufferHp to
 * SetHp, and SetHp and SetRp both re-check the threshold buffs and call UpdateBuff on every
 * change. UnitUpdate samples the tile under the unit each frame into m_eTileState, and Move then
 * adds that tile's push to the rigidbody velocity. Buff queries through GetBuff and GetBuffList
 * also trigger the floating buff popup, so merely checking a buff can show it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;


public class Character : UnitBase
{

    /// <summary>
    /// Upper bound for Rp; SetRp divides by it to get the percentage used for RpLessAddBuff checks,
    /// so it has to be set before the first SetRp.
    /// </summary>
    private float m_fMaxRp = 0f;
    /// <summary>
    /// Current Rp, kept at zero or above by SetRp; SufferRp drains it before any damage reaches Hp.
    /// </summary>
    private float m_fRp = 0f;


    private AdBoxObj m_pNowGetAdBox;
    /// <summary>
    /// Box currently being opened; on death it is closed and cleared so the box does not stay held
    /// by a dead unit.
    /// </summary>
    private BoxObj m_pNowGetBox;
    /// <summary>
    /// Character currently being rescued; on death RescueOut is called on it and the reference is
    /// cleared.
    /// </summary>
    private CharacterObj m_pNowRescueCharacter;

    public ParticleSystem m_pRunDust;
    public ParticleSystem m_pRivival;
    public ParticleSystem m_pLevelup;

    /// <summary>
    /// Handle of the running stun coroutine, kept so a new stun can stop the old one before
    /// starting; without it overlapping stuns would each end and reset the face at their own time.
    /// </summary>
    private IEnumerator m_cStunCoroutine;
    /// <summary>
    /// Handle of the running invincibility coroutine, kept for the same restart behaviour as the
    /// stun handle.
    /// </summary>
    private IEnumerator m_cInvincibleCoroutine;

    /// <summary>
    /// Overwritten every UnitUpdate from the tile under the unit, so a value set through
    /// SetTileState lasts only until the next update.
    /// </summary>
    private TileState m_eTileState = TileState.Normal;


    /// <summary>
    /// Persistent record for this character; Start reads all base stats from it and SetHp writes
    /// the current Hp back into it, so it must be assigned before Start runs.
    /// </summary>
    [HideInInspector] public CharacterManager.CharacterOwn m_pCharacterOwn;

    private int m_iItemMaxCnt = 0;
    /// <summary>
    /// Avoid chance as a whole number compared against a roll of 1 to 99 in isAvoidCheck.
    /// </summary>
    private int m_iAvoid = 0;

    /// <summary>
    /// True only while the Invincible coroutine is between its start and its wait ending.
    /// </summary>
    [HideInInspector] public bool m_isInvincible = false;
    /// <summary>
    /// While true, SetUnitState paints the skeleton a fixed light blue for every state instead of
    /// the state's own colour.
    /// </summary>
    [HideInInspector] public bool m_isDamageShield = false;

    /// <summary>
    /// Only stored and returned here.
    /// </summary>
    private bool m_isMoveLock = false;

    public enum TileState
    {
        Normal,
        /// <summary>
        /// The tile mapping in UnitUpdate never produces Slide; it can only arrive through
        /// SetTileState.
        /// </summary>
        Slide,
        Safe,
        AddForceDown,
        AddForceUp,
        AddForceRight,
        AddForceLeft,
    }

    /// <summary>
    /// Looping alpha tween used for the invincibility blink; null when no blink is running.
    /// </summary>
    private Tweener m_pAlphaDGTween = null;

    public GameObject m_pActiveBuff;
    /// <summary>
    /// Sequence that pops the buff banner in and out; kept so a new banner can kill a playing one.
    /// </summary>
    private Sequence m_pActiveBuffSeq;

    // Start is called before the first frame update
    public override void Start()
    {
        // Max values are set before current values because SetRp and SetHp divide by the max to
        // get their threshold percentage.
        base.Start();

        SetMaxRp(CharacterManager.GetInst().GetMaxRp(m_pCharacterOwn));
        SetRp(m_pCharacterOwn.m_iRp);

        SetMaxHp(CharacterManager.GetInst().GetMaxHp(m_pCharacterOwn));
        SetHp(m_pCharacterOwn.m_iHp);

        SetMoveSpeed(CharacterManager.GetInst().GetMaxSpeed(m_pCharacterOwn));

        m_iItemMaxCnt = CharacterManager.GetInst().GetItemMaxCount(m_pCharacterOwn);
        m_iAvoid = CharacterManager.GetInst().GetAvoid(m_pCharacterOwn);

        CharacterManager.GetInst().SetBaseCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData);
        // The face is reset to this same key after stun and on revival, and swapped to "angry"
        // during stun and "sad" on death.
        CharacterManager.GetInst().SetFaceCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, "nomal");
        CharacterManager.GetInst().SetEquipItemCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, m_pCharacterOwn.m_lEquipItem);
    }
    public void SetTileState(TileState state)
    {
        m_eTileState = state;
    }
    public TileState GetTileState()
    {
        return m_eTileState;
    }
    /// <summary>
    /// Plays the hit sound and restarts the stun from zero, so a second stun during the first
    /// replaces it rather than stacking.
    /// </summary>
    public void StartStun(float time)
    {
        SoundManager.Instance.PlayShot("uw_damage");
        if (m_cStunCoroutine != null)
        {
            StopCoroutine(m_cStunCoroutine);
            m_cStunCoroutine = null;
        }
        m_cStunCoroutine = Stun(time);
        StartCoroutine(m_cStunCoroutine);
    }
    public void StartInvincible(float time)
    {
        if (m_cInvincibleCoroutine != null)
        {
            StopCoroutine(m_cInvincibleCoroutine);
            m_cInvincibleCoroutine = null;
        }
        m_cInvincibleCoroutine = Invincible(time);
        StartCoroutine(m_cInvincibleCoroutine);
    }
    /// <summary>
    /// Tints the face, enters Stun for the given seconds, then restores the face and chains into
    /// one second of invincibility, which also returns the state to Normal.
    /// </summary>
    IEnumerator Stun(float time)
    {
        CharacterManager.GetInst().SetFaceCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, "angry");
        SetUnitState(UnitState.Stun);       
        yield return new WaitForSeconds(time);
        CharacterManager.GetInst().SetFaceCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, "nomal");        
        StartInvincible(1.0f);
    }

    /// <summary>
    /// Sets the state to Normal, raises m_isInvincible and blinks the skeleton until the wait ends;
    /// StartInvincible stopping this early leaves the flag up for the replacing coroutine to clear.
    /// </summary>
    IEnumerator Invincible(float time)
    {
        SetUnitState(UnitState.Normal);
        m_isInvincible = true;

        StartLoopTweenAlpha(0.1f, 0.2f);

        yield return new WaitForSeconds(time);

        m_isInvincible = false;

        EndLoopTweenAlpha();
    }
    /// <summary>
    /// Blinks the skeleton alpha between 1 and value, taking delay seconds each way, looping
    /// forever in yoyo until EndLoopTweenAlpha; with 0.1 and 0.2 a full dark-and-back cycle takes
    /// 0.4 seconds.
    /// </summary>
    private void StartLoopTweenAlpha(float value, float delay)
    {
        // Ends a blink that is still playing so two tweens never write the alpha at once.
        if (m_pAlphaDGTween != null && m_pAlphaDGTween.IsPlaying())
        {
            EndLoopTweenAlpha();
        }
        float alpha = 1.0f;
        m_pAlphaDGTween = DOTween.To(() => alpha,
                   (float x) =>
                   {
                       alpha = x;
                       SetSkeletonAlpha(alpha);
                   }, value, delay).SetEase(Ease.OutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Restores full alpha and kills the tween; it expects a tween to have been started by
    /// StartLoopTweenAlpha.
    /// </summary>
    private void EndLoopTweenAlpha()
    {
        SetSkeletonAlpha(1.0f);

        m_pAlphaDGTween.Kill();
        m_pAlphaDGTween = null;
    }

    /// <summary>
    /// Every state change resets alpha to 1 first, so only Stun ends up at 0.8.
    /// </summary>
    public override void SetUnitState(UnitState state)
    {
        base.SetUnitState(state);
        SetSkeletonAlpha(1.0f);
        // The shield tint takes priority over every state colour, including the orange stun tint.
        if (m_isDamageShield)
        {
            SetSkeletonColor(0.713f, 0.956f, 1.0f);
            return;
        }
        switch (state)
        {
            case UnitState.Normal:
                SetSkeletonColor(1f, 1f, 1f);
                break;
            case UnitState.Stun:
                SetSkeletonColor(1.0f, 0.2f, 0.0f);
                SetSkeletonAlpha(0.8f);
                break;
            case UnitState.Dead:
                SetSkeletonColor(1f, 1f, 1f);
                break;
            case UnitState.Etc:
                SetSkeletonColor(1f, 1f, 1f);
                break;
        }
    }
    /// <summary>
    /// Picks the animation from the state and speed, then samples the tile under the unit's
    /// position and updates the tile state used by Move.
    /// </summary>
    public override void UnitUpdate()
    {       
        base.UnitUpdate();
        switch (GetUnitState())
        {
            case UnitState.Normal:
                if (GetNowSpeed() == 0)
                {
                    SetSkeletonAnimation("idle");
                }
                else
                {
                    SetSkeletonAnimation("run");
                }
                break;
            // While digging the pickup animation plays only when standing still; moving switches
            // back to run.
            case UnitState.Dig:
                if (GetNowSpeed() == 0)
                {
                    SetSkeletonAnimation("pickup");
                }
                else
                {
                    SetSkeletonAnimation("run");
                }
                break;
            case UnitState.Stun:
                SetSkeletonAnimation("stun");
                break;
            case UnitState.Dead:
                SetSkeletonAnimation("dead");
                break;
        }

        // World position divided by cell size and truncated to an int gives the tile index; for
        // example x 3.7 with a cell width of 1 gives column 3.
        int tileX = (int)(transform.position.x / m_pPlayScene.GetNowStage().m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.x);
        int tileY = (int)(transform.position.y / m_pPlayScene.GetNowStage().m_pMapGenerator.m_pMap.Tilemaps[0].CellSize.y);
        // Reset before the lookup so an empty tile or an unmapped Type value leaves the unit in
        // Normal.
        m_eTileState = TileState.Normal;
        if (m_pPlayScene.GetNowStage().m_pMapGenerator.m_pMap.Tilemaps[0].GetTileData(tileX, tileY) != PlayScene_MapGenerator.EMPTY_BLOCK)
        {
            // The tile's integer Type parameter, defaulting to 0, selects the state: 1 Safe, 2 to
            // 5 a push down, up, right or left.
            switch (m_pPlayScene.GetNowStage().m_pMapGenerator.m_pMap.Tilemaps[0].GetTile(tileX, tileY).paramContainer.GetIntParam("Type", 0))
            {
                case 1:
                    m_eTileState = TileState.Safe;
                    break;
                case 2:
                    m_eTileState = TileState.AddForceDown;
                    break;
                case 3:
                    m_eTileState = TileState.AddForceUp;
                    break;
                case 4:
                    m_eTileState = TileState.AddForceRight;
                    break;
                case 5:
                    m_eTileState = TileState.AddForceLeft;
                    break;
            }
        }
        // This check goes through GetBuff, so while the magnet buff is held it can also restart
        // the buff popup each frame.
        if (GetBuff(BuffManager.Type.MagnetStimulant, 0) != null)
        {
            UpdateMagnetItem();
        }  
    }
    /// <summary>
    /// Merges a buff into an existing entry of the same type or adds a new entry; changeValue
    /// applies only to a newly created entry and is not passed to the base.
    /// </summary>
    public override void AddBuff(BuffManager.buffData buffData, float changeValue = 0f)
    {
        base.AddBuff(buffData,0f);
        bool isAccure = false;
        // Buffs marked m_isValueAccrue always create a new entry; the others look for the first
        // existing entry of the same type that is not Condition-consumed.
        if (!buffData.m_isValueAccrue)
        {
            for (int i = 0; i < m_lBuffList.Count; i++)
            {
                if (m_lBuffList[i].m_pBuffData.m_eType == buffData.m_eType)
                {
                    if (m_lBuffList[i].m_pBuffData.m_iConsumeType != BuffManager.ConsumeType.Condition)
                    {
                        isAccure = true;

                        // An existing entry with Lock accrue type blocks the new buff entirely:
                        // isAccure is already true, so no new entry is made either.
                        if (m_lBuffList[i].m_pBuffData.m_iConsumeAccrueType == BuffManager.ConsumeAccrueType.Lock)
                        {
                            break;
                        }
                        m_lBuffList[i].m_isActive = false;
                        // A new consume value of 0 zeroes the existing entry's remaining and used
                        // amounts.
                        if (buffData.m_iConsumeValue == 0)
                        {
                            m_lBuffList[i].m_iConsumeValue = 0;
                            m_lBuffList[i].m_fNowConsumeValue = 0;
                        }
                        else
                        {
                            // If the existing entry had no consume value it takes the new one and
                            // starts counting from zero.
                            if (m_lBuffList[i].m_pBuffData.m_iConsumeValue == 0)
                            {
                                m_lBuffList[i].m_iConsumeValue = buffData.m_iConsumeValue;
                                m_lBuffList[i].m_fNowConsumeValue = 0;
                            }
                            else
                            {
                                // Both nonzero: Accrue with matching consume type adds the amounts
                                // and keeps progress, so 10 plus 5 gives 15; any other combination
                                // replaces the amount and resets progress.
                                if (buffData.m_iConsumeAccrueType == BuffManager.ConsumeAccrueType.Accrue && buffData.m_iConsumeType == m_lBuffList[i].m_pBuffData.m_iConsumeType)
                                {
                                    m_lBuffList[i].m_iConsumeValue += buffData.m_iConsumeValue;
                                }
                                else
                                {
                                    m_lBuffList[i].m_iConsumeValue = buffData.m_iConsumeValue;
                                    m_lBuffList[i].m_fNowConsumeValue = 0;
                                }
                            }
                        }
                        // The merged entry takes the new data and value and is left inactive, then
                        // its list row refreshes its value and slider.
                        m_lBuffList[i].m_pBuffData = buffData;
                        m_lBuffList[i].m_fValue = buffData.m_fValue;
                        m_lBuffList[i].m_isActive = false;
                        if (m_lBuffList[i].m_pBuffData != null)
                        {
                            m_lBuffList[i].m_pBuffUiObj.GetComponent<PlayScene_BuffListContent>().ValueUpdate();
                            m_lBuffList[i].m_pBuffUiObj.GetComponent<PlayScene_BuffListContent>().SliderUpdate();
                        }
                        break;
                    }
                }
            }
        }
        if (!isAccure)
        {
            // A fresh entry starts inactive, unlocked and with no progress.
            Buff addBuff = new Buff();
            addBuff.m_fNowConsumeValue = 0;
            addBuff.m_pBuffData = buffData;            
            addBuff.m_iConsumeValue = buffData.m_iConsumeValue;     
            addBuff.m_fNowConsumeValue = 0;
            addBuff.m_fValue = buffData.m_fValue;  

            if (changeValue == 0f)
            {
                addBuff.m_fValue = buffData.m_fValue;
            }
            else
            {
                addBuff.m_fValue = changeValue;
            }
            addBuff.m_isActive = false;
            addBuff.m_isEnd = false;
            addBuff.m_isLock = false;
            addBuff.m_pBuffUiObj = null;
            addBuff.m_pUnitBase = this;
            // Condition-consumed buffs get no row in the buff list, while every other buff gets a
            // row scaled to 0.8.
            if (buffData.m_iConsumeType != BuffManager.ConsumeType.Condition)
            {
                addBuff.m_pBuffUiObj = GameObject.Instantiate(m_pPlayScene.m_pBuffContent, m_pPlayScene.m_pBuffGrid.transform);
                addBuff.m_pBuffUiObj.GetComponent<PlayScene_BuffListContent>().Init(addBuff);
                addBuff.m_pBuffUiObj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            }
            m_pPlayScene.m_pBuffGrid.Reposition();          

            // Debuffs that are not Condition-consumed also get a small icon on the unit's own
            // debuff grid, placed on the unit's layer.
            if (buffData.m_isDebuff && buffData.m_iConsumeType != BuffManager.ConsumeType.Condition)
            {
                GameObject debuffUi = NGUITools.AddChild(m_pDebuffGrid.gameObject, m_pPlayScene.m_pDebuffIcon);
                debuffUi.GetComponent<DebuffIcon>().Init(buffData);
                debuffUi.gameObject.layer = gameObject.layer;
                debuffUi.GetComponent<tk2dSprite>().scale = new Vector3(0.6f, 0.6f, 1.0f);
                m_pDebuffGrid.GetComponent<UIGrid>().Reposition();
            }
            m_lBuffList.Add(addBuff);
        }
    }
    /// <summary>
    /// Pulls every collider tagged Item within half the magnet buff's value toward the unit; a
    /// value of 4 gives radius 2, and with a fixed step of 0.02 each call moves an item 0.012
    /// units.
    /// </summary>
    private void UpdateMagnetItem()
    {
        Collider2D[] cs = Physics2D.OverlapCircleAll(transform.position, GetBuff(BuffManager.Type.MagnetStimulant, 0).m_fValue*0.5f);

        for (int i = 0; i < cs.Length; i++)
        {
            if (cs[i].CompareTag("Item"))
            {
                Vector2 playerPos = transform.position;
                Vector2 itemPos = cs[i].transform.position;
                cs[i].transform.Translate((playerPos - itemPos).normalized * 0.6f * Time.fixedDeltaTime);
            }
        }
    }
    /// <summary>
    /// Zero speed stops the run dust and the looping footstep sound; any other speed starts them if
    /// they are not already going.
    /// </summary>
    public override void SetNowSpeed(float speed)
    {
        base.SetNowSpeed(speed);
        if (speed == 0f)
        {
            if (m_pRunDust.isPlaying)
            {
                m_pRunDust.Stop(true);
            }
            SoundManager.Instance.Stop("uw_footstep");
        }
        else
        {
            if (!m_pRunDust.isPlaying)
            {
                m_pRunDust.Play();
            }
            SoundManager.Instance.Play("uw_footstep", 1, true);
        }
    }

    public void SetMaxRp(float rp)
    {
        m_fMaxRp = rp;
    }
    public float GetMaxRp()
    {
        return m_fMaxRp;
    }

    public float GetRp()
    {
        return m_fRp;
    }
    /// <summary>
    /// Clamps negative values to zero, refreshes the shield bar, then fires RpLessAddBuff
    /// thresholds using Rp as a whole percentage of max, so 25 of 100 checks at 25.
    /// </summary>
    public void SetRp(float value)
    {
        if(value < 0f)
        {
            value = 0f;
        }
        m_fRp = value;   
        
        m_pPlayScene.SetShieldBar();
        float per = GetRp() / GetMaxRp();
        int checkPer = (int)(per * 100f);

        // Each unlocked threshold buff whose condition passes is locked, counted once, and adds
        // the buff whose id is stored in its m_fValue, so it fires only once per lock.
        List<Buff> buffs = GetBuffList(BuffManager.Type.RpLessAddBuff, checkPer);
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].m_isLock = true;
            buffs[i].CountBuff(1f);
            AddBuff(BuffManager.GetInst().GetBuffData((int)buffs[i].m_fValue), 0f);
        }

        // Locked threshold buffs unlock once raw Rp exceeds their consume value, which lets them
        // fire again on a later drop.
        buffs = GetBuffList(BuffManager.Type.RpLessAddBuff, checkPer, true);
        for (int i = 0; i < buffs.Count; i++)
        {
            if (GetRp() > buffs[i].m_iConsumeValue)
            {
                buffs[i].m_isLock = false;
            }
        }
        UpdateBuff();
    }
    /// <summary>
    /// Unlike GetBuff, this counts only entries that are active and not ended, and it never shows
    /// the popup.
    /// </summary>
    public bool IsExistBuff(BuffManager.Type buffType)
    {
        for (int i = 0; i < m_lBuffList.Count; i++)
        {
            if (m_lBuffList[i].m_pBuffData.m_eType == buffType && m_lBuffList[i].m_isActive && m_lBuffList[i].m_isEnd == false)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first entry matching type, condition and lock flag; an unlocked match whose data
    /// asks for it also shows the buff popup, so each query can restart the banner.
    /// </summary>
    public override Buff GetBuff(BuffManager.Type buffType,int conditionValue = 0,bool isLock = false)
    {  
        for (int i = 0; i < m_lBuffList.Count; i++)
        {   
            if (m_lBuffList[i].m_pBuffData.m_eType == buffType && m_lBuffList[i].ConditionCheck(conditionValue) && m_lBuffList[i].m_isLock == isLock)
            {
                if (m_lBuffList[i].m_isLock == false && m_lBuffList[i].m_pBuffData.m_isActiveEffectShow)
                {
                    ActiveBuffEffect(m_lBuffList[i].m_pBuffData);
                }
                return m_lBuffList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Same match as GetBuff but collects every matching entry, showing the popup once per
    /// qualifying entry in list order.
    /// </summary>
    public override List<Buff> GetBuffList(BuffManager.Type buffType, int conditionValue = 0, bool isLock = false)
    {
        List<Buff> lBuffData = new List<Buff>();
        for (int i = 0; i < m_lBuffList.Count; i++)
        {
            if (m_lBuffList[i].m_pBuffData.m_eType == buffType && m_lBuffList[i].ConditionCheck(conditionValue) && m_lBuffList[i].m_isLock == isLock)
            {
                if (m_lBuffList[i].m_isLock == false && m_lBuffList[i].m_pBuffData.m_isActiveEffectShow)
                {
                    ActiveBuffEffect(m_lBuffList[i].m_pBuffData);
                }
                lBuffData.Add(m_lBuffList[i]);
            }
        }
        return lBuffData;
    }
    /// <summary>
    /// Fills the banner with the localized buff name and the buff's sprite, then scales it up to
    /// 0.6 over 0.2s, holds 1.5s, shrinks over 0.2s and hides it, 1.9 seconds in all.
    /// </summary>
    void ActiveBuffEffect(BuffManager.buffData buffData)
    {
        if (m_pActiveBuffSeq != null && m_pActiveBuffSeq.IsPlaying())
        {
            m_pActiveBuffSeq.Kill();
        }
        m_pActiveBuff.SetActive(true);
        m_pActiveBuff.transform.localScale = Vector3.zero;
        m_pActiveBuff.transform.Find("TextMesh").GetComponent<TextMesh>().text = LanguageManager.GetInst().GetText("BUFF_NAME_" + buffData.m_iId);
        m_pActiveBuff.transform.Find("TextMesh").GetComponent<TextMeshOutLine>().Init();
        m_pActiveBuff.transform.Find("TextMesh").GetComponent<TextMeshOutLine>().SetTextColor(new Color(1f, 0.6f, 0f));
        m_pActiveBuff.transform.Find("TextMesh").GetComponent<TextMeshOutLine>().SetOutLineColor(new Color(0.33f, 0.18f, 0));
        m_pActiveBuff.transform.Find("Img").GetComponent<tk2dSprite>().SetSprite("ingame_buff_item_" + buffData.m_strResName);
        m_pActiveBuffSeq = DOTween.Sequence();
        m_pActiveBuffSeq.Append(m_pActiveBuff.transform.DOScale(0.6f, 0.2f));
        m_pActiveBuffSeq.AppendInterval(1.5f);
        m_pActiveBuffSeq.Append(m_pActiveBuff.transform.DOScale(0f, 0.2f));
        m_pActiveBuffSeq.AppendCallback(() =>
        {
            m_pActiveBuff.SetActive(false);
            m_pActiveBuffSeq.Kill();
        });
        m_pActiveBuffSeq.Play();
    }

    public override void SetHp(float value)
    {
        base.SetHp(value);
        // A fractional Hp between 0 and 1 is saved as 1 so a living character is never stored with
        // 0 Hp.
        if (GetHp() < 1f && GetHp() > 0f)
        {
            m_pCharacterOwn.m_iHp = 1;
        }
        else
        {
            m_pCharacterOwn.m_iHp = (int)GetHp();
        }

        m_pPlayScene.SetHpBar();
        // Same threshold handling as SetRp, using Hp as a whole percentage of max Hp; for example
        // 30 of 120 checks at 25.
        float per = GetHp() / GetMaxHp();
        int checkPer = (int)(per * 100f);

        List<Buff> buffs = GetBuffList(BuffManager.Type.HpLessAddBuff,checkPer);
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].m_isLock = true;
            buffs[i].CountBuff(1f);
            AddBuff(BuffManager.GetInst().GetBuffData((int)buffs[i].m_fValue), 0f);
        }

        buffs = GetBuffList(BuffManager.Type.HpLessAddBuff, checkPer, true);
        for (int i = 0; i < buffs.Count; i++)
        {
            if(GetHp() > buffs[i].m_iConsumeValue)
            {
                buffs[i].m_isLock = false;
            }            
        }
        UpdateBuff();

        // The state check keeps the death sequence from running twice when Hp is set again while
        // already dead.
        if (GetHp() <= 0f && GetUnitState() != UnitState.Dead)
        {
            AnalyticsManager.GetInst().RetentionExploreDead(MapManager.GetInst().GetNowSelectMap().m_iId.ToString(), m_pPlayScene.GetNowStageNum().ToString());
            // Stopping all coroutines ends any running stun or invincibility before the Dead state
            // is applied.
            StopAllCoroutines();
            SetSkeletonAnimationLoop(false);
            CharacterManager.GetInst().SetFaceCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, "sad");
            SetUnitState(UnitState.Dead);            
            SoundManager.Instance.Stop("uw_snd_heartbeat");
            SoundManager.Instance.PlayShot("uw_die");

            // Every monster on the stage is put on standby and input is disabled before the
            // colliders are turned off.
            for (int i = 0; i < m_pPlayScene.GetNowStage().m_pMonsters.Count; i++)
            {
                m_pPlayScene.GetNowStage().m_pMonsters[i].SetMonsterState(Monster.MonsterState.StandBy);
            }

            m_pPlayScene.SetStart(false);
            m_pPlayScene.m_pJoyStick.gameObject.SetActive(false);
            m_pPlayScene.m_pJoyStick.Release();
            GetComponent<CapsuleCollider2D>().enabled = false;
            transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().enabled = false;

            if (m_pNowGetBox != null)
            {
                m_pNowGetBox.CloseBox();
                m_pNowGetBox = null;
            }
            if (m_pNowRescueCharacter != null)
            {
                m_pNowRescueCharacter.RescueOut();
                m_pNowRescueCharacter = null;
            }

            // A zero-speed Move clears the rigidbody's movement velocity so the body stops in
            // place.
            SetNowSpeed(0f);
            Move(GetMoveDir());

            // When map data 4 reports m_isLock, an ad revival is rolled at once; otherwise it is
            // rolled only after 30 seconds of play.
            bool isDayOverFloor = MapManager.GetInst().GetMapData(4).m_isLock;
            if (isDayOverFloor)
            {
                // The constant is a percentage compared with a roll of 1 to 99, and the ad must
                // also be ready.
                if (UnityEngine.Random.Range(1, 100) <= int.Parse(GlobalManager.GetInst().GetConstValue("AD_REVIVAL_RATE")) && AdManager.Instance.IsReady())
                {
                    m_pPlayScene.m_isAdRevival = true;
                }
                else
                {
                    m_pPlayScene.m_isAdRevival = false;
                }
            }
            else
            {
                if (m_pPlayScene.m_fGameTimer >= 30f)
                {
                    if (UnityEngine.Random.Range(1, 100) <= int.Parse(GlobalManager.GetInst().GetConstValue("AD_REVIVAL_RATE")) && AdManager.Instance.IsReady())
                    {
                        m_pPlayScene.m_isAdRevival = true;
                    }
                    else
                    {
                        m_pPlayScene.m_isAdRevival = false;
                    }                   
                }
                else
                {
                    m_pPlayScene.m_isAdRevival = false;
                }
            }
            // Game over waits for the dead animation to finish plus one second.
            m_pPlayScene.GameOver(GetNowSkeleton().Skeleton.Data.FindAnimation("dead").Duration+1.0f);
        }
    }

    /// <summary>
    /// Absorbs, avoids or applies Hp damage: DamageShield ignores it silently, AttackShield blocks
    /// action hits, and otherwise an avoid roll or the damage itself follows.
    /// </summary>
    public void SufferHp(float damage,bool isAction, bool isAvoid)
    {
        if (GetBuff(BuffManager.Type.DamageShield, 0) != null)
        {
            return;
        }
        PlayScene_Controller.ShowUpMessage showUp = new PlayScene_Controller.ShowUpMessage();
        bool isBreak = true;
        // The shield blocks only when isAction is true; it grants two seconds of invincibility and
        // shows the shield text.
        if (isAction && GetBuff(BuffManager.Type.AttackShield, 0) != null)
        {
            showUp.m_str = LanguageManager.GetInst().GetText("BATTLE_SHIELD");
            showUp.m_eType = PlayScene_Controller.ShowUpMessageType.Avoid;
            StartInvincible(2f);
            m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), showUp, new Color(0.0f, 0.835f, 1.0f), new Color(0.035f, 0.122f, 0.678f));
            // Only shields with consume type 3 use up a charge per blocked hit.
            if (GetBuff(BuffManager.Type.AttackShield, 0).m_pBuffData.m_iConsumeType == 3)
            {
                GetBuff(BuffManager.Type.AttackShield, 0).CountBuff(1f);
            }
            isBreak = false;
        }

        if (!isBreak)
        {
            return;
        }

        // The avoid roll is made before isAvoid is checked, so the random draw happens on every
        // unshielded hit.
        if (isAvoidCheck() && isAvoid)
        {
            showUp.m_str = LanguageManager.GetInst().GetText("BATTLE_MISS");
            showUp.m_eType = PlayScene_Controller.ShowUpMessageType.Avoid;
            StartInvincible(2f);
            m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), showUp, new Color(0.0f, 0.835f, 1.0f), new Color(0.035f, 0.122f, 0.678f));
        }
        else
        {
            SetHp(GetHp() - damage);
            // Damage text and stun appear only for action hits; a hit that kills skips the stun,
            // since death handling in SetHp has already run.
            if (GetHp() >= 0f && isAction)
            {
                showUp.m_str = "HP -" + damage;
                showUp.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
                m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), showUp, new Color(0.973f, 0.0f, 0.0f), new Color(0.176f, 0f, 0f));

                if (GetHp() > 0f)
                {
                    StartStun(0.3f);
                }
            }
        }
    }
    /// <summary>
    /// Rp absorbs damage first and any overflow goes to Hp; with Rp 10 and damage 25, SufferHp
    /// takes 15 and SetRp clamps to 0.
    /// </summary>
    public void SufferRp(float damage)
    {
        if (GetBuff(BuffManager.Type.DamageShield, 0) != null)
        {
            return;
        }
        if (GetRp() > 0f)
        {
            if(GetRp() - damage < 0f)
            {
                // Overflow damage is passed as a non-action, non-avoidable hit, so it shows no
                // text and cannot miss.
                SufferHp(damage - GetRp(),false, false);
            }
            SetRp(GetRp() - damage);
        }
        else
        {
            SufferHp(damage, false, false);
        }
    }
    
    /// <summary>
    /// Random.Range with ints excludes its upper bound, so the roll runs 1 to 99; an m_iAvoid of 30
    /// succeeds on 30 of 99 rolls.
    /// </summary>
    public bool isAvoidCheck()
    {
        if(m_iAvoid >= UnityEngine.Random.Range(1, 100))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the revival sound, logs the revival for the current map and stage, then runs the
    /// revival sequence.
    /// </summary>
    public void StartRevival(float hp,float rp)
    {
        SoundManager.Instance.PlayShot("uw_snd_rebirth");
        AnalyticsManager.GetInst().RetentionExploreRevival(MapManager.GetInst().GetNowSelectMap().m_iId.ToString(), m_pPlayScene.GetNowStageNum().ToString());
        StartCoroutine(CharacterRevival(hp, rp));
    }
    /// <summary>
    /// Restores Hp and Rp, re-enables both colliders that death turned off, resets the face and
    /// plays the revival animation before handing control back to the scene.
    /// </summary>
    IEnumerator CharacterRevival(float hp, float rp)
    {
        m_pRivival.gameObject.SetActive(true);
        if (!m_pRivival.isPlaying)
        {
            m_pRivival.Play();
        }

        // Etc state stops UnitUpdate from overriding the revival animation, since its switch has
        // no Etc case.
        SetUnitState(UnitState.Etc);
        SetSkeletonAnimationLoop(false);

        SetHp(hp);
        SetRp(rp);

        GetComponent<CapsuleCollider2D>().enabled = true;
        transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().enabled = true;
        CharacterManager.GetInst().SetFaceCostume(GetNowSkeleton(), m_pCharacterOwn.m_pData, "nomal");
        SetSkeletonAnimation("revival");

        yield return new WaitForSeconds(GetNowSkeleton().Skeleton.Data.FindAnimation("revival").Duration);
        // After the animation, each buff of the named character marked for re-adding is added
        // again unless an active one of the same type already exists.
        if (m_pCharacterOwn.m_iNamedId != 0)
        {
            for (int i = 0; i < CharacterManager.GetInst().GetCitizenNamedData(m_pCharacterOwn.m_iNamedId).m_aBuffIds.Length; i++)
            {
                int buffId = CharacterManager.GetInst().GetCitizenNamedData(m_pCharacterOwn.m_iNamedId).m_aBuffIds[i];
                if (BuffManager.GetInst().GetBuffData(buffId).m_isRevivalReAdd)
                {
                    if (!IsExistBuff(BuffManager.GetInst().GetBuffData(buffId).m_eType))
                    {
                        AddBuff(BuffManager.GetInst().GetBuffData(buffId));
                    }                    
                }
            }
        }
        m_pPlayScene.RevivalStart();   
    }

    public void GetCitizen(CharacterObj character)
    {
        SoundManager.Instance.PlayShot("uw_getitem");
        m_pPlayScene.GetCharacterList().Add(character);
    }
    /// <summary>
    /// Adds the count to any existing total for the item, so an item at 2 with 3 picked up becomes
    /// 5, then refreshes the counter and the explore log.
    /// </summary>
    public void GetItem(int itemId,int count)
    {
        SoundManager.Instance.PlayShot("uw_getitem");
        if (m_pPlayScene.GetItemList().ContainsKey(itemId) == true)
        {
            m_pPlayScene.GetItemList()[itemId] += count;
        }
        else
        {
            m_pPlayScene.GetItemList().Add(itemId, count);
        }
        m_pPlayScene.SetItemCntLabel();
        string expInfo = "+ " + LanguageManager.GetInst().GetText("ITEM_" + itemId);
        m_pPlayScene.UpdateExploreInfo(expInfo, PlayScene_ExploreInfoContent.Type.Item, itemId);
    }
    public void GetRuby(int ruby)
    {
        SoundManager.Instance.PlayShot("uw_getitem");
        m_pPlayScene.GetRuby(ruby);
        string expInfo = "+ " + ruby.ToString();
        m_pPlayScene.UpdateExploreInfo(expInfo, PlayScene_ExploreInfoContent.Type.Ruby, 0);
    }
    public void GetGold(int gold)
    {
        SoundManager.Instance.PlayShot("uw_getitem");
        m_pPlayScene.GetGold(gold);
        string expInfo = "+ " + gold.ToString();
        m_pPlayScene.UpdateExploreInfo(expInfo, PlayScene_ExploreInfoContent.Type.Gold, 0);
    }

    public void SetNowAdBox(AdBoxObj box)
    {
        m_pNowGetAdBox = box;
    }
    public AdBoxObj GetNowAdBox()
    {
        return m_pNowGetAdBox;
    } 
    public void SetNowBox(BoxObj box)
    {
        m_pNowGetBox = box;
    }
    public BoxObj GetNowBox()
    {
        return m_pNowGetBox;
    }
     
    public void SetNowRescueChracter(CharacterObj character)
    {
        m_pNowRescueCharacter = character;
    }
    public CharacterObj GetNowRescueCharacter()
    {
        return m_pNowRescueCharacter;
    }


    /// <summary>
    /// Sets velocity from the input direction at current speed plus a fixed push of 100 in the
    /// tile's direction, scaled by the fixed step; speed 200 moving right on an up tile with step
    /// 0.02 gives (4, 2).
    /// </summary>
    public override void Move(Vector2 dir)
    {
        base.Move(dir);

        Vector2 addDir = Vector2.zero;
       if (m_eTileState == TileState.AddForceDown)
        {
            addDir = Vector2.down;
        }
        else if(m_eTileState == TileState.AddForceUp)
        {
            addDir = Vector2.up;
        }
        else if (m_eTileState == TileState.AddForceRight)
        {
            addDir = Vector2.right;
        }
        else if (m_eTileState == TileState.AddForceLeft)
        {
            addDir = Vector2.left;
        }
        addDir *= 100f;
         GetRigidbody().velocity = (dir * GetNowSpeed() + addDir) * Time.fixedDeltaTime;
        SetMoveDir(dir);
        HeadRotateUpdate();
    }
    /// <summary>
    /// Buffs scale the base speed by their value as a percentage: base 100 with SpeedUp 20 and
    /// SpeedDown 50 gives 100 + 20 - 50 = 70.
    /// </summary>
    public override float GetNowSpeed()
    {
        float upSpeed = 0f;
        float downSpeed = 0f;
       

        if (GetBuff(BuffManager.Type.SpeedUp, 0, false) != null)
        {
            upSpeed += base.GetNowSpeed() * (GetBuff(BuffManager.Type.SpeedUp, 0, false).m_fValue / 100f);
        }
        if (GetBuff(BuffManager.Type.SpeedDown, 0, false) != null)
        {
            downSpeed += base.GetNowSpeed() * (GetBuff(BuffManager.Type.SpeedDown, 0, false).m_fValue / 100f);             
        }
      
        return base.GetNowSpeed() + upSpeed - downSpeed; 
    }

    /// <summary>
    /// Walks the unit to the stage's end position, or its start position when isEnd is false, with
    /// the scene's fixed update paused, then ends the game after half a second.
    /// </summary>
    public void MoveEnd(bool isEnd = true)
    {
        m_pPlayScene.m_isFixedUpdate = false;
        Sequence mySequence = DOTween.Sequence();
        float posX = 0f;
        float posY = 0f;
        if (!isEnd)
        {
            m_pPlayScene.GetNowStage().GetStartPos(out posX, out posY);
        }
        else
        {
            m_pPlayScene.GetNowStage().GetEndPos(out posX, out posY);
        }
        // Z follows y at one tenth, so a goal at y 20 gets z 2.
        Vector3 goalPos = new Vector3(posX, posY, posY * 0.1f);

        // Tween duration is half the distance, moving at 2 units per second, so 10 units takes 5
        // seconds.
        float distance = Vector2.Distance(transform.position, goalPos) / 2f;
        if (transform.position.x < goalPos.x)
        {
            GetNowSkeleton().Skeleton.FlipX = true;
        }
        else
        {
            GetNowSkeleton().Skeleton.FlipX = false;
        }
        // Etc state keeps UnitUpdate from replacing the run animation set directly on the skeleton
        // during the walk.
        SetUnitState(UnitState.Etc);
        GetNowSkeleton().AnimationName = "run";
        mySequence.Append(transform.DOMove(goalPos, distance).SetEase(Ease.Linear)).OnComplete(() => {
            SetNowSpeed(0f);
            SetUnitState(UnitState.Normal);
            m_pPlayScene.m_isFixedUpdate = true;
            m_pPlayScene.GameOver(0.5f);
        });
    }

    public int GetItemMaxCount()
    {
        return m_iItemMaxCnt;
    }

    /// <summary>
    /// Tilts only the head bone, and only when facing left or right, clamping the movement angle to
    /// a tilt between -20 and 10 degrees.
    /// </summary>
    private void HeadRotateUpdate()
    {
        float angle = 0f;
        angle = GetNowAngle();        
        if (GetNowDirection() == Direction.Left || GetNowDirection() == Direction.Right)
        {
            for (int i = 0; i < GetNowSkeleton().gameObject.GetComponent<SkeletonUtility>().utilityBones.Count; i++)
            {
                if (GetNowSkeleton().gameObject.GetComponent<SkeletonUtility>().utilityBones[i].boneName.Equals("head"))
                {
                    // Facing left the angle is measured from 180: 170 gives -10, 185 gives 5, 190
                    // or more gives 10 and 160 or less gives -20.
                    if (GetNowDirection() == Direction.Left)
                    {
                        if (angle >= 180f)
                        {
                            if (angle >= 190f)
                            {
                                angle = 10f;
                            }
                            else
                            {
                                angle -= 180f;
                            }
                        }
                        else if (angle <= 160)
                        {
                            angle = -20f;
                        }
                        else
                        {
                            angle -= 180f;
                        }
                    }
                    else
                    {
                        // Facing right the angle is mirrored around 0: 10 gives -10, 355 gives 5,
                        // 180 to 350 gives 10 and 20 to 180 gives -20.
                        if (angle >= 180f)
                        {
                            if (angle <= 350f)
                            {
                                angle = 10f;
                            }
                            else
                            {
                                angle = 360f - angle;
                            }
                        }
                        else if (angle >= 20f)
                        {
                            angle = -20f;
                        }
                        else
                        {
                            angle = 0 - angle;
                        }
                    }
                    GetNowSkeleton().gameObject.GetComponent<SkeletonUtility>().utilityBones[i].transform.localRotation = Quaternion.Euler(0, 0, angle);
                }
            }
        }
       
    }

    public void SetMoveLock(bool isLock)
    {
        m_isMoveLock = isLock;
    }
    public bool IsMoveLock()
    {
        return m_isMoveLock;
    }

    /// <summary>
    /// Shows the pack's localized name above the unit, then adds each buff id in the pack through
    /// AddBuff with no changeValue, so each merges or stacks by the usual rules.
    /// </summary>
    public void GetBuffPack(int buffPackId)
    {
        PlayScene_Controller.ShowUpMessage showUp = new PlayScene_Controller.ShowUpMessage();
        showUp.m_str = LanguageManager.GetInst().GetText("BUFF_PACK_" + buffPackId);
        showUp.m_eType = PlayScene_Controller.ShowUpMessageType.Buff;
        m_pPlayScene.ShowUpStringEffect(transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), showUp, new Color(0.075f, 0.957f, 0.0f), new Color(0.137f, 0.251f, 0.059f));

        BuffManager.BuffSetData buffPack = BuffManager.GetInst().GetBuffPackData(buffPackId);
        for(int i=0;i< buffPack.m_aBuffIds.Length; i++)
        {
            BuffManager.buffData buff = BuffManager.GetInst().GetBuffData(buffPack.m_aBuffIds[i]);
            AddBuff(buff);
        }
    }

}
