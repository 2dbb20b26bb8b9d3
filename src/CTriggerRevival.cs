/*
 * Revives a monster over the trigger's duration. Start adds three monster skills, plays a named
 * animation or Die, sets HP to a fraction of max, refreshes the HP display and freezes motion.
 * Update pulses a rim-light shader while the monster lives and no color-change trigger runs on it.
 * OnDestroy, for a living monster only, undoes the freeze and immunity skills, restores the shader
 * and queues HP recovery.
 */
using UnityEngine;

public class CTriggerRevival : CTrigger {

    private int m_iMonsterIndex;
    private float m_fHpValue;
    private string m_strMontion;

    private float m_fColorTime;
    /// <summary>
    /// Half of one pulse cycle in seconds; a full brighten-and-dim cycle takes twice this.
    /// </summary>
    private float m_fChangeTime = 0.5f;

    /// <summary>
    /// The index is kept in m_iMonsterIndex rather than the base trigger, and each method looks the
    /// monster up by it, returning early when it is gone.
    /// </summary>
    public CTriggerRevival (float fStartTime, float fDurationTime, int iIndex, float fHpValue, string strAnimation) : base (fStartTime, fDurationTime)
	{
        m_iMonsterIndex = iIndex;
        m_fHpValue = fHpValue;
        m_strMontion = strAnimation;
    }

	// 초기화
	public override void		Start ()
	{
		CVisualControl pVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
		CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager (EManagerID.MI_UI_MANAGER);

		CUnit pGoalMonster = pUnitManger.GetUnit (m_iMonsterIndex);
		if (pGoalMonster == null) {
			return;
		}

        CAIManager pAIManager = (CAIManager)Manager (EManagerID.MI_AI_MANAGER);
		// OnDestroy later removes the linkImmune, superArmor and optionImmune skill types from
		// this monster.
		pAIManager.CreateMonsterSkill(pGoalMonster, 3101, true, true, true, false);
		pAIManager.CreateMonsterSkill(pGoalMonster, 1601, true, true, true, false);
		pAIManager.CreateMonsterSkill(pGoalMonster, 3301, true, true, true, false);

        // 애니메이션 적용
        CAnimatorController.e_State eState = CAnimatorController.e_State.Die;

		if (string.IsNullOrEmpty (m_strMontion) == false) {
			eState = pVisualControl.GetAnimAtString (m_strMontion);
		}

		pGoalMonster.SetAnimState((int)eState, true);

        // 체력 조절
        float fHP = Mathf.FloorToInt(pGoalMonster.pUnitInfo.fMaxHP * m_fHpValue);
        // 현재체력
        float fCurrentHp = pGoalMonster.pUnitInfo.fHP;
        // 업데이트 체력
        pGoalMonster.pUnitInfo.fHP = fHP;

        // multi체크
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
        if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.gold
            || pMapManager.sMapInfo.eType == stMapInfo.e_Type.exp || pMapManager.sMapInfo.eType == stMapInfo.e_Type.illusion)
        {
            pUIManager.UpdateGoldHP(pGoalMonster, null);
        }

