using UnityEngine;

/// <summary>
/// Puts the unit into an animation state when the trigger starts.
/// </summary>
public class CTriggerAnimStateChange : CTrigger
{
	int		m_iState;
	bool	m_bSkillMotion;

	/// <summary>
	/// This overload never sets m_bSkillMotion, so it stays false and the state is always set as a
	/// non-skill motion.
	/// </summary>
	public CTriggerAnimStateChange(float fStartTime, float fDurationTime, int iIndex, CAnimatorController.e_State eState) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iState = (int)eState;
	}

	public CTriggerAnimStateChange(float fStartTime, float fDurationTime, int iIndex, int iState, bool bSkillMotion) : base(fStartTime, fDurationTime, iIndex)
	{
		m_iState = iState;
		m_bSkillMotion = bSkillMotion;
	}

	public override void Start()
	{
		CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		CUnit pUnit = pUnitManager.GetUnit(iIndex);
		// Dead or missing units are skipped.
		if (pUnit == null || pUnit.pUnitInfo.bDied)
			return;

		pUnit.SetAnimState(m_iState, m_bSkillMotion);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
