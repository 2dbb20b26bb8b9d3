/*
 * Groups the skills one monster uses: skills paired with a time, passives, active skill lists each
 * with a cycle value, skills paired with an HP value, single skills for create, hit and death,
 * hitted-skill entries and a link skill.
 */
using System.Collections.Generic;

public struct stMonsterSkillSet
{
	public struct stTimeSkill
	{
		public int iSkill;
		public float fTime;

		public stTimeSkill(int _iSkill, float _fTime)
		{
			iSkill = _iSkill;
			fTime = _fTime;
		}
	}

	public struct stHPSkill
	{
		public int iSkill;
		public float fHP;

		public stHPSkill(int _iSkill, float _fHP)
		{
			iSkill = _iSkill;
			fHP = _fHP;
		}
	}

	public struct stActive
	{
		public float fCycle;
		public List<int> lstSkill;
	}

	public int iIndex;
	public int iPage;
	public List<stTimeSkill> lstTimeSkill;
	public List<int> lstPassive;
	public List<stActive> lstActive;
	public List<stHPSkill> lstHPSkill;
	public int iCreateUseSkill;
	public int iHitUseSkill;
	public int iDieUseSkill;
	public stHittedSkill[] sHittedSkill;
	public int iLinkSkill;
}
