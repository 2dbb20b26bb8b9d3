/*
 * Holds a player unit's combat state: equipped skills with their gauges and charges, the skills
 * currently running, kill tallies and a set of stats kept behind an offset. Equipped skills
 * (`cEquipSkill` in `lstEquipSkill`) fill up through the `Charge*` methods. A skill counts as
 * usable when its gauge reaches its maximum or it has stored charges. While a skill has a running
 * `CPlayerSkill` with the same index in `lstPlayerSkill`, the charging methods skip it, so its
 * gauge holds until that entry is removed. `ClearHitCount` zeroes the per-session counters, gauges
 * and running skills.
 */
using UnityEngine;

using System.Collections.Generic;

public class CPlayerInfo : CUnitInfo
{
    /// <summary>
    /// Read by the charging code for the button skill index, the charge type and the character
    /// kind.
    /// </summary>
    public stCharacterInfo	sCharacterInfo; 

    public stCardInfo		sCardInfo;
   
    public float fAttPerAttPercent;
    public float fAttPerAttUp;    
    public float fAttPerDefPercent;
    public float fAttPerDefUp;
   
    public float AttPerShieldPercent;
    public float AttPerShieldHp;
    public float AttPerShieldTime;
    public float AttPerFeverPercent;
    public float AttPerFeverTime;

    public float HitPerAttPercent;
    public float HitPerAttUp;
    public float HitPerDefPercent;
    public float HitPerDefUp;
    public float HitPerShieldPercent;
    public float HitPerShieldHp;
    public float HitPerShieldTime;
    public float HitPerFeverPercent;
    public float HitPerFeverTime;
    public float RageMaxiumReduce;
    public float AttPerDotPercent;
    public float AttPerDotDamage;
    public float AttPerDotTime;

    /// <summary>
    /// These proc values are reset to 0 by `ClearHitCount`.
    /// </summary>
    public float fAttPerAttProc;
    public float fAttPerDefProc;
    public float fAttPerShieldProc;
    public float fAttPerFeverProc;
    public float fHitPerAttProc;
    public float fHitPerDefProc;
    public float fHitPerShieldProc;
    public float fHitPerFeverProc;
    public float fAttPerDotProc;

    /// <summary>
    /// Unlike the proc values above, these cooldown values are not touched by `ClearHitCount`.
    /// </summary>
    public float fAttPerAttCool;
    public float fAttPerDefCool;
    public float fAttPerShieldCool;
    public float fAttPerFeverCool;
    public float fHitPerAttCool;
    public float fHitPerDefCool;
    public float fHitPerShieldCool;
    public float fHitPerFeverCool;
    public float fAttPerDotCool;

	public bool	bUseDieSkill = false;	

	public int	iShootCount;
	public int	iHittedCount;				//	피격 연속 횟수
	public int	iHitCount;
	public int	iHitCriticalCount;
	public int  iComboCount;
	public float fComboFireTime;
	public float fMonsterKillTime;				//	몬스터 킬 타임
	public byte btMonsterKillComboCount;		//	몬스터 킬 콤보	
	public bool	bXiaoRollAttack3 = false;
	public double dTotalAttackDamage = 0;
	public double dTotalReceiveDamage = 0;
	public bool	bLastHit = false;

	public bool	bReserveCombo1				= false;
	public bool	bReserveCombo2				= false;
	public bool	bReserveCombo3				= false;
	public bool  bReserveCombo4				= false;

	public int iDashTargetIndex;
	/// <summary>
	/// Scratch list that `CollectAfterSkill` clears and refills on each call to hold one chain of
	/// skill-after skills.
	/// </summary>
	private List<cEquipSkill>			m_lstCheckSkillAfter	= new List<cEquipSkill>();
    /// <summary>
    /// Equipped skills, looked up by slot, index or invoke type. Most lookups tolerate null
    /// entries, but `GetEquipSkillInfo` and `GetEquipSkillInfoByIndex` do not.
    /// </summary>
    public List<cEquipSkill>			lstEquipSkill           = new List<cEquipSkill>();
	public List<stSkillPassive>			lstPassiveSkill			= new List<stSkillPassive>();	
	public List<int>					lstHitUnitIndex			= new List<int>();	
	public Dictionary<int, int>         dicGetItemInfo          = new Dictionary<int, int>();

	/// <summary>
	/// Each of these fields stores its value plus a `CDefine` offset and is read and written only
	/// through the matching property further down. Because each starts at the offset itself, each
	/// property reads as zero before its first write.
	/// </summary>
	int					m_iRewardGold			= CDefine.ANTI_CHEAT_I;
	int					m_iPrevHunterGold		= CDefine.ANTI_CHEAT_I;
	float				m_fAvoidGage			= CDefine.ANTI_CHEAT_F;
	float				m_fAvoidPercent			= CDefine.ANTI_CHEAT_F;
	float				m_fOpAvoidPercentInc	= CDefine.ANTI_CHEAT_F;

