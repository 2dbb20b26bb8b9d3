/*
 * Holds an account's session data and its CUserInfo. AdminReset replaces the user info with a new
 * one and clears client-wide state held elsewhere: global UI selections and loading data, cleared
 * maps, daily quests and every cached user except the current one.
 */
using UnityEngine;
using System;

public class CUser
{
    public enum e_FriendType
    {
        none = 0,

        list = 1,
        play = 2,
        illusion = 3,

        division = 4,
    }

    public long lUserSeq;
    public bool bTermsFlag;

    public CUserInfo  pUserInfo;
    public bool bWithdraw;
    public bool bUserBlock;
    public bool bNewAccount;
    public bool bSetUserSeq;
    public bool bDetailInfo;
    public bool bAdmin;

    public string strID = string.Empty;
    public string strPassword = string.Empty;
    public DateTime dtAccessDate = new DateTime(2015, 1, 1);
    public CUser.e_FriendType eFriendType;

    public CUser()
    {
		pUserInfo   = new CUserInfo();
    }

    public void OnDestroy()
    {
    }
    /// <summary>
    /// The user kept is the client's current pUser by its lUserSeq, not necessarily this instance;
    /// the selected zone goes back to 1 and the shop tab to gacha.
    /// </summary>
    public void AdminReset()
    {
        pUserInfo = new CUserInfo();

        CSingleton<CGlobalUI>.Instance.usSelectZone = 1;
        CSingleton<CGlobalUI>.Instance.bSelectMissionLoad = false;
        CSingleton<CGlobalUI>.Instance.strLoadingBG = string.Empty;
        CSingleton<CGlobalUI>.Instance.strLoadingText = string.Empty;
        CSingleton<CGlobalUI>.Instance.iLoadingCode = 0;
        CSingleton<CGlobalUI>.Instance.lstAlarmMessage.Clear();
        CSingleton<CGlobalUI>.Instance.fLoadingStartTime = 0.0f;
        CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.gacha;

        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        pMapControl.dicClearMapInfo.Clear();

        CQuestControl pQuestControl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);
        pQuestControl.lstQuestDaily.Clear();

        CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        pUserControl.RemoveUserExceptMe(CSingleton<CClient>.Instance.pUser.lUserSeq);
    }
}
