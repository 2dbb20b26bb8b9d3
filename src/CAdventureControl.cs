/// <summary>
/// Kinds of draw whose reveal effect CUI.GachaEffectStart shows; the values are those set in CUI.m_btGachaType.
/// </summary>
public class CAdventureControl
{
	public enum e_GachaType
	{
		normal,				// 상점 가챠 골드
		gachacontinue,		// 상점 가챠 루비
		gold,				// 코어 가챠 골드
		cash,				// 코어 가챠 루비
		potential,
		pvp_grobal,			// 토너먼트 승급/강등
		pvp_rank_up,		// 리그 승급
		awakeitem,
	}
}
