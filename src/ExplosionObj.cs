/*
 * Plays the one-shot dead animation on Init and, once that animation's duration has passed,
 * destroys the object at once through a DOTween sequence.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class ExplosionObj : MonoBehaviour 
{
	public SkeletonAnimation			m_pSkeletonAnim;
	public int							m_iId;

	public void Init()
	{
		m_pSkeletonAnim.state.SetAnimation(0, "dead", false);

		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(m_pSkeletonAnim.Skeleton.Data.FindAnimation("dead").Duration);
		seq.OnComplete(() => {DestroyImmediate(gameObject);});
	}
}
