using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 몬스터 그룹 생성: 그룹 테이블의 줄마다 위치를 중심으로 거리만큼 떨어진 원 위에 등장 수만큼
/// 회전 간격을 두고 몬스터를 바로 만든다. 그룹명은 몬스터에 남아 그룹 제거에 쓰인다.
/// </summary>
public class CMapActCreateGroup : CMapAction
{
	private string m_strGroup;

	public CMapActCreateGroup(string strGroup)
	{
		m_eAction = e_Action.createGroup;
		m_strGroup = strGroup;
	}

	public string strGroup { get { return m_strGroup; } }

	public override void Clear()
	{
		m_bProcess = false;
		m_fActionTime = 0.0f;
		m_bComplete = false;
		m_bKeepAction = false;
	}

	public override void Action(CGameMain pGameMain)
	{
		if (m_fActionTime == 0.0f) { m_fActionTime = pGameMain.GameTime(); }
		if (pGameMain.GameTime() < m_fDelayTime + m_fActionTime) { return; }
		if (m_bProcess) { return; }
		m_bProcess = true;

		CMapManager pMapManager = (CMapManager)pGameMain.Manager(CManager.EManagerID.MI_MAP_MANAGER);
		CUnitManager pUnitManager = (CUnitManager)pGameMain.Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		List<stGroupMonster> lstGroupMonster = pMapManager.GetGroupMonsterList(m_strGroup);
		if (lstGroupMonster == null) { m_bComplete = true; return; }

		for (int i = 0; i < lstGroupMonster.Count; i++)
		{
			stGroupMonster sGroupMonster = lstGroupMonster[i];

			// Each row gets its own one-off regen point at its centre, keyed with "group" (the
			// monsters keep the given rotation) and ':' (random regen picks never choose it).
			stMapRegen sMapRegen = new stMapRegen();
			sMapRegen.strIndex = "group" + m_strGroup + ":" + sGroupMonster.iIndex;
			sMapRegen.v3Position = sGroupMonster.v3Position;
			sMapRegen.strRegenEffect = sGroupMonster.strFX;
			List<stMapRegen> lstMapRegen = new List<stMapRegen>();
			lstMapRegen.Add(sMapRegen);
			pMapManager.AddMapRegenList(lstMapRegen);
			lstMapRegen = pMapManager.CheckedGetlstMapRegen(sMapRegen.strIndex);

			for (int j = 0; j < sGroupMonster.btCount; j++)
			{
				float fAngle = sGroupMonster.fRotation + j * 360.0f / sGroupMonster.btCount;
				Vector3 v3Position = sGroupMonster.v3Position;
				v3Position.x += sGroupMonster.fDistance * Mathf.Sin(fAngle * Mathf.Deg2Rad);
				v3Position.z += sGroupMonster.fDistance * Mathf.Cos(fAngle * Mathf.Deg2Rad);

				// The monster faces out from the centre.
				stMapRegen sRegen = lstMapRegen[0];
				sRegen.v3CreateRotation = new Vector3(0.0f, fAngle, 0.0f);
				lstMapRegen[0] = sRegen;

				pUnitManager.CreateMonster(m_iIndex, 0, sGroupMonster.iMonsterIndex, sMapRegen.strIndex, v3Position, 0.0f, m_strGroup);
			}
		}

		m_bComplete = true;
	}
}