	int					m_iRewardExp			= CDefine.ANTI_CHEAT_I;
	float				m_fAimSpeed				= CDefine.ANTI_CHEAT_F;
	float				m_fAttackSpeed			= CDefine.ANTI_CHEAT_F;
	float				m_fMoveSpeed			= CDefine.ANTI_CHEAT_F;
	float				m_fCritical				= CDefine.ANTI_CHEAT_F;
	float				m_fOpCriticalInc		= CDefine.ANTI_CHEAT_F;
	float				m_fCriticalDamage		= CDefine.ANTI_CHEAT_F;
	float				m_fSkillAttack			= CDefine.ANTI_CHEAT_F;
	float				m_fSkillAttackInc		= CDefine.ANTI_CHEAT_F;
	float				m_fSkillCoolTimeReduce	= CDefine.ANTI_CHEAT_F;
	float				m_fDamageInc			= CDefine.ANTI_CHEAT_F;
	float				m_fDamageReduce			= CDefine.ANTI_CHEAT_F;
	float				m_fMeleeDamageReduce	= CDefine.ANTI_CHEAT_F;
	float				m_fRangeDamageReduce	= CDefine.ANTI_CHEAT_F;
	float				m_fHPBlood				= CDefine.ANTI_CHEAT_F;
	float				m_fStateTimeReduce		= CDefine.ANTI_CHEAT_F;
	float				m_fAvoidDistance		= CDefine.ANTI_CHEAT_F;
	float				m_fAvoidCoolTime		= CDefine.ANTI_CHEAT_F;
	float				m_fAddMoveSpeed			= CDefine.ANTI_CHEAT_F;
	float				m_fOpHP					= CDefine.ANTI_CHEAT_F;
	float				m_fOpAttack				= CDefine.ANTI_CHEAT_F;
	float				m_fOpDeffence			= CDefine.ANTI_CHEAT_F;
	float				m_fOpHPInc				= CDefine.ANTI_CHEAT_F;
	float				m_fOpAttackInc			= CDefine.ANTI_CHEAT_F;
	float				m_fOpDeffenceInc		= CDefine.ANTI_CHEAT_F;
	float				m_fSearchRange			= CDefine.ANTI_CHEAT_F;
	float				m_fAutoRange			= CDefine.ANTI_CHEAT_F;
	float				m_fChargeGage			= CDefine.ANTI_CHEAT_F;
	float				m_fDamageReflect		= CDefine.ANTI_CHEAT_F;
	byte				m_btChargeCount			= CDefine.ANTI_CHEAT_BT;
	byte				m_btChargeMax			= CDefine.ANTI_CHEAT_BT;
	float				m_fChargeCooltime		= CDefine.ANTI_CHEAT_F;
	float				m_fAttackAfterDelayTime = CDefine.ANTI_CHEAT_F;

	float				m_fShieldHp				= CDefine.ANTI_CHEAT_F;	
	float				m_fShieldHpKayla		= CDefine.ANTI_CHEAT_F;
	float				m_AvoidDamageReduce		= CDefine.ANTI_CHEAT_F;
	int					m_iLucyPercent			= CDefine.ANTI_CHEAT_I;
	/// <summary>
	/// A plain public field with its own 0.5 default. It is separate from the `fAvoidDamageReduce`
	/// property, which is backed by `m_AvoidDamageReduce`.
	/// </summary>
	public float		AvoidDamageReduce  = 0.5f;


	/// <summary>
	/// Slot that `GetUseEquipSkill` matches against. With the initial 255, it matches only an
	/// equipped skill whose `btSlot` is 255.
	/// </summary>
	public byte btUseSkillSlot = 255;
	public byte btUsePotionCount = 0;
	
	public Dictionary<int/*Monster index*/, int/*Kill Count*/> dicExpUnit = new Dictionary<int, int>();
	public Vector3 v3HuntingPrevPosition = Vector3.zero;

    /// <summary>
    /// Kill count per monster index, filled by `AddKillMonster`. `m_dicKillPoint` sums points per
    /// index through `AddKillPoint`.
    /// </summary>
    private Dictionary<int, int> m_dicKillMonster   = new Dictionary<int, int>();
    private Dictionary<int, int> m_dicKillPoint     = new Dictionary<int, int>();
    
    /// <summary>
    /// Skills currently running, in the order they were added. `RemoveSkillLeaveMaxSkillSlot`
    /// relies on index 0 being the oldest.
    /// </summary>
    public List<CPlayerSkill>	lstPlayerSkill			= new List<CPlayerSkill>();

	public CPlayerInfo()
    {
    }
                           
	/// <summary>
	/// State of one equipped skill: its slot, its gauge and maximum, its optional stored charges,
	/// its rhythm value and its option levels.
	/// </summary>
	public class cEquipSkill
    {
        public byte		btSlot;	//	장착중인 슬롯 수
        public float	fSkillGage;
        public float	fMaxSkillGage;
        
        public byte		btActiveLevel;
        public byte		btChargeMax;
        public byte		btChargeCount;
		public byte		btChargeAdd;
		public bool		bChargeUseAll;
		public bool		bInactiveEvade;

