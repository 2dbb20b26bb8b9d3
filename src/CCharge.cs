/*
 * Shows a charge effect that circles a target transform, visible only while the owning user unit
 * holds enough charges. Start stores the effect's offset from the target and hides its particles
 * and skinned mesh. FixedUpdate orbits the target during play, after first finding the unit
 * through the parent's CAnimatorUser. Update shows or hides the visuals each frame from the unit's
 * state.
 */
using UnityEngine;

public class CCharge : MonoBehaviour {
	
	private CUnit m_pUserUnit;
	public Transform target = null;
	public Vector3 v3Around = Vector3.zero;	
	private Vector3 relativeDistance = Vector3.zero;
	public byte btIndex;

	// Use this for initialization
	void Start () {
		if(target != null)
		{
			relativeDistance = transform.position - target.position;
			
			ParticleSystem pParticle = GetComponent<ParticleSystem>();
			if(pParticle != null)
			{
				pParticle.enableEmission = false;
			}
			
			SkinnedMeshRenderer pSkin = GetComponentInChildren<SkinnedMeshRenderer>();
			if(pSkin != null)
			{
				pSkin.enabled = false;	
			}
		}
	}
	
	private void Orbit()
	{
		if(CSingleton<CState>.Instance.GameState != CState.GAME_STATE.GAME_STATE_PLAY)	return;
		
		// The first successful unit lookup returns without moving the effect, so orbiting begins
		// on the next fixed step.
		if(m_pUserUnit == null)
		{
			if(transform == null)	return;
			if(transform.parent == null)	return;
			
			CAnimatorUser pUser = (CAnimatorUser)transform.parent.GetComponent(typeof(CAnimatorUser));
			if(pUser == null)	return;
			
			m_pUserUnit = pUser.GetUnit();
			
			return;
		}
		
		if(target == null)	return;
		
		// The stored offset is applied again before rotating, so the effect follows a moving
		// target. Inside FixedUpdate, Time.deltaTime is the fixed step, so 180 times it gives half
		// a turn per second.
		transform.position = target.position + relativeDistance;
		transform.RotateAround(target.position,v3Around,180*Time.deltaTime);
		relativeDistance = transform.position - target.position;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Visible only with a found unit, outside Roll, and with btChargeCount at least btIndex.
		// For example, with btIndex 2, one charge hides the effect and two show it.
		bool bState = m_pUserUnit != null && m_pUserUnit.pPlayerInfo != null && m_pUserUnit.GetAnimState() != CAnimatorController.e_State.Roll && m_pUserUnit.pPlayerInfo.btChargeCount >= btIndex;
		
		ParticleSystem pParticle = GetComponent<ParticleSystem>();
		if(pParticle != null)
		{
			pParticle.enableEmission = bState;	
			Renderer pRender = pParticle.GetComponent<Renderer>();
			if(pRender != null)
			{
				pRender.enabled = bState;
			}
		}
		
		SkinnedMeshRenderer pSkin = GetComponentInChildren<SkinnedMeshRenderer>();
		if(pSkin != null)
		{
			pSkin.enabled = bState;	
		}
	}
	
	void FixedUpdate()
	{
		Orbit();    
    }
	
	CManager Manager(CManager.EManagerID eManagerID)
	{
		if(CSingletonMono<CGamePlay>.Instance == null) return null;
		
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}
}
