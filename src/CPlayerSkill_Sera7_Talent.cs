/*
 * Shortens the maximum skill gauge of the caster's equipped skills whose index equals entry 0, 1
 * or 3 of lstSkillActive, by fAttackAddDamage percent for fAttackDelay seconds, and shows a head
 * effect and buff icon 5 on the caster. Each cut is computed once per skill index and stored in
 * m_dicCoolTimeReduce; later Starts reuse the stored amount, and OnDestroy adds it back. Example:
 * a gauge of 20 at 25 stores 5, the gauge becomes 15, and OnDestroy returns it to 20. Update calls
 * OnDestroy when the end time passes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start and OnDestroy read entries 0, 1 and 3 of lstSkillActive, so that list needs at least four
/// entries; entry 2 is not compared.
/// </summary>
public class CPlayerSkill_Sera7_Talent : CPlayerSkill
{
	//-------------------------------------------------------------------------------------------------------
	// Declaration
	//-------------------------------------------------------------------------------------------------------

	// 종료 시간
	private float										m_fEndTime;

    // 쿨타임 감축 딕션너리
    private Dictionary<int, float>                      m_dicCoolTimeReduce                 = new Dictionary<int, float>();

	//-------------------------------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------------------------------

	// 생성자
	public CPlayerSkill_Sera7_Talent()
	{

	}
 
	//-------------------------------------------------------------------------------------------------------
	// Override From Class
	//-------------------------------------------------------------------------------------------------------

	// 시작
	public override void Start()
	{     
        // UI 관리자
        CUIManager pUIManager									= (CUIManager)Manager(EManagerID.MI_UI_MANAGER);

        // 트리거 관리자
        CTriggerManager pTriggerManager							= (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);

        // 스킬 이펙트 출력
        pUIManager.AddHeadFx(m_pUnit, m_sSkillLevel.strEffect1, "", 1.0f, true, false, m_sSkillLevel.fAttackDelay);

        // 장착 스킬 확인
        for(int i = 0; i < m_pUnit.pPlayerInfo.lstEquipSkill.Count; ++i)
        {
            // 스킬 정보
            CPlayerInfo.cEquipSkill pEquipSkill                 = m_pUnit.pPlayerInfo.lstEquipSkill[i];

            // 액티브 스킬
            if(pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[0] || pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[1] || pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[3])
            {
                // 쿨타임 감축 딕션너리
                if(!m_dicCoolTimeReduce.ContainsKey(pEquipSkill.iIndex)) m_dicCoolTimeReduce.Add(pEquipSkill.iIndex, pEquipSkill.fMaxSkillGage * m_sSkillLevel.fAttackAddDamage * 0.01f);

                // 쿨타임 감소
                pEquipSkill.fMaxSkillGage                       = pEquipSkill.fMaxSkillGage - m_dicCoolTimeReduce[pEquipSkill.iIndex];
            }
        }

        // 종료 시간
        m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;

        // 버프 매니져에 추가
        pUIManager.AddBuffUnit(m_pUnit, 5, m_fEndTime);
	}

	// 파괴, 스킬이 삭제되어졌을때
	public override void OnDestroy()
	{        
        // 장착 스킬 확인
        for(int i = 0; i < m_pUnit.pPlayerInfo.lstEquipSkill.Count; ++i)
        {
            // 스킬 정보
            CPlayerInfo.cEquipSkill pEquipSkill                 = m_pUnit.pPlayerInfo.lstEquipSkill[i];

            // 액티브 스킬
            if(pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[0] || pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[1] || pEquipSkill.iIndex == m_pUnit.sCharacterInfo.lstSkillActive[3])
            {
                // 쿨타임 감축 딕션너리
                if(m_dicCoolTimeReduce.ContainsKey(pEquipSkill.iIndex)) pEquipSkill.fMaxSkillGage = pEquipSkill.fMaxSkillGage + m_dicCoolTimeReduce[pEquipSkill.iIndex];
            }
        }
        
        // 공통 처리
        CommonOnDestroy();    
	}

	// 갱신
	public override void Update()
	{
		// 종료 시간이 된경우
		if(m_fEndTime < Time.time)
		{
			// 파괴
			OnDestroy();
		}
	}

    // 광선으로 공격하기
    public override bool Shoot(Ray ray)
    {
        // Returns false for every ray, and the ray is not used.
        return false;
    }

	// 공격후 데미지 처리
	public override void DamageAfterProcess()
	{
        // 타격 유닛이 없는 경우
        if(m_pOtherUnit == null) return;
	}

    // 맞은 후 처리
    public override void HitAfterProcess(Vector3 v3Point, float SLOW_PERCENT = 0.0f)
    {
    }
}
