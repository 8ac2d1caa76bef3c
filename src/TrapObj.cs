using UnityEngine;
using Spine.Unity;
public class TrapObj : MonoBehaviour
{
    public int m_iDamage;
    void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Character")) {
            // Only the Normal state takes trap damage, unlike hazard zones, which also hit in Dig.
            if (col.GetComponent<Character>().GetUnitState() == UnitBase.UnitState.Normal) {
                // The "on" animation plays only when damage is dealt; it is never set back here.
                transform.GetChild(0).GetComponent<SkeletonAnimation>().AnimationName = "on";
                col.GetComponent<Character>().SufferHp(m_iDamage, true, true);
            }
        }
    }
}
