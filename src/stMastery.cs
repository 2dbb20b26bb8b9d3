using System.Collections.Generic;

/// <summary>
/// Mastery rank-up record: gold, up to five item index/count pairs and a level limit. Index N pairs
/// with count N; an unused slot has no marker here beyond its values.
/// </summary>
public class stMastery
{
	public int									iIndex;
	public byte									btMastery;				// 숙련도 타입
	public byte									btMasterRank;			// 숙련도 계급
	public int									iCodeMastery;			// 계급 명칭 코드
	public int									iGold;					// 승급 골드
	public int									iItemIndex1;			// 승급 아이템 인덱스 1
	public int									iItemIndex2;			// 승급 아이템 인덱스 2
	public int									iItemIndex3;			// 승급 아이템 인덱스 3
	public int									iItemIndex4;			// 승급 아이템 인덱스 4
	public int									iItemIndex5;			// 승급 아이템 인덱스 5
	public int									iItemCount1;			// 승급 아이템 갯수 1
	public int									iItemCount2;			// 승급 아이템 갯수 2
	public int									iItemCount3;			// 승급 아이템 갯수 3
	public int									iItemCount4;			// 승급 아이템 갯수 4
	public int									iItemCount5;			// 승급 아이템 갯수 5
	public short								sLimitLevel;			// 제한 레벨
	public Dictionary<stCardInfo.e_AttackType, stMasteryState> dicState = new Dictionary<stCardInfo.e_AttackType, stMasteryState>();
}
