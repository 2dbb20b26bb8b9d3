/*
 * Fills one quest row from the stQuest carried in the cell data. It sets the icon, the name and
 * explanation text with placeholders filled in, the progress count and bar from the user's quest
 * process, the claim state and up to three reward slots. When the user has no process entry for
 * the quest, it stops after the text, and progress, claim state and reward widgets keep what a
 * previous row left in them. Quest type and rewards are read from the quest control's entry for
 * the same index, not from the payload.
 */
using UnityEngine;

using SimpleJSON;

public class CReuseCellUIQuestElement : UIReuseScrollViewCell
{
    //////////////////////////////////////////////////////////////////////////
    // SetData
    //////////////////////////////////////////////////////////////////////////
    public override void UpdateData( IReuseCellData CellData )
    {
        // Any other cell data type gives null, and the row is left untouched.
        CReuseCellData usingData = CellData as CReuseCellData;
        if(usingData == null ) return;
        
        m_CellData = usingData;

        // The payload must be a stQuest, or this cast throws.
        stQuest pQuestData = (stQuest)usingData.data;
        CAdvanceControl pAdvCtrl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CLanguageControl pLangCtrl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CQuestControl pQuestCtrl = (CQuestControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_QUEST_CONTROL);

        CItemControl pItemCtrl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI pUI = pItemCtrl.pUI;

        pUI.EditUISprite(pUI.SbString("Quest_image", GetIndex()), pQuestData.strIcon);

        // Substitution happens only when the text has both [value1] and [value2]. [value1] becomes
        // the name of the character given by iConditionClear1, and [value2] becomes the condition
        // count with InsertComma applied, so 1000 reads as the InsertComma form of "1000". With
        // only one placeholder, the text id is shown as is and that placeholder stays visible.
        if(pLangCtrl.GetText(pQuestData.iCodeName).Contains("[value1]") &&
            pLangCtrl.GetText(pQuestData.iCodeName).Contains("[value2]"))
        {
            CCharacterControl pCharCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            stCharacterInfo charInfo = pCharCtrl.GetCharacterInfo(pQuestData.iConditionClear1);

            pUI.EditUILabelText(pUI.SbString("Quest_name", GetIndex()),
                                pLangCtrl.GetText(pQuestData.iCodeName).Replace( "[value1]", pLangCtrl.GetText(charInfo.iCodeName))
                                                                       .Replace( "[value2]", pUI.InsertComma(pQuestData.iConditionCount.ToString())));
        }
        else
        {
            // The raw text id is passed and the label resolves it through the overload that takes
            // an id.
            pUI.EditUILabelText(pUI.SbString("Quest_name", GetIndex()), pQuestData.iCodeName);
        }

        // The explanation follows the same two-placeholder rule as the name.
        if(pLangCtrl.GetText(pQuestData.iCodeExplain1).Contains("[value1]") &&
            pLangCtrl.GetText(pQuestData.iCodeExplain1).Contains("[value2]"))
        {
            CCharacterControl pCharCtrl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
            stCharacterInfo charInfo = pCharCtrl.GetCharacterInfo(pQuestData.iConditionClear1);

            pUI.EditUILabelText(pUI.SbString("Quest_explain", GetIndex()),
                                pLangCtrl.GetText(pQuestData.iCodeExplain1).Replace( "[value1]", pLangCtrl.GetText(charInfo.iCodeName))
                                                                           .Replace( "[value2]", pUI.InsertComma(pQuestData.iConditionCount.ToString())));
        }
        else
        {
            pUI.EditUILabelText(pUI.SbString("Quest_explain", GetIndex()), pQuestData.iCodeExplain1);
        }

        // Without a process entry, everything after the text is skipped.
        stQuestProcess questProcess = CSingleton<CClient>.Instance.pUser.pUserInfo.QuestProcessInfo(pQuestData.iIndex);
        if(questProcess == null) return;

        // The control's quest entry supplies the quest type used for visibility and the reward
        // list.
        stQuest questInfo = pQuestCtrl.GetQuestInfo(pQuestData.iIndex);

        int iCount = pQuestData.iConditionCount;
        int iProcess = questProcess.iProcess;

        // Progress is clamped to the target. With 12 of 10 done, the row reads "10 / 10" and the
        // bar is full.
        if (iProcess > iCount)
        {
            iProcess = iCount;
        }

        // The progress group is hidden for quests of the unvisible type.
        pUI.ActiveUI( pUI.SbString("Quest_num_set", GetIndex()), 
                     !(questInfo.eQuestType == CQuestControl.e_QuestType.unvisible), false);

        pUI.EditUILabelText(pUI.SbString("Quest_num_01", GetIndex()),
                            pUI.SbString( iProcess, " / ", iCount));
        // The bar's fill comes from CalPercent of target and clamped progress.
        float fPercent = CDefine.CalPercent(iCount, iProcess);
        pUI.EditUISpriteFillAmount(pUI.SbString("sprite_play_monsterHP", GetIndex()), fPercent);

        // Three states are possible: cleared and unclaimed (button live), cleared and claimed
        // (check shown), or not cleared.
        if (questProcess.bClear == true)
        {
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), false);

