//==================================================
// CPlayerSkill_Shura5: btAttackCount 번 fAttackInterval 간격으로 가장 가까운 적에게 기탄을 날린다.
// 기탄 하나는 같은 몬스터를 한 번만 맞히고, 기탄이 모두 사라지면 끝난다.
//==================================================
public class CPlayerSkill_Shura5 : CPlayerSkill_Pica1_TrickShot
{
	public CPlayerSkill_Shura5()
	{
		m_eState = CAnimatorController.e_State.Skill5;
	}
}
