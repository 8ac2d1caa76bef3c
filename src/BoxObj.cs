/*
 * A box that a character opens by standing inside its trigger. OnTriggerEnter2D starts a timer and
 * shows a progress bar, and Update fills the bar each frame. OnTriggerExit2D cancels through
 * CloseBox, and reaching the time runs OpenBox, which grants stage rewards and fades the box out.
 * The character keeps the box it is working on through SetNowBox and GetNowBox. Entering a box
 * cancels the character's current box and rescue, so only one timer runs per character.
 * SetOpenTime has to be called before a character enters, because each attempt's duration is
 * derived from it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class BoxObj : MonoBehaviour
{
	public tk2dUIProgressBar m_pProgress;
	public SkeletonAnimation m_pSkeletonAnim;

	/// <summary>
	/// Character that last entered the trigger; OpenBox and OnTriggerExit2D both act on it.
	/// </summary>
	private Character		m_pChar;
	/// <summary>
	/// Becomes true in OpenBox, and from then on every later trigger entry is ignored.
	/// </summary>
	private bool			m_isOpen;
	private bool			m_isOpenStart;
	private float			m_fOpenTime;
	private float			m_fOpenTimer;
	/// <summary>
	/// Duration of the current attempt: m_fOpenTime shortened by the FocusStimulant buff,
	/// recomputed on each entry.
	/// </summary>
	private float			m_fRefreshOpenTime;

	public Type				m_eType;

	public GameObject		m_pEffect;

	private Coroutine		m_cOpenCorutine;

	void Start()
	{
		m_isOpen = false;
		m_isOpenStart = false;
		m_fOpenTimer = 0.0f;
	}

	void Update()
	{
		if(m_isOpenStart == true)
		{
			m_fOpenTimer += Time.deltaTime;
			// With a 2 s duration, 0.5 s in gives a bar of 0.25; Clamp01 holds the bar at 1 on the
			// frame the timer overshoots.
			float ratio = Mathf.Clamp01(m_fOpenTimer / m_fRefreshOpenTime);
			m_pProgress.Value = ratio;
			if(m_fOpenTimer >= m_fRefreshOpenTime)
			{
				OpenBox();
			}
		}
	}

	void OpenBox()
	{
		m_pSkeletonAnim.AnimationState.SetAnimation(0, "open", false);
		m_pProgress.gameObject.SetActive(false);
		m_isOpenStart = false;
		m_isOpen = true;

		// Stays true only if every Item box in every stage is open; this box was marked open just
		// above, so it counts itself.
		bool isObtain = true;
		foreach(KeyValuePair<int, PlayScene_Controller.Stage> kv in m_pChar.m_pPlayScene.GetStageMap())
		{
			for(int i=0; i<kv.Value.m_pItemBoxObjs.Count; i++)
			{
				if(kv.Value.m_pItemBoxObjs[i].m_eType == Type.Item)
				{
					if(kv.Value.m_pItemBoxObjs[i].m_isOpen == false)
					{
						isObtain = false;
						// This break leaves only the inner loop; the check below leaves the outer
						// one.
						break;
					}
				}
			}

			if(isObtain == false)
			{
				break;
			}
		}

		if(!TutorialManager.Instance.isEnable)
		{
			if(isObtain == true)
			{
				SocialManager.GetInst().ReportProgress("Achievement_10", 100.0f, null);
			}
		}

		var stageData = StageManager.GetInst().GetStageById(m_pChar.m_pPlayScene.GetNowStage().m_iId);
		if(m_eType == Type.Item)
		{
			m_pChar.m_pPlayScene.m_iGetBoxCnt++;
			m_pChar.m_pPlayScene.DropGold(this.transform);
			m_pChar.m_pPlayScene.DropRuby(this.transform);

			// The table is cloned so the luck change below does not alter the stage data. The
			// first row whose column 0 is 0 loses the luck value from column 1, floored at 0: row
			// {0, 30} with a luck value of 10 becomes {0, 20}, and with 40 becomes {0, 0}.
			int[,] addCntRates = (int[,])stageData.m_aBoxItemCntRate.Clone();

			for(int i=0; i < addCntRates.GetLength(0); i++)
			{
				if(addCntRates[i,0] == 0)
				{
					addCntRates[i,1] -= CharacterManager.GetInst().GetLuckData(m_pChar.m_pCharacterOwn.m_pData.m_iLuck).m_iMinusItemZeroCntRate;
					if(addCntRates[i,1] <= 0)
					{
						addCntRates[i,1] = 0;
					}
					break;
				}
			}
			m_pChar.m_pPlayScene.DropItemSet(this.transform, addCntRates, stageData.m_aBoxItemSetRate);
			int getExp = StageManager.GetInst().GetStageById(stageData.m_iId).m_iBoxExp;

			Buff buff = m_pChar.GetBuff(BuffManager.Type.OpenBoxExpPlusRate, 0, false);
			if(buff != null)
			{
				// The buff value is a percent and the bonus is truncated: 15 exp with a buff of 10
				// gives 15 + 1 = 16.
				getExp += (int)(getExp * (buff.m_fValue / 100));
			}

			m_pChar.m_pPlayScene.AddExpBar(getExp);
		}
		else if(m_eType == Type.Buff)
		{
			m_pChar.m_pPlayScene.DropBuffSet(this.transform, stageData.m_aBoxBuffCntRate, stageData.m_aBoxBuffSetRate);
		}
		if(TutorialManager.Instance.isEnable)
		{
			TutorialManager.Instance.IncreaseNowStep(1225);
			DeleteCursor();
		}

		m_pChar.SetUnitState(UnitBase.UnitState.Normal);
		m_pEffect.SetActive(false);

		SoundManager.Instance.Stop("uw_farping_prog");
		SoundManager.Instance.PlayShot("etc-sound0017");

		// Disabling the collider stops further trigger calls while the box fades.
		if(transform.Find("Collider").GetComponent<CircleCollider2D>() != null)
		{
			transform.Find("Collider").GetComponent<CircleCollider2D>().enabled = false;
		}

		// Waits for the open animation to finish, fades the skeleton alpha from 1 to 0 over 0.5 s,
		// then deactivates the box.
		Sequence sequence = DOTween.Sequence();
		float alpha = 1.0f;

		sequence.AppendInterval(m_pSkeletonAnim.Skeleton.Data.FindAnimation("open").Duration);
		sequence.Append
		(
			DOTween.To(() => alpha, x => { alpha = x; m_pSkeletonAnim.Skeleton.A = alpha; }, 0.0f, 0.5f).SetEase(Ease.Linear)
		)
		.OnComplete(() => {gameObject.SetActive(false);});
	}

	public void SetCursor()
	{
		// Adds the tutorial cursor as a child above the box and tweens it from its own scale to
		// 1.5 times that; DeleteCursor finds it by the (Clone) suffix that Unity gives instances.
		GameObject cursor = Instantiate(ResourcesManager.GetInst().GetUIResources("SpriteTutorialCursor")) as GameObject;
		cursor.transform.parent = this.transform;
		cursor.transform.localPosition = new Vector3(0.0f, 0.6f, -1.0f);
		cursor.GetComponent<TweenScale>().from = cursor.transform.localScale;
		cursor.GetComponent<TweenScale>().to = cursor.transform.localScale * 1.5f;
	}

	public void DeleteCursor()
	{
		if(transform.Find("SpriteTutorialCursor(Clone)") != null)
		{
			transform.Find("SpriteTutorialCursor(Clone)").gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter2D(Collider2D col) 
	{
		if(col.CompareTag("Character_Target") == true && m_isOpen == false)
		{
			m_pChar = col.transform.parent.GetComponent<Character>();

			// During the tutorial, entering does nothing unless the current step is 1225, although
			// m_pChar has already been set.
			if(TutorialManager.Instance.isEnable)
			{
				if(TutorialManager.Instance.GetNowStep() != 1225)
				{
					return;
				}
			}

			if(m_pChar.GetUnitState() != UnitBase.UnitState.Stun && m_pChar.GetUnitState() != UnitBase.UnitState.Dead)
			{
				m_pChar.SetUnitState(UnitBase.UnitState.Dig);

				// Cancels the character's other box and rescue so that only this timer runs.
				if(m_pChar.GetNowBox() != null)
				{
					m_pChar.GetNowBox().CloseBox();
				}
				if(m_pChar.GetNowRescueCharacter() != null)
				{
					m_pChar.GetNowRescueCharacter().RescueOut();
				}
				if(m_pChar.GetBuff(BuffManager.Type.FocusStimulant, 0, false) != null)
				{
					// With 4 s and a buff of 25, opening takes 3 s; buff values over 100 are
					// clamped to 100.
					m_fRefreshOpenTime = m_fOpenTime - (m_fOpenTime * Mathf.Clamp01(m_pChar.GetBuff(BuffManager.Type.FocusStimulant, 0, false).m_fValue / 100f));
				}
				else
				{
					m_fRefreshOpenTime = m_fOpenTime;
				}
				m_isOpenStart = true;
				m_fOpenTimer = 0.0f;
				m_pProgress.gameObject.SetActive(true);
				m_pChar.SetNowBox(this);
				
				SoundManager.Instance.Play("uw_farping_prog", 2, true);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col) 
	{
		if(col.CompareTag("Character_Target") == true && m_pChar.GetUnitState() != UnitBase.UnitState.Dead)
		{
			// Only an opening in progress is cancelled, and the state goes back to Normal only
			// while the scene has started.
			if(m_isOpenStart == true)
			{
				if(m_pChar.m_pPlayScene.IsStart())
				{
					m_pChar.SetUnitState(UnitBase.UnitState.Normal);
				}
				CloseBox();
				m_pChar.SetNowBox(null);
			}
		}
	}

	/// <summary>
	/// Leaves m_fOpenTimer as it is, but the next entry resets it, so progress restarts from zero.
	/// </summary>
	public void CloseBox()
	{
		m_pProgress.gameObject.SetActive(false);
		m_isOpenStart = false;
		SoundManager.Instance.Stop("uw_farping_prog");
	}

	public void SetOpenTime(float time)
	{
		m_fOpenTime = time;
	}

	public bool GetIsOpen()
	{
		return m_isOpen;
	}

	public enum Type
	{
		Item,
		Buff
	}
}
