using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 몬스터 스킬의 부모. CAIManager 가 스킬 테이블(stMonsterSkill)로 만들어 유닛의 lstMonsterSkill 에 넣고,
/// 처음 한번 Start, 이후 매 프레임 Update 를 부른다. OnDestroy 가 불리면 끝난 스킬로 보고 목록에서 뺀다.
/// 매니저 목록을 가지므로 CManager 를 상속한다.
/// </summary>
public abstract class CMonsterSkill : CManager
{
    public enum e_RandomKind
    {
        WalkRunChageRandom = 105,               // 랜덤 테이블 선택 번호
    }

    protected CUnit             m_pUnit;
    protected stMonsterSkill    m_sMonsterSkill;
    protected int               m_iIndex;       // 스킬 테이블 인덱스
    protected bool              m_bActiveSkill  = true;
    protected bool              m_bStart        = false;
    protected bool              m_bDestroy      = false;

    public CMonsterSkill() : base(EManagerID.MI_AI_MANAGER, 0f)
    {
    }

    public void SetData(CUnit pUnit, stMonsterSkill sMonsterSkill, bool bActiveSkill, List<CManager> _lstManager)
    {
        m_pUnit         = pUnit;
        m_sMonsterSkill = sMonsterSkill;
        m_iIndex        = sMonsterSkill.iIndex;
        m_bActiveSkill  = bActiveSkill;
        lstManager      = _lstManager;
    }

    public stMonsterSkill sMonsterSkill
    {
        get { return m_sMonsterSkill; }
        set { m_sMonsterSkill = value; }
    }

    public int iIndex
    {
        get { return m_iIndex; }
        set { m_iIndex = value; }
    }

    /// <summary>
    /// false 면 패시브 스킬(몬스터가 지니고만 있는 스킬).
    /// </summary>
    public bool bActiveSkill
    {
        get { return m_bActiveSkill; }
        set { m_bActiveSkill = value; }
    }

    public bool bStart
    {
        get { return m_bStart; }
        set { m_bStart = value; }
    }

    public bool bDestroy
    {
        get { return m_bDestroy; }
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        yield break;
    }

    //	외부로부터의 입력을 받기 전	한번 초기화
    public virtual void Start()
    {
    }

    //	매 프레임마다 업데이트
    public override void Update()
    {
    }

    //	스킬 종료. 다음 AI 갱신 때 목록에서 빠진다.
    public override void OnDestroy()
    {
        m_bDestroy = true;
    }

    /// <summary>
    /// 스킬 테이블의 애니메이션을 스킬 모션으로 요청한다. 모션 속도가 있으면 그 상태에만 적용되게 남긴다.
    /// </summary>
    protected void SetSkillAnimation()
    {
        if (string.IsNullOrEmpty(m_sMonsterSkill.strAnimation))
            return;

        CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        CAnimatorController.e_State eState = pVisualControl.GetAnimAtString(m_sMonsterSkill.strAnimation);

        if (m_sMonsterSkill.fMotionSpeed != 0f && m_pUnit.pMonsterInfo != null)
        {
            m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.bProcess  = true;
            m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.eState    = eState;
            m_pUnit.pMonsterInfo.sAddSkillMotionSpeed.fSpeed    = m_sMonsterSkill.fMotionSpeed;
        }

        m_pUnit.SetAnimState((int)eState, true);
        m_pUnit.SetMonsterCurrentMotionSpeed(eState);
    }

    /// <summary>
    /// 스킬의 미사일들을 v3Target 으로 발사한다. 미사일마다 테이블의 발사 수, 간격, 지연을 따른다.
    /// </summary>
    protected void LaunchMissile(Vector3 v3Target)
    {
        if (m_sMonsterSkill.lstMissileIndex == null)
            return;

        CMissileManager pMissileManager = (CMissileManager)Manager(EManagerID.MI_MISSILE_MANAGER);

        for (int i = 0; i < m_sMonsterSkill.lstMissileIndex.Count; ++i)
        {
            stMissileInfo sMissileInfo = pMissileManager.GetMissileInfo(m_sMonsterSkill.lstMissileIndex[i]);
            if (sMissileInfo.iIndex == 0)
                continue;

            int iCount = Mathf.Max(1, Mathf.Max(sMissileInfo.btCount, m_sMonsterSkill.btMissileCount));
            string strSound = sMissileInfo.strLaunchSound;

            for (int j = 0; j < iCount; ++j)
            {
                // 0, +1, -1, +2, -2 배 간격으로 좌우에 벌린다.
                int iSide = (j % 2 == 0) ? -(j / 2) : j / 2 + 1;

                pMissileManager.CreateMissile(m_pUnit, null, v3Target, sMissileInfo.iIndex, strSound, m_iIndex,
                                              Time.time + sMissileInfo.fFirstDelayTime + j * sMissileInfo.fDiffDelayTime,
                                              sMissileInfo.strStartBipPosition, sMissileInfo.v3StartPosition, Vector3.zero,
                                              CUnit.e_UnitType.monster, sMissileInfo.v3Interval * iSide);
                strSound = string.Empty;
            }
        }
    }
}
