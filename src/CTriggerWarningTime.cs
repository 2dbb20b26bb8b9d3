using UnityEngine;

/// <summary>
/// Shows a warning circle of fRange on the ground where a missile will fall, for fTime seconds.
/// </summary>
public class CTriggerWarningTime : CTrigger
{
	string	m_strPrefab;
	Vector3	m_v3Position;
	float	m_fRange;
	float	m_fTime;

	public CTriggerWarningTime(int iIndex, int iMissileIndex, float fStartTime, float fDurationTime, string strPrefab, Vector3 v3Position, float fRange, float fTime) : base(fStartTime, fDurationTime, iIndex)
	{
		m_strPrefab = strPrefab;
		m_v3Position = v3Position;
		m_fRange = fRange;
		m_fTime = fTime;
	}

	public override void Start()
	{
		CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
		pUIManager.AddDamageFX(m_strPrefab, m_v3Position, m_fRange, m_fTime, false, true);
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
	}
}
