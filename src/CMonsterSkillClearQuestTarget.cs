/*
 * Ends the monster's quest target, white target, red target and red color skills, each only when
 * GetHaveMonsterSkill returns one. It then ends itself within Start, so Update has nothing to do.
 */
using UnityEngine;

public class CMonsterSkillClearQuestTarget : CMonsterSkill
{
	public CMonsterSkillClearQuestTarget()
	{
	}

	public override void Start()
	{
		//퀘스트 타겟
		CMonsterSkill _pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.questTarget);
		if (_pSkill != null)
		{
			_pSkill.OnDestroy();
		}

		//화이트 타겟
		_pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.whiteTarget);
		if (_pSkill != null)
		{
			_pSkill.OnDestroy();
		}

		//레드 타겟
		_pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.redTarget);
		if (_pSkill != null)
		{
			_pSkill.OnDestroy();
		}

		//레드 색만
		_pSkill = m_pUnit.pMonsterInfo.GetHaveMonsterSkill(stMonsterSkill.e_Type.colorRed);
		if (_pSkill != null)
		{
			_pSkill.OnDestroy();
		}

		OnDestroy();
	}

	public override void Update()
	{

	}
}
