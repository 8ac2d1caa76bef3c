using UnityEngine;

public class FollowCam : MonoBehaviour
{
    Transform m_pTarget; // 따라갈 대상(플레이어)
    public Vector3 m_vOffset;  // 카메라 오프셋(화면중앙에서 벗어난 정도)
    public float m_pfSmoothing;  // 얼마나 빠른 속도로 따라갈 것인지? 높을수록 빠르게 따라간다.

    /// <summary>
    /// 타겟 지정
    /// </summary>
    public void SetTarget(Transform target)
    {
        m_pTarget = target;
        // The camera snaps to the target at once, so it does not glide in from its old position.
        transform.position = m_pTarget.position + m_vOffset;
    }

    /// <summary>
    /// 카메라 업데이트
    /// </summary>
    public void CameraUpdate()
    {
        // The lerp covers a share of the remaining distance each frame. For example, smoothing 5
        // at 0.016 s closes 8% of the gap. Once smoothing times deltaTime reaches 1, the camera
        // snaps.
        if (m_pTarget != null)
        {
            //카메라가 바라봐야 할 '목표위치(targetPos)'
            Vector3 targetPos = m_pTarget.position + m_vOffset;

            // 선형보간함수로 카메라 부드럽게 이동시키기
            transform.position = Vector3.Lerp(transform.position, targetPos, m_pfSmoothing * Time.deltaTime);
        }
    }
}
