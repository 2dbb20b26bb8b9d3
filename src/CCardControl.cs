using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CCardControl : CControl
{
    private Dictionary<int, stCardInfo> m_dicCardInfo = new Dictionary<int, stCardInfo>();
    private Dictionary<int, stMonsterSkill> m_dicMonsterSkill = new Dictionary<int, stMonsterSkill>();
    private Dictionary<int, Dictionary<int, stMonsterSkillSet>> m_dicMonsterSkillSet = new Dictionary<int, Dictionary<int, stMonsterSkillSet>>();

    public CCardControl(EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime) { }

    /// <summary>
    /// ClearCardInfo runs before the field is nulled, since it enumerates the dictionary. The skill
    /// and skill set tables are left in place.
    /// </summary>
    public override void OnDestroy()
    {
        ClearCardInfo();

        m_dicCardInfo = null;
    }

    /// <summary>
    /// Keys are copied out before removal because removing while enumerating Keys would throw. The
    /// Clear that follows then finds the dictionary already empty.
    /// </summary>
    private void ClearCardInfo()
    {
        List<int> lstKey = new List<int>();
        foreach (int iIndex in m_dicCardInfo.Keys)
            lstKey.Add(iIndex);

        for (int i = 0; i < lstKey.Count; ++i)
            m_dicCardInfo.Remove(lstKey[i]);

        m_dicCardInfo.Clear();

        lstKey.Clear();
        lstKey = null;

    }

    public override void Init() { }

    public override IEnumerator LoadFromFile()
    {
        // A second call after a completed load returns at once and does not reload.
        if (GetLoadFromFileComplete() == true)
            yield break;

        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "monster_table.lkt";

        String strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;

        if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eResourceMode == ResourceSwitcher.EResourceMode.RESOURCES ||
            Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding the WWW object suspends the coroutine until the download finishes.
                yield return wwwUrl;

                // An error is only logged. Decryption still runs on whatever bytes came back.
                if (wwwUrl.error != null)
                    CDefine.DebugLog("error : " + wwwUrl.error);

                // The decryption key is the fixed prefix plus the file name without its extension,
                // so renaming the file changes the key.
                Stream readStream = new MemoryStream(CEncryptor.DecryptByteToByte(wwwUrl.bytes, "SALT_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(readStream);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            Stream readStream = new MemoryStream(CEncryptor.DecryptFileToByte(strFilePath, "SALT_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(readStream);
            Xmldoc = XElement.Load(reader);
        }

        // XElement.Load either returns an element or throws, so this check is only reached with a
        // loaded document.
        if (Xmldoc != null)
            LoadCardTable(Xmldoc);


        // The completion flag is set only after the tables are filled. An exception above leaves
        // it unset.
        LoadFromFileComplete();
    }

    private void LoadCardTable(XElement Xmldoc)
    {
        string strKey = string.Empty;
        IEnumerable<XElement> Elements;

        stCardInfo sCardInfo = new stCardInfo();

        Elements = Xmldoc.Elements();
        foreach (XElement element in Elements)
        {
            switch (element.Name.ToString())
            {
                case "monster":
                case "mercenary":
                case "object":
                case "player":
                    {
                        IEnumerable<XElement> ChildElements = element.Elements();
                        foreach (XElement ChildElement in ChildElements)
                        {
                            sCardInfo = new stCardInfo();
                            IEnumerable<XAttribute> Attributes = ChildElement.Attributes();
                            foreach (XAttribute attribute in Attributes)
                            {
                                // Empty attribute values are skipped, so the field keeps its
                                // default instead of failing to parse. A non-empty value that does
                                // not parse throws and ends the whole load.
                                if (string.IsNullOrEmpty(attribute.Value) == true) continue;

                                switch (attribute.Name.ToString())
                                {
                                    case "인덱스":
                                        sCardInfo.iIndex = int.Parse(attribute.Value);
                                        break;
                                    case "캐릭터":
                                        // Only the value 1 counts as true, and any other byte
                                        // reads as false. A value above 255 throws
                                        // OverflowException.
                                        sCardInfo.bCharacter = byte.Parse(attribute.Value) == 1 ? true : false;
                                        break;
                                    case "캐릭번호":
                                        sCardInfo.iCharacterIndex = int.Parse(attribute.Value);
                                        break;
                                    case "skill_set":
                                        sCardInfo.iSkillSet = int.Parse(attribute.Value);
                                        break;
                                    case "도감인덱스":
                                        sCardInfo.iMonster = int.Parse(attribute.Value);
                                        break;
                                    case "타입":
                                        // The byte is cast to the enum without a range check, so
                                        // an undefined number is stored as it is.
                                        sCardInfo.eAttackType = (stCardInfo.e_AttackType)byte.Parse(attribute.Value);
                                        break;
                                    case "등급":
                                        sCardInfo.eGrade = (stCardInfo.e_Grade)byte.Parse(attribute.Value);
                                        break;
                                    case "Ob타입":
                                        sCardInfo.eObType = (stCardInfo.e_ObType)byte.Parse(attribute.Value);
                                        break;
                                    case "우호":
                                        sCardInfo.eObAttackType = (stCardInfo.e_ObType)byte.Parse(attribute.Value);
                                        break;
                                    case "돌진통과":
                                        sCardInfo.bRushSkillPass = byte.Parse(attribute.Value) == 1 ? true : false;
                                        break;
                                    case "몸충돌":
                                        sCardInfo.bBodyHit = byte.Parse(attribute.Value) == 1 ? true : false;
                                        break;
                                    case "이름":
                                        sCardInfo.strName = attribute.Value.ToString();
                                        break;
                                    case "레벨":
                                        sCardInfo.sLevel = short.Parse(attribute.Value);
                                        break;
                                    case "경험치":
                                        sCardInfo.iExperience = int.Parse(attribute.Value);
                                        break;
                                    case "점수":
                                        sCardInfo.iPoint = int.Parse(attribute.Value);
                                        break;
                                    case "모델No":
                                        sCardInfo.strModelFile = attribute.Value.ToString();
                                        break;
                                    case "방향검사안함":
                                        sCardInfo.btDirectionCheck = byte.Parse(attribute.Value);
                                        break;
                                    case "모델Size":
                                        // float.Parse uses the current culture, so the decimal
                                        // separator in the table has to match the device culture.
                                        sCardInfo.fModelSize = float.Parse(attribute.Value);
                                        break;
                                    case "shadowScale":
                                        sCardInfo.fShadowScale = float.Parse(attribute.Value);
                                        break;
                                    case "애니No":
                                        sCardInfo.iAniNo = int.Parse(attribute.Value);
                                        break;
                                    case "약점uiSize":
                                        sCardInfo.fWeekUISize = float.Parse(attribute.Value);
                                        break;
                                    case "사망이펙트":
                                        sCardInfo.strDieEffect = attribute.Value.ToString();
                                        break;
                                    case "이동속도m_s":
                                        sCardInfo.fSpeedMS = float.Parse(attribute.Value);
                                        break;
                                    case "뛰기속도m_s":
                                        sCardInfo.fRunSpeedMS = float.Parse(attribute.Value);
                                        break;
                                    case "장애물":
                                        sCardInfo.eObstacle = (stCardInfo.e_Obstacle)byte.Parse(attribute.Value);
                                        break;
                                    case "방어력":
                                        sCardInfo.fDefence = float.Parse(attribute.Value);
                                        break;
                                    case "체력":
                                        sCardInfo.fHP = float.Parse(attribute.Value);
                                        break;
                                    case "체력계수":
                                        sCardInfo.fHPCoefficient = float.Parse(attribute.Value);
                                        break;
                                    case "공격력":
                                        sCardInfo.fAttack = float.Parse(attribute.Value);
                                        break;
                                    case "공격속도s":
                                        sCardInfo.fAttackSpeed = float.Parse(attribute.Value);
                                        break;
                                    case "AI체크타임s":
                                        sCardInfo.fAICheckTime = float.Parse(attribute.Value);
                                        break;
                                    case "공격AI":
                                        sCardInfo.eAttackAI = (stCardInfo.e_AttackAI)byte.Parse(attribute.Value);
                                        break;
                                    case "미사일Index":
                                        sCardInfo.iMissileIndex = int.Parse(attribute.Value);
                                        break;
                                    case "퀵타임이벤트":
                                        sCardInfo.eQTE = (stCardInfo.e_QTE)byte.Parse(attribute.Value);
                                        break;
                                    case "사정거리m":
                                        sCardInfo.fAttackRange = float.Parse(attribute.Value);
                                        break;
                                    case "탐색범위m":
                                        sCardInfo.fSearchRange = float.Parse(attribute.Value);
                                        break;
                                    case "피격시간":
                                        sCardInfo.fHittedMotionSpeed = float.Parse(attribute.Value);
                                        break;
                                    case "링크":
                                        sCardInfo.usLink = ushort.Parse(attribute.Value);
                                        break;
                                    case "공격판정시작":
                                        sCardInfo.fAttackStartDecisionTime = float.Parse(attribute.Value);
                                        break;
                                    case "공격판정끝":
                                        sCardInfo.fAttackEndDecisionTime = float.Parse(attribute.Value);
                                        break;
                                    case "골드확률":
                                        sCardInfo.btGoldPer = byte.Parse(attribute.Value);
                                        break;
                                    case "골드min":
                                        sCardInfo.sGoldMin = short.Parse(attribute.Value);
                                        break;
                                    case "골드max":
                                        sCardInfo.sGoldMax = short.Parse(attribute.Value);
                                        break;
                                    case "code_name":
                                        sCardInfo.iCodeName = int.Parse(attribute.Value);
                                        break;
                                    case "자폭안함":
                                        sCardInfo.bRegistDestruct = byte.Parse(attribute.Value) == 1 ? true : false;
                                        break;
                                    case "클릭":
                                        sCardInfo.bClick = byte.Parse(attribute.Value) == 1 ? true : false;
                                        break;
                                    case "색고정":
                                        sCardInfo.eColor = (stCardInfo.e_Color)byte.Parse(attribute.Value);
                                        break;
                                }
                            }

                            {
                                // Texture parts are numbered from 1 and read until the first
                                // missing TextureParts key. Each part's own values go No1, No2 and
                                // onward until a gap. dicTexturePart stays null when Part1 is
                                // absent.
                                byte btPartCount = 1;
                                strKey = "텍스쳐Part" + btPartCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sCardInfo.dicTexturePart = new Dictionary<string, List<string>>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        XAttribute TextureKeyName = ChildElement.Attribute(strKey);
                                        string strTexturePartName = TextureKeyName.Value.ToString();
                                        // A repeated part name within one row makes Add throw
                                        // ArgumentException.
                                        sCardInfo.dicTexturePart.Add(strTexturePartName, new List<string>());

                                        byte btElementCount = 1;
                                        strKey = "텍스쳐Part" + btPartCount + "No" + btElementCount;

                                        while (ChildElement.Attribute(strKey) != null)
                                        {
                                            sCardInfo.dicTexturePart[strTexturePartName].Add(ChildElement.Attribute(strKey).Value.ToString());
                                            // The byte counter wraps from 255 to 0, so more than
                                            // 255 consecutive entries would restart at key No0.
                                            strKey = "텍스쳐Part" + btPartCount + "No" + ++btElementCount;
                                        }

                                        strKey = "텍스쳐Part" + ++btPartCount;
                                    }
                                }
                            }

                            // Only three group names set eType. For rows under player, eType keeps
                            // the struct default.
                            switch (element.Name.ToString())
                            {
                                case "monster":
                                    sCardInfo.eType = stCardInfo.e_Type.monster;
                                    break;
                                case "mercenary":
                                    sCardInfo.eType = stCardInfo.e_Type.mercenary;
                                    break;
                                case "object":
                                    sCardInfo.eType = stCardInfo.e_Type.Object;
                                    break;
                            }

                            // The first row with a given index wins, and later duplicates are
                            // dropped silently. A row without an index attribute is stored under
                            // key 0.
                            if (m_dicCardInfo.ContainsKey(sCardInfo.iIndex) == false)
                                m_dicCardInfo.Add(sCardInfo.iIndex, sCardInfo);
                        }
                    }
                    break;

                case "mon_skill":
                    {
                        IEnumerable<XElement> ChildElements = element.Elements();
                        foreach (XElement ChildElement in ChildElements)
                        {
                            stMonsterSkill sMonsterSkill = new stMonsterSkill();
                            {
                                IEnumerable<XAttribute> Attributes = ChildElement.Attributes();
                                foreach (XAttribute attribute in Attributes)
                                {
                                    if (string.IsNullOrEmpty(attribute.Value) == true) continue;

                                    switch (attribute.Name.ToString())
                                    {
                                        case "skill_index":
                                            sMonsterSkill.iIndex = int.Parse(attribute.Value);
                                            break;
                                        case "type":
                                            sMonsterSkill.eType = (stMonsterSkill.e_Type)int.Parse(attribute.Value);
                                            break;
                                        case "keep":
                                            sMonsterSkill.bKeep = byte.Parse(attribute.Value) == 1 ? true : false;
                                            break;
                                        case "child":
                                            sMonsterSkill.iChild = int.Parse(attribute.Value);
                                            break;
                                        case "name":
                                            sMonsterSkill.strName = attribute.Value.ToString();
                                            break;
                                        case "comment":
                                            sMonsterSkill.strComment = attribute.Value.ToString();
                                            break;
                                        case "수치":
                                            sMonsterSkill.strValue = attribute.Value.ToString();
                                            break;
                                        case "time":
                                            sMonsterSkill.fTime = float.Parse(attribute.Value);
                                            break;
                                        case "jump_height":
                                            sMonsterSkill.fJumpHeight = float.Parse(attribute.Value);
                                            break;
                                        case "jump_distance":
                                            sMonsterSkill.fJumpDistance = float.Parse(attribute.Value);
                                            break;
                                        case "jump_count":
                                            sMonsterSkill.iJumpCount = int.Parse(attribute.Value);
                                            break;
                                        case "jump_camera":
                                            sMonsterSkill.btJumpCamera = byte.Parse(attribute.Value);
                                            break;
                                        case "jump_attck":
                                            sMonsterSkill.btJumpAttack = byte.Parse(attribute.Value);
                                            break;
                                        case "damage_per":
                                            sMonsterSkill.fDamagePercent = float.Parse(attribute.Value);
                                            break;
                                        case "효과종류":
                                            sMonsterSkill.eOption = (stMonsterSkill.e_Option)(byte.Parse(attribute.Value));
                                            break;
                                        case "효과시간":
                                            sMonsterSkill.fOptionTime = float.Parse(attribute.Value);
                                            break;
                                        case "속성효과":
                                            sMonsterSkill.fOptionValue = float.Parse(attribute.Value);
                                            break;
                                        case "regen_index":
                                            sMonsterSkill.strRegenPoint = attribute.Value.ToString();
                                            break;
                                        case "미사일발사수":
                                            sMonsterSkill.btMissileCount = byte.Parse(attribute.Value);
                                            break;
                                        case "스킬후딜레이":
                                            sMonsterSkill.fLastDelay = float.Parse(attribute.Value);
                                            break;
                                        case "애니메이션":
                                            sMonsterSkill.strAnimation = attribute.Value.ToString();
                                            break;
                                        case "애니_속도":
                                            sMonsterSkill.fMotionSpeed = float.Parse(attribute.Value);
                                            break;
                                        case "공격판정시작":
                                            sMonsterSkill.fAttackStartDecisionTime = float.Parse(attribute.Value);
                                            break;
                                        case "공격판정끝":
                                            sMonsterSkill.fAttackEndDecisionTime = float.Parse(attribute.Value);
                                            break;
                                        case "사정거리on":
                                            sMonsterSkill.btRangeOn = byte.Parse(attribute.Value);
                                            break;
                                        case "사거리까지":
                                            sMonsterSkill.btAtCloseRangeTo = byte.Parse(attribute.Value);
                                            break;
                                        case "돌진유도":
                                            sMonsterSkill.btRushLead = byte.Parse(attribute.Value);
                                            break;
                                        case "돌진타입":
                                            sMonsterSkill.btRushType = byte.Parse(attribute.Value);
                                            break;
                                        case "돌진m":
                                            sMonsterSkill.fRushDistance = float.Parse(attribute.Value);
                                            break;
                                        case "슈퍼아머":
                                            sMonsterSkill.btSuperArmor = byte.Parse(attribute.Value);
                                            break;
                                        case "link_type":
                                            sMonsterSkill.eLinkType = (stMonsterSkill.e_LinkType)byte.Parse(attribute.Value);
                                            break;
                                        case "link_range":
                                            sMonsterSkill.fLinkRange = float.Parse(attribute.Value);
                                            break;
                                        case "link_delay":
                                            sMonsterSkill.fLinkDelay = float.Parse(attribute.Value);
                                            break;
                                        case "이동AI":
                                            sMonsterSkill.eMoveAI = (stMapRegen.e_MoveAI)(byte.Parse(attribute.Value));
                                            break;
                                        case "배회범위":
                                            sMonsterSkill.fRoamingRange = float.Parse(attribute.Value);
                                            break;
                                        case "변신모델인덱스":
                                            sMonsterSkill.iMetamorIndex = int.Parse(attribute.Value);
                                            break;
                                        case "변신깜빡임":
                                            sMonsterSkill.bMetamorAlpha = byte.Parse(attribute.Value) == 1 ? true : false;
                                            break;
                                        case "이펙트":
                                            sMonsterSkill.strEffect = attribute.Value.ToString();
                                            break;
                                        case "그룹인덱스":
                                            sMonsterSkill.strGroup = attribute.Value.ToString();
                                            break;
                                    
                                    }
                                }
                            }

                            {
                                // Each numbered list below follows the same rule: start at 1, stop
                                // at the first missing number, and leave the list null when the
                                // first key is absent.
                                byte btElementCount = 1;
                                strKey = "summon_wave_index" + btElementCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkill.lstWaveIndex = new List<int>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        sMonsterSkill.lstWaveIndex.Add(int.Parse(ChildElement.Attribute(strKey).Value));
                                        strKey = "summon_wave_index" + ++btElementCount;
                                    }
                                }
                            }

                            {
                                byte btElementCount = 1;
                                strKey = "미사일Index" + btElementCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkill.lstMissileIndex = new List<int>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        sMonsterSkill.lstMissileIndex.Add(int.Parse(ChildElement.Attribute(strKey).Value));
                                        strKey = "미사일Index" + ++btElementCount;
                                    }
                                }
                            }

                            {
                                byte btElementCount = 1;
                                strKey = "헤엄y" + btElementCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkill.lstSwimHeight = new List<float>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        sMonsterSkill.lstSwimHeight.Add(float.Parse(ChildElement.Attribute(strKey).Value));
                                        strKey = "헤엄y" + ++btElementCount;
                                    }
                                }
                            }

                            {
                                byte btElementCount = 1;
                                strKey = "스탯" + btElementCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkill.lstStats = new List<stMonsterSkill.e_Stats>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        sMonsterSkill.lstStats.Add((stMonsterSkill.e_Stats)byte.Parse(ChildElement.Attribute(strKey).Value));
                                        strKey = "스탯" + ++btElementCount;
                                    }
                                }
                            }

                            {
                                byte btElementCount = 1;
                                strKey = "link_monster" + btElementCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkill.lstLinkMonster = new List<int>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        sMonsterSkill.lstLinkMonster.Add(int.Parse(ChildElement.Attribute(strKey).Value));
                                        strKey = "link_monster" + ++btElementCount;
                                    }
                                }
                            }

                            // Add throws ArgumentException on a repeated skill_index. A row
                            // without skill_index keeps index 0, so two such rows also throw.
                            m_dicMonsterSkill.Add(sMonsterSkill.iIndex, sMonsterSkill);
                        }

                        // A delay skill is registered under int.MaxValue after the table's own
                        // skills. A table skill_index of int.MaxValue, or a second mon_skill
                        // element, makes this Add throw ArgumentException.
                        stMonsterSkill sDelayStruct = new stMonsterSkill();
                        sDelayStruct.iIndex = int.MaxValue;
                        sDelayStruct.eType = stMonsterSkill.e_Type.delay;
                        m_dicMonsterSkill.Add(sDelayStruct.iIndex, sDelayStruct);

                    }
                    break;
                case "skill_set":
                    {
                        IEnumerable<XElement> ChildElements = element.Elements();
                        foreach (XElement ChildElement in ChildElements)
                        {
                            stMonsterSkillSet sMonsterSkillSet = new stMonsterSkillSet();
                            // The array length comes from the Hitted_None value. The
                            // Hitted_Normal, Hitted_Horn and Hitted_Weak values used below must
                            // all be lower than it, or the stores throw IndexOutOfRangeException.
                            sMonsterSkillSet.sHittedSkill = new stHittedSkill[(int)ECharacterState.Hitted_None];
                            sMonsterSkillSet.lstPassive = new List<int>();
                            sMonsterSkillSet.lstActive = new List<stMonsterSkillSet.stActive>();
                            IEnumerable<XAttribute> Attributes = ChildElement.Attributes();
                            foreach (XAttribute attribute in Attributes)
                            {
                                if (string.IsNullOrEmpty(attribute.Value) == true) continue;

                                switch (attribute.Name.ToString())
                                {
                                    case "mon_index":
                                        sMonsterSkillSet.iIndex = int.Parse(attribute.Value);
                                        break;
                                    case "page":
                                        sMonsterSkillSet.iPage = int.Parse(attribute.Value);
                                        break;
                                    case "create_use_skill":
                                        sMonsterSkillSet.iCreateUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "hit_use_skill":
                                        sMonsterSkillSet.iHitUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "die_use_skill":
                                        sMonsterSkillSet.iDieUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "normal_att_use_skill":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Normal].iAttackUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "normal_att_count":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Normal].iAttackCount = int.Parse(attribute.Value);
                                        break;
                                    case "normal_att_per":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Normal].fAttackPercent = float.Parse(attribute.Value);
                                        break;
                                    case "skill_att_use_skill":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Horn].iAttackUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "skill_att_count":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Horn].iAttackCount = int.Parse(attribute.Value);
                                        break;
                                    case "skill_att_per":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Horn].fAttackPercent = float.Parse(attribute.Value);
                                        break;
                                    case "weak_att_use_skill":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Weak].iAttackUseSkill = int.Parse(attribute.Value);
                                        break;
                                    case "weak_att_count":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Weak].iAttackCount = int.Parse(attribute.Value);
                                        break;
                                    case "weak_att_per":
                                        sMonsterSkillSet.sHittedSkill[(int)ECharacterState.Hitted_Weak].fAttackPercent = float.Parse(attribute.Value);
                                        break;
                                    case "link_skill":
                                        sMonsterSkillSet.iLinkSkill = int.Parse(attribute.Value);
                                        break;
                                }
                            }
                            
                            {
                                byte btCount = 1;

                                strKey = "time_skill" + btCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkillSet.lstTimeSkill = new List<stMonsterSkillSet.stTimeSkill>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        float fTime = 0;
                                        // The time for time_skillN is read from timeN. When timeN
                                        // is absent the time is 0 rather than an error.
                                        if (ChildElement.Attribute("time" + btCount.ToString()) != null)
                                            fTime = float.Parse(ChildElement.Attribute("time" + btCount).Value);

                                        sMonsterSkillSet.lstTimeSkill.Add(new stMonsterSkillSet.stTimeSkill(int.Parse(ChildElement.Attribute(strKey).Value), fTime));
                                        strKey = "time_skill" + ++btCount;
                                    }
                                }

                                btCount = 1;
                                strKey = "passive_" + btCount;
                                // lstPassive and lstActive were created before parsing, so they
                                // are empty rather than null when no attributes exist.
                                // lstTimeSkill and lstHPSkill stay null unless their first key
                                // exists.
                                while (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkillSet.lstPassive.Add(int.Parse(ChildElement.Attribute(strKey).Value));
                                    strKey = "passive_" + ++btCount;
                                }

                                btCount = 1;
                                strKey = "set_cycle_" + btCount;
                                // Cycles are read from set_cycle_1 upward and stop at the first
                                // missing number, so a gap hides every later cycle.
                                while (ChildElement.Attribute(strKey) != null)
                                {
                                    stMonsterSkillSet.stActive sActive = new stMonsterSkillSet.stActive();
                                    sActive.lstSkill = new List<int>();
                                    sActive.fCycle = float.Parse(ChildElement.Attribute(strKey).Value);


                                    byte btChildCount = 1;
                                    // The key is the cycle number followed directly by the skill
                                    // number, with no separator. Cycle 1, skill 2 reads skill_12;
                                    // cycle 2, skill 3 reads skill_23; cycle 1, skill 12 reads
                                    // skill_112.
                                    string strChildeKey = "skill_" + btCount + btChildCount;
                                    // A cycle with no matching skill_ attributes is still added,
                                    // with an empty skill list.
                                    while (ChildElement.Attribute(strChildeKey) != null)
                                    {
                                        sActive.lstSkill.Add(int.Parse(ChildElement.Attribute(strChildeKey).Value));
                                        strChildeKey = "skill_" + btCount + ++btChildCount;
                                    }

                                    sMonsterSkillSet.lstActive.Add(sActive);
                                    strKey = "set_cycle_" + ++btCount;
                                }


                                btCount = 1;
                                strKey = "hp_skill" + btCount;
                                if (ChildElement.Attribute(strKey) != null)
                                {
                                    sMonsterSkillSet.lstHPSkill = new List<stMonsterSkillSet.stHPSkill>();

                                    while (ChildElement.Attribute(strKey) != null)
                                    {
                                        float fHP = 0;
                                        // The threshold for hp_skillN is read from hpN, and
                                        // defaults to 0 when that attribute is absent.
                                        if (ChildElement.Attribute("hp" + btCount.ToString()) != null)
                                            fHP = float.Parse(ChildElement.Attribute("hp" + btCount).Value);

                                        sMonsterSkillSet.lstHPSkill.Add(new stMonsterSkillSet.stHPSkill(int.Parse(ChildElement.Attribute(strKey).Value), fHP));
                                        strKey = "hp_skill" + ++btCount;
                                    }
                                }
                                
                                // Skill sets are grouped by monster index, then by page. A
                                // repeated (index, page) pair keeps the first row and only logs an
                                // error.
                                if (m_dicMonsterSkillSet.ContainsKey(sMonsterSkillSet.iIndex) == false)
                                {
                                    Dictionary<int, stMonsterSkillSet> dicPage = new Dictionary<int, stMonsterSkillSet>();
                                    dicPage.Add(sMonsterSkillSet.iPage, sMonsterSkillSet);
                                    
                                    m_dicMonsterSkillSet.Add(sMonsterSkillSet.iIndex, dicPage);
                                }
                                else
                                    if (m_dicMonsterSkillSet[sMonsterSkillSet.iIndex].ContainsKey(sMonsterSkillSet.iPage) == false)
                                        m_dicMonsterSkillSet[sMonsterSkillSet.iIndex].Add(sMonsterSkillSet.iPage, sMonsterSkillSet);
                                    else
                                        CDefine.DebugLogError("Error MonsterSkillSet index : " + sMonsterSkillSet.iIndex + " page :" + sMonsterSkillSet.iPage);

                            }

                        }
                    }
                    break;
            }
        }

        // RemoveAll drops the parsed nodes and attributes once every section has been copied into
        // the dictionaries.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update() { }

    /// <summary>
    /// A missing index returns a default stCardInfo, not null, so callers cannot tell a missing row
    /// from an empty one by null.
    /// </summary>
    public stCardInfo GetCardInfo(int iIndex)
    {
        if (m_dicCardInfo.ContainsKey(iIndex) == true)
            return m_dicCardInfo[iIndex];

        return new stCardInfo();
    }

    private Dictionary<int, stCardInfo> OrderByDesc(Dictionary<int, stCardInfo> dic)
    {
        return OrderBy(dic, true);
    }
    /// <summary>
    /// This is an in-place exchange sort over the keys, O(n²) compares. With keys 5, 2, 9
    /// ascending, the first pass swaps 5 and 2, giving 2, 5, 9. The values are then reinserted in
    /// that key order into a new dictionary, and the input dictionary is left unchanged.
    /// </summary>
    private Dictionary<int, stCardInfo> OrderBy(Dictionary<int, stCardInfo> dic, bool bDesc = false)
    {
        List<int> lstKey = new List<int>();

        Dictionary<int, stCardInfo> dicReslut = new Dictionary<int, stCardInfo>();

        foreach (int iIndex in dic.Keys)
            lstKey.Add(iIndex);

        int iTemp = 0;

        for (int i = 0; i < lstKey.Count; ++i)
        {
            for (int j = i + 1; j < lstKey.Count; ++j)
            {
                // bDesc flips the comparison: false puts smaller keys first, true puts larger keys
                // first. Equal keys cannot occur because dictionary keys are unique.
                if ((bDesc == false && lstKey[i] > lstKey[j]) || (bDesc == true && lstKey[i] < lstKey[j]))
                {
                    iTemp = lstKey[j];
                    lstKey[j] = lstKey[i];
                    lstKey[i] = iTemp;
                }
            }
        }

        for (int i = 0; i < lstKey.Count; ++i)
            dicReslut.Add(lstKey[i], dic[lstKey[i]]);

        return dicReslut;

    }

    public stCardInfo GetFirstCardInfo()
    {
        // This replaces the stored dictionary with an ascending copy, so any reference taken
        // earlier through dicCardInfo no longer sees later changes.
        m_dicCardInfo = OrderBy(m_dicCardInfo);

        foreach (int iIndex in m_dicCardInfo.Keys)
        {
            if (iIndex != 1) return m_dicCardInfo[iIndex];
        }

        return new stCardInfo();
    }

    public stCardInfo GetLastCardInfo()
    {
        // This replaces the stored dictionary with a descending copy. With keys 1, 3 and 7 the
        // first key enumerated is 7, which is the entry returned.
        m_dicCardInfo = OrderByDesc(m_dicCardInfo);

        // The loop exits on its first pass, so it only serves to reach the first key of the
        // descending copy.
        foreach (int iIndex in m_dicCardInfo.Keys)
            return m_dicCardInfo[iIndex];

        return new stCardInfo();
    }

    public stMonsterSkill GetMonsterSkill(int iIndex)
    {
        if (m_dicMonsterSkill.ContainsKey(iIndex) == true)
            return m_dicMonsterSkill[iIndex];

        return new stMonsterSkill();
    }

    /// <summary>
    /// This is a linear scan that returns the first match in enumeration order. A delay lookup
    /// finds the int.MaxValue entry unless a table skill also has that type.
    /// </summary>
    public stMonsterSkill GetMonsterSkill(stMonsterSkill.e_Type eType)
    {
        foreach (int iIndex in m_dicMonsterSkill.Keys)
        {
            // Every key being enumerated is present, so this check always passes.
            if (m_dicMonsterSkill.ContainsKey(iIndex) == true)
            {
                stMonsterSkill data = m_dicMonsterSkill[iIndex];
                if (data.eType == eType)
                    return m_dicMonsterSkill[iIndex];
            }
        }

        return new stMonsterSkill();
    }

    /// <summary>
    /// If either the monster or the page is missing, a default set comes back, with null lists and
    /// a null hit array.
    /// </summary>
    public stMonsterSkillSet GetMonsterSkillSet(int iIndex, int iPage)
    {
        if (m_dicMonsterSkillSet.ContainsKey(iIndex) == true && m_dicMonsterSkillSet[iIndex].ContainsKey(iPage) == true)
            return m_dicMonsterSkillSet[iIndex][iPage];

        return new stMonsterSkillSet();
    }

    /// <summary>
    /// A new GUID is written into the monster info before the card is attached. The card data is
    /// assigned as a struct value.
    /// </summary>
    public void FillCard(byte btServerNo, stCardInfo sCardInfo, CMonsterInfo pMonsterInfo)
    {
        CDefine.CreateGUID(ref pMonsterInfo.lGUID, btServerNo);
        pMonsterInfo.sCardInfo = sCardInfo;

    }

    /// <summary>
    /// The setter swaps in a caller's dictionary. Ordering calls above then replace it again with a
    /// sorted copy.
    /// </summary>
    public Dictionary<int, stCardInfo> dicCardInfo
    {
        set { m_dicCardInfo = value; }
        get { return m_dicCardInfo; }
    }

    /// <summary>
    /// This exposes the live nested dictionary, so changes made by callers alter later lookups.
    /// </summary>
    public Dictionary<int, Dictionary<int, stMonsterSkillSet>> dicMonsterSkillSet
    {
        get { return m_dicMonsterSkillSet; }
    }
}
