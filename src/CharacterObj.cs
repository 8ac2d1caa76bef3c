/*
 * A captive that a character frees by standing in its trigger, much like a box. Entry starts a
 * timer with a progress bar, Update fills it, and leaving cancels through RescueOut. Completion
 * runs RescueMutation, which changes the face, grants rewards and fades the captive out. The
 * character records the captive with SetNowRescueChracter, and entering cancels the character's
 * current box and rescue. m_pTempCharacterOwn must be assigned before Start picks the skeleton,
 * and SetRescueTime must be called before a character enters.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class CharacterObj : MonoBehaviour
{
	public tk2dUIProgressBar	m_pProgress;

	public SkeletonAnimation	m_pMutationSkeleton;
	public SkeletonAnimation	m_pPeopleSkeleton;

	public GameObject			m_pEffect;

	/// <summary>
	/// One of the two skeletons, chosen in Start; every later animation, costume change and fade
	/// goes through it.
	/// </summary>
	private SkeletonAnimation	m_pSkeletonAnim;

	private Character			m_pChar;
	private bool				m_isRescue;
	private bool				m_isRescueStart;
	private float				m_fRescueTime;
	private float				m_fRescueTimer;

	public GameObject			m_pHelp;

	[HideInInspector]
	public CharacterManager.TempCharacterOwn	m_pTempCharacterOwn;

	void Start()
	{
		m_isRescue = false;
		m_isRescueStart = false;
		m_fRescueTimer = 0.0f;

		// Grade 1 shows the mutation skeleton and any other grade shows the people skeleton; the
		// unused one is hidden.
		if(m_pTempCharacterOwn.m_pData.m_iGrade == 1)
		{
			m_pMutationSkeleton.gameObject.SetActive(true);
			m_pPeopleSkeleton.gameObject.SetActive(false);
			m_pSkeletonAnim = m_pMutationSkeleton;
		}
		else
		{
			m_pMutationSkeleton.gameObject.SetActive(false);
			m_pPeopleSkeleton.gameObject.SetActive(true);
			m_pSkeletonAnim = m_pPeopleSkeleton;
		}

		// The integer Range excludes its maximum, so it returns 1 or 2 and about half the captives
		// face the other way.
		m_pSkeletonAnim.Skeleton.FlipX = (UnityEngine.Random.Range(1, 3) == 1 ? true : false);

		CharacterManager.GetInst().SetBaseCostume(m_pSkeletonAnim, m_pTempCharacterOwn.m_pData);
		// Starts with the sad face; RescueMutation switches it to happy.
		CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pTempCharacterOwn.m_pData, "sad");
		CharacterManager.GetInst().SetEquipItemCostume(m_pSkeletonAnim, m_pTempCharacterOwn.m_pData, m_pTempCharacterOwn.m_lEquipItem);
	}

	void Update()
	{
		if(m_isRescueStart == true)
		{
			m_fRescueTimer += Time.deltaTime;
			// With a 3 s rescue time, 1.5 s in gives 0.5; unlike a box, no buff shortens this
			// time.
			float ratio = Mathf.Clamp01(m_fRescueTimer / m_fRescueTime);
			m_pProgress.Value = ratio;
			if(m_fRescueTimer >= m_fRescueTime)
			{
				RescueMutation();
			}
		}
	}

	void RescueMutation()
	{
		CharacterManager.GetInst().SetFaceCostume(m_pSkeletonAnim, m_pTempCharacterOwn.m_pData, "happy");
		// Range(1, 5) yields 1 to 4, which picks one of smile_1 to smile_4.
		m_pSkeletonAnim.Skeleton.SetAttachment("smile", "smile_" + UnityEngine.Random.Range(1, 5));

		m_pSkeletonAnim.AnimationState.SetAnimation(0, "rescue", false);
		m_pProgress.gameObject.SetActive(false);
		m_isRescueStart = false;
		// Marking the captive as rescued blocks any later trigger entry.
		m_isRescue = true;
		m_pChar.m_pPlayScene.m_iRescueCnt++;

		m_pEffect.SetActive(false);
		m_pHelp.SetActive(false);

		m_pChar.GetCitizen(this);
		m_pChar.SetUnitState(UnitBase.UnitState.Normal);

		Buff buff = m_pChar.GetBuff(BuffManager.Type.RescueHpPlusRate, 0, false);
		if(buff != null)
		{
			// Heals a percent of max HP, capped at the maximum: a max of 200 with a buff of 10
			// adds 20, so 190 becomes 200, not 210.
			float getHp = m_pChar.GetMaxHp() * (buff.m_fValue / 100.0f);
			if(m_pChar.GetHp() + getHp >= m_pChar.GetMaxHp())
			{
				m_pChar.SetHp(m_pChar.GetMaxHp());
			}
			else
			{
				m_pChar.SetHp(m_pChar.GetHp() + getHp);
			}
		}

		buff = m_pChar.GetBuff(BuffManager.Type.RescueRpPlusRate, 0, false);
		if(buff != null)
		{
			// RP follows the same capped percent rule.
			float getRp = m_pChar.GetMaxRp() * (buff.m_fValue / 100.0f);
			if(m_pChar.GetRp() + getRp >= m_pChar.GetMaxRp())
			{
				m_pChar.SetRp(m_pChar.GetMaxRp());
			}
			else
			{
				m_pChar.SetRp(m_pChar.GetRp() + getRp);
			}
		}

		int getExp = StageManager.GetInst().GetStageById(m_pChar.m_pPlayScene.GetNowStage().m_iId).m_iRescueExp;

		buff = m_pChar.GetBuff(BuffManager.Type.RescueExpPlusRate, 0, false);
		if(buff != null)
		{
			// The exp bonus is a truncated percent, as it is for boxes.
			getExp += (int)(getExp * (buff.m_fValue / 100));
		}

		m_pChar.m_pPlayScene.AddExpBar(getExp);

		SoundManager.Instance.Stop("uw_farping_prog");

		if(TutorialManager.Instance.isEnable)
		{
			TutorialManager.Instance.IncreaseNowStep(1225);
			DeleteCursor();
		}

		// Disabling the collider stops trigger calls during the fade.
		if(transform.Find("Collider").GetComponent<CircleCollider2D>() != null)
		{
			transform.Find("Collider").GetComponent<CircleCollider2D>().enabled = false;
		}

		Sequence sequence = DOTween.Sequence();
		float alpha = 1.0f;

		// Waits for the rescue animation to finish, fades alpha to 0 over 0.5 s, then deactivates
		// the captive.
		sequence.AppendInterval(m_pSkeletonAnim.Skeleton.Data.FindAnimation("rescue").Duration);
		sequence.Append
		(
			DOTween.To(() => alpha, x => { alpha = x; m_pSkeletonAnim.Skeleton.A = alpha; }, 0.0f, 0.5f).SetEase(Ease.Linear)
		)
		.OnComplete(() => {gameObject.SetActive(false);});
	}

	public void SetCursor()
	{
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
		if(col.CompareTag("Character_Target") == true && m_isRescue == false)
		{
			m_pChar = col.transform.parent.GetComponent<Character>();

			if(TutorialManager.Instance.isEnable)
			{
				// During the tutorial, only step 1225 lets a rescue start.
				if(TutorialManager.Instance.GetNowStep() != 1225)
				{
					return;
				}
			}

			if(m_pChar.GetUnitState() != UnitBase.UnitState.Stun && m_pChar.GetUnitState() != UnitBase.UnitState.Dead)
			{
				m_pChar.SetUnitState(UnitBase.UnitState.Dig);

				// Cancels the character's current box and rescue so that only one timer runs.
				if(m_pChar.GetNowBox() != null)
				{
					m_pChar.GetNowBox().CloseBox();
				}
				if(m_pChar.GetNowRescueCharacter() != null)
				{
					m_pChar.GetNowRescueCharacter().RescueOut();
				}
				m_isRescueStart = true;
				m_fRescueTimer = 0.0f;
				m_pProgress.gameObject.SetActive(true);
				m_pChar.SetNowRescueChracter(this);

				SoundManager.Instance.Play("uw_farping_prog", 2, true);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col) 
	{
		if(col.CompareTag("Character_Target") == true && m_pChar.GetUnitState() != UnitBase.UnitState.Dead)
		{
			// Only a rescue in progress is cancelled, and the state resets to Normal only while
			// the scene has started.
			if(m_isRescueStart == true)
			{
				if(m_pChar.m_pPlayScene.IsStart())
				{
					m_pChar.SetUnitState(UnitBase.UnitState.Normal);
				}
				RescueOut();
				m_pChar.SetNowRescueChracter(null);
			}
		}
	}

	/// <summary>
	/// Leaves m_isRescue false, and the next entry resets the timer, so a cancelled rescue restarts
	/// from zero.
	/// </summary>
	public void RescueOut()
	{
		m_pProgress.gameObject.SetActive(false);
		m_isRescueStart = false;
		SoundManager.Instance.Stop("uw_farping_prog");
	}

	public void SetRescueTime(float time)
	{
		m_fRescueTime = time;
	}
}
