using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Both IsPartType and GetItemPart depend on the order and names of e_GachaRewardType. Keep them in
/// step with that enum when adding reward kinds.
/// </summary>
public struct stGachaElement
{
	// 아이템팩에서 선택 가능한 아이템 타입
	public enum e_GachaItemType
	{
		itempack_all, // 전부
		itempack_bow, // 활 전용팩
		itempack_armor // 갑옷 전용팩
	}

	public enum e_GachaRewardType {
		life,
		expPercent,
		exp,
		goldPercent,
		gold,
		cash,
		equipItem,
		rune,				// 룬
		presentPoint,
		bluePrint,
		couponNormal,		// 일반 쿠폰
		couponPremium,		// 고급 쿠폰
		material,			// 제작 재료
		costumeWeapon,		// 무기 외형
		costumeArmor,		// 방어구 외형
		weapon,				// 무기
		armor,				// 갑옷
		helm,				// 투구
		glove,				// 장갑
		shoes,				// 신발
		necklace,			// 목걸이
		ring,				// 반지
		earring,			// 귀걸이
		couponCustom		// 커스터 마이징 쿠폰
	}

    public float fValue;
    public int iPriceGold;

    public Dictionary<string, float> dicValue;

	public static bool IsPartType(e_GachaRewardType eGachaRewardType)
	{
		// Only these four kinds count as equipment parts. helm, necklace, ring and earring return
		// false here.
		if(eGachaRewardType == e_GachaRewardType.weapon ||
				eGachaRewardType == e_GachaRewardType.armor ||
				eGachaRewardType == e_GachaRewardType.glove ||
				eGachaRewardType == e_GachaRewardType.shoes)
			return true;
		return false;
	}

	/// <summary>
	/// Check IsPartType first. Any kind other than the four mapped here falls through to weapon.
	/// </summary>
	public static CItem.e_ItemPart GetItemPart(e_GachaRewardType eGachaRewardType)
	{
		if(eGachaRewardType == e_GachaRewardType.weapon)
			return CItem.e_ItemPart.weapon;
		else if(eGachaRewardType == e_GachaRewardType.armor)
			return CItem.e_ItemPart.armor;
		else if(eGachaRewardType == e_GachaRewardType.glove)
			return CItem.e_ItemPart.glove;
		else if(eGachaRewardType == e_GachaRewardType.shoes)
			return CItem.e_ItemPart.shoes;
		// This fallback makes a non-part reward look like a weapon rather than failing.
		return CItem.e_ItemPart.weapon;
	}


}
