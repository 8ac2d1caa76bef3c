/*
 * The stage's exit door. While the current map is locked, the tile's solid collider reports
 * collisions. A character with a master key spends it: the door plays unlock and becomes a
 * trigger, play and monsters pause, any box or rescue is cancelled, and the play scene starts the
 * next map after the animation. Without a key, a locked-door message appears instead. Once the
 * tile is a trigger, entering it pauses play and either calls MoveEnd on the last stage or calls
 * NextMap, and leaving it resumes play.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class EndTileObj : MonoBehaviour
{
	public SkeletonAnimation m_pSkeletonAnim;

	void OnCollisionEnter2D(Collision2D col) 
	{
		if(col.collider.CompareTag("Character"))
		{
			Character character = col.collider.GetComponent<Character>();
			// Acts only while play is running and the map is locked; both the key path and the
			// message depend on this check.
			if(character.m_pPlayScene.IsStart() == true && character.m_pPlayScene.GetNowStage().m_pMapGenerator.m_isLock == true)
			{
				if(character.m_pPlayScene.IsMasterKey())
				{
					SoundManager.Instance.PlayShot("openroom");
					character.m_pPlayScene.MinusMasterKey();
					character.m_pPlayScene.SetStart(false);
					for(int i=0; i<character.m_pPlayScene.GetNowStage().m_pMonsters.Count; i++)
					{
						character.m_pPlayScene.GetNowStage().m_pMonsters[i].SetMonsterState(Monster.MonsterState.StandBy);
					}
					character.m_pPlayScene.m_pNavigatorDistance.gameObject.SetActive(false);
					character.m_pPlayScene.m_pNavigatorStick.gameObject.SetActive(false);
					character.m_pPlayScene.GetNowStage().m_pMapGenerator.m_isLock = false;
					character.GetComponent<CapsuleCollider2D>().enabled = false;
					// From this point the tile raises trigger events instead of collisions.
					GetComponent<BoxCollider2D>().isTrigger = true;

					m_pSkeletonAnim.AnimationState.SetAnimation(0, "unlock", false);
					character.SetMoveLock(true);
					if(character.GetNowBox() != null)
					{
						character.GetNowBox().CloseBox();
						character.SetNowBox(null);
					}
					if(character.GetNowRescueCharacter() != null)
					{
						character.GetNowRescueCharacter().RescueOut();
						character.SetNowRescueChracter(null);
					}
					// Invincibility covers the unlock animation plus 0.5 s.
					character.StartInvincible(m_pSkeletonAnim.Skeleton.Data.FindAnimation("unlock").Duration + 0.5f);
					character.SetNowSpeed(0.0f);
					character.Move(character.GetMoveDir());
					// Passes the unlock duration and this tile to the play scene, which times the
					// next map's start.
					character.m_pPlayScene.DelayNextMapStart(m_pSkeletonAnim.Skeleton.Data.FindAnimation("unlock").Duration, this);
				}
				else
				{
					var data	= new PlayScene_Controller.ShowUpMessage();
					data.m_str	= LanguageManager.GetInst().GetText("EXPLORE_LOCK_DOOR");
					data.m_eType = PlayScene_Controller.ShowUpMessageType.LockDoor;
					character.m_pPlayScene.ShowUpStringEffect(character.transform, new Vector2(0.0f, 1.2f), new Vector3(0.5f, 0.5f, 1.0f),
																data, new Color(1.0f, 1.0f, 1.0f), new Color(0.067f, 0.067f, 0.067f));
				}
			}
		}
	}

	public void OpenDoor()
	{
		PlayScene_Controller controller = GameObject.Find("SceneController").GetComponent<PlayScene_Controller>();

		// Unlike the key path, this does not pause play, spend a key or affect the character.
		if(controller.GetNowStage().m_pMapGenerator.m_isLock == true)
		{
			SoundManager.Instance.PlayShot("openroom");
			controller.GetNowStage().m_pMapGenerator.m_isLock = false;
			GetComponent<BoxCollider2D>().isTrigger = true;
			m_pSkeletonAnim.AnimationState.SetAnimation(0, "unlock", false);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.CompareTag("Monster"))
		{
			Monster monsterObj = col.GetComponent<Monster>();
			// A knocked-back monster has its knockback direction reversed; any other monster is
			// reflected off the tile.
			if(monsterObj.GetIsKnockBack() == true)
			{
				monsterObj.SetKnockBackDir(monsterObj.GetKnockBackDir() * -1.0f);
			}
			else
			{
				monsterObj.ReflectionMove(col.GetComponent<Monster>().GetMoveDir(), 1);
			}
		}
		if(col.CompareTag("Character"))
		{
			Character character = col.GetComponent<Character>();
			// SetStart(false) just below makes this run once per passage; OnTriggerExit2D turns
			// play back on.
			if(character.m_pPlayScene.IsStart() == true)
			{
				character.m_pPlayScene.SetStart(false);
				for(int i=0; i<character.m_pPlayScene.GetNowStage().m_pMonsters.Count; i++)
				{
					character.m_pPlayScene.GetNowStage().m_pMonsters[i].SetMonsterState(Monster.MonsterState.StandBy);
				}
				character.m_pPlayScene.m_pNavigatorDistance.gameObject.SetActive(false);
				character.m_pPlayScene.m_pNavigatorStick.gameObject.SetActive(false);

				if(character.GetNowBox() != null)
				{
					character.GetNowBox().CloseBox();
					character.SetNowBox(null);
				}
				if(character.GetNowRescueCharacter() != null)
				{
					character.GetNowRescueCharacter().RescueOut();
					character.SetNowRescueChracter(null);
				}

				// When the current stage number equals the count of stages in the map, the
				// character is stopped and MoveEnd(true) is called instead of NextMap.
				if(character.m_pPlayScene.GetNowStageNum() == character.m_pPlayScene.GetStageMap().Count)
				{
					character.m_pPlayScene.SetStart(false);
					character.SetMoveLock(true);
					character.SetNowSpeed(0.0f);
					character.Move(character.GetMoveDir());
					character.SetNowSpeed(character.GetMoveSpeed());
					character.MoveEnd(true);
				}
				else
				{
					character.m_pPlayScene.NextMap();
				}
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if(col.CompareTag("Character"))
		{
			Character character = col.GetComponent<Character>();
			// Play restarts with 2 s of invincibility only if it was paused; the navigator UI is
			// shown on every exit.
			if(character.m_pPlayScene.IsStart() == false)
			{
				character.StartInvincible(2.0f);
				character.m_pPlayScene.SetStart(true);
			}
			character.m_pPlayScene.m_pNavigatorDistance.gameObject.SetActive(true);
			character.m_pPlayScene.m_pNavigatorStick.gameObject.SetActive(true);
		}
	}
}
