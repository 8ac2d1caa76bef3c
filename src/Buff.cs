/*
 * Applies one effect to the unit in m_pUnitBase, dispatching to Character or Monster code by
 * component, Character first. UpdateBuff applies the effect on its first call; a Condition-type
 * buff ends at once, and consume type 2 then counts elapsed seconds toward m_iConsumeValue,
 * running a once-per-second effect such as Poison. CountBuff advances the same counter by amounts
 * the caller passes and refreshes the buff's UI row. Reaching the limit calls EndBuff, which sets
 * m_isEnd and reverts lasting changes such as scale and shields.
 */
using UnityEngine;

public class Buff {
    public GameObject m_pBuffUiObj;
    public BuffManager.buffData m_pBuffData;
    /// <summary>
    /// Limit for m_fNowConsumeValue: seconds for consume type 2, or counted units for CountBuff; 0
    /// turns both counting paths off.
    /// </summary>
    public int m_iConsumeValue;
    public float m_fNowConsumeValue;
    public float m_fValue;
    public bool m_isActive;
    public bool m_isEnd;
    public bool m_isLock;
    public UnitBase m_pUnitBase;
    /// <summary>
    /// Seconds since the last per-second tick in UpdateBuff.
    /// </summary>
    private float m_fBuffTimer;

    public bool ConditionCheck(int value) {
        bool result = false;
        // -1 means no condition. For HpLessAddBuff and RpLessAddBuff the check passes when value
        // is at or below the condition, so 30 passes 25 and 30 but not 31; any other type with a
        // condition fails.
        if (m_pBuffData.m_iConditionValue == -1) result = true;
        else {
            switch (m_pBuffData.m_eType) {
                case BuffManager.Type.HpLessAddBuff:
                    if (m_pBuffData.m_iConditionValue >= value) result = true;
                    break;
                case BuffManager.Type.RpLessAddBuff:
                    if (m_pBuffData.m_iConditionValue >= value) result = true;
                    break;
            }
        }
        
        return result;
    }
    
    public void UpdateBuff(float deldu) {

        if (!m_isActive) {
            // m_isActive false means the effect has not been applied yet, so the counters restart
            // before ActiveBuff applies it once.
            m_fBuffTimer = 0f;
            m_fNowConsumeValue = 0f;
            ActiveBuff();
            // Condition-type buffs are instant: applied and ended in the same call.
            if (m_pBuffData.m_iConsumeType == BuffManager.ConsumeType.Condition) EndBuff();
        }
        if (m_pBuffData.m_iConsumeType == 2) {
            
            if (m_iConsumeValue != 0) {
                // The end test runs before this call's time is added and EndBuff does not return,
                // so the buff ends on the first update after the limit is reached, and that update
                // still runs a tick check and adds time. With a limit of 3 and 0.02 s steps,
                // Poison ticks near 1, 2 and 3 seconds.
                if (m_fNowConsumeValue >= m_iConsumeValue) {
                    EndBuff();
                }
                if (m_fBuffTimer >= 1f) {
                    m_fBuffTimer = 0f;
                    if (m_pUnitBase.GetComponent<Character>() != null) {
                        SecondUpdateCharacterBuff();
                    }
                    else if (m_pUnitBase.GetComponent<Monster>() != null) {
                        SecondUpdateMonsterBuff();
                    }
                }
                m_fNowConsumeValue += deldu;
                m_fBuffTimer += deldu;
            }
        }
    }

    public void CountBuff(float value) {
        // Adds the passed amount to the counter, refreshes the unit's visuals, ends the buff at
        // the limit, then updates the UI row, which m_pBuffUiObj must carry as a
        // PlayScene_BuffListContent.
        if (m_iConsumeValue != 0) {
            m_fNowConsumeValue += value;
            if (m_pUnitBase.GetComponent<Character>() != null) {
                CountUpdateCharacterBuff();
            }
            else if (m_pUnitBase.GetComponent<Monster>() != null) {
                CountUpdateMonsterBuff();
            }
            if (m_fNowConsumeValue >= m_iConsumeValue) {
                EndBuff();
            }
            m_pBuffUiObj.GetComponent<PlayScene_BuffListContent>().ValueUpdate();
            m_pBuffUiObj.GetComponent<PlayScene_BuffListContent>().SliderUpdate();
        }
    }

