/*
 * Fills one reward row of a dungeon reward list from the stDropSet carried in the cell data. The
 * map currently selected in the game mode decides several things: the name label text, which user
 * progress value the row's condition is compared with, and which screen receives the claim click.
 * The row is then shown as claimable, already claimed or not reached. Up to four item slots are
 * filled from the drop stage's view list, and each slot's icon widget is picked by item type.
 * Widget names are composed with SbString from a base name, slot numbers and GetIndex(), so each
 * cell edits its own copies of the widgets.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class CReuseCellUIPVPReward : UIReuseScrollViewCell
{
    /// <summary>
    /// Item ids of the row being drawn. The list is cleared and refilled on every update, so a
    /// recycled cell never keeps the items of a previous row.
    /// </summary>
    private List< int > m_lstItem = new List<int>();

    //////////////////////////////////////////////////////////////////////////
    // SetData
    //////////////////////////////////////////////////////////////////////////
    public override void UpdateData( IReuseCellData CellData )
    {
        // The as cast yields null for any other cell data type. In that case nothing is drawn and
        // m_CellData keeps whatever it held before.
        CReuseCellData usingData = CellData as CReuseCellData;
        if(usingData == null) return;

        m_CellData = usingData;

        // The payload must be a stDropSet; any other type makes this cast throw.
        stDropSet pDropSetData = (stDropSet)usingData.data;

        // pUI, taken from the item control, is the helper through which every widget edit below is
        // made.
        CItemControl pItemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI pUI = pItemCtrl.pUI;

        CCardControl pCardCtrl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        CMapControl pMapCtrl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        // The type of this map drives every branch below: labels, unlock rule, claim key and click
        // target.
        stMapInfo mapInfo = pMapCtrl.GetMapInfo(CSingleton<CClient>.Instance.pGameMode.iSelectMap);

        // The claim button targets the challenge ready screen by default, and the PvP match screen
        // on pvp maps. uiRoot is used only for that button.
        MonoBehaviour uiRoot = CSingletonMono<CChildChallengeReadyUI>.Instance;
        if (mapInfo.eType == stMapInfo.e_Type.pvp)
            uiRoot = CSingletonMono<CChildPvpMatchUI>.Instance;
        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Only challenge, illusion, boss and time maps set the name label. Other map types, pvp
        // among them, leave it as it was.
        if (mapInfo.eType == stMapInfo.e_Type.challenge ||
            mapInfo.eType == stMapInfo.e_Type.illusion ||
            mapInfo.eType == stMapInfo.e_Type.boss)
        {
            pUI.EditUILabelText(pUI.SbString("pvp_reward_name", GetIndex()), 20001343);
        }
        else if (mapInfo.eType == stMapInfo.e_Type.time)
        {
            pUI.EditUILabelText(pUI.SbString("pvp_reward_name", GetIndex()), 20001554);
        }
        // The explain label shows the condition with InsertComma applied. On time maps it is
        // rewritten just below with a "%" suffix, so a condition of 50 reads "50%".
        pUI.EditUILabelText(pUI.SbString("pvp_reward_explain", GetIndex()),
                                        pUI.SbString(pUI.InsertComma(pDropSetData.iCondition.ToString())));

        if (mapInfo.eType == stMapInfo.e_Type.time)
        {
            pUI.EditUILabelText(pUI.SbString("pvp_reward_explain", GetIndex()),
                                pUI.SbString(pUI.InsertComma(pDropSetData.iCondition.ToString()), "%"));
        }

        //////////////////////////////////////////////////////////////////////////
        int iBossHp = 0;
        // Both values stay at their defaults (0 and false) unless a time map has a boss among its
        // monsters. With an HP percent of 0, only conditions of 0 or less pass the time-map check.
        bool bBossDie = false;

        // lstDungeonTimeInfo is indexed by map number minus one, so a time map needs usMapNo of at
        // least 1.
        if (mapInfo.eType == stMapInfo.e_Type.time &&
            userInfo.lstDungeonTimeInfo[mapInfo.usMapNo - 1].lstMon.Count > 0)
        {
            // Only the first monster with boss grade counts; the break skips any later boss.
            for (int i = 0; i < userInfo.lstDungeonTimeInfo[mapInfo.usMapNo - 1].lstMon.Count; i++)
            {
                //보스 몬스터 일때
                stCardInfo cardInfo = pCardCtrl.GetCardInfo(userInfo.lstDungeonTimeInfo[mapInfo.usMapNo - 1].lstMon[i].iIndex);
                if (cardInfo.eGrade == stCardInfo.e_Grade.boss)
                {
                    // CalPercent is used here as a 0..1 ratio of the boss's current HP to its card
                    // HP. The value (1 - ratio) * 100 is rounded to a whole percent of HP removed,
                    // so a ratio of 0.25 gives 75.
                    iBossHp = (int)CDefine.ToHalfAdjust((1 - CDefine.CalPercent(cardInfo.fHP, 
                                                                                userInfo.lstDungeonTimeInfo[mapInfo.usMapNo - 1].lstMon[i].fHP)) * 100, 0);
                    // The death flag comes from the same boss entry as the HP value.
                    bBossDie = userInfo.lstDungeonTimeInfo[mapInfo.usMapNo - 1].lstMon[i].bDied;
                    break;
                }
            }
        }

        // This is the key used to look up claimed rewards. Time maps append their map number, so
        // time map 2 uses "time2" and each time dungeon tracks its claims separately.
        string sType = mapInfo.eType.ToString();
        if(mapInfo.eType == stMapInfo.e_Type.time)
            sType += mapInfo.usMapNo.ToString();

        // The advance control is used below only to get rarity colors.
        CAdvanceControl pAdvCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);

        // Challenge, illusion and boss rows compare their condition with the matching point total,
        // and pvp rows with the PvP point. Time rows compare with the boss HP percent, except a
        // condition of exactly 100, which needs the boss actually dead: 99.6% removed rounds to
        // 100 but does not unlock it. Other map types always fall to the not-reached branch.
        if ( (mapInfo.eType == stMapInfo.e_Type.challenge && pDropSetData.iCondition <= userInfo.iTotalPointChallenge) ||
             (mapInfo.eType == stMapInfo.e_Type.illusion && pDropSetData.iCondition <= userInfo.iTotalPointIllusion) ||
             (mapInfo.eType == stMapInfo.e_Type.boss && pDropSetData.iCondition <= userInfo.iTotalPointBoss) ||
             (mapInfo.eType == stMapInfo.e_Type.pvp && pDropSetData.iCondition <= userInfo.sPvpInfo.iPoint) ||
             ((mapInfo.eType == stMapInfo.e_Type.time && pDropSetData.iCondition != 100 && pDropSetData.iCondition <= iBossHp) ||
             (mapInfo.eType == stMapInfo.e_Type.time && pDropSetData.iCondition == 100 && bBossDie == true))
            )
        {
            // The row is reached. GetDungeonReward then tells whether its reward was already
            // taken.
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), false);

            // Not yet claimed: the button is enabled and wired to uiRoot's EH_btn_reward_one,
            // carrying the drop set index as its data.
            if (userInfo.GetDungeonReward(sType, pDropSetData.iIndex) == false)
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), true);

                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);

                pUI.EditButtonLinkScript(pUI.SbString("Btt_get_ok", GetIndex()), uiRoot, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_get_ok", GetIndex()),
                                         "EH_btn_reward_one", UIButtonMessage.Trigger.OnClick);

                pUI.SetUIData(pUI.SbString("Btt_get_ok", GetIndex()), pDropSetData.iIndex, UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                // Already claimed: the button is disabled and the clear mark and check are shown.
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);

                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), true);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), true);
            }
        }
        else
        {
            // Not reached. Each branch sets every state widget explicitly because cells are
            // recycled, and a widget left untouched would keep the previous row's state.
            pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
            pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);

            pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), true);
        }
        //////////////////////////////////////////////////////////////////////////

        m_lstItem.Clear();
        // The dicDropStage lookup must find this drop set index. GetViewDropSet supplies the item
        // ids shown in the slots.
        m_lstItem.AddRange(pItemCtrl.dicDropStage[pDropSetData.iIndex].GetViewDropSet());
        // There are four fixed slots. Items past the fourth are not shown, and slots without an
        // item are hidden.
        for (int i = 0; i < 4; i++)
        {
            if (i < m_lstItem.Count)
            {
                pUI.ActiveUI(pUI.SbString("ItemGroup0", i + 1, GetIndex()), true);

                CItem.e_Type eType = pItemCtrl.GetItemType(m_lstItem[i]);
                // Each slot has six icon images. Only the one whose number equals the item type's
                // enum value stays visible, which matches image_0 to image_5 in the switch below.
                for (byte j = 0; j < 6; j++)
                {
                    pUI.ActiveUI( pUI.SbString("reward0", i + 1, "_image_", j, GetIndex()),
                                  j == (byte)eType);
                }

                // The grade sprite is shown only for runes.
                pUI.ActiveUI(pUI.SbString("reward0", i + 1, "_grade", GetIndex()), eType == CItem.e_Type.rune);

                // Press and release on the slot button both go to pUI's item detail handlers, each
                // carrying the item id.
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                         pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                           "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                              m_lstItem[i], UIButtonMessage.Trigger.OnPress);

                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                         pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                           "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                pUI.SetUIData(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                              m_lstItem[i], UIButtonMessage.Trigger.OnRelease);

                // Each case loads the icon into the image matching the type and tints the rarity
                // frame with the mastery color for that item's grade.
                switch (eType)
                {
                    // Only runes also set the grade sprite, as "rarity_" followed by the grade
                    // number.
                    case CItem.e_Type.rune:
                        stRuneInfo runeInfo = pItemCtrl.GetRuneInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_0", GetIndex()),
                                          runeInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor((byte)runeInfo.eGrade));
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_grade", GetIndex()),
                                         pUI.SbString("rarity_", (byte)runeInfo.eGrade));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo materialInfo = pItemCtrl.GetMaterialInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_1", GetIndex()),
                                          materialInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(materialInfo.btGrade));
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo etcInfo = pItemCtrl.GetEtcInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_2", GetIndex()),
                                          etcInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(etcInfo.btGrade));
                        break;
                    case CItem.e_Type.part:
                        stPartInfo partInfo = pItemCtrl.GetPartInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_3", GetIndex()),
                                          partInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(partInfo.btGrade));
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo relicInfo = pItemCtrl.GetRelicInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_4", GetIndex()),
                                          relicInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(relicInfo.btGrade));
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo charInfo = pItemCtrl.GetItemChaInfo(m_lstItem[i]);
                        pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_5", GetIndex()),
                                          charInfo.strIcon);

                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(charInfo.btGrade));
                        break;
                    // A group item has no fixed image. Every one of the six images whose atlas
                    // contains the group icon is enabled and given that sprite, so more than one
                    // image can end up visible.
                    case CItem.e_Type.group:
                        stGroupInfo groupInfo = pItemCtrl.GetGroupInfo(m_lstItem[i]);
                        pUI.SetColor(pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                     pAdvCtrl.GetMasteryColor(groupInfo.btGrade));

                        for( byte j = 0; j < 6; j++ )
                        {
                            if(pUI.GetUISpriteDataAtlas( pUI.SbString("reward0", i + 1, "_image_", j, GetIndex()),
                                                         groupInfo.strIcon) != null)
                            {
                                pUI.ActiveUI(pUI.SbString("reward0", i + 1, "_image_", j, GetIndex()), true);
                                pUI.EditUISprite( pUI.SbString("reward0", i + 1, "_image_", j, GetIndex()),
                                                  groupInfo.strIcon);
                            }
                        }
                        break;
                }

                // The count comes from lstDropItemSet at the same position i as the view list. The
                // two lists must line up, and lstDropItemSet needs at least as many entries as
                // there are filled slots.
                pUI.EditUILabelText( pUI.SbString("reward0", i + 1, "_num", GetIndex()),
                                     pUI.InsertComma(pItemCtrl.dicDropStage[pDropSetData.iIndex].lstDropItemSet[i].iDropMax.ToString()));

                // This label is shared by the row; it is written on every filled slot and not at
                // all when the row has no items.
                pUI.EditUILabelText(pUI.SbString("txt_reward_num", GetIndex()), 20000503);
            }
            else
            {
                // The slot has no item, so its group is hidden.
                pUI.ActiveUI(pUI.SbString("ItemGroup0", i + 1, GetIndex()), false);
            }
        }
    }	    //	function : SetData().
}
