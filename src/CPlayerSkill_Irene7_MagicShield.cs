/*
 * Runs a timed shield. Start attaches a scaled effect to the unit and sets an end time
 * fAttackDelay ahead. It also adds a trigger that releases the effect at that same moment. Update
 * ends the skill once that time passes, and AddCount ends it earlier when the count reaches its
 * maximum.
 */
using UnityEngine;

public class CPlayerSkill_Irene7_MagicShield : CPlayerSkill
{
	private float				m_fEndTime;
	private int					m_iCount;
	private int					m_iMaxCount;

	public CPlayerSkill_Irene7_MagicShield()
	{
	}

	public override void Start()
	{
		CUIManager pUIMgr = ( CUIManager )Manager( MI_UI_MANAGER );
		CTriggerManager pTriggerMgr = ( CTriggerManager )Manager( MI_TRIGGER_MANAGER );
		CVisualManager pVisualMgr = ( CVisualManager )Manager( MI_START_INIT );

		CVisual pVisual = pVisualMgr.AddNotUseVisual( m_sSkillLevel.strEffect1, false, m_pUnit.pMove.vPosition, new Quaternion(), false );
		if( pVisual != null )
		{
			pVisualMgr.Attach( m_pUnit.pVisual.sVisualIndex, pVisual.sVisualIndex, m_pUnit.pVisual.pGameObject.name );
			pVisualMgr.SetScale( pVisual.sVisualIndex, 1.5f );
			// The effect sits 0.5 above the unit's origin and at 1.5 times its scale.
			pVisualMgr.SetLocalPosition( pVisual.sVisualIndex, new Vector3( 0, 0.5f, 0 ) );

			pTriggerMgr.CreateTrigger( new CTriggerSetUseVisual( Time.time + m_sSkillLevel.fAttackDelay, 0, pVisual.sVisualIndex, false ) );
		}

		m_fEndTime = Time.time + m_sSkillLevel.fAttackDelay;
		// The value is truncated to an integer, so 3.9 gives 3; at 0 or below, the first AddCount
		// call ends the skill.
		m_iMaxCount = ( int )m_sSkillLevel.fAttackAddDamage;
	}

	public override void OnDestroy()
	{
		CommonOnDestroy();
	}

	public override void Update()
	{
		if( m_fEndTime < Time.time )
			OnDestroy();
	}

	public override bool Shoot( Ray ray )
	{
		return false;
	}

	public override void DamageAfterProcess()
	{
		if( null == m_pOtherUnit )
			return;
	}

	public override void HitAfterProcess( Vector3 v3Point, float SLOW_PERCENT = 0.0f )
	{
	}

	public void AddCount()
	{
		CUIManager pUIMgr = ( CUIManager )Manager( MI_UI_MANAGER );
		CTriggerManager pTriggerMgr = ( CTriggerManager )Manager( MI_TRIGGER_MANAGER );

		// Each count plays a head effect on the unit's Bip01 bone before the count is checked.
		pUIMgr.AddHeadFx( m_pUnit, sSkillLevel.strEffect2, "Bip01", m_sSkillLevel.fEffectScale, false, true, 1 );

		++m_iCount;

		if( m_iMaxCount <= m_iCount )
			OnDestroy();
	}
}