        public int                          iIndex;			
        /// <summary>
        /// Option level per option key. A missing key reads as level 0 in both `GetOptionLevel`
        /// overloads.
        /// </summary>
        public Dictionary<int, byte>        dicOption       = new Dictionary<int, byte>();
        public stSkillInfo                  sSkillInfo;
		public stSkillLevel					sSkillLevel;
		/// <summary>
		/// Raised by `ChargeSkillGage` only while the gauge is full and the skill is not reserved.
		/// </summary>
		public float						fRhythm;
		public float						fMaxRhythm;
		public bool							bPerfect;
		public bool bReserve = false;

        public cEquipSkill()
        {
        }

        public byte GetOptionLevel(int iIndex)
        {
            if(dicOption.ContainsKey(iIndex))
                return dicOption[iIndex];

            return 0;
        }

        /// <summary>
        /// Keys are the enum value plus one, so the enum's first member, value 0, is looked up
        /// under key 1.
        /// </summary>
        public byte GetOptionLevel(stSkillOption.e_Type eType)
        {
            if(dicOption.ContainsKey((int)eType+1))
                return dicOption[(int)eType+1];

            return 0;
        }
    }

    /// <summary>
    /// Resets the per-session state in one pass. That covers the hit and combo counters, rewards,
    /// the avoid and charge gauges, item and exp tallies, damage totals and proc values. It then
    /// removes every running skill, including index 9000, without calling their `OnDestroy`. Kill
    /// monster and kill point tallies are kept; they have their own `Clear` methods.
    /// </summary>
    public void ClearHitCount()
	{
		OnDestroy();

		iShootCount			= 0;
		iHittedCount		= 0;
        iHitCount			= 0;
        iHitCriticalCount	= 0;
		iComboCount			= 0;
		fComboFireTime		= 0f;
		fMonsterKillTime	= 0f;
		btMonsterKillComboCount	= 0;

		iRewardExp			= 0;
		iRewardGold			= 0;
		iPrevHunterGold		= 0;

		iDashTargetIndex	= 0;
		fAvoidGage			= 0f;
		fChargeGage			= 0f;
		btUsePotionCount	= 0;

		dicGetItemInfo.Clear();
		dicExpUnit.Clear();
		dTotalAttackDamage	= 0;
		dTotalReceiveDamage	= 0;
		bUseDieSkill		= false;	
		bLastHit			= false;

		fAttPerAttProc		= 0;
		fAttPerDefProc		= 0;
		fAttPerShieldProc	= 0;
		fAttPerFeverProc	= 0;
		fHitPerAttProc		= 0;
		fHitPerDefProc		= 0;
		fHitPerShieldProc	= 0;
		fHitPerFeverProc	= 0;
		fAttPerDotProc		= 0;

		ClearPlayerSKill(false, true);
	}

	/// <summary>
	/// Returns the first non-null equipped skill with the given invoke type, or null when none
	/// matches.
	/// </summary>
	public cEquipSkill GetInvokeTypeEquipSkill(stSkillInfo.e_InvokeType eInvokeType)
	{		
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{											
				if(pEquipSkill.sSkillInfo.eInvokeType == eInvokeType)
				{
					return pEquipSkill;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Adds to the gauge of every fury-type equipped skill that is not currently running. The gauge
	/// is not clamped here, so a gauge of 8 with a maximum of 10 and a charge of 5 becomes 13. Zero
	/// returns at once.
	/// </summary>
	public void ChargeFurySkill(float fChargeFury)
	{
		if(fChargeFury == 0)
			return;
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{		
				if(pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
				{
					// A running skill with the same index keeps its gauge frozen.
					if(GetHavePlayerSkill(pEquipSkill.iIndex) != null) continue;	
					pEquipSkill.fSkillGage += fChargeFury;
				}
			}
		}		
	}

	public void ChargeAttributeSkill(float fChargeAttribute)
	{
		if(fChargeAttribute == 0)
			return;
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{										
				if(pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.attribute )
				{
					if(GetHavePlayerSkill(pEquipSkill.iIndex) != null) continue;	
					pEquipSkill.fSkillGage += fChargeAttribute;
				}
			}
		}		
	}
	/// <summary>
	/// Sets the maximum gauge only on the first non-null skill in that slot. The current gauge is
	/// left as it is.
	/// </summary>
	public void ChangeSkillMaxGauge(byte btSlot, float fMaxSkillGage)
	{
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{
				if(pEquipSkill.btSlot == btSlot)
				{
					pEquipSkill.fMaxSkillGage = fMaxSkillGage;
					break;
				}
			}
		}
	}

	/// <summary>
	/// For each non-running equipped skill of the given invoke type, rolls an integer from 0 to 99
	/// and compares it with `iInvokePercent`. With a percent of 30, rolls 0 through 30 pass.
	/// </summary>
	public void CalcPercentChargeSkill(stSkillInfo.e_InvokeType _eInvokeType  = stSkillInfo.e_InvokeType.none)
	{		
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{											
				if(pEquipSkill.sSkillInfo.eInvokeType == _eInvokeType)
				{
					if(GetHavePlayerSkill(pEquipSkill.iIndex) != null) continue;								
					int iRand = UnityEngine.Random.Range(0, 100);
					if(iRand <= pEquipSkill.sSkillInfo.iInvokePercent)
					{
						// A pass fills every equipped skill of this invoke type through
						// `ChargeSkillGageMax`, not only the skill that rolled. For `skillafter`
						// it fills only the ones whose invoke skill is 0.
						ChargeSkillGageMax(_eInvokeType, 0);			
					}										
				}
			}
		}
	}

