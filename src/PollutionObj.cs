using UnityEngine;
public class PollutionObj : MonoBehaviour
{
    [HideInInspector]
    public int m_iAttackPower;

    /// <summary>
    /// Damage applies only on entry, only in Normal or Dig, not while invincible, and only once the
    /// run has started.
    /// </summary>
    void OnTriggerEnter2D (Collider2D col) {
        if (col.CompareTag ("Character")) {
            Character _Scr = col.GetComponent<Character> ();
            if (_Scr.GetUnitState () == UnitBase.UnitState.Normal || _Scr.GetUnitState () == UnitBase.UnitState.Dig) {
                if (!_Scr.m_isInvincible && _Scr.m_pPlayScene.IsStart ()) {
                    // Zones faded below half alpha are treated as inactive and deal no damage.
                    if (GetComponent<SpriteRenderer> ().color.a >= 0.5f) {
                        _Scr.SufferHp (m_iAttackPower, true, true);
                    }
                }
            }
        }
    }
}
