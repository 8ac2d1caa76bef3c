/*
 * Counts the colliders inside the trigger, fades the first child's sprite to alpha 0.7 while that
 * count is above zero, and restores alpha 1 when it drops back. SetIncomeCount lets other code
 * overwrite the count directly.
 */
using UnityEngine;
public class PassTileObj : MonoBehaviour {
    private int m_iIncomeCount;
    void Start() {
        m_iIncomeCount = 0;
    }
    void OnTriggerEnter2D(Collider2D col) {
        m_iIncomeCount++;
        if (m_iIncomeCount > 0) {
            Color _temp = transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(_temp.r, _temp.g, _temp.b, 0.7f);
        }
    }
    void OnTriggerExit2D(Collider2D col) {
        m_iIncomeCount--;
        if (m_iIncomeCount <= 0) {
            Color _temp = transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(_temp.r, _temp.g, _temp.b, 1);
            // Clamping at zero stops surplus exits from driving the count negative.
            m_iIncomeCount = 0;
        }
    }
    public void SetIncomeCount(int count) {
        m_iIncomeCount = count;
    }
}
