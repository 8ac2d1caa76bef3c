/*
 * Drives one fired projectile. Init must run after spawning: it loads the missile's data, adds the
 * player's buffs when the shooter is a Character, and sets tints and heading. FixedUpdate then
 * moves it each physics step, steering toward the target for move type 3. Hits arrive through
 * OnTriggerEnter2D and go to CharacterDamage, MonsterDamage or Explosion. Removal is deferred:
 * MissileDestory only sets m_isDestory and disables the collider, and the next FixedUpdate takes
 * the missile out of the stage's m_pMissileObjs list and destroys it.
 */
using UnityEngine;
public class MissileObj : MonoBehaviour {
    private int m_iDamage;
    private UnitBase m_pShotUnit;
    private int m_iMoveType;
    private int m_iBuffId;
    private float m_fExplosionRange;
    private float m_fKnockbackPower;
    private float m_fMissileTimer;
    private float m_fMissileSpeed;
    private Vector2 m_vDir;
    private Vector3 m_vMissilePos;
    /// <summary>
    /// Start position, used to measure distance travelled; Init sets it only when the attack range
    /// is nonzero.
    /// </summary>
    private Vector2 m_vOldPos;
    private Vector2 m_vNowPos;
    private Rigidbody2D m_pMissileRigidbody;
    private MissileManager.MissileData m_pMissileData;
    private PlayScene_Controller m_pPlayScene;
    private GameObject m_pTarget;
    /// <summary>
    /// Set only by MissileDestory and acted on at the start of the next FixedUpdate.
    /// </summary>
    private bool m_isDestory;
    void Start() {
        m_pMissileRigidbody = GetComponent<Rigidbody2D>();
    }
    void FixedUpdate() {
        // The deferred removal happens here, so the stage list never holds a destroyed missile
        // past one step.
        if (m_isDestory) {
            m_pPlayScene.GetNowStage().m_pMissileObjs.Remove(this);
            Destroy(this.gameObject);
            return;
        }
        if (m_pPlayScene.GetUpdate()) {
            // Steering begins only after the missile has flown 0.25 s of unpaused steps.
            if (m_iMoveType == 3 && m_fMissileTimer > 0.25f) {
                // Aims at the target's position shifted by the offset of its "TargetCollider"
                // child capsule, not at the pivot.
                Vector2 _vTargetPos = (Vector2)m_pTarget.transform.position+m_pTarget.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
                Vector2 _vDir = (_vTargetPos - (Vector2)transform.position).normalized;
                // Turns by a share of the angle to the target, clamp01(0.05 / distance): a 40° gap
                // at distance 0.5 gives a 4° turn, and within 0.05 units it turns the whole angle.
                m_vDir = Quaternion.Euler(0, 0, Mathf.Clamp01(0.05f / Vector2.Distance(_vTargetPos, transform.position)) * Vector2.SignedAngle(m_vDir, _vDir)) * m_vDir;
                MissileDirUpdate(m_vDir);
                // Once the target is dead, move type becomes 1, so steering stops and the missile
                // flies straight on.
                if (m_pTarget.GetComponent<Monster>() != null && m_pTarget.GetComponent<Monster>().GetUnitState() == UnitBase.UnitState.Dead) m_iMoveType = 1;
                if (m_pTarget.GetComponent<Character>() != null && m_pTarget.GetComponent<Character>().GetUnitState() == UnitBase.UnitState.Dead) m_iMoveType = 1;
            }
            // Velocity is scaled by the step length: speed 100 with a 0.02 s step and a
            // unit-length direction gives 2 units per second.
            m_pMissileRigidbody.velocity = m_vDir * m_fMissileSpeed * Time.fixedDeltaTime;
            m_vMissilePos.x = transform.position.x;
            m_vMissilePos.y = transform.position.y;
            // Depth follows height with a -10 offset; at y = 5 this gives z = -9.5, where ObjBase
            // would give 0.5.
            m_vMissilePos.z = transform.position.y * 0.1f - 10.0f;
            transform.position = m_vMissilePos;
            m_vNowPos = transform.position;
            m_fMissileTimer += Time.fixedDeltaTime;
            // A missile that has gone its full attack range explodes and is always removed,
            // whatever its move type.
            if (m_pMissileData.m_fAttackRange != 0 && m_pMissileData.m_fAttackRange <= Vector2.Distance(m_vOldPos, m_vNowPos)) Explosion(true);
            // A jump of 10 or more units from m_vOldPos retires the missile with no explosion.
            if (Vector2.Distance(m_vOldPos, m_vNowPos) >= 10) MissileDestory();     //오류 방지용
        }
        else m_pMissileRigidbody.velocity = new Vector2(0, 0);
    }
    /// <summary>
    /// The order matters: the base values from the missile data are read first so that buffs add to
    /// them, and the tints come after the buffs so they show the final move type, buff id and
    /// explosion range.
    /// </summary>
    public void Init(int missileId, GameObject target, Vector2 dir, int damage, UnitBase shotUnit, PlayScene_Controller playScene) {
        SoundManager.Instance.PlayShot("fire");
        m_pPlayScene = playScene;
        m_isDestory = false;
        m_pMissileData = MissileManager.GetInst().GetMissileData(missileId);
        GetComponent<CapsuleCollider2D>().enabled = true;
        m_pShotUnit = shotUnit;
        if (m_pMissileData.m_fAttackRange != 0) m_vOldPos = transform.position;   //사정거리 미사일일 경우 처음위치 저장
        m_iDamage = damage;
        m_iMoveType = m_pMissileData.m_iMoveType;
        m_iBuffId = m_pMissileData.m_iBuffId;
        m_fExplosionRange = m_pMissileData.m_fExplosionRange;
        m_fKnockbackPower = m_pMissileData.m_fKnockbackPower;
        m_fMissileSpeed = m_pMissileData.m_fSpeed;
        m_pTarget = target;
        m_fMissileTimer = 0;
        // Buffs are read from the scene's player character, not from shotUnit. AttackUp,
        // Knockback, ExplosionRange and AttackSpeed add up every matching entry, so AttackUp buffs
        // of 3 and 5 turn damage 10 into 18. MissileMoveType and MissileBuffType replace the value
        // with the one GetBuff returns.
        if (m_pShotUnit.GetComponent<Character>() != null) {
            if (playScene.m_pChar.GetBuff(BuffManager.Type.AttackUp, 0) != null) {
                for (int i = 0; i < playScene.m_pChar.m_lBuffList.Count; i++) {
                    if (playScene.m_pChar.m_lBuffList[i].m_pBuffData.m_eType == BuffManager.Type.AttackUp) {
                        m_iDamage += (int)playScene.m_pChar.m_lBuffList[i].m_fValue;
                    }
                }
            }
            if (playScene.m_pChar.GetBuff(BuffManager.Type.MissileMoveType, 0) != null)
                m_iMoveType = (int)playScene.m_pChar.GetBuff(BuffManager.Type.MissileMoveType, 0).m_fValue;
            if (playScene.m_pChar.GetBuff(BuffManager.Type.MissileBuffType, 0) != null)
                m_iBuffId = (int)playScene.m_pChar.GetBuff(BuffManager.Type.MissileBuffType, 0).m_fValue;
            if (playScene.m_pChar.GetBuff(BuffManager.Type.Knockback, 0) != null) {
                for (int i = 0; i < playScene.m_pChar.m_lBuffList.Count; i++) {
                    if (playScene.m_pChar.m_lBuffList[i].m_pBuffData.m_eType == BuffManager.Type.Knockback) {
                        m_fKnockbackPower += playScene.m_pChar.m_lBuffList[i].m_fValue;
                    }
                }
            }
            if (playScene.m_pChar.GetBuff(BuffManager.Type.ExplosionRange, 0) != null) {
                for (int i = 0; i < playScene.m_pChar.m_lBuffList.Count; i++) {
                    if (playScene.m_pChar.m_lBuffList[i].m_pBuffData.m_eType == BuffManager.Type.ExplosionRange) {
                        m_fExplosionRange += playScene.m_pChar.m_lBuffList[i].m_fValue;
                    }
                }
            }
            if (m_pPlayScene.m_pChar.GetBuff(BuffManager.Type.AttackSpeed, 0) != null) {
                for (int i = 0; i < playScene.m_pChar.m_lBuffList.Count; i++) {
                    if (playScene.m_pChar.m_lBuffList[i].m_pBuffData.m_eType == BuffManager.Type.AttackSpeed) {
                        m_fMissileSpeed += playScene.m_pChar.m_lBuffList[i].m_fValue;
                    }
                }
            }
        }
        // The "IsBomb" child shows whenever the final explosion range is nonzero, including a
        // range given only by a buff.
        if (m_fExplosionRange != 0) transform.Find("IsBomb").gameObject.SetActive(true);
        else transform.Find("IsBomb").gameObject.SetActive(false);
        // Tints by move type: 2 and 3 each have their own color, and every other value shares the
        // third.
        if (m_iMoveType == 2) GetComponent<SpriteRenderer>().color = new Color(0.83f, 0.83f, 0.83f);
        else if (m_iMoveType == 3) GetComponent<SpriteRenderer>().color = new Color(0.91f, 0.67f, 0.63f);
        else GetComponent<SpriteRenderer>().color = new Color(0.59f, 0.8f, 0.83f);
        // A buff id of 0 and any type other than SpeedDown or Poison get the same "DebuffType"
        // tint.
        if (m_iBuffId != 0) {
            if (BuffManager.GetInst().GetBuffData(m_iBuffId).m_eType == BuffManager.Type.SpeedDown) transform.Find("DebuffType").GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.19f, 0.18f);
            else if (BuffManager.GetInst().GetBuffData(m_iBuffId).m_eType == BuffManager.Type.Poison) transform.Find("DebuffType").GetComponent<SpriteRenderer>().color = new Color(0.37f, 0.14f, 0.38f);
            else transform.Find("DebuffType").GetComponent<SpriteRenderer>().color = new Color(0.08f, 0.23f, 0.39f);
        }
        else transform.Find("DebuffType").GetComponent<SpriteRenderer>().color = new Color(0.08f, 0.23f, 0.39f);
        m_vDir = dir;
        MissileDirUpdate(m_vDir);
    }
    void MissileDirUpdate(Vector2 dir) {
        // Heading is the signed angle from Vector2.left, so a leftward direction gives 0° and an
        // upward one -90°.
        transform.rotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.left, dir));
    }
    /// <summary>
    /// A missile hits only the side opposite its shooter. Explosive missiles skip direct damage
    /// here because Explosion damages the area, and that includes the unit that was hit.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Character_Target")) {
            if (m_pShotUnit.GetComponent<Monster>() != null) {
                if (m_fExplosionRange == 0) {
                    CharacterDamage();
                }
                Explosion(false);
            }
        }
        else if (col.CompareTag("Monster_Target")) {
            if (m_pShotUnit.GetComponent<Character>() != null) {
                // The target-tagged collider is a child, so the Monster component sits on its
                // parent.
                Monster monsterScr = col.transform.parent.GetComponent<Monster>();
                if (monsterScr.GetUnitState() != UnitBase.UnitState.Dead) {
                    if (m_fExplosionRange == 0) {
                        MonsterDamage(monsterScr, m_vDir.normalized);
                    }
                    Explosion(false);
                }
            }
        }
    }
    public void CharacterDamage() {
        // Only Normal or Dig states take damage, and nothing happens before the run has started or
        // while invincible.
        if (m_pPlayScene.m_pChar.GetUnitState() == UnitBase.UnitState.Normal || m_pPlayScene.m_pChar.GetUnitState() == UnitBase.UnitState.Dig) {
            if (!m_pPlayScene.m_pChar.m_pPlayScene.IsStart() || m_pPlayScene.m_pChar.m_isInvincible) { }
            else{
                m_pPlayScene.m_pChar.SufferHp(m_iDamage, true, true);
                if (m_iBuffId != 0) {
                    BuffManager.buffData _data = BuffManager.GetInst().GetBuffData(m_iBuffId);
                    // Poison strength is a percentage of this missile's damage: a value of 20 with
                    // damage 50 gives 10.
                    if(_data.m_eType == BuffManager.Type.Poison) m_pPlayScene.m_pChar.AddBuff(_data, (_data.m_fValue / 100) * m_iDamage);
                    else m_pPlayScene.m_pChar.AddBuff(_data, _data.m_fValue);
                }
            }
        }
    }
    /// <summary>
    /// Knockback and the buff are applied before HP is taken.
    /// </summary>
    public void MonsterDamage(Monster monster, Vector2 knockbackDir) {
        if (monster.GetUnitState() == UnitBase.UnitState.Dead) { }
        else {
            monster.StartKnockback(knockbackDir, m_fKnockbackPower);
            if (m_iBuffId != 0) {
                BuffManager.buffData _data = BuffManager.GetInst().GetBuffData(m_iBuffId);
                if (_data.m_eType == BuffManager.Type.Poison) monster.AddBuff(_data, (_data.m_fValue / 100) * m_iDamage);
                else monster.AddBuff(_data, _data.m_fValue);
            }
            monster.SufferHp(m_iDamage, false);
        }
    }

    /// <summary>
    /// isUnconditionalEnd true always removes the missile. When it is false, move type 2 survives
    /// the hit and keeps flying.
    /// </summary>
    void Explosion(bool isUnconditionalEnd) {
        SoundManager.Instance.PlayShot("p1");
        GameObject ExplosionObj = Instantiate(ResourcesManager.GetInst().GetExplosionResources(m_pMissileData.m_iExplosionId.ToString())) as GameObject;
        global::ExplosionObj _obj = ExplosionObj.GetComponent<global::ExplosionObj>();
        _obj.transform.localScale = new Vector3(1, 1, 1);
        // An explosion range of 4 scales the effect to 4. Non-explosive missiles use a fixed 0.3.
        if (m_fExplosionRange != 0) _obj.transform.localScale *= m_fExplosionRange;
        else _obj.transform.localScale *= 0.3f;
        _obj.transform.position = transform.position;
        _obj.Init();

        // Area damage needs a nonzero range and a started run; the visual effect spawns either
        // way.
        if (m_fExplosionRange != 0 && m_pPlayScene.IsStart()) {
            // The radius is half the range, so the area matches the effect's scale: a range of 4
            // checks a radius of 2.
            Collider2D[] col = Physics2D.OverlapCircleAll(transform.position, m_fExplosionRange * 0.5f);

            for (int i = 0; i < col.Length; i++) {
                // Any shooter that is not a Character damages the scene's player character for
                // each Character_Target collider in the area.
                if (m_pShotUnit.GetComponent<Character>() != null) {
                    if (col[i].CompareTag("Monster_Target")) {
                        Monster monsterObjScr = col[i].transform.parent.GetComponent<Monster>();
                        MonsterDamage(monsterObjScr, ((Vector2)monsterObjScr.transform.position - (Vector2)transform.position).normalized);
					}
				}
                else if (col[i].CompareTag("Character_Target")) {
                    CharacterDamage();
				}
			}
		}
        if (isUnconditionalEnd) MissileDestory();
        else if (m_iMoveType != 2) MissileDestory();
    }
    /// <summary>
    /// Repeated calls do nothing, and disabling the collider stops further trigger hits before
    /// removal.
    /// </summary>
    public void MissileDestory() {
        if (!m_isDestory) {
            m_isDestory = true;
            GetComponent<CapsuleCollider2D>().enabled = false;
        }
    }
}
