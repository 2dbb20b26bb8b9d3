using UnityEngine;

// 가챠에서 생성한 보상 아이템
public class cGachaRewardItem
{
	/// <summary>
	/// These hold plain values with no anti-cheat offset.
	/// </summary>
	public int iItemIndex;
	public int iItemCount;

	public cGachaRewardItem(int _iItemIndex, int _iItemCount)
	{
		iItemIndex = _iItemIndex;
		iItemCount = _iItemCount;
	}

    //iItemIndex와 iItemCount가 public이라서 프로퍼티를 못만든게 아쉽다...
    public void ModifyItem(int _iItemIndex, int _iItemCount)
    {
        // Both values are replaced together, so pass the current count when changing only the
        // index.
        iItemIndex = _iItemIndex;
        iItemCount = _iItemCount;

    }
}
