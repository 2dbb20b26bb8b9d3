/// <summary>
/// Calls the map manager's BackGroundShaderBlack once in Start with the stored shader string;
/// Update and OnDestroy do nothing.
/// </summary>
public class CTriggerBackGroundShaderBlack : CTrigger
{
	string m_strShader;

	public CTriggerBackGroundShaderBlack(float fStartTime, float fDurationTime, string strShader)
		: base(fStartTime, fDurationTime)
	{
		m_strShader = strShader;
	}

	public override void Start()
	{
		CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);
		pMapManager.BackGroundShaderBlack(m_strShader);
	}

	public override void OnDestroy()
	{
		
	}

	public override void Update()
	{
		
	}
}
