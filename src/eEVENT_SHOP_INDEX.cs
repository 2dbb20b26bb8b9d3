/// <summary>
/// Special shop package keys (CShopControl.GetSpecialPrice, dicSpecialPackage): the weekly limited
/// pack, the donate pack and the ads pack.
/// </summary>
public enum eEVENT_SHOP_INDEX
{
    Limited = 700,
    Donate = 701,
    Ad = 702,
}
