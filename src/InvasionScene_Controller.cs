/*
 * Runs one invasion battle between the player's grade-2 characters and a generated enemy squad,
 * from spawning through the result screen. Start builds both Groups and their DP totals, and from
 * then on Update ticks every unit. Once AllAttackCheck sees every unit in the Attack state,
 * m_isAttacking turns on: buff icons spawn and slide left, and TouchBuff grades the nearest icon
 * to fill a 0–100 gauge that fires BuffActive. SufferAp is the single place team DP drops, and it
 * kills units to match the remaining DP share. When a team's DP reaches zero, Gameover shows the
 * reward or penalty result, and InvasionEndBtn reports it through m_pInvasionWebRequest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Spine.Unity;
using System.Net.Json;

public class InvasionScene_Controller : MonoBehaviour
{

  /// <summary>
  /// Per-team battle state, shared with the units through GetMyTeam and GetEnemyTeam.
  /// </summary>
  public class Group
  {
    /// <summary>
    /// Denominator for the DP bar and for the survivor share computed in SufferAp.
    /// </summary>
    public int m_iMaxDp;
    /// <summary>
    /// Pooled team health; SufferAp subtracts from it and clamps it at 0.
    /// </summary>
    public int m_iNowDp;
    /// <summary>
    /// After Start this list is sorted by ascending AP+DP, so SufferAp's fallback pass kills the
    /// weakest units first.
    /// </summary>
    public List<InvasionScene_Unit> m_lUnitList;
  }
  public UI_FeedbackPanel m_pFeedBackPanel;
  public InvasionScene_WebRequest m_pInvasionWebRequest;
  public GameObject m_pInvasionUnitRes;
  public GameObject m_pBuffRes;

  public GameObject m_pMyTeamObj;
  public GameObject m_pEnemyTeamObj;

  public UILabel m_pMyTeamDpLabel;
  public UILabel m_pEnemyTeamDpLabel;

  public GameObject m_pInGamePanel;
  public GameObject m_pBuffDestination;
  public GameObject m_pActiveBuffEffect;

  Group m_pMyTeams;
  Group m_pEnemyTeams;

  /// <summary>
  /// Random delay before the next icon spawns, reset by NextBuffTimeSet.
  /// </summary>
  float m_fBuffMakeTime;
  float m_fBuffMakeTimer;
  /// <summary>
  /// This same list is also passed to each icon's Init, and Update and TouchBuff read it every
  /// frame.
  /// </summary>
  List<GameObject> m_lBuffIconList;
  /// <summary>
  /// Gauge from 0 upward; reaching 100 fires BuffActive and resets it to 0.
  /// </summary>
  int m_iBuffPoint;
  /// <summary>
  /// 0 means no buff is being charged, and 1–4 pick attack, evasion, awaken or stun.
  /// </summary>
  int m_iNowBuffId;
  public GameObject m_pBuffEffect;

  public GameObject m_pGameResultImg;

  public Camera m_pNguiCamera;

  /// <summary>
  /// Also the normalizer in TouchBuff: distance from the destination divided by this gives the
  /// grade value, so a 25-unit offset gives 0.2.
  /// </summary>
  float m_fBuffGetMaxDistance = 125f; //버프 획득 타이밍의 끝지점 (수치에 따라 버프 획득 여부와 성공여부 결정됨)
  float m_fBuffIconMoveSpeed = 0.8f;  //버프 아이콘 이동 속도
  float m_fBuffIocnMakeMinTime = 0.3f;  //버프 아이콘 생성 주기 랜덤 최소
  float m_fBuffIocnMakeMaxTime = 0.8f;  //버프 아이콘 생성 주기 랜덤 최대

  float m_fUnitMoveSpeed = 1f;  //유닛들 이동속도

  /// <summary>
  /// Has no initializer, so it holds the int default of 0 and a bad touch adds no points.
  /// </summary>
  int m_iBuffTouchBadPoint;  //버프 획득 실패 포인트
  int m_iBuffTouchUnderworldPoint = 40;  //버프 '극상의완벽' 획득 포인트
  int m_iBuffTouchGreatPoint = 20;  //버프 '대성공' 획득 포인트
  int m_iBuffTouchNicePoint = 10;  //버프 '성공' 획득 포인트
  int m_iBuffTouchGoodPoint = 5;  //버프 '선방' 획득 포인트  

  /// <summary>
  /// Kept so that a new activation can kill a banner tween that is still running.
  /// </summary>
  DG.Tweening.Sequence m_pActiveBuffSeq;

  public SkeletonAnimation m_pAttackEffect;
  public SkeletonAnimation m_pUnitEffect;

  public UIGrid m_pRewardGrid;
  public UIGrid m_pPaneltyCitizenGrid;
  public GameObject m_pRewardContent;
  public GameObject m_pPaneltyCitizenContent;
  /// <summary>
  /// Character ids chosen for the penalty on a loss; assigned only in ShowGameResult's loss branch.
  /// </summary>
  List<int> m_lPaneltySrl;

  [HideInInspector]
  public bool m_isAttacking;  //현재 공격중인지

  /// <summary>
  /// Two extra sources added in Start: index 0 carries the start and battle-start cues, index 1 the
  /// battle loop; Gameover stops both.
  /// </summary>
  AudioSource[] m_aInvasionAudio;

  public GameObject m_pBackGround;

  public Sprite m_pBackGround1;
  public Sprite m_pBackGround2;
  public Sprite m_pBackGround3;
  public Sprite m_pBackGround4;
  public Sprite m_pBackGround5;
  public Sprite m_pBackGround6;

  /// <summary>
  /// Order matters: both Groups must exist before the team setup fills them, and DP totals must be
  /// set before UpdateDpBar divides by them.
  /// </summary>
  void Start ()
  {
    SoundManager.Instance.Play("battle", 0, true);

    m_aInvasionAudio = new AudioSource[2];

    for(int i = 0; i < m_aInvasionAudio.Length; i++)
    {
      m_aInvasionAudio[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
    }

    SoundManager.Instance.PlayAudioSource(m_aInvasionAudio[0],"invasion_start",false);
      
    // A background id outside 1–6 leaves the sprite as it is in the scene.
    if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 1)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround1;
    }
    else if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 2)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround2;
    }
    else if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 3)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround3;
    }
    else if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 4)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround4;
    }
    else if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 5)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround5;
    }
    else if(InvasionManager.GetInst().m_pNowSelectOccupation.m_iBackGroundId == 6)
    {
      m_pBackGround.GetComponent<SpriteRenderer>().sprite = m_pBackGround6;
    }

    m_pMyTeams = new Group();
    m_pMyTeams.m_lUnitList = new List<InvasionScene_Unit>();
    m_pEnemyTeams = new Group();
    m_pEnemyTeams.m_lUnitList = new List<InvasionScene_Unit>();
    m_lBuffIconList = new List<GameObject>();

    MyTeamSetting();
    EnemyTeamSetting();
    UpdateDpBar();

    m_pMyTeamObj.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_MY_GROUP_NAME", PlayerManager.GetInst().GetNickName());
    // The shown attack power is the sum of the spawned units' AP, so it covers only grade-2
    // characters.
    int MyAp = 0;
    for(int i=0; i<m_pMyTeams.m_lUnitList.Count; i++)
    {
      MyAp += m_pMyTeams.m_lUnitList[i].m_iAp;
    }
    m_pMyTeamObj.transform.Find("Ap").GetComponent<UILabel>().text = MyAp.ToString();
    
    m_pEnemyTeamObj.transform.Find("Name").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_MY_GROUP_NAME", LanguageManager.GetInst().GetText("INVASION_NAME_" + InvasionManager.GetInst().m_pNowSelectOccupation.m_iId));
    // Enemy AP is shown as per-unit AP times unit count, because every enemy unit gets the same
    // m_iAp in EnemyTeamSetting.
    m_pEnemyTeamObj.transform.Find("Ap").GetComponent<UILabel>().text = (InvasionManager.GetInst().m_pNowSelectOccupation.m_iAp*InvasionManager.GetInst().m_pNowSelectOccupation.m_iUnitCount).ToString();

    NowBuffUpdate();

    // Sorting after setup puts low AP+DP units first, and SufferAp relies on that order when it
    // removes units.
    SortGroupByApDp(m_pMyTeams);
    SortGroupByApDp(m_pEnemyTeams);
    // The buff phase stays off until AllAttackCheck finds every unit attacking.
    m_isAttacking = false;
  }

  /// <summary>
  /// Units tick every frame in every phase, while buff spawning and icon movement run only while
  /// m_isAttacking is true.
  /// </summary>
  void Update()
  {
    for (int i = 0; i < m_pMyTeams.m_lUnitList.Count; i++)
    {
      m_pMyTeams.m_lUnitList[i].UnitUpdate();
    }
    for (int i = 0; i < m_pEnemyTeams.m_lUnitList.Count; i++)
    {
      m_pEnemyTeams.m_lUnitList[i].UnitUpdate();
    }

    if(m_isAttacking)
    {
      m_fBuffMakeTimer += Time.deltaTime;
      // Spawns at most one icon per frame; MakeBuff resets the timer through NextBuffTimeSet.
      if(m_fBuffMakeTimer >= m_fBuffMakeTime)
      {
        MakeBuff();
      }
      
      for(int i = 0; i < m_lBuffIconList.Count; i++)
      {
        m_lBuffIconList[i].transform.Translate(Vector2.left * Time.deltaTime * m_fBuffIconMoveSpeed);
        // An icon that has slid more than m_fBuffGetMaxDistance past the destination
        // (destination.x − icon.x > 125) is destroyed as missed.
        if(m_pBuffDestination.transform.localPosition.x - m_lBuffIconList[i].transform.localPosition.x > m_fBuffGetMaxDistance)
        {
          m_lBuffIconList[i].GetComponent<InvasionScene_Buff>().DestoryBuff();
        }
      }
    }
  }

  /// <summary>
  /// Places an icon at local x 420 on the destination's row so it travels left toward the target
  /// box.
  /// </summary>
  void MakeBuff()
  {
    GameObject buffIcon = Instantiate(m_pBuffRes,m_pInGamePanel.transform);
    buffIcon.transform.localPosition = new Vector3(420,m_pBuffDestination.transform.localPosition.y,0);
    // The int overload of Random.Range excludes its maximum, so the buff id is 1, 2, 3 or 4,
    // matching NowBuffUpdate and BuffActive.
    buffIcon.GetComponent<InvasionScene_Buff>().Init(Random.Range(1,5),m_lBuffIconList);
    m_lBuffIconList.Add(buffIcon);

    NextBuffTimeSet();
  }

  void NextBuffTimeSet()
  {
    m_fBuffMakeTimer = 0f;
    // The float overload includes both ends, so the next spawn comes 0.3–0.8 s later.
    m_fBuffMakeTime = Random.Range(m_fBuffIocnMakeMinTime,m_fBuffIocnMakeMaxTime);  //주기 랜득
  }

  /// <summary>
  /// Called from the UI; ignored outside the attack phase or when no icon exists.
  /// </summary>
  public void TouchBuff()  //버프바 터치시 버프 획득 성공 실패 연출
  {
    if(!m_isAttacking)
    {
      return;
    }
    if(m_lBuffIconList.Count == 0)
    {
      return;
    }

    float getDistance = 0f;
    InvasionScene_Buff getBuff = null;

    // Picks the icon with the smallest absolute x offset from the destination, on either side; on
    // a tie the earlier icon in the list wins.
    for(int i=0; i<m_lBuffIconList.Count; i++)  //가장 근접한 버프 찾기
    {
      float distance = Mathf.Abs(m_lBuffIconList[i].transform.localPosition.x - m_pBuffDestination.transform.localPosition.x);

      if(i == 0)
      {
        getDistance = distance;
        getBuff = m_lBuffIconList[i].GetComponent<InvasionScene_Buff>();
        continue;
      }

      if(getDistance > distance)
      {
        getDistance = distance;
        getBuff = m_lBuffIconList[i].GetComponent<InvasionScene_Buff>();
      }
    }

    if(!getBuff.GetIsDestroy())  //파괴되지않은 버프일때만
    {
      // Grade value is offset / 125, for example an offset of 30 gives 0.24, which falls in the
      // great band (≤0.3) for 20 points. Icons not yet near the box can exceed 1.0 and grade as
      // bad.
      float getValue = Mathf.Abs(getBuff.transform.localPosition.x - m_pBuffDestination.transform.localPosition.x)/m_fBuffGetMaxDistance;
      int getBuffPoint = 0;

      // Floating grade text spawns at the icon's world position and is self-destroyed by the tween
      // below.
      GameObject buffEfect = Instantiate(m_pBuffEffect,m_pInGamePanel.transform);
      buffEfect.transform.position = getBuff.transform.position;

      if(getValue <= 0.1f)
      {
        getBuffPoint = m_iBuffTouchUnderworldPoint;
        buffEfect.GetComponent<UISprite>().spriteName = "invasion_text_underworld";
        m_pBuffDestination.transform.Find("BoxtouchEffect").GetComponent<ParticleSystem>().Play();
      }
      else if(getValue <= 0.3f)
      {
        getBuffPoint = m_iBuffTouchGreatPoint;
        buffEfect.GetComponent<UISprite>().spriteName = "invasion_text_great";
      }
      else if(getValue <= 0.5f)
      {
        getBuffPoint = m_iBuffTouchNicePoint;
        buffEfect.GetComponent<UISprite>().spriteName = "invasion_text_nice";
      }
      else if(getValue <= 0.8f)
      {
        getBuffPoint = m_iBuffTouchGoodPoint;
        buffEfect.GetComponent<UISprite>().spriteName = "invasion_text_good";
      }
      else
      {
        getBuffPoint = m_iBuffTouchBadPoint;
        buffEfect.GetComponent<UISprite>().spriteName = "invasion_text_bad";
      }

      // Moves the text to local y −280 while fading alpha from 1 to 0 over the same second, then
      // destroys it.
      Sequence seq = DOTween.Sequence();
      seq.Append(buffEfect.transform.DOLocalMoveY(-280,1f));
      float alpha = 1.0f;
      seq.Join(DOTween.To(() => alpha, (float x) => {
        alpha = x;
        buffEfect.GetComponent<UISprite>().alpha = alpha;}, 0f, 1f)
      );
      seq.AppendCallback(() => {
        Destroy(buffEfect);
        seq.Kill();
      });
      seq.Play();

      // Touching a different type discards the current charge: the gauge restarts at this touch's
      // points and the fail sound plays if a charge was in progress.
      if(getBuff.GetId() != m_iNowBuffId)  //다른 종류 버프 획득
      {
        if(m_iNowBuffId != 0)
        {
          SoundManager.Instance.PlayShot("invasion_buff_fail");
        }
        else
        {
          if(getValue <= 0.1f)
          {
            SoundManager.Instance.PlayShot("invasion_buff_underworld");
          }
          else if(getValue <= 0.8f)
          {
            SoundManager.Instance.PlayShot("invasion_buff_success");
          }
          else
          {
            SoundManager.Instance.PlayShot("invasion_buff_fail");
          }
        }

        m_iNowBuffId = getBuff.GetId();
        // Assignment, not addition, so switching type with a great touch leaves the gauge at 20
        // whatever it held before.
        m_iBuffPoint = getBuffPoint;
      }
      else  //같은 종류 버프 획득
      {
        if(getValue <= 0.1f)
        {
          SoundManager.Instance.PlayShot("invasion_buff_underworld");
        }
        else if(getValue <= 0.8f)
        {
          SoundManager.Instance.PlayShot("invasion_buff_success");
        }
        else
        {
          SoundManager.Instance.PlayShot("invasion_buff_fail");
        }

        // Same type accumulates, so 40 + 40 + 20 reaches 100 and fires on the third touch.
        m_iBuffPoint += getBuffPoint;
      }

      // BuffActive reads m_iNowBuffId, so it must run before the id is cleared.
      if(m_iBuffPoint >= 100)  //버프 발동
      {
        BuffActive();
        m_iNowBuffId = 0;
        m_iBuffPoint = 0;
      }

      NowBuffUpdate();

      // Destroyed only after grading, because the grade uses its position.
      getBuff.DestoryBuff();  //사용한 버프 파괴
    }
  }

  /// <summary>
  /// Shows the charging buff's icon, or hides it when the id is 0 or unknown, and maps the gauge
  /// onto the slider, so 60 points gives 0.6.
  /// </summary>
  void NowBuffUpdate()
  {
    m_pInGamePanel.transform.Find("NowBuff/Img").gameObject.SetActive(true);
    if(m_iNowBuffId == 1)
    {
      m_pInGamePanel.transform.Find("NowBuff/Img").GetComponent<UISprite>().spriteName = "invasion_buff_attack";
    }
    else if(m_iNowBuffId == 2)
    {
      m_pInGamePanel.transform.Find("NowBuff/Img").GetComponent<UISprite>().spriteName = "invasion_buff_evasion";
    }
    else if(m_iNowBuffId == 3)
    {
      m_pInGamePanel.transform.Find("NowBuff/Img").GetComponent<UISprite>().spriteName = "invasion_buff_awaken";
    }
    else if(m_iNowBuffId == 4)
    {
      m_pInGamePanel.transform.Find("NowBuff/Img").GetComponent<UISprite>().spriteName = "invasion_buff_stun";
    }
    else
    {
      m_pInGamePanel.transform.Find("NowBuff/Img").gameObject.SetActive(false);
    }
    m_pInGamePanel.transform.Find("NowBuff/Slider").GetComponent<UISlider>().value = m_iBuffPoint/100f;
  }

  /// <summary>
  /// Applies the charged buff's effect and plays a scale-in, hold and scale-out banner for it.
  /// </summary>
  void BuffActive()
  {
    m_pActiveBuffEffect.SetActive(true);
    SoundManager.Instance.PlayShot("invasion_buff_active");
    
    switch(m_iNowBuffId)
    {
      case 1:
        // Attack buff damage equals the summed AP of all grade-2 characters, the same set
        // MyTeamSetting spawns, and is dealt through SufferAp as team 1.
        int buffamount = 0;
        for(int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
          if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
          {
            buffamount += CharacterManager.GetInst().GetCharacterAp(PlayerManager.GetInst().m_lCharacterList[i]);
          }
        }
        SufferAp(1,buffamount);
        m_pActiveBuffEffect.transform.Find("Icon").GetComponent<UISprite>().spriteName = "invasion_buff_attack";
        break;
      case 2:
        for(int j=0; j<m_pMyTeams.m_lUnitList.Count; j++)
        {
          // Each unit gains one more counter for a guaranteed avoid; how the count is used belongs
          // to InvasionScene_Unit.
          m_pMyTeams.m_lUnitList[j].m_iUnconditionalAvoidCnt++;
        }
        m_pActiveBuffEffect.transform.Find("Icon").GetComponent<UISprite>().spriteName = "invasion_buff_evasion";
        break;
      case 3:
        for(int j=0; j<m_pMyTeams.m_lUnitList.Count; j++)
        {
          m_pMyTeams.m_lUnitList[j].m_iUnconditionalCriticalCnt++;
        }
        m_pActiveBuffEffect.transform.Find("Icon").GetComponent<UISprite>().spriteName = "invasion_buff_awaken";
        break;
      case 4:
        for(int j=0; j<m_pEnemyTeams.m_lUnitList.Count; j++)
        {
          // Every enemy unit, dead or alive, gets a 2-second stun call.
          m_pEnemyTeams.m_lUnitList[j].StunStart(2f);
        }
        m_pActiveBuffEffect.transform.Find("Icon").GetComponent<UISprite>().spriteName = "invasion_buff_stun";
        break;
    }
    m_pActiveBuffEffect.transform.Find("ActiveBuffLabel").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_BUFF_ACTIVE_" + m_iNowBuffId);

    // A banner still on screen is killed so that the new sequence does not fight the old one over
    // the same transform.
    if(m_pActiveBuffSeq != null)
    {
      if(m_pActiveBuffSeq.IsPlaying())  //직전의 발동버프가 아직 끝나지 않았다면 끝냄
      {
        m_pActiveBuffSeq.Kill();
      }
    }
    // Banner grows from 0 to 1.5 in 0.5 s, holds 2 s, shrinks to 0 in 0.5 s, then hides and kills
    // its own sequence.
    m_pActiveBuffEffect.transform.localScale = new Vector3(0f,0f,1);
    m_pActiveBuffSeq = DOTween.Sequence();
    m_pActiveBuffSeq.Append(m_pActiveBuffEffect.transform.DOScale(1.5f,0.5f));
    m_pActiveBuffSeq.AppendInterval(2f);
    m_pActiveBuffSeq.Append(m_pActiveBuffEffect.transform.DOScale(0,0.5f));
    m_pActiveBuffSeq.AppendCallback(() => {
      m_pActiveBuffEffect.SetActive(false);
      m_pActiveBuffSeq.Kill();
    });
    m_pActiveBuffSeq.Play();
  }

  /// <summary>
  /// Spawns one unit per grade-2 character with stats from CharacterManager, and sums both current
  /// DP (start value) and max DP (denominator) for the team.
  /// </summary>
  void MyTeamSetting()  //맴버 세팅
  {
    int Alldp = 0;

    for(int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; i++)
    {
      if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)  //영웅 인원만
      {
        GameObject newObj = Instantiate(m_pInvasionUnitRes);
        CharacterManager.CharacterOwn getObj = PlayerManager.GetInst().m_lCharacterList[i];

        newObj.GetComponent<InvasionScene_Unit>().Init(getObj,this);
        // First destination is a random point 0.5–1.5 units from (0, 2.1), in any direction.
        newObj.GetComponent<InvasionScene_Unit>().m_vFirstDestinationPos = new Vector2(0f,2.1f) + GetRandomDir(0,360) * Random.Range(0.5f,1.5f);
        newObj.GetComponent<InvasionScene_Unit>().m_iTeam = 1;
        newObj.GetComponent<InvasionScene_Unit>().m_iAp = CharacterManager.GetInst().GetCharacterAp(getObj);
        newObj.GetComponent<InvasionScene_Unit>().m_iDp = CharacterManager.GetInst().GetCharacterNowDp(getObj);
        newObj.GetComponent<InvasionScene_Unit>().m_iAvoidRate = CharacterManager.GetInst().GetDexData(getObj.GetDex()).m_iInvasionAvoidRate;
        newObj.GetComponent<InvasionScene_Unit>().m_iCriticalRate = CharacterManager.GetInst().GetLuckData(getObj.GetLuck()).m_iInvasionCriticalRate;
        newObj.GetComponent<InvasionScene_Unit>().SetMoveSpeed(m_fUnitMoveSpeed);
        newObj.GetComponent<InvasionScene_Unit>().m_pSkeletonAnim.Skeleton.SetAttachment("teamgreen","teamgreen");
        newObj.GetComponent<InvasionScene_Unit>().tempSrl = getObj.m_iId;
        Alldp += CharacterManager.GetInst().GetCharacterMaxDp(getObj);

        Vector2 startPos = new Vector2(-3f,-2.4f) + SubUtill.GetRandomMoveDir() * Random.Range(-1.5f,1.5f);
        // z is set to y × 0.1, so depth follows vertical position.
        newObj.transform.localPosition = new Vector3(startPos.x,startPos.y,startPos.y * 0.1f);

        m_pMyTeams.m_lUnitList.Add(newObj.GetComponent<InvasionScene_Unit>());
        // Team DP starts from the characters' current DP, so a wounded roster begins below max.
        m_pMyTeams.m_iNowDp += newObj.GetComponent<InvasionScene_Unit>().m_iDp;
      }
    }

    m_pMyTeams.m_iMaxDp = Alldp;
  }

  /// <summary>
  /// Builds the enemy squad from the selected occupation: random base, optional random mask and
  /// suit, and shared AP, avoid and crit rates.
  /// </summary>
  void EnemyTeamSetting()
  {
    InvasionManager.OccupationData getData = InvasionManager.GetInst().m_pNowSelectOccupation;

    for(int i=0; i<getData.m_iUnitCount; i++)
    {
      GameObject newObj = Instantiate(m_pInvasionUnitRes);

      CharacterManager.CharacterOwn newChar = new CharacterManager.CharacterOwn();
      // A random base is drawn from the occupation's default id list, which must not be empty.
      newChar.m_pData = CharacterManager.GetInst().CreateCharacterBase(getData.m_aDefaultGenIds[Random.Range(0,getData.m_aDefaultGenIds.Length)]);
      // Forced to grade 2, the same grade the player's units come from.
      newChar.m_pData.m_iGrade = 2;
      newChar.m_lEquipItem = new List<ItemManager.Item>();

      int useMaskId = 0;
      if(getData.m_aMaskIds.Length != 0)
      {
        useMaskId = getData.m_aMaskIds[Random.Range(0,getData.m_aMaskIds.Length)];
      }
      // An id of 0, whether from an empty list or picked from the list, means no mask is equipped.
      if(useMaskId != 0)
      {
        ItemManager.Item mask = new ItemManager.Item();
        mask.m_iId = useMaskId;
        mask.m_iCount = 1;
        newChar.m_lEquipItem.Add(mask);
      }

      int useSuitId = 0;
      if(getData.m_aSuitIds.Length != 0)
      {
        useSuitId = getData.m_aSuitIds[Random.Range(0,getData.m_aSuitIds.Length)];
      }
      if(useSuitId != 0)
      {
        ItemManager.Item suit = new ItemManager.Item();
        suit.m_iId = useSuitId;
        suit.m_iCount = 1;
        newChar.m_lEquipItem.Add(suit);
      }

      newObj.GetComponent<InvasionScene_Unit>().Init(newChar,this);
      newObj.GetComponent<InvasionScene_Unit>().m_vFirstDestinationPos = new Vector2(0f,2.1f) + GetRandomDir(0,360) * Random.Range(0.5f,1.5f);
      newObj.GetComponent<InvasionScene_Unit>().m_iTeam = 2;
      newObj.GetComponent<InvasionScene_Unit>().m_iAp = getData.m_iAp;
      // Enemy units carry no own DP; the team pool comes from m_iTotalDp instead.
      newObj.GetComponent<InvasionScene_Unit>().m_iDp = 0;
      newObj.GetComponent<InvasionScene_Unit>().m_iAvoidRate = getData.m_iAvoidRate;
      newObj.GetComponent<InvasionScene_Unit>().m_iCriticalRate = getData.m_iCriticalRate;
      newObj.GetComponent<InvasionScene_Unit>().SetMoveSpeed(m_fUnitMoveSpeed);
      newObj.GetComponent<InvasionScene_Unit>().m_pSkeletonAnim.Skeleton.SetAttachment("teamred","teamred");
      // The loop index stands in for a character id here, since these characters are not owned.
      newObj.GetComponent<InvasionScene_Unit>().tempSrl = i;

      Vector2 startPos = new Vector2(2.6f,6.6f) + SubUtill.GetRandomMoveDir() * Random.Range(-1.5f,1.5f);
      newObj.transform.localPosition = new Vector3(startPos.x,startPos.y,startPos.y * 0.1f);

      m_pEnemyTeams.m_lUnitList.Add(newObj.GetComponent<InvasionScene_Unit>());

    }

    m_pEnemyTeams.m_iMaxDp = getData.m_iTotalDp;
    // Enemy starts at full DP, unlike the player team.
    m_pEnemyTeams.m_iNowDp = m_pEnemyTeams.m_iMaxDp;
  }

  public Group GetMyTeam()
  {
    return m_pMyTeams;
  }

  public Group GetEnemyTeam()
  {
    return m_pEnemyTeams;
  }

  /// <summary>
  /// Ascending AP+DP; enemy units all tie, because they share AP and have DP 0, and List.Sort is
  /// not stable, so their order is not fixed.
  /// </summary>
  void SortGroupByApDp(Group group)
  {
    group.m_lUnitList.Sort(delegate(InvasionScene_Unit A, InvasionScene_Unit B)  //ap+dp값이 작은게 앞쪽에~
    {
  		if ((A.m_iAp + A.m_iDp) < (B.m_iAp + B.m_iDp))
      {
  			return -1;
      }
  		else if ((A.m_iAp + A.m_iDp) > (B.m_iAp + B.m_iDp))
      {
  			return 1;
      }
  		else
      {
  			return 0;
      }
  	});
  }

  /// <summary>
  /// team names the attacker (1 = player); damage is taken from the other team's pool. This is the
  /// only method here that lowers DP, and it always refreshes the bars.
  /// </summary>
  public void SufferAp(int team,int damage)
  {
    Group getAttackTeam;
    Group getSufferTeam;

    if(team == 1)
    {
      getAttackTeam = GetMyTeam();
      getSufferTeam = GetEnemyTeam();  
    }
    else
    {
      getAttackTeam = GetEnemyTeam();
      getSufferTeam = GetMyTeam();
    }

    getSufferTeam.m_iNowDp -= damage;

    // Knockout: the loser's living units die, the winner's living units go to Victory, and the
    // game ends.
    if(getSufferTeam.m_iNowDp <= 0)  //KO승
    {
      getSufferTeam.m_iNowDp = 0;

      for(int i=0; i<getSufferTeam.m_lUnitList.Count; i++)
      {
        if(getSufferTeam.m_lUnitList[i].GetUnitState() != InvasionScene_Unit.UnitState.Dead)
        {
          getSufferTeam.m_lUnitList[i].SetUnitState(InvasionScene_Unit.UnitState.Dead);
        }
      }

      for(int i=0; i<getAttackTeam.m_lUnitList.Count; i++)
      {
        if(getAttackTeam.m_lUnitList[i].GetUnitState() != InvasionScene_Unit.UnitState.Dead)
        {
          getAttackTeam.m_lUnitList[i].SetUnitState(InvasionScene_Unit.UnitState.Victory);
        }
      }

      Gameover();
    }
    else  //체력이 남았다면 (한명이라도 살아있다면)
    {
      // Survivors = floor(units × DP share) + 1, for example 10 units at 450/1000 gives 4 + 1 = 5,
      // so 5 should be dead. The +1 keeps at least one unit alive while DP > 0.
      float teamDpRate = getSufferTeam.m_iNowDp/(float)getSufferTeam.m_iMaxDp;
      int getUnitCount = (int)(getSufferTeam.m_lUnitList.Count * teamDpRate);
      getUnitCount+= 1;
      int deadCount = getSufferTeam.m_lUnitList.Count - getUnitCount;
      int nowDeadCount = 0;

      for(int i=0; i<getSufferTeam.m_lUnitList.Count; i++)
      {
        if(getSufferTeam.m_lUnitList[i].GetUnitState() == InvasionScene_Unit.UnitState.Dead)
        {
          nowDeadCount++;
        }
      }

      // Only the shortfall is killed, so units already dead count toward the quota and nothing is
      // revived.
      if(nowDeadCount < deadCount)
      {
        // First pass: for each attacker in the Attack state, its living current target dies, and
        // every attacker aimed at it is sent back to TargetMove to find a new one.
        for(int i=0; i<getAttackTeam.m_lUnitList.Count; i++)
        {
          if(getAttackTeam.m_lUnitList[i].GetUnitState() == InvasionScene_Unit.UnitState.Attack)
          {
            if(getAttackTeam.m_lUnitList[i].m_pMyTempTargetUnit.GetUnitState() != InvasionScene_Unit.UnitState.Dead)
            {
              InvasionScene_Unit nowAttackedUnit = getAttackTeam.m_lUnitList[i].m_pMyTempTargetUnit; //해당공격팀에서 응전해준 유닛

              nowAttackedUnit.SetUnitState(InvasionScene_Unit.UnitState.Dead); //응전해줬던 유닛은 사망시키고

              for(int j=0; j<getAttackTeam.m_lUnitList.Count; j++) //그 유닛을 타겟삼았던 유닛들 다시 타겟찾기
              {
                if(getAttackTeam.m_lUnitList[j].m_pMyTempTargetUnit == nowAttackedUnit)
                {
                  if(getAttackTeam.m_lUnitList[j].GetUnitState() != InvasionScene_Unit.UnitState.Dead)
                  {
                    getAttackTeam.m_lUnitList[j].SetUnitState(InvasionScene_Unit.UnitState.TargetMove);
                  }
                }
              }

              nowDeadCount++;
              if(nowDeadCount == deadCount)
              {
                break;
              }
            }
          }
        }

        // Second pass fills any remaining quota from the suffering team in list order, which after
        // sorting means lowest AP+DP first.
        if(nowDeadCount < deadCount)
        {
          for(int i=0; i<getSufferTeam.m_lUnitList.Count; i++)
          {
            if(getSufferTeam.m_lUnitList[i].GetUnitState() != InvasionScene_Unit.UnitState.Dead)
            {
              InvasionScene_Unit nowAttackedUnit = getSufferTeam.m_lUnitList[i]; //체력바 낮은 팀에서 유닛

              nowAttackedUnit.SetUnitState(InvasionScene_Unit.UnitState.Dead);

              for(int j=0; j<getAttackTeam.m_lUnitList.Count; j++) //그 유닛을 타겟삼았던 유닛들 다시 타겟찾기
              {
                if(getAttackTeam.m_lUnitList[j].m_pMyTempTargetUnit == nowAttackedUnit)
                {
                  if(getAttackTeam.m_lUnitList[j].GetUnitState() != InvasionScene_Unit.UnitState.Dead)
                  {
                    getAttackTeam.m_lUnitList[j].SetUnitState(InvasionScene_Unit.UnitState.TargetMove);
                  }
                }
              }
              
              nowDeadCount++;
              if(nowDeadCount == deadCount)
              {
                break;
              }
            }
          }
        }
      }
    }

    UpdateDpBar();
  }

  /// <summary>
  /// Ratios divide by m_iMaxDp, so it must be set before the first call from Start.
  /// </summary>
  void UpdateDpBar()
  {
    m_pMyTeamDpLabel.text = m_pMyTeams.m_iNowDp + "/" + m_pMyTeams.m_iMaxDp;
    m_pEnemyTeamDpLabel.text = m_pEnemyTeams.m_iNowDp + "/" + m_pEnemyTeams.m_iMaxDp;

    m_pMyTeamObj.transform.Find("Slider").GetComponent<UISlider>().value = (float)m_pMyTeams.m_iNowDp/(float)m_pMyTeams.m_iMaxDp;
    m_pEnemyTeamObj.transform.Find("Slider").GetComponent<UISlider>().value = (float)m_pEnemyTeams.m_iNowDp/(float)m_pEnemyTeams.m_iMaxDp;
  }

  /// <summary>
  /// Clearing m_isAttacking stops buff spawning and touches; the result appears 3 seconds later.
  /// </summary>
  void Gameover()
  {
    SoundManager.Instance.StopAudioSource(m_aInvasionAudio[0]);
    SoundManager.Instance.StopAudioSource(m_aInvasionAudio[1]);

    m_isAttacking = false;
    StartCoroutine(ShowGameResult(3));
  }

  IEnumerator ShowGameResult(float delay)
  {
    yield return new WaitForSeconds(delay);
    m_pGameResultImg.SetActive(true);

    // Child count is read once and index 0 is destroyed immediately each time, so the remaining
    // children shift down until the grid is empty.
    int rewardCount = m_pRewardGrid.transform.childCount;
    for(int i=0; i<rewardCount; i++)
    {
      Transform rewardSet = m_pRewardGrid.transform.GetChild(0);
      DestroyImmediate(rewardSet.gameObject);
    }

    int paneltyCount = m_pPaneltyCitizenGrid.transform.childCount;
    for(int i=0; i<paneltyCount; i++)
    {
      Transform paneltySet = m_pPaneltyCitizenGrid.transform.GetChild(0);
      DestroyImmediate(paneltySet.gameObject);
    }

    // Any DP left on the player side counts as a win, since SufferAp clamps the loser to exactly
    // 0.
    if(m_pMyTeams.m_iNowDp != 0)  //승리
    {
      SoundManager.Instance.PlayShot("win");
      m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName = "lobby_pvp_result_win";
      m_pGameResultImg.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_REWARD");

      // Each reward row is (type, id, count).
      for(int i=0; i<InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards.GetLength(0); i++)
      {
        GameObject contentObj = NGUITools.AddChild(m_pRewardGrid.gameObject,m_pRewardContent);
        int newType = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i,0];
        int newId = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i,1];
        int newCount = InvasionManager.GetInst().m_pNowSelectOccupation.m_aRewards[i,2];

        contentObj.GetComponent<InvasionScene_RewardContent>().Init(newType,newId,newCount);
      }

      m_pRewardGrid.GetComponent<UIGrid>().Reposition();
    }
    else  //패배
    {
      SoundManager.Instance.PlayShot("lose");
      m_pGameResultImg.transform.Find("Result").GetComponent<UISprite>().spriteName = "lobby_pvp_result_lose";
      m_pGameResultImg.transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("INVASION_PANELTY_CITIZEN");

      // Starts empty on a loss, so a roster at or below the cap yields no penalty entries and the
      // empty-penalty branch below runs.
      m_lPaneltySrl = new List<int>();

      // The cap compares the whole roster size, of any grade, against the INVASION_PENALTY_MAX_CNT
      // constant.
      if(PlayerManager.GetInst().m_lCharacterList.Count>int.Parse(GlobalManager.GetInst().GetConstValue("INVASION_PENALTY_MAX_CNT")))
      {
        List<int> ableCharacterSrls = new List<int>();

        for(int i=0; i<PlayerManager.GetInst().m_lCharacterList.Count; i++)
        {
          if(PlayerManager.GetInst().m_lCharacterList[i].m_pData.m_iGrade == 2)
          {
            bool isRoomEmployee = false;
            // Grade-2 characters assigned to a room of type 1 are exempt from the penalty.
            if(RoomManager.GetInst().GetIsCharacterFloorData(PlayerManager.GetInst().m_lCharacterList[i].m_iId)!=null)
            {
              if(RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetIsCharacterFloorData(PlayerManager.GetInst().m_lCharacterList[i].m_iId).m_iShelterRoomId).m_iType == 1)
              {
                isRoomEmployee = true;
              }
            }

            if(!isRoomEmployee)
            {
              ableCharacterSrls.Add(PlayerManager.GetInst().m_lCharacterList[i].m_iId);
            }
          }
        }

        // The penalty count comes from INVASION_PENALTY_CNT_RATE, parsed as two-column rows and
        // resolved by SubUtill.
        int getCount = SubUtill.GetTwoArrayRandomValue(SubUtill.GetIntTwoArrayStr(GlobalManager.GetInst().GetConstValue("INVASION_PENALTY_CNT_RATE"),2));
        
        if(ableCharacterSrls.Count <= getCount)  //모든 영웅 수 보다 벌칙 인원이 같거나 더많으면 전부 벌칙대상
        {
          m_lPaneltySrl = ableCharacterSrls;
        }
        else
        {
          // Draws without replacement, so no character is penalized twice.
          for(int i=0; i<getCount; i++)
          {
            int getRandom = Random.Range(0,ableCharacterSrls.Count);
            m_lPaneltySrl.Add(ableCharacterSrls[getRandom]);
            ableCharacterSrls.RemoveAt(getRandom);
          }
        }
      }

      if(m_lPaneltySrl.Count != 0)
      {
        for(int i=0; i<m_lPaneltySrl.Count; i++)
        {
          // Each penalized id is looked up in the roster to fill its card; an id with no match
          // leaves the card uninitialized.
          GameObject contentObj = NGUITools.AddChild(m_pPaneltyCitizenGrid.gameObject,m_pPaneltyCitizenContent);
          contentObj.transform.localPosition = new Vector3(1.1f,1.1f,1);

          for(int j=0; j<PlayerManager.GetInst().m_lCharacterList.Count; j++)
          {
            if(m_lPaneltySrl[i] == PlayerManager.GetInst().m_lCharacterList[j].m_iId)
            {
              contentObj.GetComponent<InvasionScene_PaneltyCitizenContent>().Init(PlayerManager.GetInst().m_lCharacterList[j]);
              break;
            }
          }

          
        }
        
        m_pPaneltyCitizenGrid.GetComponent<UIGrid>().Reposition();
      }
      else  //벌칙 유저 없음
      {
        m_pGameResultImg.transform.Find("BackGround").gameObject.SetActive(false);
        m_pGameResultImg.transform.Find("Label").gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Reports the win flag and the penalty ids; on a win m_lPaneltySrl is never assigned by this
  /// class, so it goes out as null.
  /// </summary>
  public void InvasionEndBtn()
  {
    m_pInvasionWebRequest.InvasionEnd(m_pMyTeams.m_iNowDp == 0 ? false : true,m_lPaneltySrl);
  }

  /// <summary>
  /// Rotates Vector3.up about z by a random angle in [min, max], giving a unit vector in the xy
  /// plane; (0, 360) covers every direction.
  /// </summary>
  Vector2 GetRandomDir(float minAngle, float maxAngle)
  {
    Vector3 dir = Vector3.up;
    Quaternion randomRot = Quaternion.Euler(0, 0, Random.Range(minAngle, maxAngle));
    return randomRot * dir;
  }

  /// <summary>
  /// Plays the battle-start and battle loop cues on every call, then starts the buff phase only
  /// when every unit of both teams is in the Attack state.
  /// </summary>
  public void AllAttackCheck()  //영입시 모두 공격상태가 됐는지 체크
  {
    SoundManager.Instance.PlayAudioSource(m_aInvasionAudio[0],"invasion_battle_start",true);
    SoundManager.Instance.PlayAudioSource(m_aInvasionAudio[1],"invasion_battle",true);
    
    int mostCount = GetMyTeam().m_lUnitList.Count + GetEnemyTeam().m_lUnitList.Count;
    int nowCount = 0;

    for(int i=0; i<GetMyTeam().m_lUnitList.Count; i++)
    {
      if(GetMyTeam().m_lUnitList[i].GetUnitState() == InvasionScene_Unit.UnitState.Attack)
      {
        nowCount++;
      }
    }
    
    for(int i=0; i<GetEnemyTeam().m_lUnitList.Count; i++)
    {
      if(GetEnemyTeam().m_lUnitList[i].GetUnitState() == InvasionScene_Unit.UnitState.Attack)
      {
        nowCount++;
      }
    }

    if(mostCount == nowCount)  //모두 공격상태가 되면
    {
      m_isAttacking = true;
      // Arms the first spawn delay at once, because Update only starts counting after
      // m_isAttacking turns on.
      NextBuffTimeSet();  //버프 생성주기 세팅
    }
  }  

  /// <summary>
  /// Each panel helper activates the feedback panel object before delegating, so the panel is shown
  /// even if it was hidden.
  /// </summary>
  public void OpenOkPanel(string str, UI_Ok.State state)
  {
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenOkPanel(str, state);
  }

  public void OpenOkCancelPanel(string str, UI_OkCancel.State state, bool isImg, System.Net.Json.JsonObjectCollection jsonData = null)
  {
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenOkCancelPanel(str, state, isImg, jsonData);
  }

  public void OpenLoadingPanel(string str)
  {
    m_pFeedBackPanel.gameObject.SetActive(true);
    m_pFeedBackPanel.OpenLoadingPanel(str);
  }

  /// <summary>
  /// Unlike the open helpers, this one leaves the panel object's active state alone.
  /// </summary>
  public void CloseLoadingPanel()
  {
    m_pFeedBackPanel.CloseLoadingPanel();
  }
}
