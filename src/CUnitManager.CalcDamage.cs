/*
 * Works out the damage one unit deals to another and rolls the relic effects that fire when a unit
 * attacks or is hit. CalcDamage builds an attack value from base attack, skill data, hidden-card
 * boost and missile factor, and takes off a share based on defence. For user units it then applies
 * attacker multipliers (critical, illusion, passive skills, rank points, perfect skill) and
 * defender reductions (tank skill, passives, rank points, avoid, PVP power balance), and never
 * returns less than 1. The two PerActiveSkill methods roll chance values from pPlayerInfo and
 * create triggers through the trigger manager, each gated by a per-effect timestamp kept on
 * pPlayerInfo.
 */
using UnityEngine;
using System;

public partial class CUnitManager : CManager {

	/// <summary>
	/// Rolls each on-attack relic effect of the attacker in a fixed order: fever, attack up,
	/// defence up, shield, damage over time. A block fires only when its chance is positive, the
	/// roll succeeds, no trigger of that class already exists for the attacker, and its stored
	/// timestamp is in the past.
	/// </summary>
	private void AttackPerActiveSkill(CUnit pAttack, CUnit pOther) {
		CTriggerManager pTriggerManager  = ((CTriggerManager) CSingletonMono<CGamePlay>.Instance.Manager(EManagerID.MI_TRIGGER_MANAGER));

		CItemControl pItemCtrl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

    	// ===========================================================================
		if(pAttack.pPlayerInfo.AttPerFeverPercent > 0f) {
			// The chance is a fraction scaled to thousandths. With 0.25 this gives 250, and
			// Random.Range(1,1000) returns 1 to 999, so the effect fires on 249 of the 999
			// outcomes.
			int iPer = Mathf.RoundToInt(pAttack.pPlayerInfo.AttPerFeverPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerFever)) == false) {
		    		if(pAttack.pPlayerInfo.fAttPerFeverProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerFever);
		    			pTriggerManager.CreateTrigger(new CTriggerFever(Time.time, pAttack.pPlayerInfo.AttPerFeverTime, pAttack.iIndex, iRelicIndex));
		    			// The timestamp is moved past both the effect's duration and its cooldown.
		    			// At time 100 with a duration of 5 and a cooldown of 20, the next proc can
		    			// happen only after 125.
		    			pAttack.pPlayerInfo.fAttPerFeverProc = Time.time + pAttack.pPlayerInfo.AttPerFeverTime + pAttack.pPlayerInfo.fAttPerFeverCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pAttack.pPlayerInfo.fAttPerAttPercent > 0f) {
			int iPer = Mathf.RoundToInt(pAttack.pPlayerInfo.fAttPerAttPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	// Attack up and defence up both look for CTriggerBuffStatus. Once attack up has
		    	// created one in this call, the defence-up block below cannot fire, and neither
		    	// can fire while any buff-status trigger is still alive on the unit.
		    	if(pTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerBuffStatus)) == false) {
		    		if(pAttack.pPlayerInfo.fAttPerAttProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerAttackUp);
		    			// The buff duration is fixed at 10 seconds here, and the same 10 is added
		    			// into the timestamp on the next line.
		    			pTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pAttack.iIndex, CItem.e_BuffType.AttackUp, pAttack.pPlayerInfo.fAttPerAttUp, iRelicIndex));
		    			pAttack.pPlayerInfo.fAttPerAttProc = Time.time + 10f + pAttack.pPlayerInfo.fAttPerAttCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pAttack.pPlayerInfo.fAttPerDefPercent > 0f) {
			int iPer = Mathf.RoundToInt(pAttack.pPlayerInfo.fAttPerDefPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerBuffStatus)) == false) {
		    		if(pAttack.pPlayerInfo.fAttPerDefProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerDeffenceUp);
		    			pTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pAttack.iIndex, CItem.e_BuffType.DeffenceUp, pAttack.pPlayerInfo.fAttPerDefUp, iRelicIndex));
		    			pAttack.pPlayerInfo.fAttPerDefProc = Time.time + 10f + pAttack.pPlayerInfo.fAttPerDefCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pAttack.pPlayerInfo.AttPerShieldPercent > 0f) {
			int iPer = Mathf.RoundToInt(pAttack.pPlayerInfo.AttPerShieldPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerShieldRelic)) == false) {
		    		if(pAttack.pPlayerInfo.fAttPerShieldProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerShield);
		    			pTriggerManager.CreateTrigger(new CTriggerShieldRelic(Time.time, pAttack.pPlayerInfo.AttPerShieldTime, pAttack.iIndex, pAttack.pPlayerInfo.AttPerShieldHp, iRelicIndex));
		    			pAttack.pPlayerInfo.fAttPerShieldProc = Time.time + pAttack.pPlayerInfo.AttPerShieldTime + pAttack.pPlayerInfo.fAttPerShieldCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pAttack.pPlayerInfo.AttPerDotPercent > 0f) {
			int iPer = Mathf.RoundToInt(pAttack.pPlayerInfo.AttPerDotPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pAttack.iIndex, typeof(CTriggerDotDamage)) == false) {
		    		if(pAttack.pPlayerInfo.fAttPerDotProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.attackPerDotDamage);
		    			// The damage-over-time trigger is the only one that names the target unit
		    			// (pOther) as well as the attacker. It starts at the attacker's current
		    			// position.
		    			pTriggerManager.CreateTrigger(new CTriggerDotDamage(Time.time, pAttack.pPlayerInfo.AttPerDotTime, pAttack.iIndex, pOther.iIndex, pAttack.pPlayerInfo.AttPerDotDamage, pAttack.pMove.vPosition, Color.red, 1.0f, true, stMissileInfo.e_damageType.DOT, iRelicIndex));
		    			pAttack.pPlayerInfo.fAttPerDotProc = Time.time + pAttack.pPlayerInfo.AttPerDotTime + pAttack.pPlayerInfo.fAttPerDotCool;
		    		}
		    	}
		    }			
		}
	}

	/// <summary>
	/// Mirrors AttackPerActiveSkill for the unit that was hit, using its own hit-side chances and
	/// timestamps. It has four effects (fever, attack up, defence up, shield) and no
	/// damage-over-time block. The same shared CTriggerBuffStatus check applies to attack up and
	/// defence up.
	/// </summary>
	private void HitPerActiveSkill(CUnit pOther) {
		CTriggerManager pTriggerManager  = ((CTriggerManager) CSingletonMono<CGamePlay>.Instance.Manager(EManagerID.MI_TRIGGER_MANAGER));

		CItemControl pItemCtrl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;

    	// ===========================================================================
		if(pOther.pPlayerInfo.HitPerFeverPercent > 0f) {
			int iPer = Mathf.RoundToInt(pOther.pPlayerInfo.HitPerFeverPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerFever)) == false) {
		    		if(pOther.pPlayerInfo.fHitPerFeverProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerFever);
		    			pTriggerManager.CreateTrigger(new CTriggerFever(Time.time, pOther.pPlayerInfo.HitPerFeverTime, pOther.iIndex, iRelicIndex));
		    			pOther.pPlayerInfo.fHitPerFeverProc = Time.time + pOther.pPlayerInfo.HitPerFeverTime + pOther.pPlayerInfo.fHitPerFeverCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pOther.pPlayerInfo.HitPerAttPercent > 0f) {
			int iPer = Mathf.RoundToInt(pOther.pPlayerInfo.HitPerAttPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerBuffStatus)) == false) {
		    		if(pOther.pPlayerInfo.fHitPerAttProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerAttackUp);
		    			pTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pOther.iIndex, CItem.e_BuffType.AttackUp, pOther.pPlayerInfo.HitPerAttUp, iRelicIndex));
		    			pOther.pPlayerInfo.fHitPerAttProc = Time.time + 10f + pOther.pPlayerInfo.fHitPerAttCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pOther.pPlayerInfo.HitPerDefPercent > 0f) {
			int iPer = Mathf.RoundToInt(pOther.pPlayerInfo.HitPerDefPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerBuffStatus)) == false) {
		    		if(pOther.pPlayerInfo.fHitPerDefProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerDeffenceUp);
		    			pTriggerManager.CreateTrigger(new CTriggerBuffStatus(Time.time, 10f, pOther.iIndex, CItem.e_BuffType.DeffenceUp, pOther.pPlayerInfo.HitPerDefUp, iRelicIndex));
		    			pOther.pPlayerInfo.fHitPerDefProc = Time.time + 10f + pOther.pPlayerInfo.fHitPerDefCool;
		    		}
		    	}
		    }			
		}

		// ===========================================================================
		if(pOther.pPlayerInfo.HitPerShieldPercent > 0f) {
			int iPer = Mathf.RoundToInt(pOther.pPlayerInfo.HitPerShieldPercent * 1000);
	    	int iRandom = UnityEngine.Random.Range(1,1000);
	    	
			if(iPer > iRandom) {			
		    	if(pTriggerManager.IsExistTrigger(pOther.iIndex, typeof(CTriggerShieldRelic)) == false) {
		    		if(pOther.pPlayerInfo.fHitPerShieldProc < Time.time) {
		    			int iRelicIndex = pItemCtrl.GetRelicOptionToIndex(CItem.e_OptionType.hitPerShield);
		    			pTriggerManager.CreateTrigger(new CTriggerShieldRelic(Time.time, pOther.pPlayerInfo.HitPerShieldTime, pOther.iIndex, pOther.pPlayerInfo.HitPerShieldHp, iRelicIndex));
		    			pOther.pPlayerInfo.fHitPerShieldProc = Time.time + pOther.pPlayerInfo.HitPerShieldTime + pOther.pPlayerInfo.fHitPerShieldCool;
		    		}
		    	}
		    }			
		}
	}

	/// <summary>
	/// Returns the final damage as a float. A non-zero fDirectDamage replaces the
	/// attack-minus-defence formula but still passes through all later multipliers and reductions.
	/// DAMAGE_PERCENT of 0 means a factor of 1, and fAimPercent is not read in this body.
	/// </summary>
	public float CalcDamage(CUnit pAttack, CUnit pOther, float fDirectDamage=0.0f, e_CriticalType eCriticalType=e_CriticalType.none, float DAMAGE_PERCENT=0f, int iMissileIndex=0, int iSkillIndex=0, float fAimPercent=1f) {
		float fAvoidPercent = 0f;

		float fAttack = pAttack.pUnitInfo.fAttack;

		float fSkillAttack = 0f;
		float fSkillDamageBust = 0f;

		// 1. 스킬 공격력
		if(pAttack.eUnitType == CUnit.e_UnitType.user) {
			// 1-1. 스킬 공격력
			if(iSkillIndex != 0) {
				// Reached only for user attackers with a skill index. An iIndex of 0 or less in
				// the returned info means no skill data, and the attack then stays at base attack.
				stSkillInfo pSkillInfo = ((CSkillControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL)).GetSkillInfo(iSkillIndex);
				if(pSkillInfo.iIndex > 0) {
					fAttack = fAttack * pSkillInfo.fWeaponPer;


					CCharacter.cSkillInfo pCharacterSkillInfo = pAttack.pCharacter.GetSkill(pSkillInfo.iIndex);
					float fSkillValue = pCharacterSkillInfo.iSkillPower * pSkillInfo.fIncreaseValue;
					if(pSkillInfo.eType == stSkillInfo.e_Type.dami1) fSkillValue = 0f;
					// Example: base attack 100 with fWeaponPer 1.5 gives 150. iSkillPower 3 times
					// fIncreaseValue 10 gives 30. btGrade 2 times fGradeValue 0.1 gives a factor
					// of 0.2, so the base value is (150+30)*0.2 = 36 and fSkillAttack is 30+36 =
					// 66. For dami1 skills the skill value is 0, so only the weapon-scaled attack
					// feeds the grade term.
					float fBaseValue = (fAttack + fSkillValue) * (pCharacterSkillInfo.btGrade * pSkillInfo.fGradeValue);
					fSkillAttack = fSkillValue + fBaseValue;

					// 스킬 공격력 증가
						float fRankAttack = 0f;
						if(pSkillInfo.iIndex == pAttack.sCharacterInfo.iButtonSkill) {
							// Rank-point skill attack is looked up with argument 1 for the
							// character's button skill and 2 for fury skills. Any other skill gets
							// no rank bonus.
							fRankAttack = pAttack.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_attack, 1, pAttack.sCharacterInfo.eGender, pAttack.sCharacterInfo.eUIType);
						}else if(pSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury) {
							fRankAttack = pAttack.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.skill_attack, 2, pAttack.sCharacterInfo.eGender, pAttack.sCharacterInfo.eUIType);
						}
						
						// The rank value is a percent of the skill attack. With 66 and 10, the
						// result is 72.6.
						if(fRankAttack > 0) fSkillAttack += fSkillAttack * (fRankAttack * 0.01f);

					// 1-2. 히든카드 스킬 데미지 증가
					CPlayerSkill pActiveSkillInfo = pAttack.pPlayerInfo.GetHavePlayerSkill(iSkillIndex);
					if(pActiveSkillInfo != null) {
						// fBustDamage is a fraction added on top of attack plus skill attack in
						// step 1-4. A value of 0.2 raises 216 to 259.2.
						fSkillDamageBust = pActiveSkillInfo.fBustDamage;
					}
				}
			}else{
				CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
				if(pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.normalattackup, pAttack.pUser.pUserInfo)) {
					// Plain attacks from user units get the team normal-attack buff instead. The
					// value is rounded with CDefine.ToHalfAdjust to 0 decimals and cast to int
					// before use as a percent, so 20 raises attack 100 to 120.
					float fPercent = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValue( stTeamBuff.e_TypeBuff.normalattackup,pAttack.pUser.pUserInfo), 0);
					fAttack = fAttack + (fAttack * (fPercent*0.01f));
				}
			}
			
		}

		// 1-3. 미사일 공격력 증가
		if(iMissileIndex != 0) {
			stMissileInfo pMissileInfo = ((CMissileManager) Manager(EManagerID.MI_MISSILE_MANAGER)).GetMissileInfo(iMissileIndex);
			// A missile factor of 0 is treated as no factor, which keeps the attack from being
			// zeroed. This applies to monsters too, not only users.
			if(pMissileInfo.iIndex != 0 && pMissileInfo.fAttackFactor != 0) {
				fAttack = fAttack * pMissileInfo.fAttackFactor;
			}
		}

		// 1-4. 공격력 계산
		float fSkillDamage = fAttack + fSkillAttack + (fAttack + fSkillAttack) * fSkillDamageBust;

		// ===========================================================================
		float fDeffence = pOther.pUnitInfo.fDeffence;

		// 방어력 감소
		if(pOther.lUserSeq != CSingleton<CClient>.Instance.pUser.lUserSeq) {
			// The defence-down team buff is taken from the attacker's user info and applied to any
			// target that is not the local user. The percent is rounded the same way as the
			// normal-attack buff.
			if(pAttack != null && pAttack.pUser != null) {
				CAdvanceControl pAdvanceControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL) as CAdvanceControl;
				if(pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.defencedown, pAttack.pUser.pUserInfo)) {
					float fPercent = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValue( stTeamBuff.e_TypeBuff.defencedown,pAttack.pUser.pUserInfo), 0);
					fDeffence = fDeffence - (fDeffence * (fPercent*0.01f));
				}
			}
		}
		

		fDeffence = fDeffence - (fDeffence * fAvoidPercent);

		// ===========================================================================
		float fDamagePercent = 1f;
		if(DAMAGE_PERCENT != 0) {
			fDamagePercent = DAMAGE_PERCENT;
		}

		// 데미지 계산
				if(pAttack.eUnitType != CUnit.e_UnitType.user) {
					// 몬스터 스킬 공격 데미지
					if(iSkillIndex != 0) {
						// Monster skill hits scale the attack by the skill's damage percent. A
						// value of 0 leaves the attack unchanged.
						stMonsterSkill pMonsterSkill = ((CCardControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL)).GetMonsterSkill(iSkillIndex);
						if(pMonsterSkill.fDamagePercent != 0f) {
							fSkillDamage = fSkillDamage * pMonsterSkill.fDamagePercent;
						}
					}
				}

				if(pOther.eUnitType != CUnit.e_UnitType.user) {
					// 몬스터 스킬 - 받는 공격 데미지 무조건 고정
					if(iSkillIndex != 0) {
						// Targets with the damagePercentImmune monster skill take skill hits at a
						// factor of 1 with no defence. This also overrides any DAMAGE_PERCENT
						// passed in.
						if(pOther.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.damagePercentImmune) != null) {
							fDamagePercent = 1f;
							fDeffence = 0f;
						}
					}
				}
		
		int iAttackCharacterLevel = 1;
		int iDeffenceCharacterLevel = 1;

		// Both levels are 1, so the difference is 0 and the factor is 1.00. The formula adds 2%
		// for each level the defender is above the attacker, and the clamps below hold it between
		// 0.80 and 1.20.
		float fLevelFactor = (100 + (2 * (iDeffenceCharacterLevel - iAttackCharacterLevel))) * 0.01f;
		if((iDeffenceCharacterLevel - iAttackCharacterLevel) >= 10) fLevelFactor = 1.20f;
		if((iDeffenceCharacterLevel - iAttackCharacterLevel) < -10) fLevelFactor = 0.80f;
					
		// Defence becomes a percent at a rate of 0.016 per point, capped at 80 for 5000 defence or
		// more. For example, 1000 defence becomes 16%.
		fDeffence = fDeffence * 2f * 0.8f * 0.01f;
		float fDeffencePercent = fDeffence;
		if(fDeffencePercent >= 160f * 0.5f) {
			fDeffencePercent = 80f;
		}

		// Example: skill damage 500, percent 1, level factor 1 and 16% defence give 500 - 80 =
		// 420. Defence is a share of the attack value, not a flat subtraction.
		float fDamage = (fDirectDamage == 0.0f ? (fSkillDamage * fDamagePercent * fLevelFactor) - (fSkillDamage * fDeffencePercent * 0.01f) : fDirectDamage);
		
		// ===========================================================================
		// 캐릭터는 추가데미지 계산
		if(pAttack.eUnitType == CUnit.e_UnitType.user) {
			// 크리티컬 공격 추가데미지 계산
			if(eCriticalType == e_CriticalType.critical) {
				// A critical hit doubles the damage and then adds fCriticalDamage percent of it.
				// For 420 with 50, that is 840 + 210 = 1050.
				fDamage = fDamage + fDamage + (fDamage * (pAttack.pPlayerInfo.fCriticalDamage * 0.01f));
			}

			// Illusion units deal 50% of the damage by default. If the parent unit still exists
			// and owns the huma7_Attribute skill, that skill level's fAttackAddDamage percent is
			// used instead.
			if(pAttack.pUser.eFriendType == CUser.e_FriendType.illusion) {
				float fPercent = 50.0f;
				CUnit pParentUnit = GetUnit(pAttack.iParentIndex, false);
				if(pParentUnit != null) {
					CPlayerSkill pPlayerSkill = pParentUnit.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.huma7_Attribute);
					if(pPlayerSkill != null) {
						fPercent = ((CPlayerSkill_Huma4_Illusion)pPlayerSkill).sSkillLevel.fAttackAddDamage;
					}
				}

				fDamage *= fPercent * 0.01f;
			}

			CSkillControl pSkillCtrl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;

			if(iSkillIndex != 0) {
				stSkillInfo pSkillInfo = pSkillCtrl.GetSkillInfo(iSkillIndex);
				if(pSkillInfo.iIndex > 0) {
					if(pSkillInfo.eType == stSkillInfo.e_Type.xiao7_Attribute ||
						pSkillInfo.eType == stSkillInfo.e_Type.shura7_Attribute ||
						pSkillInfo.eType == stSkillInfo.e_Type.mizar7_Baldo ||
						pSkillInfo.eType == stSkillInfo.e_Type.fekda7_Drunk ||
						pSkillInfo.eType == stSkillInfo.e_Type.violet7 ||
						pSkillInfo.eType == stSkillInfo.e_Type.cherry7) {
						stSkillLevel pCharacterSkillInfo = pAttack.pCharacter.GetSkillLevel(pSkillInfo.iIndex);
						// For these skill types the damage is multiplied by fAttackAddDamage as a
						// percent, so 150 gives 1.5 times the damage.
						fDamage = fDamage * pCharacterSkillInfo.fAttackAddDamage * 0.01f;
					}
				}
			}

			stSkillInfo pSkillInfoUnit;
			// Skill 9001 (melee) or 9011 (other attack types) holds the attacker's passive damage
			// bonus. The defender side below uses 9002 and 9012 for its reduction.
			if(pAttack.sCharacterInfo.eUIType == stCardInfo.e_AttackType.melee) {
				pSkillInfoUnit = pSkillCtrl.GetSkillInfo(9001);
			}else{
				pSkillInfoUnit = pSkillCtrl.GetSkillInfo(9011);
			}
			CCharacter.cSkillInfo pSkillLevel = pAttack.pCharacter.GetSkill(pSkillInfoUnit.iIndex);
			
			if(pSkillLevel != null) {
				float fSkillValue = pSkillInfoUnit.fBaseValue + ((pSkillLevel.iSkillPower - 1) * pSkillInfoUnit.fIncreaseValue);
				float fGradeValue = pSkillLevel.btGrade * pSkillInfoUnit.fGradeValue;
				// Example: fBaseValue 5, iSkillPower 3 and fIncreaseValue 1 give 7. Grade 2 times
				// 0.5 gives 1, and fDamageInc 2 brings the total to 10%, so damage rises by a
				// tenth.
				fDamage = fDamage + (fDamage * (fSkillValue + fGradeValue + pAttack.pPlayerInfo.fDamageInc)*0.01f);
			}

			float fDamageIncrease = pAttack.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.damage_inc, 0, pAttack.sCharacterInfo.eGender, pAttack.sCharacterInfo.eUIType);
			if(fDamageIncrease > 0f) {
				// Rank-point damage increase is a percent applied after the passive bonus, so the
				// two compound.
				fDamage += fDamage * fDamageIncrease * 0.01f;
			}

			// 스킬 만발
			if(iSkillIndex != 0) {
				CPlayerInfo.cEquipSkill pEquipSkill = pAttack.pPlayerInfo.GetEquipSkillInfoByIndex(iSkillIndex);
				// A perfected equipped skill multiplies damage by 1.25 when it is the character's
				// button skill and by 1.5 for any other skill.
				if(pEquipSkill.bPerfect) {
					if(pAttack.sCharacterInfo.iButtonSkill == pEquipSkill.sSkillInfo.iIndex) {
						fDamage *= 1.25f;
					}else{
						fDamage *= 1.5f;
					}
				}
			}
		}

		// ===========================================================================
		// 캐릭터와 일반몬스터는 방어력 공식 계산
		if(pOther.eUnitType == CUnit.e_UnitType.user) {
			// 탱커의 경우 추가 데미지 감소
			if(pOther.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jcob) {
				CPlayerSkill pPlayerSkill = pOther.pPlayerInfo.GetHavePlayerSkill(stSkillInfo.e_Type.jcob7_Attribute);
				if(pPlayerSkill != null) {
					// Jcob characters with the jcob7_Attribute skill cut damage by the
					// fAttackInterval field of that skill's level, read as a percent.
					fDamage = fDamage - (fDamage * (pPlayerSkill.sSkillLevel.fAttackInterval * 0.01f));
				}
			}

			CSkillControl pSkillCtrl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL) as CSkillControl;

			stSkillInfo pSkillInfoUnit;
			if(pOther.sCharacterInfo.eUIType == stCardInfo.e_AttackType.melee) {
				pSkillInfoUnit = pSkillCtrl.GetSkillInfo(9002);
			}else{
				pSkillInfoUnit = pSkillCtrl.GetSkillInfo(9012);
			}
			CCharacter.cSkillInfo pSkillLevel = pOther.pCharacter.GetSkill(pSkillInfoUnit.iIndex);
			
			if(pSkillLevel != null) {
				float fSkillValue = pSkillInfoUnit.fBaseValue + ((pSkillLevel.iSkillPower - 1) * pSkillInfoUnit.fIncreaseValue);
				float fGradeValue = pSkillLevel.btGrade * pSkillInfoUnit.fGradeValue;
				// Same formula as the attacker's passive bonus, but it subtracts, and it adds the
				// defender's fDamageReduce to the percent. A total above 100 would make the damage
				// negative until the floor at the end.
				fDamage = fDamage - (fDamage * (fSkillValue + fGradeValue + pOther.pPlayerInfo.fDamageReduce)*0.01f);
			}
			
			float fDamageReduce = pOther.pUser.pUserInfo.GetRankPointStats(cRankPointValue.e_BuffType.damage_reduce, 0, pOther.sCharacterInfo.eGender, pOther.sCharacterInfo.eUIType);
			if(fDamageReduce > 0f) {
				fDamage -= fDamage * fDamageReduce * 0.01f;
			}
			
			// 회피 계산
			if(pOther.pPlayerInfo.fAvoidPercent > 0f) {
				// Unlike the relic chances, the avoid chance is on a 0 to 100 scale. A value of 15
				// gives 150 against Random.Range(0,1000), which covers 0 to 999, so 150 of 1000
				// outcomes dodge.
				int iPer = Mathf.RoundToInt(pOther.pPlayerInfo.fAvoidPercent * 10);
				int iRandom = UnityEngine.Random.Range(0,1000);
				if(iPer > iRandom) {
					((CTriggerManager) Manager(EManagerID.MI_TRIGGER_MANAGER)).CreateTrigger(new CTriggerAvoid(Time.time, 1f, pOther.iIndex, pOther.pMove.vPosition));
					// A dodge shows an avoid trigger at the defender and scales the damage by
					// fAvoidDamageReduce. The result is floored to a whole number.
					fDamage = Mathf.FloorToInt(fDamage * pOther.pPlayerInfo.fAvoidDamageReduce);
				}
			}

			CMapManager pMapMgr = (CMapManager)this.Manager(EManagerID.MI_MAP_MANAGER);
			if(pMapMgr.sMapInfo.IsPVP()) {
				// In PVP, when the local user is hit, their team power is compared with the ranked
				// entry for l3v3UserSeq. Being more than 500 above it cuts damage by 15%, and
				// being above it at all cuts damage by 10%. Tournament maps use the tournament
				// team instead of the PVP team.
				if(pOther.lUserSeq == CSingleton<CClient>.Instance.pUser.lUserSeq) {
					int iPower = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.pvpBuffer);
					if(pMapMgr.sMapInfo.eType == stMapInfo.e_Type.tournament) {
						iPower = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.tournamentBuffer);
					}

					cPvpRank pPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

					if(iPower > pPvpRank.iPower+500) {
						fDamage -= fDamage * 0.15f;
					}else if(iPower > pPvpRank.iPower) {
						fDamage -= fDamage * 0.1f;
					}
				}else{
					// When the target is another user's unit, damage to it is cut by 10% only if
					// the local team power plus 500 is still below the ranked power.
					int iPower = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.pvpBuffer);
					if(pMapMgr.sMapInfo.eType == stMapInfo.e_Type.tournament) {
						iPower = CSingleton<CClient>.Instance.pUser.pUserInfo.CalcTeamPower(e_TeamType.tournamentBuffer);
					}

					cPvpRank pPvpRank = CSingletonMono<PvpRankManager>.newInstance.GetPvpRank(CSingleton<CClient>.Instance.pGameMode.l3v3UserSeq);

					if(iPower+500 < pPvpRank.iPower) {
						fDamage -= fDamage * 0.1f;
					}
				}
			}
		}

		// ===========================================================================
		if(fDamage < 1f) {
			// Damage below 1, including negative values from stacked reductions, becomes 1, so
			// every hit deals at least 1.
			fDamage = 1f;
		}

		return fDamage;
	}

    private void FillSkillGage(CUnit pAttack, CUnit pOther, bool bFirstAttack, CCollisionProcess.e_CollisionPart COLLISION_PART, int iSkillIndex) {
		// Non-user attackers return here without doing anything.
		if(pAttack.eUnitType != CUnit.e_UnitType.user) return;
	}
}