    private void CountUpdateCharacterBuff() {
        Character character = m_pUnitBase.GetComponent<Character>();
        BuffManager.Type type = m_pBuffData.m_eType;
        switch (type) {
            case BuffManager.Type.AttackShield:
                if (m_iConsumeValue != 0) {
                    // The shield sprite shows remaining uses: a limit of 3 with 1 used leaves 2
                    // and shows df2; with none left nothing changes here, since CountBuff then
                    // ends the buff and hides the shield. A limit of 0 always shows df3.
                    int attackNum = m_iConsumeValue - (int)m_fNowConsumeValue;
                    if (attackNum >= 3) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df3");
                    }
                    else if (attackNum >= 2) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df2");
                    }
                    else if (attackNum >= 1) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df1");
                    }
                }
                else {
                    character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df3");
                }
                break;
        }
        
    }

    private void CountUpdateMonsterBuff() {
        Monster monster = m_pUnitBase.GetComponent<Monster>();
        BuffManager.Type type = m_pBuffData.m_eType;
        switch (type) {

        }
    }

    private void ActiveBuff() {
        m_isActive = true;
        if (m_pUnitBase.GetComponent<Character>() != null) {
            ActiveCharacterBuff();
        }
        else if (m_pUnitBase.GetComponent<Monster>() != null) {
            ActiveMonsterBuff();
        }
        
    }

    private void ActiveCharacterBuff() {
        m_isActive = true;
        Character character = m_pUnitBase.GetComponent<Character>();
        StageManager.StageData stageData = StageManager.GetInst().GetStageById(character.m_pPlayScene.GetNowStage().m_iId);
        switch (m_pBuffData.m_eType) {
            case BuffManager.Type.HpPlus:
                {
                    // Gain is the stage's damage rate (m_fSufferDamage per m_fSufferDamageTime)
                    // times m_fValue, raised by HpPlusUp as a percent and capped at max HP: damage
                    // 2 per 0.5 s and a value of 3 give 12, and HpPlusUp 50 makes it 18.
                    float boostValue = stageData.m_fSufferDamage * (1f / stageData.m_fSufferDamageTime) * m_fValue;
                    Buff buff = character.GetBuff(BuffManager.Type.HpPlusUp);
                    if (buff != null) {
                        boostValue = boostValue + boostValue * (buff.m_fValue / 100f);
                    }
                    if (character.GetHp() + boostValue >= character.GetMaxHp()) {
                        character.SetHp(character.GetMaxHp());
                    }
                    else {
                        character.SetHp(character.GetHp() + boostValue);
                    }
                }
                break;

            case BuffManager.Type.RpPlus:
                {
                    // Same rate formula as HpPlus, boosted by RpPlusUp and capped at max RP.
                    float boostValue = stageData.m_fSufferDamage * (1f / stageData.m_fSufferDamageTime) * m_fValue;
                    Buff buff = character.GetBuff(BuffManager.Type.RpPlusUp);
                    if (buff != null) {
                        boostValue = boostValue + boostValue * (buff.m_fValue / 100f);
                    }
                    if (character.GetRp() + boostValue >= character.GetMaxRp()) {
                        character.SetRp(character.GetMaxRp());
                    }
                    else {
                        character.SetRp(character.GetRp() + boostValue);
                    }
                }
                break;

            case BuffManager.Type.HpMinus:
                // Flat loss, floored at 0.
                if (character.GetHp() - m_fValue <= 0f) {
                    character.SetHp(0f);
                }
                else {
                    character.SetHp(character.GetHp() - m_fValue);
                }
                break;

            case BuffManager.Type.RpMinus:
                if (character.GetRp() - m_fValue <= 0f) {
                    character.SetRp(0f);
                }
                else {
                    character.SetRp(character.GetRp() - m_fValue);
                }
                break;

            case BuffManager.Type.Stun:
                character.StartStun(m_fValue);
                break;

            case BuffManager.Type.Small:
                // m_fValue is a percent of full size: 50 gives scale 0.5 and sets the target
                // collider offset to 0.04 instead of 0.08; EndCharacterBuff restores 1 and 0.08.
                float value = m_fValue / 100f;
                character.transform.localScale = new Vector3(value, value, 1f);
                character.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset = new Vector2(0f, 0.08f * value);
                break;

            case BuffManager.Type.AttackShield:
                // Shows the shield with the sprite for its remaining uses, by the same rule as
                // CountUpdateCharacterBuff.
                character.m_pShieldObj.SetActive(true);
                if (m_iConsumeValue != 0) {
                    int attackNum = m_iConsumeValue - (int)m_fNowConsumeValue;
                    if (attackNum >= 3) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df3");
                    }
                    else if (attackNum >= 2) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df2");
                    }
                    else if (attackNum >= 1) {
                        character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df1");
                    }
                }
                else {
                    character.m_pShieldObj.GetComponent<tk2dSprite>().SetSprite("ingame_buff_df3");
                }
                break;

            case BuffManager.Type.DamageShield:
                // Sets the shield flag and returns the unit to the Normal state; EndCharacterBuff
                // clears the flag the same way.
                character.m_isDamageShield = true;
                character.SetUnitState(UnitBase.UnitState.Normal);
                break;
        }
    }

    private void ActiveMonsterBuff() {

    }

    private void SecondUpdateCharacterBuff() {
        Character character = m_pUnitBase.GetComponent<Character>();
        BuffManager.Type type = m_pBuffData.m_eType;
        switch (type) {
            case BuffManager.Type.Poison:
                // Each tick takes m_fValue HP and floats an "HP -value" label 1.2 units above the
                // character.
                character.SufferHp(m_fValue, false, false);
                PlayScene_Controller.ShowUpMessage message = new PlayScene_Controller.ShowUpMessage();
                message.m_str = "HP -" + m_fValue;
                message.m_eType = PlayScene_Controller.ShowUpMessageType.Normal;
                character.m_pPlayScene.ShowUpStringEffect(character.transform, new Vector2(0f, 1.2f), new Vector3(0.5f, 0.5f, 1f), message, new Color(0.973f, 0f, 0.0f), new Color(0.176f, 0f, 0f));
                break;
        }
    }

    private void SecondUpdateMonsterBuff() {
        Monster monster = m_pUnitBase.GetComponent<Monster>();
        BuffManager.Type type = m_pBuffData.m_eType;
        switch (type) {
            case BuffManager.Type.Poison:
                // Monsters take the value truncated to an int, so 2.7 deals 2.
                monster.SufferHp((int)m_fValue, false);
                break;
        }
    }

    public void EndBuff() {
        m_isEnd = true;
        if (m_pUnitBase.GetComponent<Character>() != null) {
            EndCharacterBuff();
        }
        else if (m_pUnitBase.GetComponent<Monster>() != null) {
            EndMonsterBuff();
        }
    }

    private void EndCharacterBuff() {
        Character character = m_pUnitBase.GetComponent<Character>();
        switch (m_pBuffData.m_eType) {
            case BuffManager.Type.Small:
                character.transform.localScale = new Vector3(1f, 1f, 1f);
                character.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset = new Vector2(0f, 0.08f);
                break;

            case BuffManager.Type.AttackShield:
                character.m_pShieldObj.SetActive(false);
                break;

            case BuffManager.Type.DamageShield:
                character.m_isDamageShield = false;
                character.SetUnitState(UnitBase.UnitState.Normal);
                break;

            case BuffManager.Type.PollutionStimulant:
                // Clearing m_fValue before refreshing the pollution label leaves this buff
                // contributing zero to anything that reads it afterwards.
                m_fValue = 0f;
                character.m_pPlayScene.SetPollutionLabel();
                break;
        }
    }

    private void EndMonsterBuff() {

    }
}
