/*
 * Base component for child screens hosted by a CUI. SetUI stores the owning CUI in m_CUI, which
 * subclasses use from Start onward, so it must be called first; NetworkMessageParser and Escape
 * are overridable hooks whose defaults ignore packets and return false.
 */
using UnityEngine;

public class CChildUI : MonoBehaviour {

    /// <summary>
    /// These values label which child owns a popup, as passed to CUI.AddPopupUI and
    /// SetPopupChildID.
    /// </summary>
    public enum EChildID
    {
        none = 0,
        selectMission,
        option,
        shopGacha,
        shopGold,
        shopCash,
        shopHoner,
        shopWinner,
        shopChallenge,
        buyPoint,
        buyGold,
        buyCash,
        missionMark,
        eventSpecial,
        pvpmatch,
        formation,
        inventory,
        result,
        autoResult,
        dungeon,
        playReady,
        challengeList,
        challengeReady,
        pvpReady,
        timeDungeon,
        dayOfWeek,
        boss,
        mirror,
        mail,
        quickClear,
        itemStage,
        questReward,
        teamBuff,
        food,
        summon,
        coreUpgrade,
        coreMix,
        coreGacha,
        tournament,
        k_coin,
		rankPoint,
        selectLanguage,
    }

    protected CUI m_CUI;

    public virtual void NetworkMessageParser(ChatServer.CChatPacket.SUB sub, NetworkLibrary.Packet.PKS_PACKET packet)
    {
    }

    public virtual bool Escape()
    {
        return false;
    }

    public void SetUI(CUI ui)
    {
        m_CUI = ui;
    }

}