	/// <summary>
	/// Sets gauges to their maximum. With `none`, every non-null equipped skill is filled
	/// regardless of type. With `skillafter`, only `skillafter` skills triggered by `_iSkillIndex`
	/// are filled. Any other type fills every skill of that type.
	/// </summary>
	public void ChargeSkillGageMax(stSkillInfo.e_InvokeType _eInvokeType  = stSkillInfo.e_InvokeType.none, int _iSkillIndex = 0)
	{
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{											
				switch(_eInvokeType)
				{
				case stSkillInfo.e_InvokeType.none:
					pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
					break;
				// Matching on both type and trigger index lets one used skill fill only its
				// follow-up skills.
				case stSkillInfo.e_InvokeType.skillafter:
					if(pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.skillafter)
					{
						if(pEquipSkill.sSkillInfo.iInvokeSkill == _iSkillIndex)
						{
							pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
						}
					}
					break;
				default:
					if(pEquipSkill.sSkillInfo.eInvokeType == _eInvokeType)
					{
						pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Follows the chain of skill-after skills that start from `pEquipSkill`. It returns false if
	/// any skill in that chain already has a full gauge, and true otherwise, including when there
	/// is no follow-up skill.
	/// </summary>
	bool CollectAfterSkill(cEquipSkill pEquipSkill)
	{
		
		m_lstCheckSkillAfter.Clear();
		// Bounding the walk by the equipped count stops a chain that loops back on itself from
		// running forever. Each step moves to the skill triggered by the previous one.
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pIsAfter = IsInvokeSkillAfter(pEquipSkill);
			if(pIsAfter != null)
			{
				pEquipSkill = pIsAfter;
				m_lstCheckSkillAfter.Add(pIsAfter);
			}
			else break;
		}
	

		for(byte i = 0; i < m_lstCheckSkillAfter.Count; i++)
		{
			cEquipSkill pSkill = m_lstCheckSkillAfter[i];
			if(pSkill == null) continue;
			if(pSkill.fSkillGage >= pSkill.fMaxSkillGage)
			{			
				return false;
			}
		}
		
		
		return true;
	}

	/// <summary>
	/// Returns the first non-null `skillafter` equipped skill whose invoke skill is the given
	/// skill's index, or null.
	/// </summary>
	cEquipSkill IsInvokeSkillAfter(cEquipSkill pEquipSkill2)
	{		
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{
				if(pEquipSkill.sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.skillafter)
					continue;

				if(pEquipSkill.sSkillInfo.iInvokeSkill == pEquipSkill2.iIndex)
				{
					return pEquipSkill;
				}	
				
			}
		}
		return null;
	}
	
	/// <summary>
	/// Advances one step of timed charging by `fValue` for cooldown-type skills, the character's
	/// avoid gauge and its charge gauge. When `bOnlySkillCoolTime` is set, slot 4 skills are
	/// skipped and the avoid and charge gauges are left untouched.
	/// </summary>
	public void ChargeSkillGage(float fValue, bool bOnlySkillCoolTime = false)
    {
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{				
				// Running skills get neither rhythm nor gauge.
				if(GetHavePlayerSkill(pEquipSkill.iIndex) != null) continue;										

				// The button skill and fury skills gain rhythm only once their gauge is full,
				// before the cooldown filter below.
				if(sCharacterInfo.iButtonSkill == pEquipSkill.iIndex || pEquipSkill.sSkillInfo.eInvokeType == stSkillInfo.e_InvokeType.fury)
				{
					if(!pEquipSkill.bReserve)
					{
						if(pEquipSkill.fMaxSkillGage <= pEquipSkill.fSkillGage)
						{
							pEquipSkill.fRhythm += fValue;
						}
					}
				}

				if(pEquipSkill.sSkillInfo.eInvokeType != stSkillInfo.e_InvokeType.cooltime)
					continue;

				// Slot 4 is excluded from the cooldown-only pass.
				if(bOnlySkillCoolTime)
				{
					if(pEquipSkill.btSlot == 4) continue;
				}

				pEquipSkill.fSkillGage += fValue;

                // With no charges (`btChargeMax` 0), the gauge is clamped to its maximum. With
                // charges, crossing the maximum banks one charge and restarts the gauge at 0, and
                // the overshoot is discarded. Example: max 10, gauge 9, value 2, charges 0 of 3
                // gives 1 of 3 charges and a gauge of 0.
                if(pEquipSkill.fMaxSkillGage < pEquipSkill.fSkillGage)
                {
					if(pEquipSkill.btChargeMax == 0)
					{
	                    pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
					}	
					else if(pEquipSkill.btChargeMax > pEquipSkill.btChargeCount)
					{
						pEquipSkill.btChargeCount += 1;
	
						if(pEquipSkill.btChargeMax <= pEquipSkill.btChargeCount)
						{
							pEquipSkill.fSkillGage = pEquipSkill.fMaxSkillGage;
						}									
						else
						{
							pEquipSkill.fSkillGage = 0;
						}
					}
                }
			}
		}

		// The avoid and charge gauges below only advance on a full charging step.
		if(bOnlySkillCoolTime)
			return;

		// The avoid gauge fills by the same amount and is clamped to `fAvoidCoolTime`.
		fAvoidGage += fValue;
        
        if(fAvoidCoolTime < fAvoidGage)
        {
			fAvoidGage = fAvoidCoolTime;
		}

		// Characters with no charge slots skip charge gauge handling entirely.
		if(btChargeMax > 0)
		{			
			switch(sCharacterInfo.eChargeType)		// 차징게이지는 스킬쿨타임과 상관 없음.
			{
			case stCharacterInfo.e_ChargeType.one:	
				fChargeGage += fValue;

				if(fChargeCooltime < fChargeGage && btChargeMax > btChargeCount)
				{
                	btChargeCount += 1;

					if(btChargeMax <= btChargeCount)
					{
						fChargeGage = fChargeCooltime;
					}					
					else
					{
						fChargeGage = 0;
					}
				}
				break;
			// The total type refills all charges at once. The gauge only fills while no charge is
			// held, and crossing the cooldown sets the count straight to the maximum.
			case stCharacterInfo.e_ChargeType.total:
				if(btChargeCount == 0)
				{
					fChargeGage += fValue;

					if(fChargeCooltime < fChargeGage && btChargeMax > btChargeCount)
					{
						btChargeCount = btChargeMax;
						fChargeGage = fChargeCooltime;
					}
				}
				else // 최대치 이후 게이지는 증가 되지 않는다.
				{
					fChargeGage = 0;
				}
				break;
			}
		}
	}

	/// <summary>
	/// For the `pica` and `mari` characters only, instantly refills every charge, sets the charge
	/// gauge to full and plays that character's motion sound for this key through the sound
	/// manager.
	/// </summary>
	public void PicaReLoad()
	{
		if(sCharacterInfo.eCharacter != stCharacterInfo.e_Character.pica &&
			sCharacterInfo.eCharacter != stCharacterInfo.e_Character.mari)
			return;

		btChargeCount = btChargeMax;
		fChargeGage = fChargeCooltime;	

		// The manager is fetched through `Manager`, which returns null when no `CGamePlay`
		// instance exists.
		CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
		pSoundManager.PlayMotionSound(sCharacterInfo.iIndex, "장전", false, 0f);
	}

	public void ResetSkillGage()
	{
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{
				pEquipSkill.fSkillGage = 0;
            }
        }
	}

