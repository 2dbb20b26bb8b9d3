/*
 * Resolves trigger contacts for one collider that belongs to either a unit part or a missile, and
 * keeps a list of what it has already struck so a contact is handled once per activation. SetUnit
 * or SetMissile binds the owner and computes a size. EnableCollider clears the hit list and
 * switches the collider on or off. OnTriggerEnter handles three cases: colliders without this
 * component, which can make a missile explode; missile against missile, where each side's destroy
 * mode decides its removal; and a weapon, missile or body attacker against another unit's BODY
 * part, which ends in DamageProcess.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCollisionProcess : MonoBehaviour {

	/// <summary>
	/// Targets are accepted only through their BODY part, and WEAPON lets a unit's own collider
	/// deal damage. Other parts are candidates for the ray test that picks which region was struck.
	/// </summary>
	public enum e_CollisionPart{
		BODY,
		HEAD,
		ARM,
		LEG,
		WEAK_POINT,
		WEAPON,
	}	
	
	/// <summary>
	/// One struck target. Unit and missile records match on iIndex, and etc records match on
	/// strName.
	/// </summary>
	public class cHitInfo
	{
		public enum e_Type
		{
			none,
			unit,
			missile,
			etc,
			
		}
		public e_Type eType;
		public int iIndex;
		public string strName;
		public float fTime;
		public byte btCount;
	}
	
	/// <summary>
	/// Part this collider stands for. It decides whether the collider can be a target and which
	/// damage modifiers apply.
	/// </summary>
	public e_CollisionPart COLLISION_PART;
	
	public float WEEK_THICKNESS	= 0.1f;
	
	private CUnit m_pUnit;
	private CMissile m_pMissile;
	private int m_iSkillIndex;
	private List<cHitInfo> m_lstHit = new List<cHitInfo>();
	/// <summary>
	/// Owner's scale.x multiplied by the collider's dimensions. SetUnit or SetMissile sets it.
	/// </summary>
	private float m_fSize;
	/// <summary>
	/// When not zero, it replaces the point nearest the other collider as the impact position.
	/// </summary>
	private Vector3 m_v3HittedPoint = Vector3.zero;
	
	public bool BROKEN;
	/// <summary>
	/// Used only when SWITCH is true. EnableCollider can then turn the collider on only for a
	/// condition listed here.
	/// </summary>
	public List<int>	SWITCH_CONDITION = new List<int>();
	public bool SWITCH;
	/// <summary>
	/// DAMAGE_PERCENT and SLOW_PERCENT are read from the part the ray test picks and passed to
	/// DamageProcess.
	/// </summary>
	public float DAMAGE_PERCENT;
	public float SLOW_PERCENT;
	
	public CUnit GetUnit()
	{
		return m_pUnit;
	}
	public CMissile GetMissile()
	{
		return m_pMissile;
	}
	public float GetSize()
	{
		return m_fSize;
	}
	
	/// <summary>
	/// Every call empties the hit list, so each activation starts with no recorded targets. When
	/// enabling, the collider is first forced off and then set to the checkSwitch result.
	/// </summary>
	public void EnableCollider(bool bValue,int iSwitchCondition = 0)
	{
		m_lstHit.Clear();
		
		if(bValue == true)
		{
			bValue = checkSwitch(iSwitchCondition);
			
			enabled = false;
			if(GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = false;
			}
		}
		
		enabled = bValue;
		if(GetComponent<Collider>() != null)
		{
			GetComponent<Collider>().enabled = bValue;
		}
		
		// A dead unit's collider stays off whatever was requested, unless this collider carries a
		// missile.
		if(m_pUnit != null && m_pUnit.pUnitInfo != null && m_pUnit.pUnitInfo.bDied == true
			&& m_pMissile == null
		)
		{
			enabled = false;	
			if(GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = false;
			}
		}
	}
	/// <summary>
	/// Reports only the Collider's enabled flag, not the component's, and returns false when there
	/// is no Collider.
	/// </summary>
	public bool IsEnableCollider()
	{
		return GetComponent<Collider>() != null && GetComponent<Collider>().enabled == true;
	}
	
	public void SetSkillIndex(int iIndex)
	{
		m_iSkillIndex = iIndex;
	}
	public int GetSkillIndex()
	{
		return m_iSkillIndex;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	public void Update () {

	}

	/// <summary>
	/// Returns true only when the unit-against-unit branch is reached past its early exits. Every
	/// rejection and every missile or etc case returns false.
	/// </summary>
	bool OnTriggerEnter(Collider other)
	{		
		if(other == null) return false;
		
		CCollisionProcess pCollisionProcess = (CCollisionProcess)other.GetComponent(typeof(CCollisionProcess));
		// No CCollisionProcess on the other collider: drop items are ignored, and only a missile
		// reacts.
		if(pCollisionProcess == null)
		{
			CDropItem pDrop = (CDropItem)other.GetComponent(typeof(CDropItem));
			if(pDrop != null) return false;
			
			if(m_pMissile != null)
			{
				// Skips contacts in the missile's first frame. For example, fired at 10.00 with a
				// 0.02 deltaTime, contacts before 10.02 are ignored.
				if(Time.time < m_pMissile.fStartTime + Time.deltaTime)		return false;
			
				// Keyed by the other collider's name, so each named object is handled once per
				// activation.
				if(IsHit(cHitInfo.e_Type.etc,0,other.name))	return false;
				AddHit(cHitInfo.e_Type.etc,0,other.name);
				
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				
				stMissileInfo sMissileInfo = m_pMissile.sMissileInfo;
				
				// impossibleImmuneWall missiles go on with no explosion or removal. Both summon
				// calls still run for every missile that reaches this point.
				if(sMissileInfo.eDestroy != stMissileInfo.e_Destroy.impossibleImmuneWall)
				{
					CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
					CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				
					Vector3 v3TargetPos = m_pMissile.pMove.vPosition;
				
					Collider pCollider = GetComponent<Collider>();
					if(pCollider != null)
					{
						v3TargetPos = pCollider.ClosestPointOnBounds(pCollider.transform.position);
					}
				
					pUIManager.AddDamageFX(m_pMissile.sMissileInfo.strExplosionFile,v3TargetPos,m_pMissile.sMissileInfo.fExplosionScale,0,false,false);
				
					pSoundManager.AddPlay(m_pMissile.sMissileInfo.strExplosionSound);
				
					pMissileManager.RemoveMissile(m_pMissile.iIndex);
				}
				
				pMissileManager.SummonWaveMonster(m_pMissile,stMissileInfo.e_SpecialInvoke.summonWave_parabolicGround);
				pMissileManager.SummonWaveMonster(m_pMissile,stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit);
			}
			
			return false;
		}
		
		if(pCollisionProcess.gameObject.layer == 8) return false;
		
		// Missile against missile: both need owner units, the owners must differ, and the other
		// owner must be able to attack this one.
		if(pCollisionProcess.m_pMissile != null)
		{
			if(m_pMissile == null) return false;
			if(m_pMissile.pUnit == null) return false;
			if(pCollisionProcess.m_pMissile.pUnit == null) return false;
			
			if(pCollisionProcess.m_pMissile.pUnit.iIndex == m_pMissile.pUnit.iIndex) return false;
			
			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
		
			if(pUnitManager.AttackAble(pCollisionProcess.m_pMissile.pUnit
				,m_pMissile.pUnit
				,false
				,true
				,false) == false) return false;
			
			if(IsHit(cHitInfo.e_Type.missile,pCollisionProcess.m_pMissile.iIndex,pCollisionProcess.m_pMissile.sMissileInfo.strName))	return false;
			AddHit(cHitInfo.e_Type.missile,pCollisionProcess.m_pMissile.iIndex,pCollisionProcess.m_pMissile.sMissileInfo.strName);
			
			// When the other missile's data index is one of the two listed and this missile is not
			// a laser, this missile is destroyed even if it is immuneMissile. Otherwise
			// immuneMissile survives, possible is removed, and any other mode survives.
			bool bEvenHit = (pCollisionProcess.m_pMissile.sMissileInfo.iIndex == 10088 || pCollisionProcess.m_pMissile.sMissileInfo.iIndex == 10089)
				&& m_pMissile.sMissileInfo.eType != stMissileInfo.e_Type.laser;
			
			if(m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.immuneMissile &&
				bEvenHit == false)
			{
			}
			else if(m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.possible ||
				bEvenHit == true)
			{
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				
				Vector3 v3TargetPos = m_pMissile.pMove.vPosition;
				
				Collider pCollider = GetComponent<Collider>();
				if(pCollider != null)
				{
					v3TargetPos = pCollider.ClosestPointOnBounds(pCollider.transform.position);
				}
				
				pUIManager.AddDamageFX(m_pMissile.sMissileInfo.strExplosionFile,v3TargetPos,m_pMissile.sMissileInfo.fExplosionScale,0,false,false);
				
				pSoundManager.AddPlay(m_pMissile.sMissileInfo.strExplosionSound);
				
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				pMissileManager.RemoveMissile(m_pMissile.iIndex);
			}
			
			// The same test mirrored for the other missile. Each side decides its own removal, so
			// one contact can remove both missiles.
			bEvenHit = (m_pMissile.sMissileInfo.iIndex == 10088 || m_pMissile.sMissileInfo.iIndex == 10089)
				&& pCollisionProcess.m_pMissile.sMissileInfo.eType != stMissileInfo.e_Type.laser;
			
			if(pCollisionProcess.m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.immuneMissile &&
				bEvenHit == false)
			{
			}
			else if(pCollisionProcess.m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.possible ||
				bEvenHit == true)
			{
				CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
				CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
				
				Vector3 v3TargetPos = other.ClosestPointOnBounds(other.transform.position);
				
				pUIManager.AddDamageFX(pCollisionProcess.m_pMissile.sMissileInfo.strExplosionFile,v3TargetPos,pCollisionProcess.m_pMissile.sMissileInfo.fExplosionScale,0,false,false);
				pSoundManager.AddPlay(pCollisionProcess.m_pMissile.sMissileInfo.strExplosionSound);
				
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				pMissileManager.RemoveMissile(pCollisionProcess.m_pMissile.iIndex);
			}
			
			return false;
		}
		
		// From here the other collider belongs to a unit, and only its BODY part can be struck.
		if(pCollisionProcess.m_pUnit == null) return false;
		
		if(pCollisionProcess.COLLISION_PART != e_CollisionPart.BODY) return false;
		
		// Monsters with the nonetargetOn skill cannot be hit at all.
		if(pCollisionProcess.m_pUnit != null && 
			pCollisionProcess.m_pUnit.eUnitType != CUnit.e_UnitType.user &&
			pCollisionProcess.m_pUnit.pMonsterInfo != null &&
			pCollisionProcess.m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.nonetargetOn) != null)
				return false;
		
		// A body hit is either a non-user target whose card has bBodyHit, which missiles cannot
		// touch, or a monster attacker with the bodyAttack skill.
		bool bBodyHitMonster = false;
		
		if(pCollisionProcess.m_pUnit != null && 
			pCollisionProcess.m_pUnit.eUnitType != CUnit.e_UnitType.user &&
			pCollisionProcess.m_pUnit.sCardInfo.bBodyHit == true) {
			
			if(m_pMissile != null) return false;
			
			bBodyHitMonster = true;
		}
		
		if(m_pUnit != null && 
			m_pUnit.eUnitType != CUnit.e_UnitType.user &&
			m_pUnit.pMonsterInfo != null &&
			m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.bodyAttack) != null)
				bBodyHitMonster = true;
		
		// Outside body hits, only missiles or WEAPON parts deal damage, so plain body-to-body
		// contact stops here.
		if(bBodyHitMonster == false && m_pMissile == null && COLLISION_PART != e_CollisionPart.WEAPON) return false;
		
		if(m_pMissile != null)
		{
			CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
			// A missile the manager no longer holds is ignored, which drops late triggers after
			// removal.
			if(pMissileManager.GetMissile(m_pMissile.iIndex) == null)	return false;
		}
		
		if(m_pUnit == null) return false;
		
		// The four listed types share one block. Any other unit type skips it and returns true
		// without damage.
		switch(pCollisionProcess.m_pUnit.eUnitType)
		{
		case CUnit.e_UnitType.user:
			
		case CUnit.e_UnitType.monster:
			
		case CUnit.e_UnitType.mercenary:
			
		case CUnit.e_UnitType.Object:
			
			if(IsHit(cHitInfo.e_Type.unit,pCollisionProcess.m_pUnit.iIndex,pCollisionProcess.m_pUnit.pVisual.pGameObject.name))	return false;
			
			// Targets with bRushSkillPass and monster-on-monster contacts are not recorded, so
			// later contacts can strike them again.
			bool bAddHit = true;
			if(pCollisionProcess.m_pUnit.eUnitType != CUnit.e_UnitType.user &&
				pCollisionProcess.m_pUnit.sCardInfo.bRushSkillPass == true)
					bAddHit = false;
			
			if(pCollisionProcess.m_pUnit.eUnitType == CUnit.e_UnitType.monster && m_pUnit.eUnitType == CUnit.e_UnitType.monster)
				bAddHit = false;
			
			if(bAddHit == true)	
				AddHit(cHitInfo.e_Type.unit,pCollisionProcess.m_pUnit.iIndex,pCollisionProcess.m_pUnit.pVisual.pGameObject.name);
			
			CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
			
			// This check runs after recording, so a target rejected here stays recorded until the
			// list is cleared.
			if(pUnitManager.AttackAble(m_pUnit
				,pCollisionProcess.m_pUnit
				,false
				,true
				,false) == false) return false;
			
			bool bMissileDestroy = false;
			
			// User attacks with a non-zero skill index add each skill's own per-target tracking on
			// top of the hit list. The casts rely on the skill object's class matching its type.
			if(m_pUnit.eUnitType == CUnit.e_UnitType.user)
			{
				if(m_iSkillIndex != 0)
				{
					CPlayerSkill pSkillInfo = m_pUnit.pPlayerInfo.GetHavePlayerSkill(m_iSkillIndex);
					if(pSkillInfo != null)
					{
						if(pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.huma3_ElectricRun)
						{
							// ElectricRun turns off the unit's weapon colliders, then counts every
							// unit record in this list. With more than one, the contact is
							// dropped.
							m_pUnit.EnableCollision(e_CollisionPart.WEAPON,false);
							
							int iCount = GetHitCount(cHitInfo.e_Type.unit,0,string.Empty);
							if(iCount > 1)	return false;
						}
						else if(pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.freyja3_JudgementOfGod ||
							pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.megrez1)
						{
							CPlayerSkill_Freyja3_JudgementOfGod pSkill = (CPlayerSkill_Freyja3_JudgementOfGod)pSkillInfo;
							
							if(pSkill.IsHitMonster(pCollisionProcess.m_pUnit.iIndex) == true) return false;
							
							pSkill.AddHitMonster(pCollisionProcess.m_pUnit.iIndex);
						}
						else if(pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.huma5_FireKnife ||
							pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.engi1)
						{
							CPlayerSkill_Huma5_FireKnife pSkill = (CPlayerSkill_Huma5_FireKnife)pSkillInfo;
							
							if(pSkill.IsHitMonster(pCollisionProcess.m_pUnit.iIndex) == true) return false;
							
							pSkill.AddHitMonster(pCollisionProcess.m_pUnit.iIndex);
						}
						else if(pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.pica1_TrickShot)
						{
							CPlayerSkill_Pica1_TrickShot pSkill = (CPlayerSkill_Pica1_TrickShot)pSkillInfo;
							
							// TrickShot and Shura5 track per missile and unit, so each missile can
							// strike a given monster once.
							if(pSkill.IsHitMonster(m_pMissile,pCollisionProcess.m_pUnit.iIndex) == true) return false;
							
							pSkill.AddHitMonster(m_pMissile,pCollisionProcess.m_pUnit.iIndex);
						}
						else if(pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.shura5 || 
							pSkillInfo.sSkillInfo.eType == stSkillInfo.e_Type.alcarid2)
						{
							CPlayerSkill_Shura5 pSkill = (CPlayerSkill_Shura5)pSkillInfo;
							
							if(pSkill.IsHitMonster(m_pMissile,pCollisionProcess.m_pUnit.iIndex) == true) return false;
							
							pSkill.AddHitMonster(m_pMissile,pCollisionProcess.m_pUnit.iIndex);
						}
					}
				}
			}
			else
			{
				// Attacks from non-user units trigger the on-hit wave summons instead of skill
				// tracking.
				CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
				
				pMissileManager.SummonWaveMonster(m_pMissile,stMissileInfo.e_SpecialInvoke.summonWave_parabolicHit);
				pMissileManager.SummonWaveMonster(m_pMissile,stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit);
			}
			
			CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
			CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
			
			// By default the ray starts at this collider and points forward. A missile casts it
			// from its visual back toward its start position instead.
			Transform targetTransform = GetComponent<Collider>().transform;
			Ray Ray = new Ray(GetComponent<Collider>().transform.position,transform.forward);
			
			if(m_pMissile != null && m_pMissile.pVisual != null && m_pMissile.pVisual.pGameObject != null && m_pMissile.pVisual.pTransform != null)
			{
				targetTransform = m_pMissile.pVisual.pTransform;
				Vector3 v3 = m_pMissile.v3StartPos - targetTransform.position;
				Vector3 direction = v3.normalized;
				Ray = new Ray(targetTransform.position,direction);
			}
				
			// Checks the target's parts other than BODY and WEAPON, calling
			// EnableOnOneHitCollision on each one examined. The first whose bounds the ray crosses
			// replaces pCollisionProcess, so damage uses that part's kind and percents. If none
			// crosses, BODY remains.
			for(int i=0;i<pCollisionProcess.GetUnit().lstCollisionProcess.Count;i++)
			{
				if(pCollisionProcess.GetUnit().lstCollisionProcess[i].COLLISION_PART != e_CollisionPart.BODY &&
					pCollisionProcess.GetUnit().lstCollisionProcess[i].COLLISION_PART != e_CollisionPart.WEAPON)
				{
					pCollisionProcess.GetUnit().EnableOnOneHitCollision(pCollisionProcess.GetUnit().lstCollisionProcess[i].COLLISION_PART);
					
					Bounds pBound = pCollisionProcess.GetUnit().lstCollisionProcess[i].GetComponent<Collider>().bounds;
					if(pBound.IntersectRay(Ray) == true)
					{
						pCollisionProcess = pCollisionProcess.GetUnit().lstCollisionProcess[i];
						break;
					}
					
				}
			}
			
			pCollisionProcess.GetUnit().EnableOnOneHitCollision(CCollisionProcess.e_CollisionPart.BODY);
					
			int iMissileIndex = 0;
			stMissileInfo.e_damageType eDamageType = stMissileInfo.e_damageType.NONE;
			if(m_pMissile != null)
			{
				iMissileIndex = m_pMissile.sMissileInfo.iIndex;
				eDamageType = m_pMissile.sMissileInfo.eDamageType;
			}
			
			// The impact point is the other collider's bounds point nearest its own position,
			// unless m_v3HittedPoint is set.
			Vector3 v3TargetPos = other.ClosestPointOnBounds(other.transform.position);
			if(m_v3HittedPoint != Vector3.zero)
			{
				v3TargetPos = m_v3HittedPoint;
			}
			
			// Raises the point to at least the target's mid-height. For example, a unit at y 0
			// with height 2 struck at y 0.3 gives y 1.
			if(v3TargetPos.y < pCollisionProcess.m_pUnit.pMove.vPosition.y + pCollisionProcess.m_pUnit.GetHeight() * 0.5f)
			{
				v3TargetPos.y = pCollisionProcess.m_pUnit.pMove.vPosition.y + pCollisionProcess.m_pUnit.GetHeight() * 0.5f;
			}
			
			if(m_pUnit.eUnitType == CUnit.e_UnitType.user)
			{
				// User attackers log the index of each target they damage.
				m_pUnit.pPlayerInfo.lstHitUnitIndex.Add(pCollisionProcess.m_pUnit.iIndex);
			}
			
			if(m_pMissile != null)
			{
				// A laser striking a monster with laserStopOn is marked as stopped and leaves the
				// switch before any damage is dealt.
				if(m_pMissile.sMissileInfo.eType == stMissileInfo.e_Type.laser &&
					pCollisionProcess.m_pUnit.eUnitType != CUnit.e_UnitType.user &&
					pCollisionProcess.m_pUnit.pMonsterInfo != null &&
					pCollisionProcess.m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.laserStopOn) != null)
				{
					CMissileLaser pMissile = (CMissileLaser)m_pMissile;
					pMissile.SetHitLaser(true);
					break;
				}
			}
			
			CUnitManager.e_DamageResult eDamageResult = pUnitManager.DamageProcess(m_pUnit
						,pCollisionProcess.m_pUnit
						,v3TargetPos
						,0
						,true
						,pCollisionProcess.COLLISION_PART
						,pCollisionProcess.DAMAGE_PERCENT,pCollisionProcess.SLOW_PERCENT,iMissileIndex,m_iSkillIndex,1,CSingleton<CInput>.Instance.eAutoFire,eDamageType,false);
						
			if(m_pMissile != null)
			{
				// Explosion and removal follow only an ok or autoRoll result.
				if(eDamageResult == CUnitManager.e_DamageResult.ok ||
					eDamageResult == CUnitManager.e_DamageResult.autoRoll)
				{
					pUIManager.AddDamageFX(m_pMissile.sMissileInfo.strExplosionFile,v3TargetPos,m_pMissile.sMissileInfo.fExplosionScale,0,false,false);
					pSoundManager.AddPlay(m_pMissile.sMissileInfo.strExplosionSound);
					
					if(bMissileDestroy == false)
					{
						// Only possible and immuneMissile missiles are removed on striking a unit.
						// Other destroy modes keep flying after dealing damage.
						if(m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.possible ||
							m_pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.immuneMissile)
						{
							CMissileManager pMissileManager = (CMissileManager)Manager(CManager.EManagerID.MI_MISSILE_MANAGER);
							pMissileManager.RemoveMissile(m_pMissile.iIndex);
						}
					}
				}
			}
			
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Size is computed only when no missile is bound. It multiplies scale.x by the box size
	/// magnitude, sphere radius and capsule radius of whichever colliders exist. For example, scale
	/// 2 with a sphere of radius 0.5 gives 1.
	/// </summary>
	public void SetUnit(CUnit pUnit)
	{
		m_pUnit = pUnit;
		
		if(m_pMissile == null)
		{
			float fSize = m_pUnit.pVisual.pGameObject.transform.localScale.x;
			
			BoxCollider pBoxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
			if(pBoxCollider != null)
			{
				fSize *= pBoxCollider.size.magnitude;
			}
			
			SphereCollider pSphereCollider = (SphereCollider)GetComponent(typeof(SphereCollider));
			if(pSphereCollider != null)
			{
				fSize *= pSphereCollider.radius;
			}
			
			CapsuleCollider pCapsuleCollider = (CapsuleCollider)GetComponent(typeof(CapsuleCollider));
			if(pCapsuleCollider != null)
			{
				fSize *= pCapsuleCollider.radius;
			}
			
			m_fSize = fSize;
		}
	}
	
	/// <summary>
	/// Empties the hit list before binding. A null missile unbinds and leaves the skill index and
	/// size as they were.
	/// </summary>
	public void  SetMissile(CMissile pMissile)
	{
		m_lstHit.Clear();
		
		m_pMissile = pMissile;
		
		if(pMissile == null) return;
		
		m_iSkillIndex = pMissile.iSkillIndex;
		
		float fSize = m_pMissile.pVisual.pGameObject.transform.localScale.x;
		
		BoxCollider pBoxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		if(pBoxCollider != null)
		{
			fSize *= pBoxCollider.size.magnitude;
		}
		
		SphereCollider pSphereCollider = (SphereCollider)GetComponent(typeof(SphereCollider));
		if(pSphereCollider != null)
		{
			fSize *= pSphereCollider.radius;
		}
		
		CapsuleCollider pCapsuleCollider = (CapsuleCollider)GetComponent(typeof(CapsuleCollider));
		if(pCapsuleCollider != null)
		{
			fSize *= pCapsuleCollider.radius;
		}
		
		m_fSize = fSize;
	}
	
	/// <summary>
	/// Returns null when no CGamePlay instance exists.
	/// </summary>
	CManager Manager(CManager.EManagerID eManagerID)
	{
		if(CSingletonMono<CGamePlay>.Instance == null) return null;
		
		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}
	
	/// <summary>
	/// An iIndex of 0, or a null or empty name, works as a wildcard that counts every record of the
	/// type. The none type never counts.
	/// </summary>
	public int GetHitCount(cHitInfo.e_Type eType,int iIndex,string strName)
	{
		int iCount = 0;
		
		cHitInfo pHit = null;
		
		for(int i=0;i<m_lstHit.Count;i++)
		{
			pHit = m_lstHit[i];
			if(pHit == null) continue;
			if(pHit.eType != eType) continue;
			
			switch(eType)
			{
			case cHitInfo.e_Type.unit:
			case cHitInfo.e_Type.missile:
				if(pHit.iIndex == iIndex || iIndex == 0)
				{
					iCount += 1;
				}
				break;
			case cHitInfo.e_Type.etc:
				if(pHit.strName == strName || string.IsNullOrEmpty(strName))
				{
					iCount += 1;
				}
				break;
			}
		}
		
		return iCount;
	}
	/// <summary>
	/// Uses the same matching as GetHitCount but stops at the first match.
	/// </summary>
	public bool IsHit(cHitInfo.e_Type eType,int iIndex,string strName)
	{
		cHitInfo pHit = null;
		
		for(int i=0;i<m_lstHit.Count;i++)
		{
			pHit = m_lstHit[i];
			if(pHit == null) continue;
			if(pHit.eType != eType) continue;
			
			switch(eType)
			{
			case cHitInfo.e_Type.unit:
			case cHitInfo.e_Type.missile:
				if(pHit.iIndex == iIndex || iIndex == 0)
				{
					return true;
				}
				break;
			case cHitInfo.e_Type.etc:
				if(pHit.strName == strName || string.IsNullOrEmpty(strName))
				{
					return true;
				}
				break;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// btCount becomes 1, and fTime is left at 0.
	/// </summary>
	private void AddHit(cHitInfo.e_Type eType,int iIndex,string strName)
	{
		cHitInfo pHit = new cHitInfo();
		pHit.eType = eType;
		pHit.iIndex = iIndex;
		pHit.strName = strName;
		pHit.btCount++;

		m_lstHit.Add(pHit);
	}
	/// <summary>
	/// With SWITCH off, any condition passes. With it on, an empty list blocks every condition, and
	/// a list of 1 and 3 rejects condition 0.
	/// </summary>
	private bool checkSwitch(int iCondition)
	{
		if(SWITCH == false) return true;
		
		for(int i=0;i<SWITCH_CONDITION.Count;i++)
		{
			if(SWITCH_CONDITION[i] == iCondition)
			{
				return true;
			}
		}
		
		return false;
	}
}
