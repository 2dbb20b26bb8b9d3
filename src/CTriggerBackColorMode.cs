using UnityEngine;

/// <summary>
/// Starts a full-screen colour fade of the battle scene. With a round given, it waits (within its
/// span) until that round's scene has loaded.
/// </summary>
public class CTriggerBackColorMode : CTrigger
{
	Color						m_color;
	CGamePlay.e_BackColorMode	m_eMode;
	float						m_fAccelerator;
	int							m_iRound;
	bool						m_bDone		= false;

	public CTriggerBackColorMode(float fStartTime, float fDurationTime, Color color, CGamePlay.e_BackColorMode eMode, float fAccelerator, int iRound = 0) : base(fStartTime, fDurationTime)
	{
		m_color = color;
		m_eMode = eMode;
		m_fAccelerator = fAccelerator;
		m_iRound = iRound;
	}

	public override void Start()
	{
	}

	public override void OnDestroy()
	{
	}

	public override void Update()
	{
		if (m_bDone || CSingletonMono<CGamePlay>.Instance == null)
			return;

		if (m_iRound != 0)
		{
			CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
			if (!pMapControl.IsGamePlaySceneLoadComplete(m_iRound))
				return;
		}

		m_bDone = true;
		CSingletonMono<CGamePlay>.Instance.BackTextureColor(m_color, m_eMode, m_fAccelerator);
		fEndTime = Time.time;
	}
}