            if (questProcess.bReward == false)
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), true);

                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);

                // The claim click goes to the mission mark screen's RequestQuestItem, carrying the
                // whole quest process object as data.
                pUI.EditButtonLinkScript(pUI.SbString("Btt_get_ok", GetIndex()),
                                          CSingletonMono<CChildMissionMarkUI>.Instance, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_get_ok", GetIndex()),
                                            "RequestQuestItem", UIButtonMessage.Trigger.OnClick);
                pUI.SetUIData(pUI.SbString("Btt_get_ok", GetIndex()),
                               questProcess, UIButtonMessage.Trigger.OnClick);
            }
            else
            {
                pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);

                pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), true);
                pUI.ActiveUI(pUI.SbString("Check", GetIndex()), true);
            }
        }
        else
        {
            // Not cleared. The widgets are reset explicitly because the cell may still show a
            // previous quest's state.
            pUI.ActiveUI(pUI.SbString("Check", GetIndex()), false);
            pUI.SetUIButtonEnabled(pUI.SbString("Btt_get_ok", GetIndex()), false);

            pUI.ActiveUI(pUI.SbString("Quest_clear", GetIndex()), false);
            pUI.ActiveUI(pUI.SbString("Quest_not_clear", GetIndex()), true);
        }

        // There are three fixed reward slots, and slots past the reward count are hidden.
        for (int i = 0; i < 3; i++)
        {
            if(i < questInfo.lstReward.Count)
            {
                pUI.ActiveUI(pUI.SbString("ItemGroup0", i + 1, GetIndex()), true);

                CItem.e_Type eType = pItemCtrl.GetItemType(questInfo.lstReward[i].iRewardIndex);
                // Only the image whose number equals the reward's item type value stays visible.
                for( byte j = 0; j < 6; j++ )
                {
                    pUI.ActiveUI(pUI.SbString("reward0", i + 1, "_image_", j, GetIndex()), j == (byte)eType);
                }

                pUI.ActiveUI(pUI.SbString("reward0", i + 1, "_grade", GetIndex()), eType == CItem.e_Type.rune);

                // Press and release both go to pUI's detail handlers with the reward's item index.
                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                                       pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                                         "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                           questInfo.lstReward[i].iRewardIndex,UIButtonMessage.Trigger.OnPress);

                pUI.EditButtonLinkScript(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                                       pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                                         "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                pUI.SetUIData(pUI.SbString("Btt_reward0", i + 1, "_element", GetIndex()),
                                           questInfo.lstReward[i].iRewardIndex,UIButtonMessage.Trigger.OnRelease);

                // Each case loads the icon into its matching image and sets the rarity color.
                // There is no group case, so a group reward gets no sprite or color update here.
                switch( eType )
                {
                    case CItem.e_Type.rune:
                        stRuneInfo runeInfo = pItemCtrl.GetRuneInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_0", GetIndex()), runeInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor((byte)runeInfo.eGrade) );
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_grade", GetIndex()),
                                         pUI.SbString("rarity_", (byte)runeInfo.eGrade));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo materialInfo = pItemCtrl.GetMaterialInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_1", GetIndex()), materialInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor(materialInfo.btGrade) );
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo etcInfo = pItemCtrl.GetEtcInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_2", GetIndex()), etcInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor(etcInfo.btGrade) );
                        break;
                    case CItem.e_Type.part:
                        stPartInfo partInfo = pItemCtrl.GetPartInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_3", GetIndex()), partInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor(partInfo.btGrade) );
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo relicInfo = pItemCtrl.GetRelicInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_4", GetIndex()), relicInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor(relicInfo.btGrade) );
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo charInfo = pItemCtrl.GetItemChaInfo(questInfo.lstReward[i].iRewardIndex);
                        pUI.EditUISprite(pUI.SbString("reward0", i + 1, "_image_5", GetIndex()), charInfo.strIcon);

                        pUI.SetColor( pUI.SbString("reward0", i + 1, "_rarity", GetIndex()),
                                      pAdvCtrl.GetMasteryColor(charInfo.btGrade) );
                        break;
                }

                // The count is the reward amount with InsertComma applied.
                pUI.EditUILabelText(pUI.SbString("reward0", i + 1, "_num", GetIndex()), pUI.InsertComma(questInfo.lstReward[i].iRewardCount.ToString()));
                // This shared label is written once per filled slot.
                pUI.EditUILabelText(pUI.SbString("txt_reward_num", GetIndex()), 20000503);
            }
            else
            {
                pUI.ActiveUI(pUI.SbString("ItemGroup0", i + 1, GetIndex()), false);
            }
        }
    }	    //	function : SetData().
}
