/*
 * Turns the current user's whole game state into one XML document and writes it to disk. It can
 * also post the document to a cloud save endpoint. SaveFile first works out whether this pass goes
 * to the cloud, using its arguments, the previous pass's cloud flag and a timer measured in
 * unscaled time. It then builds a root element with one child section per data area: header, user
 * info, per-character lists, map clears, teams, purchases, dungeons, PvP, shop, mail and logs. The
 * document is saved as plain XML, or encrypted into a numbered .lkt file, and the save and file
 * counters go up on each pass. The cloud request starts only after the local write, and DeleteFile
 * runs last.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class CFileControl
{
    /// <summary>
    /// bSaveToCloud asks for a cloud upload on this pass. If either argument is true, the auto-save
    /// timer and the open-popup check below are skipped, and bSaveToCloud is used exactly as
    /// passed.
    /// </summary>
    public void SaveFile(bool bSaveToCloud = false, bool bCloudLoadAfterForceSave = false)
    {
        // Without loaded save data the method returns before anything changes, so neither counter
        // moves and m_bAutoSaveToCloud keeps its old value.
        if (m_bExistSaveData == false)
            return;

        // 유저가 없으면 넘어감
        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        // 유저 정보가 없으면 넘어감
        if (CSingleton<CClient>.Instance.pUser.pUserInfo == null)
            return;

        // Cleared on every pass that gets this far, so only this pass's timer decision counts. The
        // flag is read again when building the cloud form and when picking the request path.
        m_bAutoSaveToCloud = false;

        // Only a plain save call, with both arguments false, goes through the popup check and the
        // auto-cloud timer.
        if (false == bSaveToCloud && false == bCloudLoadAfterForceSave)
        {
            // m_bSaveToCloud still holds the previous pass's choice here. If that pass went to the
            // cloud and the UI named below is currently open, the whole save is skipped: no file
            // is written and neither counter is incremented.
            if (true == m_bSaveToCloud)
            {
                var langControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                if (null != langControl.pUI.GetUI("evlaro_cloud_set(Clone)"))
                    return;
            }

            // The option control decides whether timed cloud saves happen at all. With
            // bCloudAutoSave off, this pass stays local unless the caller asked for the cloud.
            var optionControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL) as COptionControl;

            if (optionControl.bCloudAutoSave == true)
            {
                // A value of zero means the timer has not been started yet. It is started here,
                // before the deadline is compared below.
                if (0 == m_fProcessAutoCloudTime)
                    this.ResetProcessAutoCloudTime();

                // Once Time.unscaledTime passes the stored deadline, the timer is restarted. The
                // pass is marked as an auto cloud save only if a cloud email is set. With an empty
                // email the timer is still restarted and the pass stays local.
                if (m_fProcessAutoCloudTime < Time.unscaledTime)
                {
                    this.ResetProcessAutoCloudTime();
                    m_bAutoSaveToCloud = !string.IsNullOrEmpty(CSingleton<CFileControl>.Instance.strCloudEmail);
                }
            }

            // Turns a due auto save into a cloud save for the rest of the method, without the
            // caller having asked for one.
            if (true == m_bAutoSaveToCloud)
                bSaveToCloud = m_bAutoSaveToCloud;
        }

        // Stored for two uses: the cloud branch near the end of this pass, and the popup check at
        // the start of the next call.
        m_bSaveToCloud = bSaveToCloud;

        // Xml Document를 만든다
        System.Xml.XmlDocument _doc = new System.Xml.XmlDocument();

        // Xml Declaration 생성!
        // .CreateXmlDeclaration ()을 사용했다
        System.Xml.XmlDeclaration _newChild = _doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");

        // 생성한 Xml Declaration을 Xml Document에 추가
        _doc.AppendChild(_newChild);

        // System.Xml.XmlElement 형 instance를 생성
        System.Xml.XmlElement _root = _doc.CreateElement("root");

        // The "hero" wrapper holds only the single "save" header element built below.
        System.Xml.XmlElement _app = _doc.CreateElement("hero");

        // 세이브 데이터가 추가되는 부분
        System.Xml.XmlElement _user = _doc.CreateElement("save");

        // The device ID and the package name are the only header values encrypted, each with its
        // own key string. Every other attribute in the document is written as plain text.
        _user.SetAttribute("DeviceID", CEncryptor.EncryptStringToString(CSingleton<CGlobalUI>.Instance.m_strDeviceID, "<USER_ID_KEY>"));
        _user.SetAttribute("packageName", CEncryptor.EncryptStringToString(CDefine.APP_PACKAGE_NAME, "<PACKAGE_NAME_KEY>"));

        // The account ID and cloud email are stored in plain text. The email may be empty, which
        // is the case where auto cloud saves never trigger.
        _user.SetAttribute("strAccountID", CSingleton<CFileControl>.Instance.strAccountID);
        _user.SetAttribute("strCloudEmail", CSingleton<CFileControl>.Instance.strCloudEmail);

        // The header records the in-memory version number and the current play position (play
        // time, selected zone and selected map).
        _user.SetAttribute("version", m_iNowVersion.ToString());
        _user.SetAttribute("dPlayTime", CSingleton<CGlobalUI>.Instance.dPlayTime.ToString());
        _user.SetAttribute("SelectZone", CSingleton<CGlobalUI>.Instance.usSelectZone.ToString());
        _user.SetAttribute("SelectMap", CSingleton<CGlobalUI>.Instance.iSelectMap.ToString());

        // LoginTime uses the local clock as six digits, yyMMdd. dtSaveTime below uses twelve
        // digits down to the second.
        _user.SetAttribute("LoginTime", System.DateTime.Now.ToString("yyMMdd"));

        // The counter is incremented before it is written, so the file carries the new value.
        // Example: a counter of 7 becomes 8 and iSaveID="8" is stored. This happens on every pass
        // past the early returns, whether or not a cloud upload follows.
        m_iSaveID++;
        _user.SetAttribute("dtSaveTime", System.DateTime.Now.ToString("yyMMddHHmmss"));
        _user.SetAttribute("iSaveID", m_iSaveID.ToString());
        // The saved version code is the larger of the stored and the running code. Stored 12 with
        // running 15 saves 15. Stored 20 with running 15 keeps 20, so the code written never goes
        // down.
        int iSaveVersionCode = m_iVersionCode;
        if (m_iVersionCode < ResourceSwitcher.GetCurrentVersionCode())
        {
            iSaveVersionCode = ResourceSwitcher.GetCurrentVersionCode();
		}
		_user.SetAttribute("VersionCode", iSaveVersionCode.ToString());

		// <user>에 _node의 children으로 추가됨
		_app.AppendChild(_user);

        // The header section is attached to the root first, so it always comes before the user
        // data in the output.
        _root.AppendChild(_app);

        //=====================================
        // 유저 정보
        //=====================================
        CUserInfo _userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Booleans are turned into bytes 1 or 0 so the attributes read "1" and "0" rather than
        // True or False.
        byte rename = (byte)(_userinfo.bFlagRename == true ? 1 : 0);
        byte select = (byte)(_userinfo.bFlagSelect == true ? 1 : 0);
        byte dailylogin = (byte)(_userinfo.bDailyLogin == true ? 1 : 0);

        _app = _doc.CreateElement("userinfo");

        // lUserSeq is read from pUser itself, while every other attribute in this element comes
        // from pUserInfo.
        _app.SetAttribute("lUserSeq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        _app.SetAttribute("iLife", _userinfo.iLife.ToString());
        _app.SetAttribute("iCash", _userinfo.iCash.ToString());
        _app.SetAttribute("iGold", _userinfo.iGold.ToString());
        _app.SetAttribute("strName", _userinfo.strName);
        _app.SetAttribute("lGlobalDateKey", _userinfo.lGlobalDateKey.ToString());
        _app.SetAttribute("lLifeDateKey", _userinfo.lLifeDateKey.ToString());
        _app.SetAttribute("lMapNormalRubyDateKey", _userinfo.lMapNormalRubyDateKey.ToString());
        _app.SetAttribute("lMapHardRubyDateKey", _userinfo.lMapHardRubyDateKey.ToString());
        _app.SetAttribute("lSkillPointDateKey", _userinfo.lSkillPointDateKey.ToString());
        _app.SetAttribute("lADTimeDateKey_1", _userinfo.lADTimeDateKey_1.ToString());
        _app.SetAttribute("iDateKey", _userinfo.iDateKey.ToString());
        _app.SetAttribute("iCharacterIndex", _userinfo.iCharacterIndex.ToString());
        _app.SetAttribute("iHunterExp", _userinfo.iHunterExp.ToString());

        // The three byte flags computed above are written here as "1" or "0".
        _app.SetAttribute("bFlagRename", rename.ToString());
        _app.SetAttribute("bFlagSelect", select.ToString());
        _app.SetAttribute("bDailyLogin", dailylogin.ToString());

        _app.SetAttribute("btLoginGroup", _userinfo.btLoginGroup.ToString());
        _app.SetAttribute("btLoginReward", _userinfo.btLoginReward.ToString());
        _app.SetAttribute("btInvenMax", _userinfo.btInvenMax.ToString());

        _app.SetAttribute("iKillBoxCount", _userinfo.iKillBoxCount.ToString());
        _app.SetAttribute("iKillMonsterCount", _userinfo.iKillMonsterCount.ToString());
        _app.SetAttribute("iSkillPoint", _userinfo.iSkillPoint.ToString());
        _app.SetAttribute("iRankPoint", _userinfo.iRankPoint.ToString());

        _app.SetAttribute("iAutoCount", _userinfo.iAutoCount.ToString());
        _app.SetAttribute("iAutoCoolTime", _userinfo.iAutoCoolTime.ToString());
        // DateTime.ToString with no format uses the current culture's default pattern, so the text
        // in this attribute depends on device settings.
        _app.SetAttribute("dtAutoDate", _userinfo.m_dtAutoDate.ToString());

        _app.SetAttribute("iFriendCount", _userinfo.iFriendCount.ToString());

        // The same 1/0 encoding as above, written inline without the byte step.
        _app.SetAttribute("bFlagOpening", _userinfo.bFlagOpening == true ? "1" : "0");
        _app.SetAttribute("bFlagReview", _userinfo.bFlagReview == true ? "1" : "0");
        
        _app.SetAttribute("iCoreIndexKey", _userinfo.iCoreIndexKey.ToString());

        _app.SetAttribute("iMaxGoldDungeonRound", _userinfo.iMaxGoldDungeonRound.ToString());
        _app.SetAttribute("iMaxExpDungeonRound", _userinfo.iMaxExpDungeonRound.ToString());
        _app.SetAttribute("iMaxIllusionDungeonRound", _userinfo.iMaxIllusionDungeonRound.ToString());
        _app.SetAttribute("iTodayAdsLifeCount", _userinfo.iTodayAdsLifeCount.ToString());
        _app.SetAttribute("iStageLoseCount", _userinfo.iStageLoseCount.ToString());
        _app.SetAttribute("lStageLosePopupDateKey", _userinfo.lStageLosePopupDateKey.ToString());
        _app.SetAttribute("iTotalPointChallenge", _userinfo.iTotalPointChallenge.ToString());
        _app.SetAttribute("iTotalPointIllusion", _userinfo.iTotalPointIllusion.ToString());
        _app.SetAttribute("iTotalPointBoss", _userinfo.iTotalPointBoss.ToString());

        _app.SetAttribute("bAchieveSaveFile", _userinfo.bAchieveSaveFile == true ? "1" : "0");
        _app.SetAttribute("bAchieveSaveFile2", _userinfo.bAchieveSaveFile2 == true ? "1" : "0");

        _app.SetAttribute("bFirstShowPrivacyPanel", _userinfo.bFirstShowPrivacyPanel == true ? "1" : "0");
        _app.SetAttribute("bShowPrivacyPanel", _userinfo.bShowPrivacyPanel == true ? "1" : "0");

        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("characters");

        // Characters are written in list order. The passive, skill, skin, equip and relic sections
        // that follow are flat lists keyed by iCharacterIndex rather than nested inside each
        // character element.
        for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
        {
            // <slot>  노드 생성
            _user = _doc.CreateElement("character");

            CCharacter character = _userinfo.lstCharacter[iCharacter];

            // The selected flag is stored as bSelect, 1 or 0.
            byte character_select = (byte)(character.bSelected == true ? 1 : 0);

            _user.SetAttribute("iCharacterIndex", character.iCharacterIndex.ToString());
            _user.SetAttribute("iExperience", character.iExperience.ToString());
            _user.SetAttribute("bSelect", character_select.ToString());
            _user.SetAttribute("iSkin", character.iSkin.ToString());
            _user.SetAttribute("btGrade", character.btGrade.ToString());
            _user.SetAttribute("btGradePart", character.btGradePart.ToString());

            _user.SetAttribute("btMastery", character.btMastery.ToString());
            _user.SetAttribute("btMasterRank", character.btMasterRank.ToString());

            _user.SetAttribute("iPotential", character.iPotential.ToString());
            _user.SetAttribute("iPotentialExp", character.iPotentialExp.ToString());

            // _app에 <slot> 추가
            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        //=======================================

        _app = _doc.CreateElement("passives");

        // One passive element per (character, skill index) pair. A character with no passives adds
        // nothing, and an empty list still leaves an empty "passives" wrapper.
        for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
        {
            CCharacter character = _userinfo.lstCharacter[iCharacter];

            for (int iPassive = 0; iPassive < character.lstPassive.Count; iPassive++)
            {
                // <slot>  노드 생성
                _user = _doc.CreateElement("passive");

                _user.SetAttribute("iCharacterIndex", character.iCharacterIndex.ToString());
                _user.SetAttribute("iSkillIndex", character.lstPassive[iPassive].ToString());

                // _app에 <slot> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);
        //=======================================
        _app = _doc.CreateElement("skills");

        for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
        {
            CCharacter character = _userinfo.lstCharacter[iCharacter];

            // Entries come out in the dictionary's enumeration order. The key is used only for
            // lookup; the iIndex attribute is taken from the stored value.
            foreach (int index in character.dicSkillInfo.Keys)
            {
                _user = _doc.CreateElement("skill");

                // The equip flag of each skill is reduced to a 1/0 byte like the other booleans.
                byte equipskill = (byte)(character.dicSkillInfo[index].bEquipSkill == true ? 1 : 0);
                _user.SetAttribute("iCharacterIndex", character.iCharacterIndex.ToString());
                _user.SetAttribute("iIndex", character.dicSkillInfo[index].iIndex.ToString());
                _user.SetAttribute("btSkillLevel", character.dicSkillInfo[index].btSkillLevel.ToString());
                _user.SetAttribute("btSlot", character.dicSkillInfo[index].btSlot.ToString());
                _user.SetAttribute("bEquipSkill", equipskill.ToString());

                _user.SetAttribute("iSkillPower", character.dicSkillInfo[index].iSkillPower.ToString());
                _user.SetAttribute("btGrade", character.dicSkillInfo[index].btGrade.ToString());
                _user.SetAttribute("btFirstCoolTime", character.dicSkillInfo[index].btFirstCoolTime.ToString());
                _user.SetAttribute("btLuck", character.dicSkillInfo[index].btLuck.ToString());

                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);


		//============================
		_app = _doc.CreateElement("skins");

		// Skins follow the same flat pattern as passives: one element per owned skin index, tagged
		// with the owning character.
		for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
		{
			CCharacter character = _userinfo.lstCharacter[iCharacter];

			for (int iSkin = 0; iSkin < character.lstSkin.Count; iSkin++)
			{
				// <slot>  노드 생성
				_user = _doc.CreateElement("skin");

				_user.SetAttribute("iCharacterIndex", character.iCharacterIndex.ToString());
				_user.SetAttribute("iSkinIndex", character.lstSkin[iSkin].ToString());

				// _app에 <slot> 추가
				_app.AppendChild(_user);
			}
		}

		_root.AppendChild(_app);
		//=======================================


		for (stTutorial.e_Type tutotial_index = stTutorial.e_Type.none; tutotial_index < stTutorial.e_Type.max; ++tutotial_index)
        {
            // One wrapper per tutorial type, from none up to but not including max, each named
            // "tutorial_" plus the enum name, for example tutorial_none. lstTutorial must hold an
            // entry for each of those values. A type with no entries still gets an empty wrapper.
            _app = _doc.CreateElement("tutorial_" + tutotial_index.ToString());

            for (int iIndex = 0; iIndex < _userinfo.lstTutorial[tutotial_index].Count; iIndex++)
            {
                // <slot>  노드 생성
                _user = _doc.CreateElement("tutorial");

                _user.SetAttribute("iTutorial", _userinfo.lstTutorial[tutotial_index][iIndex].ToString());

                // _app에 <slot> 추가
                _app.AppendChild(_user);
            }

            _root.AppendChild(_app);
        }
        ////=======================================

        _app = _doc.CreateElement("area_reward");

        // Area reward indices are written as plain values, one "area" element each, in list order.
        for (int iIndex = 0; iIndex < _userinfo.lstAreaReward.Count; iIndex++)
        {
            // <slot>  노드 생성
            _user = _doc.CreateElement("area");

            _user.SetAttribute("iAreaReward", _userinfo.lstAreaReward[iIndex].ToString());

            // _app에 <slot> 추가
            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        ////=======================================
        foreach (string datename in _userinfo.dicDungeonReward.Keys)
        {
            // The wrapper name is the key plus "_reward", and each child element is named after
            // the key itself. A key "x" gives <x_reward><x iReward=…/></x_reward>. Keys must be
            // valid XML names, or CreateElement throws and the save is aborted before any file is
            // written. No wrapper is written for an empty dictionary.
            _app = _doc.CreateElement(datename + "_reward");

            for (int iIndex = 0; iIndex < _userinfo.dicDungeonReward[datename].Count; iIndex++)
            {
                // <slot>  노드 생성
                _user = _doc.CreateElement(datename.ToString());

                _user.SetAttribute("iReward", _userinfo.dicDungeonReward[datename][iIndex].ToString());

                // _app에 <slot> 추가
                _app.AppendChild(_user);
            }

            _root.AppendChild(_app);
        }

        _app = _doc.CreateElement("clearmaps");

        // Map clear data is taken from the control registered under CI_START_INIT and cast to
        // CMapControl. Unlike the sections above, it is not part of CUserInfo.
        CMapControl mapcontrol = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;

        foreach (int index in mapcontrol.dicClearMapInfo.Keys)
        {
            // The clear flag is reduced to a 1/0 byte. The map's numeric result enum is stored
            // below as a byte.
            byte clear = (byte)(mapcontrol.dicClearMapInfo[index].bMapClear == true ? 1 : 0);

            _user = _doc.CreateElement("clearmap");
            _user.SetAttribute("iMapIndex", mapcontrol.dicClearMapInfo[index].iMapIndex.ToString());

            _user.SetAttribute("iClearCount", mapcontrol.dicClearMapInfo[index].iClearCount.ToString());

            _user.SetAttribute("iDayTryCount", mapcontrol.dicClearMapInfo[index].iDayTryCount.ToString());
            _user.SetAttribute("iDayResetCount", mapcontrol.dicClearMapInfo[index].iDayResetCount.ToString());
            _user.SetAttribute("iDayRewardPartCount", mapcontrol.dicClearMapInfo[index].iDayRewardPartCount.ToString());
            _user.SetAttribute("iScore", mapcontrol.dicClearMapInfo[index].iScore.ToString());
            // The enum is cast to byte before ToString, so the number is stored rather than the
            // enum name.
            _user.SetAttribute("btMapResult", ((byte)mapcontrol.dicClearMapInfo[index].eMapResult).ToString());
            _user.SetAttribute("iMaxRound", mapcontrol.dicClearMapInfo[index].iMaxRound.ToString());
            _user.SetAttribute("lClearTime", mapcontrol.dicClearMapInfo[index].lClearTime.ToString());

            _user.SetAttribute("bMapClear", clear.ToString());
            // This DateTime is written with the culture's default format, like dtAutoDate above.
            _user.SetAttribute("dateTime", mapcontrol.dicClearMapInfo[index].dateTime.ToString());

            // _app에 <clearmap> 추가
            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        ////=======================================

        _app = _doc.CreateElement("equips");

        for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
        {
            CCharacter character = _userinfo.lstCharacter[iCharacter];

            // Each upgraded item of each character becomes one "equip" element. The attribute
            // named btUpgrade is filled from the sUpgrade field.
            for (int i = 0; i < character.lstItemUpgrade.Count; i++)
            {
                //=====================================
                // 세이브
                _user = _doc.CreateElement("equip");

                _user.SetAttribute("iCharacterIndex", character.iCharacterIndex.ToString());
                _user.SetAttribute("iItemIndex", character.lstItemUpgrade[i].iIndex.ToString());
                _user.SetAttribute("btUpgrade", character.lstItemUpgrade[i].sUpgrade.ToString());
                _user.SetAttribute("iExperience", character.lstItemUpgrade[i].iExperience.ToString());

                // Equipped runes are nested as "equiprune" children inside their equip element,
                // one per occupied slot, each mapping the slot number to a rune index. An item
                // with no runes gets no children.
                foreach(int slot in character.lstItemUpgrade[i].dicEquipRune.Keys)
                {
                    System.Xml.XmlElement runeslot = _doc.CreateElement("equiprune");

                    runeslot.SetAttribute("slot", slot.ToString());
                    runeslot.SetAttribute("runeindex", character.lstItemUpgrade[i].dicEquipRune[slot].ToString());

                    _user.AppendChild(runeslot);
                }

                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);
        ////=======================================

        _app = _doc.CreateElement("items");

        // The item list belongs to the account rather than to a character, so no character index
        // is written.
        for (int i = 0; i < _userinfo.lstItem.Count; i++)
        {
            byte item_Equip= (byte)(_userinfo.lstItem[i].bEquipRune == true ? 1 : 0);
            
            //=====================================
            // 세이브
            _user = _doc.CreateElement("item");

            _user.SetAttribute("iItemIndex", _userinfo.lstItem[i].iItemIndex.ToString());
            // The item type enum is cast to byte and stored as a number.
            _user.SetAttribute("btItemType", ((byte)(_userinfo.lstItem[i].eItemType)).ToString());
            _user.SetAttribute("iItemCount", _userinfo.lstItem[i].iItemCount.ToString());

            _user.SetAttribute("iInfoIndex", _userinfo.lstItem[i].iInfoIndex.ToString());

            _user.SetAttribute("iRuneExp", _userinfo.lstItem[i].iRuneExp.ToString());
            _user.SetAttribute("btRuneLevel", _userinfo.lstItem[i].btRuneLevel.ToString());
            _user.SetAttribute("bEquipRune", item_Equip.ToString());

            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        ////=======================================

        _app = _doc.CreateElement("quests");

        // One quest element per dictionary entry. iIndex comes from the stored value, and the
        // clear and reward flags are written as 1/0.
        foreach (int qindex in _userinfo.dicQuestProcess.Keys)
        {
            byte clear = (byte)(_userinfo.dicQuestProcess[qindex].bClear == true ? 1 : 0);
            byte reward = (byte)(_userinfo.dicQuestProcess[qindex].bReward == true ? 1 : 0);

            _user = _doc.CreateElement("quest");

            _user.SetAttribute("iIndex", _userinfo.dicQuestProcess[qindex].iIndex.ToString());
            _user.SetAttribute("iDateKey", _userinfo.dicQuestProcess[qindex].iDateKey.ToString());
            _user.SetAttribute("iProcess", _userinfo.dicQuestProcess[qindex].iProcess.ToString());
            _user.SetAttribute("iClearCount", _userinfo.dicQuestProcess[qindex].iClearCount.ToString());
            _user.SetAttribute("bClear", clear.ToString());
            _user.SetAttribute("bReward", reward.ToString());

            // _app에 <quest> 추가
            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        ////=======================================

        _app = _doc.CreateElement("buyitems");

        // Bought item indices are written as a flat list of "buyitem" elements.
        for (int iIndex = 0; iIndex < _userinfo.lstBuyItem.Count; iIndex++)
        {
            // <slot>  노드 생성
            _user = _doc.CreateElement("buyitem");

            _user.SetAttribute("iIndex", _userinfo.lstBuyItem[iIndex].ToString());

            // _app에 <slot> 추가
            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);
        ////=======================================

        // 편성된 캐릭터 정보
        cTeamInfo team = null;

        _app = _doc.CreateElement("pveteams");

        // Each of the eleven team sections follows the same pattern. GetTeam is called for one
        // team type, and each dictionary entry becomes an element with the character index and its
        // slot.
        team = _userinfo.GetTeam(e_TeamType.pve);
            
        // When GetTeam returns null, the loop is skipped but the empty wrapper is still appended
        // below, so every team section name is always present.
        if(team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <pveteam>  노드 생성
                _user = _doc.CreateElement("pveteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                // The slot number is the dictionary key itself, a byte, not a field of the team
                // character.
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <pveteam> 추가
                _app.AppendChild(_user);
            }
        }
          
        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("pvpteams");

        // PvP team, same layout as the PvE section above.
        team = _userinfo.GetTeam(e_TeamType.pvp);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <pvpteam>  노드 생성
                _user = _doc.CreateElement("pvpteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <pvpteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================

        _app = _doc.CreateElement("challengeteams");

        // Challenge team, same layout.
        team = _userinfo.GetTeam(e_TeamType.challenge);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <challengeteam>  노드 생성
                _user = _doc.CreateElement("challengeteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <challengeteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================

        _app = _doc.CreateElement("goldteams");

        // Gold team, same layout.
        team = _userinfo.GetTeam(e_TeamType.gold);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <goldteam>  노드 생성
                _user = _doc.CreateElement("goldteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <goldteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================

        _app = _doc.CreateElement("expteams");

        // Exp team, same layout.
        team = _userinfo.GetTeam(e_TeamType.exp);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <expteam>  노드 생성
                _user = _doc.CreateElement("expteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <expteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("illusionteams");

        // Illusion team, same layout.
        team = _userinfo.GetTeam(e_TeamType.illusion);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <illusionteam>  노드 생성
                _user = _doc.CreateElement("illusionteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <illusionteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================

        _app = _doc.CreateElement("bossteams");

        // Boss team, same layout.
        team = _userinfo.GetTeam(e_TeamType.boss);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <bossteam>  노드 생성
                _user = _doc.CreateElement("bossteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <bossteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("mirrorteams");

        // Mirror team, same layout.
        team = _userinfo.GetTeam(e_TeamType.mirror);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <mirrorteam>  노드 생성
                _user = _doc.CreateElement("mirrorteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <mirrorteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("timeteams");

        // Time team, same layout.
        team = _userinfo.GetTeam(e_TeamType.time);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <timeteam>  노드 생성
                _user = _doc.CreateElement("timeteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <timeteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);


        //=======================================
        _app = _doc.CreateElement("weekteams");

        // The weekteams section reads the day_of_week team type.
        team = _userinfo.GetTeam(e_TeamType.day_of_week);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <weekteam>  노드 생성
                _user = _doc.CreateElement("weekteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <weekteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        //=======================================
        _app = _doc.CreateElement("tournamentteams");

        // Tournament team, the last of the eleven team sections.
        team = _userinfo.GetTeam(e_TeamType.tournament);

        if (team != null)
        {
            foreach (byte intIndex in team.dicTeamCharacter.Keys)
            {
                // <tournamentteam>  노드 생성
                _user = _doc.CreateElement("tournamentteam");

                _user.SetAttribute("iCharacterIndex", team.dicTeamCharacter[intIndex].iCharacterIndex.ToString());
                _user.SetAttribute("btSlot", intIndex.ToString());

                // _app에 <tournamentteam> 추가
                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        ////////////////////////////
        _app = _doc.CreateElement("listLastselectmaps");

        if(_userinfo.dicLastSelect.Count > 0)
        {
            // One entry per map type, with the type stored as a byte. dtDate uses the default
            // DateTime text format.
            foreach(stMapInfo.e_Type type in _userinfo.dicLastSelect.Keys)
            {
                _user = _doc.CreateElement("lastselectmaps");

                _user.SetAttribute("eType", ((byte)type).ToString());
                _user.SetAttribute("iMapIndex", _userinfo.dicLastSelect[type].iMapIndex.ToString());
				_user.SetAttribute("dtDate", _userinfo.dicLastSelect[type].dtDate.ToString());

				_app.AppendChild(_user);
			}
		}

		_root.AppendChild(_app);

		//=======================================
		_app = _doc.CreateElement("listPurchase");

		// Purchase order IDs are stored as raw strings in one attribute each, one element per
		// entry.
		if (_userinfo.lstPurchaseInfo.Count > 0)
		{
			foreach (var strPurchase in _userinfo.lstPurchaseInfo)
			{
				// <orderId> 노드 생성
				_user = _doc.CreateElement("orderId");
				_user.SetAttribute("orderId", strPurchase);
				_app.AppendChild(_user);
			}
		}
		_root.AppendChild(_app);

		
		// The iOS purchase records follow the same one-string-per-element layout.
		_app = _doc.CreateElement("listiOSPurchase");

		if (_userinfo.lstiOSPurchaseInfo.Count > 0)
		{
			foreach (var strPurchase in _userinfo.lstiOSPurchaseInfo)
			{
				// <iOSPurchaseInfo> 노드 생성
				_user = _doc.CreateElement("iOSPurchaseInfo");
				_user.SetAttribute("iOSPurchaseInfo", strPurchase);
				_app.AppendChild(_user);
			}
		}
		_root.AppendChild(_app);

		// Non-consumable purchase records follow the same one-string-per-element layout.
		_app = _doc.CreateElement("listNoneConsumePurchase");

		if (_userinfo.lstNoneConsumePurchaseInfo.Count > 0)
		{
			foreach (var strPurchase in _userinfo.lstNoneConsumePurchaseInfo)
			{
				// <strNoneConsumePurchase> 노드 생성
				_user = _doc.CreateElement("strNoneConsumePurchase");
				_user.SetAttribute("strNoneConsumePurchase", strPurchase);
				_app.AppendChild(_user);
			}
		}
		_root.AppendChild(_app);

		//=======================================
		_app = _doc.CreateElement("listRelic");
        // Relics are flattened across characters like skins. The attributes here are named
        // "character" and "relic".
        for (int iCharacter = 0; iCharacter < _userinfo.lstCharacter.Count; iCharacter++)
        {
            CCharacter character = _userinfo.lstCharacter[iCharacter];

            for (int iIndex = 0; iIndex < character.lstRelic.Count; iIndex++)
            {
                _user = _doc.CreateElement("relic");

                _user.SetAttribute("character", character.iCharacterIndex.ToString());
                _user.SetAttribute("relic", character.lstRelic[iIndex].ToString());

                _app.AppendChild(_user);
            }
        }

        _root.AppendChild(_app);

        ////////////////////////////

        for (int i = (int)CControl.eDungeonIndex.CHALLENGE; i < (int)CControl.eDungeonIndex.MAX; i++)
        {
            // The name and source default to the challenge slot. BOSS is checked before TIME.
            // Every index from TIME up to MAX maps to a numbered time slot. Any other index in the
            // range writes another dungeon_challenge element from pDungeonChallengeInfo.
            string strdungeon = "dungeon_challenge";
            cDungeonSaveInfo dungeoninf = _userinfo.pDungeonChallengeInfo;

            if (i == (int)CControl.eDungeonIndex.BOSS)
            {
                strdungeon = "dungeon_boss";
                dungeoninf = _userinfo.pDungeonBossInfo;
            }
            else if (i >= (int)CControl.eDungeonIndex.TIME)
            {
                // The suffix is the offset from TIME. For i equal to TIME plus 2, the element is
                // "dungeon_time2" and the data is lstDungeonTimeInfo[2], so that list needs one
                // entry per index from TIME to MAX.
                strdungeon = "dungeon_time" + (i - (int)CControl.eDungeonIndex.TIME);
                dungeoninf = _userinfo.lstDungeonTimeInfo[i - (int)CControl.eDungeonIndex.TIME];
            }

            _app = _doc.CreateElement(strdungeon);

            // The date keys and rounds are stored as attributes on the dungeon element itself.
            // Characters and monsters become child elements.
            _app.SetAttribute("lYesterDateKey", dungeoninf.lYesterDateKey.ToString());
            _app.SetAttribute("lTodayDateKey", dungeoninf.lTodayDateKey.ToString());
            _app.SetAttribute("lTodayHourKey", dungeoninf.lTodayHourKey.ToString());
            _app.SetAttribute("iYesterRound", dungeoninf.iYesterRound.ToString());
            _app.SetAttribute("iTodayRound", dungeoninf.iTodayRound.ToString());

            for (int j = 0; j < dungeoninf.lstChar.Count; j++)
            {
                cDungeonSaveInfo.cChar character = dungeoninf.lstChar[j];

                _user = _doc.CreateElement("char");

                _user.SetAttribute("iIndex", character.iIndex.ToString());
                // Float values use ToString with no format, so their decimal separator follows the
                // current culture.
                _user.SetAttribute("fHP", character.fHP.ToString());
                _user.SetAttribute("bDied", character.bDied == true ? "1" : "0");

               _app.AppendChild(_user);
            }

            for (int j = 0; j < dungeoninf.lstMon.Count; j++)
            {
                cDungeonSaveInfo.cMon mon = dungeoninf.lstMon[j];

                _user = _doc.CreateElement("mon");

                _user.SetAttribute("iIndex", mon.iIndex.ToString());
                _user.SetAttribute("fAttack", mon.fAttack.ToString());
                _user.SetAttribute("fDeffence", mon.fDeffence.ToString());
                _user.SetAttribute("fHP", mon.fHP.ToString());
                _user.SetAttribute("fMaxHP", mon.fMaxHP.ToString());
                // The monster's position is split into three separate float attributes.
                _user.SetAttribute("posX", mon.v3Pos.x.ToString());
                _user.SetAttribute("posY", mon.v3Pos.y.ToString());
                _user.SetAttribute("posZ", mon.v3Pos.z.ToString());
                _user.SetAttribute("bDied", mon.bDied == true ? "1" : "0");
                
               _app.AppendChild(_user);
            }

            _root.AppendChild(_app);
        }

        _app = _doc.CreateElement("pvpInfo");

        // PvP state is one flat element with all counters as attributes and no children.
        _app.SetAttribute("lResetDateKey", _userinfo.sPvpInfo.lResetDateKey.ToString());
        _app.SetAttribute("lRemineTimeDateKey", _userinfo.sPvpInfo.lRemineTimeDateKey.ToString());
        _app.SetAttribute("lCoolTimeDateKey", _userinfo.sPvpInfo.lCoolTimeDateKey.ToString());
        _app.SetAttribute("lEnemySeq", _userinfo.sPvpInfo.lEnemySeq.ToString());
        
        _app.SetAttribute("iPoint", _userinfo.sPvpInfo.iPoint.ToString());

        _app.SetAttribute("iRank", _userinfo.sPvpInfo.iRank.ToString());

        _app.SetAttribute("iPvpKey", _userinfo.sPvpInfo.iPvpKey.ToString());

        _app.SetAttribute("iChargeCount", _userinfo.sPvpInfo.iChargeCount.ToString());
        _app.SetAttribute("iRefreshCount", _userinfo.sPvpInfo.iRefreshCount.ToString());
        _app.SetAttribute("iRemineCount", _userinfo.sPvpInfo.iRemineCount.ToString());
        _app.SetAttribute("iPlayCount", _userinfo.sPvpInfo.iPlayCount.ToString());
        _app.SetAttribute("iWinCount", _userinfo.sPvpInfo.iWinCount.ToString());
        _app.SetAttribute("iLoseCount", _userinfo.sPvpInfo.iLoseCount.ToString());
        _app.SetAttribute("iSteakCount", _userinfo.sPvpInfo.iSteakCount.ToString());
        _app.SetAttribute("iTotalPlayCount", _userinfo.sPvpInfo.iTotalPlayCount.ToString());
        _app.SetAttribute("iTotalWinCount", _userinfo.sPvpInfo.iTotalWinCount.ToString());
        _app.SetAttribute("iTotalLoseCount", _userinfo.sPvpInfo.iTotalLoseCount.ToString());
        _app.SetAttribute("iTotalSteakCount", _userinfo.sPvpInfo.iTotalSteakCount.ToString());

        _app.SetAttribute("iSelectSlot", _userinfo.sPvpInfo.iSelectSlot.ToString());
        _app.SetAttribute("iCalcTeamPower", _userinfo.sPvpInfo.iCalcTeamPower.ToString());

        _app.SetAttribute("iTournamentIndex", _userinfo.sPvpInfo.iTournamentIndex.ToString());
        _app.SetAttribute("iTournamentSaveWinCount", _userinfo.sPvpInfo.iTournamentSaveWinCount.ToString());
        _app.SetAttribute("iTournamentWinCount", _userinfo.sPvpInfo.iTournamentWinCount.ToString());
        _app.SetAttribute("iTournamentLoseCount", _userinfo.sPvpInfo.iTournamentLoseCount.ToString());
        _app.SetAttribute("iTournamentRefreshCount", _userinfo.sPvpInfo.iTournamentRefreshCount.ToString());
        _app.SetAttribute("iTournamentReward", _userinfo.sPvpInfo.iTournamentReward.ToString());
        _app.SetAttribute("iTournamentLeagueDown", _userinfo.sPvpInfo.iTournamentLeagueDown.ToString());

        _root.AppendChild(_app);

        ////=======================================

        _app = _doc.CreateElement("shopInfo");

        // Shop counters are attributes of shopInfo. Every shop dictionary below is written as
        // child elements of this same element.
        _app.SetAttribute("iTodayRubyToGold", _userinfo.pShopSaveInfo.iTodayRubyToGold.ToString());
		_app.SetAttribute("iTodayRubyToLife", _userinfo.pShopSaveInfo.iTodayRubyToLife.ToString());
		_app.SetAttribute("btRubyToGoldCount", _userinfo.pShopSaveInfo.btRubyToGoldCount.ToString());
		_app.SetAttribute("btRubyToLifeCount", _userinfo.pShopSaveInfo.btRubyToLifeCount.ToString());
        _app.SetAttribute("btExchangeRubyToLifeCount", _userinfo.pShopSaveInfo.btExchangeRubyToLifeCount.ToString());
        _app.SetAttribute("btExchangeRubyToGoldCount", _userinfo.pShopSaveInfo.btExchangeRubyToGoldCount.ToString());
        _app.SetAttribute("btExchangeAutoClearCount", _userinfo.pShopSaveInfo.btExchangeAutoClearCount.ToString());
        _app.SetAttribute("btExchangeHardResetCount", _userinfo.pShopSaveInfo.btExchangeHardResetCount.ToString());
        _app.SetAttribute("iFreeGachaGoldKey", _userinfo.pShopSaveInfo.iFreeGachaGoldKey.ToString());
        _app.SetAttribute("iFreeGachaRubyKey", _userinfo.pShopSaveInfo.iFreeGachaRubyKey.ToString());
        _app.SetAttribute("dtFreeGachaGold", _userinfo.pShopSaveInfo.dtFreeGachaGold.ToString());
        _app.SetAttribute("btFreeGachaGold", _userinfo.pShopSaveInfo.btFreeGachaGold.ToString());
        _app.SetAttribute("dtFreeGachaRuby", _userinfo.pShopSaveInfo.dtFreeGachaRuby.ToString());
        _app.SetAttribute("btFreeGachaRuby", _userinfo.pShopSaveInfo.btFreeGachaRuby.ToString());
        _app.SetAttribute("btGachaGoldCount", _userinfo.pShopSaveInfo.btGachaGoldCount.ToString());
        _app.SetAttribute("btGachaRubyCount", _userinfo.pShopSaveInfo.btGachaRubyCount.ToString());
        _app.SetAttribute("lGachaCharacterDateKey", _userinfo.pShopSaveInfo.lGachaCharacterDateKey.ToString());
        _app.SetAttribute("iGachaCharacterCount", _userinfo.pShopSaveInfo.iGachaCharacterCount.ToString());
        _app.SetAttribute("iGachaCharacterRewardCount", _userinfo.pShopSaveInfo.iGachaCharacterRewardCount.ToString());
        _app.SetAttribute("iFreeCoreGoldKey", _userinfo.pShopSaveInfo.iFreeCoreGoldKey.ToString());
        _app.SetAttribute("iFreeCoreRubyKey", _userinfo.pShopSaveInfo.iFreeCoreRubyKey.ToString());
        _app.SetAttribute("dtFreeCoreGold", _userinfo.pShopSaveInfo.dtFreeCoreGold.ToString());
        _app.SetAttribute("btFreeCoreGold", _userinfo.pShopSaveInfo.btFreeCoreGold.ToString());
        _app.SetAttribute("dtFreeCoreRuby", _userinfo.pShopSaveInfo.dtFreeCoreRuby.ToString());
        _app.SetAttribute("btFreeCoreRuby", _userinfo.pShopSaveInfo.btFreeCoreRuby.ToString());
        _app.SetAttribute("btCoreGoldCount", _userinfo.pShopSaveInfo.btCoreGoldCount.ToString());
        _app.SetAttribute("btCoreRubyCount", _userinfo.pShopSaveInfo.btCoreRubyCount.ToString());
        _app.SetAttribute("btCoreRubyCount", _userinfo.pShopSaveInfo.btCoreRubyCount.ToString());
        
        // Each of these slot dictionaries maps a byte slot to a value written as "datekey". The
        // element name tells which shop the slot belongs to.
        foreach (byte index in _userinfo.pShopSaveInfo.dicShopGold.Keys)
        {
            _user = _doc.CreateElement("shopgold");

            _user.SetAttribute("slot", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicShopGold[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (byte index in _userinfo.pShopSaveInfo.dicShopRuby.Keys)
        {
            _user = _doc.CreateElement("shopruby");

            _user.SetAttribute("slot", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicShopRuby[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (byte index in _userinfo.pShopSaveInfo.dicShopHoner.Keys)
        {
            _user = _doc.CreateElement("shophoner");

            _user.SetAttribute("slot", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicShopHoner[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (byte index in _userinfo.pShopSaveInfo.dicShopWinner.Keys)
        {
            _user = _doc.CreateElement("shopwinner");

            _user.SetAttribute("slot", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicShopWinner[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (byte index in _userinfo.pShopSaveInfo.dicShopChallenge.Keys)
        {
            _user = _doc.CreateElement("shopchallenge");

            _user.SetAttribute("slot", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicShopChallenge[index].ToString());

            _app.AppendChild(_user);
        }

        // The reset dictionaries use the attribute names key/count and key/time instead of
        // slot/datekey.
        foreach (byte index in _userinfo.pShopSaveInfo.dicShopResetcount.Keys)
        {
            _user = _doc.CreateElement("shopresetcount");

            _user.SetAttribute("key", index.ToString());
            _user.SetAttribute("count", _userinfo.pShopSaveInfo.dicShopResetcount[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (byte index in _userinfo.pShopSaveInfo.dicShopResetTime.Keys)
        {
            _user = _doc.CreateElement("shopresettime");

            _user.SetAttribute("key", index.ToString());
            _user.SetAttribute("time", _userinfo.pShopSaveInfo.dicShopResetTime[index].ToString());

            _app.AppendChild(_user);
        }


        // The event dictionaries are keyed by int rather than byte and are written with the
        // attribute "index".
        foreach (int index in _userinfo.pShopSaveInfo.dicDailyEvent.Keys)
        {
            _user = _doc.CreateElement("dailyevent");

            _user.SetAttribute("index", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicDailyEvent[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (int index in _userinfo.pShopSaveInfo.dicSpecialEvent.Keys)
        {
            _user = _doc.CreateElement("specialevent");

            _user.SetAttribute("index", index.ToString());
            _user.SetAttribute("count", _userinfo.pShopSaveInfo.dicSpecialEvent[index].ToString());

            _app.AppendChild(_user);
        }

        foreach (int index in _userinfo.pShopSaveInfo.dicSpecialReward.Keys)
        {
            _user = _doc.CreateElement("specialreward");

            _user.SetAttribute("index", index.ToString());
            _user.SetAttribute("datekey", _userinfo.pShopSaveInfo.dicSpecialReward[index].ToString());

            _app.AppendChild(_user);
        }

        // One element per (key, list entry) pair. The dictionary key goes into "datekey" and each
        // list value into "index", so a key with three values produces three elements.
        foreach (int index in _userinfo.pShopSaveInfo.dicSpecialDate.Keys)
        {
            for (int i = 0; i < _userinfo.pShopSaveInfo.dicSpecialDate[index].Count; i++)
            {
                _user = _doc.CreateElement("specialdate");

                _user.SetAttribute("datekey", index.ToString());
                _user.SetAttribute("index", _userinfo.pShopSaveInfo.dicSpecialDate[index][i].ToString());

                _app.AppendChild(_user);
            }
        }

        // Shop tabs are flattened: each stShopTab element records its section key together with
        // item, count, slot and price.
        foreach (byte section in _userinfo.pShopSaveInfo.dicShopTab.Keys)
        {
            for (int i = 0; i < _userinfo.pShopSaveInfo.dicShopTab[section].Count; i++)
            {
                stShopTab tab = _userinfo.pShopSaveInfo.dicShopTab[section][i];

                _user = _doc.CreateElement("shoptab");

                _user.SetAttribute("section", section.ToString());
                _user.SetAttribute("itemindex", tab.iItemIndex.ToString());
                _user.SetAttribute("itemcount", tab.iItemCount.ToString());
                _user.SetAttribute("slot", tab.btSlot.ToString());
                _user.SetAttribute("price", tab.iPrice.ToString());

                _app.AppendChild(_user);
            }
        }

        // The index attribute comes from the stored value's iIndex, not from the dictionary key.
        foreach (int index in _userinfo.pShopSaveInfo.dicRandom.Keys)
        {
            _user = _doc.CreateElement("shoprandom");

            _user.SetAttribute("index", _userinfo.pShopSaveInfo.dicRandom[index].iIndex.ToString());
			_user.SetAttribute("key", _userinfo.pShopSaveInfo.dicRandom[index].iKey.ToString());
			_user.SetAttribute("count", _userinfo.pShopSaveInfo.dicRandom[index].iCount.ToString());
			
			_app.AppendChild(_user);
		}

        // Special packages map an index to a key, written as two attributes.
        foreach (int index in _userinfo.pShopSaveInfo.dicSpecialPackage.Keys)
        {
            _user = _doc.CreateElement("specialpackage");

            _user.SetAttribute("index", index.ToString());
            _user.SetAttribute("key", _userinfo.pShopSaveInfo.dicSpecialPackage[index].ToString());

            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);

		//=======================================
		List<stMailInfo> listMail = _userinfo.GetMail();

		// The mail list comes from GetMail rather than a field, and each mail becomes one
		// "mailitem" element with its title, code, end date and attached item.
		_app = _doc.CreateElement("listMail");

		if (listMail.Count > 0)
		{
			for (int iIndex = 0; iIndex < listMail.Count; iIndex++)
			{
				// <slot>  노드 생성
				_user = _doc.CreateElement("mailitem");

				_user.SetAttribute("lMailSeq", listMail[iIndex].lMailSeq.ToString());
				_user.SetAttribute("title", listMail[iIndex].strTitle);
				_user.SetAttribute("code", listMail[iIndex].iTitle.ToString());
				_user.SetAttribute("enddate", listMail[iIndex].dtEndDate.ToString());
				_user.SetAttribute("itemindex", listMail[iIndex].iItemIndex.ToString());
				_user.SetAttribute("itemcount", listMail[iIndex].iItemCount.ToString());
				_user.SetAttribute("btItemType", listMail[iIndex].btItemType.ToString());
				_user.SetAttribute("check", listMail[iIndex].bCheck .ToString());
				_user.SetAttribute("receive", listMail[iIndex].bReceive.ToString());
				

				// _app에 <slot> 추가
				_app.AppendChild(_user);
			}
		}

		_root.AppendChild(_app);

        _app = _doc.CreateElement("buycashlogs");

        // One element per cash purchase log entry. The buy date uses the default DateTime format.
        for (int iIndex = 0; iIndex < _userinfo.lstBuyCashLog.Count; iIndex++)
        {
            _user = _doc.CreateElement("cashlog");

            _user.SetAttribute("shopindex", _userinfo.lstBuyCashLog[iIndex].iShopIndex.ToString());
            _user.SetAttribute("buydate", _userinfo.lstBuyCashLog[iIndex].dtBuyDate.ToString());

            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);

        _app = _doc.CreateElement("firstbuyevents");

        // First-buy events are written as shop indices only.
        for (int iIndex = 0; iIndex < _userinfo.lstFirstBuyEvent.Count; iIndex++)
        {
            _user = _doc.CreateElement("firstbuyevent");

            _user.SetAttribute("shopindex", _userinfo.lstFirstBuyEvent[iIndex].ToString());

            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);

        // Here the wrapper and its children share the element name "rankpoint". A reader has to
        // tell them apart by nesting level.
        _app = _doc.CreateElement("rankpoint");

        foreach(int index in _userinfo.dicRankPoint.Keys)
        {
            _user = _doc.CreateElement("rankpoint");

            _user.SetAttribute("iIndex", index.ToString());
            _user.SetAttribute("btLevel", _userinfo.dicRankPoint[index].ToString());

            _app.AppendChild(_user);
        }

        _root.AppendChild(_app);

        // The root is attached last, after the declaration, so the saved text starts with the XML
        // declaration followed by the single root.
        _doc.AppendChild(_root);

        // The file counter is incremented before the name is built. A counter of 41 becomes 42,
        // giving "save42" plus the extension.
        m_lFileNumber++;
        string strFileName = "save" + m_lFileNumber + m_strExtention;

        string strAndroidSavePath = m_strAndroidFilePath + "/";

        // Contains is used rather than an exact match, so any extension containing ".xml" takes
        // the plain-text branch.
        if (m_strExtention.Contains(".xml"))
        {
            // Save the document to a file and auto-indent the output.
            string strxmlpath = strAndroidSavePath + strFileName;
            // XmlDocument.Save writes the document to this path using the encoding named in the
            // declaration.
            _doc.Save(strxmlpath);
        }
        else
        {
			// In this branch, strFileName is not used. The path becomes "link" plus the counter
			// plus ".lkt", for example link42.lkt.
			string strlktpath = strAndroidSavePath + "link" + m_lFileNumber + ".lkt";
			// The serialized XML text is turned into bytes with Encoding.Default before
			// encryption.
			byte[] bOuterXml = System.Text.Encoding.Default.GetBytes(_doc.OuterXml);
			// The key string ends with this file's own name, so whatever reads the file has to
			// build the same key from the name it opens.
			CEncryptor.EncryptByteToFile(bOuterXml, strlktpath, "<FILE_ENCODE_KEY>" + System.IO.Path.GetFileName(strlktpath));
		}

        // This uses the decision stored earlier, covering both an explicit caller request and a
        // timer-triggered auto save.
        if (m_bSaveToCloud == true)
        {
            // The form carries the player name, cloud email, data type, server-time stamp, the XML
            // text with its length, and the play time.
            var wwwForm = new WWWForm();
            wwwForm.AddField("cmd", "datacloudsave");
            wwwForm.AddField("nick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
            wwwForm.AddField("email", CSingleton<CFileControl>.Instance.strCloudEmail);
            wwwForm.AddField("type", CDefine.iCloudDataType);
            // The timestamp uses the web manager's server time, not the local clock used in the
            // header, in the same twelve-digit yyMMddHHmmss form.
            wwwForm.AddField("time", CSingletonMono<CWebManager>.newInstance.GetServerTime().ToString("yyMMddHHmmss"));
            // The length is the character count of OuterXml, not a byte count.
            wwwForm.AddField("length", _doc.OuterXml.Length);
            wwwForm.AddField("data", _doc.OuterXml);
            // Play time is cast to long, which drops the fraction: 3725.9 becomes "3725".
            wwwForm.AddField("playtime", ((long)CSingleton<CGlobalUI>.Instance.dPlayTime).ToString());
            // The server is told whether this upload was triggered by the timer (1) or requested
            // by the caller (0).
            wwwForm.AddField("auto", true == m_bAutoSaveToCloud ? 1 : 0);

            // A requested save first shows an empty popup through the language control's UI, then
            // sends with process number 90005. Both paths send the same form to
            // ResponseDataCloudSave.
            if (false == m_bAutoSaveToCloud)
            {
                var langControl = CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL) as CLanguageControl;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, langControl.pUI);

                CSingletonMono<CWebManager>.newInstance.StartCoroutine(
                    CSingletonMono<CWebManager>.newInstance.Send(
                        CDefine.ACCOUNT_URL,
                        wwwForm.data,
                        ResponseDataCloudSave,
                        bDecode: false, iProcessNum: 90005
                        )
                    );
            }
            else
            {
                // A timer-triggered save sends in the background, with no popup and process number
                // 90008.
                CSingletonMono<CWebManager>.newInstance.StartCoroutine(
                    CSingletonMono<CWebManager>.newInstance.Send(
                        CDefine.ACCOUNT_URL,
                        wwwForm.data,
                        ResponseDataCloudSave,
                        bDecode: false, iProcessNum: 90008
                        )
                    );
            }
        }

        // The form already holds its own copy of the XML text, so clearing the document here does
        // not affect the request in flight. DeleteFile below runs only after the new file is
        // written. If saving or encrypting throws, it is never reached.
        _doc.RemoveAll();
        _doc = null;

        // 이전 파일 삭제
        DeleteFile(null, strAndroidSavePath, m_strFile, m_strExtention);
    }
}
