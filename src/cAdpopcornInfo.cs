/*
 * Holds one reward result: success, message and receipt flags, item key and name, quantity, and
 * campaign strings.
 */
using UnityEngine;

public class cAdpopcornInfo
{
    public bool bIsSuccess = false;
    public string strMessage = string.Empty;
    public bool bReceived = false;

    public string strItemKey = string.Empty;
    public string strItemName = string.Empty;

    int m_iRewardQuantity = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// The backing field stores the value plus CDefine.ANTI_CHEAT_I and the getter subtracts it, so
    /// a new instance reads 0.
    /// </summary>
    public int iRewardQuantity
    {
        get { return m_iRewardQuantity - CDefine.ANTI_CHEAT_I; }
        set { m_iRewardQuantity = CDefine.ANTI_CHEAT_I + value; }
    }

    public string strCampaignTitle = string.Empty;

    public string strCampaignKey = string.Empty;

    public string strCV = string.Empty;

    public string strRTID = string.Empty;
}