	public void ResetComboGage()
	{
		fComboFireTime = 0;
		iComboCount = 0;
		btMonsterKillComboCount = 0;
	}

    /// <summary>
    /// Returns the first non-null equipped skill on `btUseSkillSlot`, or null.
    /// </summary>
    public cEquipSkill GetUseEquipSkill()
    {
        for(byte i =0 ; i < lstEquipSkill.Count;i++)
        {
            cEquipSkill pEquipSkill = lstEquipSkill[i];
            if(pEquipSkill != null)
            {
                if(pEquipSkill.btSlot == btUseSkillSlot)
                    return pEquipSkill;
            }
        }

        return null;
    }

    /// <summary>
    /// Removes running skills in place. `bDestroy` also calls each removed skill's `OnDestroy`.
    /// When `bAutoGetItemClear` is false, skills with index 9000 are kept. Null entries are never
    /// removed.
    /// </summary>
    public void ClearPlayerSKill(bool bDestroy = false, bool bAutoGetItemClear = true)
    {
        CPlayerSkill    pSkill;

        for(int i = 0; i < lstPlayerSkill.Count; i++)
        {
            pSkill = lstPlayerSkill[i];

            if(pSkill != null)
            {
				bool bRemove = true;
				// Index 9000 is singled out only through this flag.
				if(!bAutoGetItemClear)
				{
					if(pSkill.sSkillInfo.iIndex == 9000)
						bRemove = false;
				}

				if(bRemove)
				{
					lstPlayerSkill.RemoveAt(i);

					if(bDestroy)
						pSkill.OnDestroy();

					pSkill = null;
					// Stepping back after `RemoveAt` makes the loop re-read the element that
					// shifted into this position, so no entry is skipped.
					i--;
				}
            }
        }
    }

	public CPlayerSkill GetHavePlayerSkill(int iIndex)
	{
		CPlayerSkill pSkill = null;
		for(int i = 0; i < lstPlayerSkill.Count; i++)
		{
			pSkill = lstPlayerSkill[i];
			if(pSkill == null) continue;
			
			if(pSkill.sSkillInfo.iIndex == iIndex)
			{							
				return pSkill;
			}

		}
		return null;
	}

