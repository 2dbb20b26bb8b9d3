/*
 * Scales the max gauge of a unit's equipped skills by m_fCoolValue while the trigger lasts. Start
 * saves each non-null slot's original max gauge, keyed by slot index, and applies the scaled
 * value. OnDestroy writes the saved values back and empties the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTriggerSkillCoolDown : CTrigger {

    private float m_fCoolValue;
	private Dictionary <byte, float> m_dicSkillGauge = new Dictionary <byte, float> ();

	public CTriggerSkillCoolDown (float fStartTime, float fDurationTime, int iIndex, float fCoolValue) : base (fStartTime, fDurationTime, iIndex)
    {
        m_fCoolValue = fCoolValue;
    }

	public override void		Start ()
	{
		CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
		CUnit pUser = pUnitManger.GetUnit (iIndex);
		if (pUser == null)
		{
			return;
		}
		for (byte i = 0; i < pUser.pPlayerInfo.lstEquipSkill.Count; i++)
		{
			CPlayerInfo.cEquipSkill pEquipSkill = pUser.pPlayerInfo.lstEquipSkill[i];
			if (pEquipSkill == null) {
				continue;
			}

			// The key check stops a second Start from saving an already scaled value as the
			// original.
			if (m_dicSkillGauge.ContainsKey (i) == false)
			{
				m_dicSkillGauge.Add (i, pEquipSkill.fMaxSkillGage);

				// A max gauge of 100 with m_fCoolValue 0.8 becomes 80 here, and 100 comes back in
				// OnDestroy.
				pUser.pPlayerInfo.ChangeSkillMaxGauge (i, pEquipSkill.fMaxSkillGage * m_fCoolValue);
			}
		}
    }

    public override void		OnDestroy ()
    {
		CUnitManager pUnitManger = (CUnitManager)Manager (EManagerID.MI_UNIT_MANAGER);
		CUnit pUser = pUnitManger.GetUnit (iIndex);
		if (pUser == null)
		{
			return;
		}
		for (byte i = 0; i < pUser.pPlayerInfo.lstEquipSkill.Count; i++)
		{
			CPlayerInfo.cEquipSkill pEquipSkill = pUser.pPlayerInfo.lstEquipSkill[i];
			if (pEquipSkill == null) {
				continue;
			}

			// Only slots recorded in Start are restored; slots added since keep their current
			// gauge.
			if (m_dicSkillGauge.ContainsKey (i) == true)
			{
				pUser.pPlayerInfo.ChangeSkillMaxGauge (i, m_dicSkillGauge[i]);
			}
		}

		m_dicSkillGauge.Clear ();
    }

    public override void		Update ()
    {
        
    }
}
