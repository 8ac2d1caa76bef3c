/*
 * Shows an invasion buff icon whose sprite is picked by id: 1 attack, 2 evasion, 3 awaken, 4 stun.
 * Removal is deferred: DestoryBuff only sets a flag, and the next Update removes the object from
 * the list given to Init and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * 침공전 버프.
 */  
public class InvasionScene_Buff : MonoBehaviour {
    
    // Private Field -------------------------------------------------------
    private int m_iId;
    private List<GameObject> m_lBuffIconList;
    private bool m_isDestory;
    // ---------------------------------------------------------------------

    // Public Method -------------------------------------------------------
    public void Init(int id, List<GameObject> buffList) {
        m_iId = id;
        m_lBuffIconList = buffList;
        m_isDestory = false;

        // Any id other than 1 to 4 leaves the sprite name unchanged.
        if (id == 1) {
            gameObject.GetComponent<UISprite>().spriteName = "invasion_buff_attack";
        }
        if (id == 2) {
            gameObject.GetComponent<UISprite>().spriteName = "invasion_buff_evasion";
        }
        if (id == 3) {
            gameObject.GetComponent<UISprite>().spriteName = "invasion_buff_awaken";
        }

        if (id == 4) {
            gameObject.GetComponent<UISprite>().spriteName = "invasion_buff_stun";
        }
    }

    /// <summary>
    /// A flagged icon stays in the list until this runs, and GetIsDestroy reports that it is
    /// pending.
    /// </summary>
    private void Update() {

        if (m_isDestory) {
            m_lBuffIconList.Remove(this.gameObject);
            Destroy(this.gameObject);
        }
    }

    public void DestoryBuff() {
        m_isDestory = true;
    }

    public bool GetIsDestroy() {
        return m_isDestory;
    }

    public int GetId() {
        return m_iId;
    }
    // ---------------------------------------------------------------------

}
