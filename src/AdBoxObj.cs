/*
 * Pickup box that, when the character's target collider enters its trigger, pauses the game, stops
 * the character, hands itself to the character and opens an OK/Cancel prompt naming a buff pack
 * chosen once in Init. CloseBox later turns its colliders off and fades the skeleton out before
 * deactivating the object.
 */
using UnityEngine;

public class AdBoxObj : MonoBehaviour{

    private MapManager.InGameAdBoxData m_pAdBoxData;
    public Spine.Unity.SkeletonAnimation m_pSkeletonAnim;
    [HideInInspector] public int m_iAdBuffPackId;

    public void Init (MapManager.InGameAdBoxData data) {
        m_pAdBoxData = data;
        // The pack id is drawn once here, so every touch of the same box names the same pack.
        m_iAdBuffPackId = SubUtill.GetTwoArrayRandomValue(m_pAdBoxData.m_aAddBuffPackSetRate);

    }

    private void OnTriggerEnter2D (Collider2D col) {
        if (col.CompareTag("Character_Target")) {
            PlayScene_Controller controller = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();
            Time.timeScale = 0f;
            controller.m_pChar.SetNowAdBox(this);
            controller.m_pChar.SetNowSpeed(0f);
            controller.OpenOkCancelPanel(LanguageManager.GetInst().GetText("OPEN_AD_BOX", LanguageManager.GetInst().GetText("BUFF_PACK_" + m_iAdBuffPackId)), UI_OkCancel.State.AdBox, true);
        }
    }

    public void CloseBox() {
        GetComponent<BoxCollider2D>().enabled = false;
        if (transform.Find("Collider").GetComponent<CircleCollider2D>() != null) transform.Find("Collider").GetComponent<CircleCollider2D>().enabled = false;

        DG.Tweening.Sequence seq = DG.Tweening.DOTween.Sequence();
        float alpha = 1f;
        seq.Append(DG.Tweening.DOTween.To(() => alpha, x => {
            alpha = x;

            m_pSkeletonAnim.Skeleton.A = alpha;
        }, 0f, 0.5f).SetEase(DG.Tweening.Ease.Linear)).
            OnComplete(() => {
                gameObject.SetActive(false);
            });
    }
} 