	public CPlayerSkill GetHavePlayerSkill(stSkillInfo.e_Type eType)
	{
		CPlayerSkill pSkill = null;
		for(int i = 0; i < lstPlayerSkill.Count; i++)
		{
			pSkill = lstPlayerSkill[i];
			if(pSkill == null) continue;
			
			if(pSkill.sSkillInfo.eType == eType)
			{							
				return pSkill;
			}
			
		}
		return null;
	}
	
	/// <summary>
	/// True when any entry, null or not, is present in the running list.
	/// </summary>
	public bool ActivePlayerSkill() { return ( lstPlayerSkill.Count != 0 ); }

	/// <summary>
	/// Returns the last running skill that is either a non-buff skill or a buff skill whose
	/// `GetNoneBuffMotionEnd` is false. Later entries override earlier ones, and the result is null
	/// when none qualify.
	/// </summary>
	public CPlayerSkill GetHaveNoneBuffPlayerSkill()
	{
		CPlayerSkill _pSkill = null;

		CPlayerSkill pSkill = null;
		for(int i = 0; i < lstPlayerSkill.Count; i++)
		{
			pSkill = lstPlayerSkill[i];
			if(pSkill == null) continue;

			if(pSkill.sSkillInfo.bBuffType)
			{
				if(!pSkill.GetNoneBuffMotionEnd())
				{
					_pSkill = pSkill;			
				}
			}
			else
				_pSkill = pSkill;
		}
		return _pSkill;
	}

