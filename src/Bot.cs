/*
 * Companion that follows the character and shoots at monsters. Each FixedUpdate it steers toward
 * the character, picks run or idle and a facing, and once the play scene has started advances an
 * attack timer shortened by AttackDelay buffs. When the timer is ready, DetectionRangeCheck picks
 * the nearest monster in range with no Untagged collider in the way, and MissileFire spawns a
 * number of missiles set by the MissilePlusCnt buff. Init must run before the first FixedUpdate,
 * with m_pAttackRange already assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bot : MonoBehaviour {

	private ItemManager.ItemBotData m_pBotData;
    public Spine.Unity.SkeletonAnimation m_pSkeletonAnim;
    private Character m_pChar;
    private Vector3 m_vPetPos;
    private Rigidbody2D m_pRigidbody;
    private GameObject m_pTarget;
    private float m_fAttackTimer;
    [HideInInspector] public SpriteRenderer m_pAttackRange;
    private tk2dUIProgressBar m_pAttackProgress;

	public void Init(Character character, ItemManager.ItemBotData botData) {
        m_pChar = character;
		m_pBotData = botData;
        // Starting the timer at the full delay lets the first shot go out as soon as a target is
        // in range after the scene starts.
        m_fAttackTimer = m_pBotData.m_fAttackDelay;
        // The sprite is scaled by the detection value, while DetectionRangeCheck searches a circle
        // of radius m_fDetectRagne * 0.5, so a value of 4 gives a radius of 2.
        m_pAttackRange.transform.localScale *= m_pBotData.m_fDetectRagne;
        // m_pAttackProgress is still null here, so this call does nothing; the bar created below
        // is first filled by FixedUpdate.
        AttackProgressUpdate();
        m_pAttackRange.gameObject.SetActive(false);

        GameObject pBar = Instantiate(ResourcesManager.GetInst().GetBotResources("ProgressBar"), transform) as GameObject;
        pBar.transform.localPosition = new Vector3(0.3f, 0.3f, -1f);
        pBar.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        m_pAttackProgress = pBar.GetComponent<tk2dUIProgressBar>();
    }
    

    void Start () {
        m_pRigidbody = GetComponent<Rigidbody2D>();
    }

    public void AttackProgressUpdate() {
        if (m_pAttackProgress != null) {
            // Fill is the timer over the buffed delay, with the delay held within 0.1 to 10
            // seconds: delay 1, a 0.4 buff and 0.3 elapsed give 0.3 / 0.6 = 0.5. Only the one buff
            // GetBuff returns is subtracted.
            float attackTime = m_pBotData.m_fAttackDelay;
            if (m_pChar.GetBuff(BuffManager.Type.AttackDelay) != null)
            {
                attackTime -= m_pChar.GetBuff(BuffManager.Type.AttackDelay).m_fValue;
            }
            m_pAttackProgress.Value = Mathf.Clamp01(m_fAttackTimer / Mathf.Clamp(attackTime, 0.1f, 10f));
        }
    }

    /// <summary>
    /// Returns true when anything tagged Untagged lies on the segment from the bot to targetPos;
    /// the ray's zero direction is not used, only its origin.
    /// </summary>
    private bool WallCheck(Vector2 targetPos) {
        Ray2D ray = new Ray2D(transform.position, Vector2.zero);
        Vector2 botPos = transform.position;
        RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, targetPos - botPos, Vector2.Distance(targetPos, botPos));
        bool isWall = false;
        for (int i = 0; i < hits.Length; i++) {
            if (hits[i].collider.CompareTag("Untagged")) {
                isWall = true;
                break;
            }
        }
        return isWall;
    }

    private bool DetectionRangeCheck() {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, m_pBotData.m_fDetectRagne * 0.5f);
        m_pTarget = null;
        float nowTargetDis = 0;
        int monsterCount = 0;
        for (int i = 0; i < colliders.Length; i++) {
            if (colliders[i].CompareTag("Monster")) {
                monsterCount++;
                if (!WallCheck(colliders[i].transform.position)) {
                    // Distance is measured to the monster's TargetCollider centre, while the wall
                    // test above used its transform position.
                    Vector2 targetPos = (Vector2)colliders[i].transform.position + colliders[i].transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
                    // A distance of 0 means no candidate yet, so the first visible monster seeds
                    // the comparison; the >= test then keeps the closest, and a later monster at
                    // equal distance replaces an earlier one.
                    if (nowTargetDis == 0) nowTargetDis = Vector2.Distance(targetPos, transform.position);
                    if (nowTargetDis >= Vector2.Distance(targetPos, transform.position)) {
                        nowTargetDis = Vector2.Distance(targetPos, transform.position);
                        m_pTarget = colliders[i].gameObject;
                    }
                }
            }
        }
        if (m_pTarget != null) return true;
        return false;
    }

	private void MissileFire(GameObject target)
	{
		List<MissileObj> lTempMissile = new List<MissileObj>();
        Vector2 targetPos = (Vector2)m_pTarget.transform.position + m_pTarget.transform.Find("TargetCollider").GetComponent<CapsuleCollider2D>().offset;
        Vector2 dir = (targetPos - (Vector2)transform.position).normalized;
        // Without the buff one missile fires; the buff value is truncated to an int, so a value
        // below 1 fires none.
        int missilePlusCnt = 1;
        if (m_pChar.GetBuff(BuffManager.Type.MissilePlusCnt) != null)
        {
            missilePlusCnt = (int)m_pChar.GetBuff(BuffManager.Type.MissilePlusCnt).m_fValue;
        }

        for (int i = 0; i < missilePlusCnt; i++) {
            MissileManager.MissileData missileData = MissileManager.GetInst().GetMissileData(m_pBotData.m_iMissileId);
            GameObject obj = Instantiate(ResourcesManager.GetInst().GetMissileResources(missileData.m_strResName)) as GameObject;
            MissileObj script_Missile = obj.GetComponent<MissileObj>();
            m_pChar.m_pPlayScene.GetNowStage().m_pMissileObjs.Add(script_Missile);
            script_Missile.transform.parent = m_pChar.m_pPlayScene.GetNowStage().m_pMap.transform;
            script_Missile.transform.position = transform.position;
            script_Missile.gameObject.layer = transform.gameObject.layer;
            lTempMissile.Add(script_Missile);
        }
        
        // Two missiles start 0.1 units to either side of the aim line and fly parallel; three fan
        // out at -10, 0 and 10 degrees and four at -15, -5, 5 and 15; any other count all start at
        // the bot on the same heading.
        if (lTempMissile.Count == 1) {
            lTempMissile[0].Init(m_pBotData.m_iMissileId, target, dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
        }
        else if (lTempMissile.Count == 2) {
            lTempMissile[0].transform.position = lTempMissile[0].transform.position + Quaternion.Euler(0, 0, -90) * dir * 0.1f;
            lTempMissile[0].Init(m_pBotData.m_iMissileId, target, dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[1].transform.position = lTempMissile[1].transform.position + Quaternion.Euler(0, 0, 90) * dir * 0.1f;
            lTempMissile[1].Init(m_pBotData.m_iMissileId, target, dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
        }
        else if (lTempMissile.Count == 3) {
            lTempMissile[0].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, -10) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[1].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, 0) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[2].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, 10) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
        }
        else if (lTempMissile.Count == 4)
        {
            lTempMissile[0].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, -15) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[1].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, -5) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[2].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, 5) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            lTempMissile[3].Init(m_pBotData.m_iMissileId, target, Quaternion.Euler(0, 0, 15) * dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
        }
        else {
            for (int i = 0; i < lTempMissile.Count; i++) {
                lTempMissile[i].Init(m_pBotData.m_iMissileId, target, dir, m_pBotData.m_iAttackDamage, m_pChar, m_pChar.m_pPlayScene);
            }
        }
	}

    void FixedUpdate () {
        Vector3 dir = (m_pChar.transform.position - transform.position).normalized;
        float maxMoveDis = 0.5f;
        // Speed eases in near the character: full character speed from 0.5 units away, half at
        // 0.25, none when touching.
        float speed = m_pChar.GetNowSpeed() * Mathf.Clamp01(Vector2.Distance(m_pChar.transform.position, transform.position) / maxMoveDis);
        m_pRigidbody.velocity = dir * speed * Time.fixedDeltaTime;
        if (speed != 0) {
            m_pSkeletonAnim.AnimationName = "run";
        }
        else {
            m_pSkeletonAnim.AnimationName = "idle";
        }

        //xScaleSetting
        m_vPetPos.x = transform.position.x;
        m_vPetPos.y = transform.position.y;
        // z follows y so draw depth tracks vertical position; a y of 2 gives a z of 0.2.
        m_vPetPos.z = transform.position.y * 0.1f;
        transform.position = m_vPetPos;

        float dot = Vector3.Dot(Vector2.right, dir);
        Vector3 cross = Vector3.Cross(Vector2.right, dir);
        // Acos gives 0 to 180 degrees and a negative cross z (character below) maps it to 180 to
        // 360, so 90 up to 270 means the character lies to the left. A zero dir gives 90, so an
        // overlapping bot stays unflipped.
        float angle = Mathf.Acos(dot) * Mathf.Rad2Deg;
        if (cross.z < 0) {
            angle = 360 - angle;
        }
        if (angle >= 90 && angle < 270) {
            m_pSkeletonAnim.Skeleton.FlipX = false;
        }
        else {
            m_pSkeletonAnim.Skeleton.FlipX = true;
        }
        //xScaleSetting

        if (m_pChar.m_pPlayScene.IsStart()) {
            m_fAttackTimer += Time.fixedDeltaTime;
            float attackTime = m_pBotData.m_fAttackDelay;
            if (m_pChar.GetBuff(BuffManager.Type.AttackDelay) != null)
            {
                // Unlike AttackProgressUpdate, every AttackDelay buff in the list is subtracted,
                // then the result is floored at 0.1; a 1.0 delay with buffs of 0.6 and 0.5 becomes
                // 0.1.
                for (int i = 0; i < m_pChar.m_lBuffList.Count; i++)
                {
                    if (m_pChar.m_lBuffList[i].m_pBuffData.m_eType == BuffManager.Type.AttackDelay)
                    {
                        attackTime -= m_pChar.m_lBuffList[i].m_fValue;
                    }
                }
                
            }
            if(attackTime < 0.1f)
            {
                attackTime = 0.1f;
            }
            // Setting the timer back to the unbuffed delay once it reaches the threshold keeps it
            // from growing without bound while nothing is in range.
            if (m_fAttackTimer >= attackTime) m_fAttackTimer = m_pBotData.m_fAttackDelay;
            AttackProgressUpdate();

            // DetectionRangeCheck is evaluated first, so m_pTarget is refreshed every step even
            // while reloading; firing also needs the ready timer and resets it to 0.
            if (DetectionRangeCheck() && m_fAttackTimer >= attackTime) {
                m_fAttackTimer = 0f;
                MissileFire(m_pTarget);
            }
        }

        
	}
}