        if (pGoalMonster.sCardInfo.eGrade == stCardInfo.e_Grade.boss || pGoalMonster.sCardInfo.eGrade == stCardInfo.e_Grade.boss_hp)
        {
            // fHP is already floor(fMaxHP * m_fHpValue), e.g. 1000 * 0.3 = 300, while fCurrentHp
            // still holds the HP from before, which is what the boss bar receives.
            pUIManager.UpdateBossHP(pGoalMonster, fCurrentHp);
        }
        else
        {
            pUIManager.AddText2DUI("Prefabs/UI/play_monsterHP", pGoalMonster, CUIManager.cGameText.e_Type.hpbar, string.Empty, false,
                pGoalMonster.pUnitInfo.fHP, pGoalMonster.pUnitInfo.fMaxHP);
        }
        // 동작을 하지 않도록 한다.
        pGoalMonster.pUnitInfo.bMotionStop = true;
	}

    public override void	Update ()
	{
		CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
		CUnit pGoalMonster = pUnitManger.GetUnit (m_iMonsterIndex);

        if (pGoalMonster == null)
        {
            return;
        }

		// A dead monster gets no pulse; the same flag decides whether OnDestroy restores it.
		if (pGoalMonster.pUnitInfo.bDied) {
			return;
		}

        // A running CTriggerChangeShaderColor on this visual takes priority, so the pulse pauses
        // until it ends.
        CTriggerManager pTriggerManager = (CTriggerManager) Manager (EManagerID.MI_TRIGGER_MANAGER);
        // 이팩트 중이면
        if (pTriggerManager.IsExistTrigger (pGoalMonster.pVisual.sVisualIndex,
			typeof(CTriggerChangeShaderColor)) == true)
        {
            return;
        }

		// 쉐이더 체크
		CVisualManager pVisualManager = (CVisualManager) Manager (EManagerID.MI_START_INIT);

		string strShader = pVisualManager.GetShaderName(pGoalMonster.sVisualIndex);

		if (strShader == "Outlined/Toon2")
			return;

        // 색상변환.
        m_fColorTime += Time.deltaTime;

        // The timer wraps after twice m_fChangeTime, 1 second with the default 0.5.
        if (m_fChangeTime * 2 < m_fColorTime)
        {
            m_fColorTime = 0;
        }

        // The rim power ramps from 1 to 5 in the first half of the cycle and back down in the
        // second. At 0.25 s it is 1 + 0.5 * 4 = 3, and at 0.75 s it is 1 + ((0.5 - 0.25) / 0.5) *
        // 4 = 3.
        float fColorValue = 1;
        if (m_fColorTime < m_fChangeTime)
        {
            fColorValue += (m_fColorTime / m_fChangeTime) * 4;
        }
        else
        {
            fColorValue += ((m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime) * 4;
        }

        pVisualManager.ChangeShaderColor (pGoalMonster.sVisualIndex, "Toony Gooch/Toony Gooch RimLight", "_Color", Color.white, "_RimColor", Color.white, "_RimPower", fColorValue);
    }

    // 종료 시 호출.
    public override void	OnDestroy ()
	{
		CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
		CUnit pGoalMonster = pUnitManger.GetUnit (m_iMonsterIndex);

        if (pGoalMonster == null)
        {
            return;
        }

        if (pGoalMonster.pUnitInfo.bDied == false)
        {
			// 동작 가능
			pGoalMonster.pUnitInfo.bMotionStop = false;

			// 부활 완료 리셋
			pGoalMonster.pUnitInfo.bRevivalIng = false;

			// 몬스터 인지 이상 변경 상태 초기화
			pGoalMonster.pMonsterInfo.RemoveMonsterSkill (stMonsterSkill.e_Type.linkImmune);
			pGoalMonster.pMonsterInfo.RemoveMonsterSkill (stMonsterSkill.e_Type.superArmor);
			pGoalMonster.pMonsterInfo.RemoveMonsterSkill (stMonsterSkill.e_Type.optionImmune);

			CVisualManager		pVisualManager = (CVisualManager)Manager (EManagerID.MI_START_INIT);
			pVisualManager.RestoreShader(pGoalMonster.sVisualIndex);

			// 동작
			pGoalMonster.SetAnimState((int)CAnimatorController.e_State.Idle, true);

            // 서서히 회복.
            int iHpValue = Mathf.FloorToInt(pGoalMonster.pUnitInfo.fHP * 5);
            // The recovery amount is five times the current HP, floored, so 300 HP queues 1500,
            // spread over a 0.5-second CTriggerRecoverHp.
            CTriggerManager pTriggerManger = (CTriggerManager)Manager (EManagerID.MI_TRIGGER_MANAGER);
			pTriggerManger.CreateTrigger (new CTriggerRecoverHp (Time.time, 0.5f, m_iMonsterIndex, iHpValue));
        }
    }
}