	/// <summary>
	/// Matches running skills by the slot of their linked equipped skill. Each non-null entry must
	/// have a non-null `pEquipSkill`.
	/// </summary>
	public CPlayerSkill GetHavePlayerSkill(byte btSlot)
	{
		CPlayerSkill pSkill = null;
		for(int i = 0; i < lstPlayerSkill.Count; i++)
		{
			pSkill = lstPlayerSkill[i];
			if(pSkill == null) continue;

			if(pSkill.pEquipSkill.btSlot == btSlot)
			{				
				return pSkill;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the last non-null running skill, which is the most recently added one, or null.
	/// </summary>
	public CPlayerSkill GetHavePlayerSkill()
	{
		CPlayerSkill _pSkill = null;

		CPlayerSkill pSkill = null;
		for(int i = 0; i < lstPlayerSkill.Count; i++)
		{
			pSkill = lstPlayerSkill[i];
			if(pSkill == null) continue;

			_pSkill = pSkill;
		}
		return _pSkill;
	}

	/// <summary>
	/// Returns the first equipped skill in that slot, or null. Entries must be non-null, since no
	/// null check is made here.
	/// </summary>
	public cEquipSkill GetEquipSkillInfo(byte btSlot)
	{
		for(int i=0 ;i < lstEquipSkill.Count ; i++)
		{
			if(lstEquipSkill[i].btSlot == btSlot)
			{
				return lstEquipSkill[i];
			}
		}
		return null;
	}

	public cEquipSkill GetEquipSkillInfoByIndex(int iIndex)
	{
		for(int i=0 ;i < lstEquipSkill.Count ; i++)
		{
			if(lstEquipSkill[i].iIndex == iIndex)
			{
				return lstEquipSkill[i];
			}
		}
		return null;
	}

    /// <summary>
    /// Usable when the gauge is full or when the skill has charge slots and at least one stored
    /// charge. Returns false if no skill occupies the slot.
    /// </summary>
    public bool IsPossibleActiveSkill(byte btSlot)
    {
        for(byte i = 0; i < lstEquipSkill.Count; i++)
        {
            cEquipSkill pEquipSkill = lstEquipSkill[i];
            if(pEquipSkill != null)
            {
                if(pEquipSkill.btSlot == btSlot)
                    return (pEquipSkill.fMaxSkillGage <= pEquipSkill.fSkillGage) ||
                        (0 < pEquipSkill.btChargeMax && 0 < pEquipSkill.btChargeCount);
            }
        }
        return false;
    }

	/// <summary>
	/// Checks the gauge alone and ignores stored charges, unlike `IsPossibleActiveSkill`.
	/// </summary>
	public bool IsSkillGaugeActive(byte btSlot)
	{
		for(byte i = 0; i < lstEquipSkill.Count; i++)
		{
			cEquipSkill pEquipSkill = lstEquipSkill[i];
			if(pEquipSkill != null)
			{
				if(pEquipSkill.btSlot == btSlot)
					return (pEquipSkill.fMaxSkillGage <= pEquipSkill.fSkillGage);
			}
		}
		return false;
	}

    /// <summary>
    /// Keeps at most three running skills by destroying and removing the oldest. Only one is
    /// removed per call, so a list of 5 drops to 4.
    /// </summary>
    public void RemoveSkillLeaveMaxSkillSlot()
    {
        if(3 < lstPlayerSkill.Count)
        {
            lstPlayerSkill[0].OnDestroy();
            lstPlayerSkill.RemoveAt(0);
        }
    }

	/// <summary>
	/// Removes without calling `OnDestroy`; that is left to the caller.
	/// </summary>
	public void RemoveSkill(CPlayerSkill pPlayerSkill)
    {
        lstPlayerSkill.Remove(pPlayerSkill);
    }

    public void AddSkill(CPlayerSkill pPlayerSkill)
    {
        lstPlayerSkill.Add(pPlayerSkill);
    }

    public void AddKillMonster(int iMonster)
    {
        if(!m_dicKillMonster.ContainsKey(iMonster))
        {
        	m_dicKillMonster.Add(iMonster, 1);
        }
        else
            m_dicKillMonster[iMonster]++;
    }

    public void AddKillPoint(int iIndex, int iCount)
    {
        if(!m_dicKillPoint.ContainsKey(iIndex))
        {
        	m_dicKillPoint.Add(iIndex, iCount);
        }
        else
            m_dicKillPoint[iIndex] += iCount;
    }    

    /// <summary>
    /// Index 0 returns the total across all indices. For example, points {3: 5, 7: 2} give 7 for
    /// index 0, 5 for index 3 and 0 for an unknown index.
    /// </summary>
    public int GetKillPoint(int iIndex)
    {
        if(iIndex == 0)
        {
            int iPoint = 0;
            foreach(int iKey in m_dicKillPoint.Keys)
            {
                iPoint += m_dicKillPoint[iKey];
            }

            return iPoint;
        }
        else
        {
            if(m_dicKillPoint.ContainsKey(iIndex))
            {
                return m_dicKillPoint[iIndex];
            }
        }

        return 0;     
    }
    
    public void ClearKillPoint()
    {
        m_dicKillPoint.Clear();
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes by the caller affect this player's tally.
    /// </summary>
    public Dictionary<int, int> GetKillMonster()
    {
        return m_dicKillMonster;
    }

    public void ClearKillMonster()
    {
        m_dicKillMonster.Clear();
    }
   	
	/// <summary>
	/// Picks the PVP or normal invoke percent by the current map. It returns the first passive with
	/// the given invoke type whose percent is strictly above `iCondition`. With a percent of 20, a
	/// condition of 15 matches and a condition of 20 does not.
	/// </summary>
	public stSkillPassive SkillRunPassive(e_InvokeType eInvokeType, int iCondition)
	{
		CMapManager pMapManager =(CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

		if(pMapManager.sMapInfo.IsPVP())
		{
			for(int i=0; i<lstPassiveSkill.Count; i++)
			{
				if(lstPassiveSkill[i].eInvokeType == eInvokeType && lstPassiveSkill[i].iInvokePercentPVP > iCondition)
				{
					return lstPassiveSkill[i];
				}
			}
		}
		else
		{
			for(int i=0; i<lstPassiveSkill.Count; i++)
			{
				if(lstPassiveSkill[i].eInvokeType == eInvokeType && lstPassiveSkill[i].iInvokePercent > iCondition)
				{
					return lstPassiveSkill[i];
				}
			}
		}
		// When nothing matches, a default-valued struct is returned instead of null, so callers
		// must check its fields.
		return new stSkillPassive();
	}

	/// <summary>
	/// Every property below follows the same pattern. The setter stores the value plus the
	/// `CDefine` offset, and the getter subtracts that offset again.
	/// </summary>
	public int			iRewardGold
	{
		get		{ return m_iRewardGold - CDefine.ANTI_CHEAT_I;			}
		set		{ m_iRewardGold = CDefine.ANTI_CHEAT_I + value;			}
	}

	public int			iPrevHunterGold
	{
		get		{ return m_iPrevHunterGold - CDefine.ANTI_CHEAT_I;		}
		set		{ m_iPrevHunterGold = CDefine.ANTI_CHEAT_I + value;		}
	}

	public float		fAvoidGage
	{
		get		{ return m_fAvoidGage - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fAvoidGage = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fAvoidPercent
	{
		get		{ return m_fAvoidPercent - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fAvoidPercent = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fOpAvoidPercentInc
	{
		get		{ return m_fOpAvoidPercentInc - CDefine.ANTI_CHEAT_F;	}
		set		{ m_fOpAvoidPercentInc = CDefine.ANTI_CHEAT_F + value;	}
	}

	public int			iRewardExp
	{
		get		{ return m_iRewardExp - CDefine.ANTI_CHEAT_I;			}
		set		{ m_iRewardExp = CDefine.ANTI_CHEAT_I + value;			}
	}

	public float		fAimSpeed
	{
		get		{ return m_fAimSpeed - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fAimSpeed = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fAttackSpeed
	{
		get		{ return m_fAttackSpeed - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fAttackSpeed = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fMoveSpeed
	{
		get		{ return m_fMoveSpeed - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fMoveSpeed = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fCritical
	{
		get		{ return m_fCritical - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fCritical = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fOpCriticalInc
	{
		get		{ return m_fOpCriticalInc - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fOpCriticalInc = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fCriticalDamage
	{
		get		{ return m_fCriticalDamage - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fCriticalDamage = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fSkillAttack
	{
		get		{ return m_fSkillAttack - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fSkillAttack = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fSkillAttackInc
	{
		get		{ return m_fSkillAttackInc - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fSkillAttackInc = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fSkillCoolTimeReduce
	{
		get		{ return m_fSkillCoolTimeReduce - CDefine.ANTI_CHEAT_F;	}
		set		{ m_fSkillCoolTimeReduce = CDefine.ANTI_CHEAT_F + value;}
	}

	public float		fDamageInc
	{
		get		{ return m_fDamageInc - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fDamageInc = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fDamageReduce
	{
		get		{ return m_fDamageReduce - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fDamageReduce = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fMeleeDamageReduce
	{
		get		{ return m_fMeleeDamageReduce - CDefine.ANTI_CHEAT_F;	}
		set		{ m_fMeleeDamageReduce = CDefine.ANTI_CHEAT_F + value;	}
	}

	public float		fRangeDamageReduce
	{
		get		{ return m_fRangeDamageReduce - CDefine.ANTI_CHEAT_F;	}
		set		{ m_fRangeDamageReduce = CDefine.ANTI_CHEAT_F + value;	}
	}

	public float		fHPBlood
	{
		get		{ return m_fHPBlood - CDefine.ANTI_CHEAT_F;				}
		set		{ m_fHPBlood = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fStateTimeReduce
	{
		get		{ return m_fStateTimeReduce - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fStateTimeReduce = CDefine.ANTI_CHEAT_F + value;	}
	}

	public float		fAvoidDistance
	{
		get		{ return m_fAvoidDistance - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fAvoidDistance = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fAvoidCoolTime
	{
		get		{ return m_fAvoidCoolTime - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fAvoidCoolTime = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fAddMoveSpeed
	{
		get		{ return m_fAddMoveSpeed - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fAddMoveSpeed = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fOpHP
	{
		get		{ return m_fOpHP - CDefine.ANTI_CHEAT_F;				}
		set		{ m_fOpHP = CDefine.ANTI_CHEAT_F + value;				}
	}

	public float		fOpAttack
	{
		get		{ return m_fOpAttack - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fOpAttack = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fOpDeffence
	{
		get		{ return m_fOpDeffence - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fOpDeffence = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fOpHPInc
	{
		get		{ return m_fOpHPInc - CDefine.ANTI_CHEAT_F;				}
		set		{ m_fOpHPInc = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fOpAttackInc
	{
		get		{ return m_fOpAttackInc - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fOpAttackInc = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fOpDeffenceInc
	{
		get		{ return m_fOpDeffenceInc - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fOpDeffenceInc = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fSearchRange
	{
		get		{ return m_fSearchRange - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fSearchRange = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fAutoRange
	{
		get		{ return m_fAutoRange - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fAutoRange = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fChargeGage
	{
		get		{ return m_fChargeGage - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fChargeGage = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fDamageReflect
	{
		get		{ return m_fDamageReflect - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fDamageReflect = CDefine.ANTI_CHEAT_F + value;		}
	}

	/// <summary>
	/// Both byte properties cast the offset sum back to byte on write and the difference back to
	/// byte on read.
	/// </summary>
	public byte			btChargeCount
	{
		get		{ return (byte)(m_btChargeCount - CDefine.ANTI_CHEAT_BT);}
		set		{ m_btChargeCount = (byte)(CDefine.ANTI_CHEAT_BT + value);}
	}

	public byte			btChargeMax
	{
		get		{ return (byte)(m_btChargeMax - CDefine.ANTI_CHEAT_BT);	}
		set		{ m_btChargeMax = (byte)(CDefine.ANTI_CHEAT_BT + value);}
	}

	public float		fChargeCooltime
	{
		get		{ return m_fChargeCooltime - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fChargeCooltime = CDefine.ANTI_CHEAT_F + value;		}
	}
	public float		fAttackAfterDelayTime
	{
		get		{ return m_fAttackAfterDelayTime - CDefine.ANTI_CHEAT_F;	}
		set		{ m_fAttackAfterDelayTime = CDefine.ANTI_CHEAT_F + value;	}
	}
	
	public float		fShieldHp
	{
		get		{ return m_fShieldHp - CDefine.ANTI_CHEAT_F;			}
		set		{ m_fShieldHp = CDefine.ANTI_CHEAT_F + value;			}
	}

	public float		fShieldHpKayla
	{
		get		{ return m_fShieldHpKayla - CDefine.ANTI_CHEAT_F;		}
		set		{ m_fShieldHpKayla = CDefine.ANTI_CHEAT_F + value;		}
	}

	public float		fAvoidDamageReduce
	{
		get		{ return m_AvoidDamageReduce - CDefine.ANTI_CHEAT_F;	}
		set		{ m_AvoidDamageReduce = CDefine.ANTI_CHEAT_F + value;	}
	}

	public int			iLucyPercent
	{
		get		{ return m_iLucyPercent - CDefine.ANTI_CHEAT_I;			}
		set		{ m_iLucyPercent = CDefine.ANTI_CHEAT_I + value;		}
	}

	#region Manager
	/// <summary>
	/// Looks up a manager through the `CGamePlay` singleton. Returns null when that singleton does
	/// not exist.
	/// </summary>
	private CManager Manager(CManager.EManagerID eManagerID)
	{
		if(CSingletonMono<CGamePlay>.Instance == null)
			return null;

		return (CSingletonMono<CGamePlay>.Instance.Manager(eManagerID));
	}
	#endregion
}
