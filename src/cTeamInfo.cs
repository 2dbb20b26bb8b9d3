/*
 * Models a team as a team type plus a map from byte slot to cTeamCharacter. Members are added to a
 * given slot or to the first free one. They are removed with or without packing slots down from 0,
 * found by slot or by character index, and whole teams are copied or compared. Slot 0 is read as
 * the leader.
 */
using UnityEngine;
using System.Collections.Generic;

public class cTeamInfo
{
    public e_TeamType eTeamType;
    public Dictionary<byte, cTeamCharacter> dicTeamCharacter = new Dictionary<byte, cTeamCharacter>();

    public cTeamInfo()
    { }
    // Team 고유번호 돌려줌.
    public int GetUnitIndex(byte btSlot)
    {
        if (dicTeamCharacter.ContainsKey(btSlot) == true)
        {
            return dicTeamCharacter[btSlot].iUnitIndex;
        }
        return 0;
    }
    // Team 고유번호 세팅.
    public void SetUnitIndex(byte btSlot, int iUnitIndex)
    {
        if (dicTeamCharacter.ContainsKey(btSlot) == true)
        {
            dicTeamCharacter[btSlot].iUnitIndex = iUnitIndex;
        }
    }

    // Team 추가.
    public void AddTeamCharacter(cTeamCharacter pTeamCharacter)
    {
        if (dicTeamCharacter.ContainsKey(pTeamCharacter.btSlot) == false)
        {
            dicTeamCharacter.Add(pTeamCharacter.btSlot, pTeamCharacter);
        }
        else
        {
            dicTeamCharacter[pTeamCharacter.btSlot] = pTeamCharacter;
        }
    }
    // 팀 소환해제.
    public void RemoveTeamUser(byte btSlot)
    {
        dicTeamCharacter.Remove(btSlot);
    }
    // Team 추가 자동으로 슬롯에 넣음.
    public void AddTeamCharacter(int iCharacterIndex, int iUnitIndex)
    {
        cTeamCharacter pTeamCharacter = new cTeamCharacter();
        pTeamCharacter.iCharacterIndex = iCharacterIndex;
        byte btFreeSlot = 0;
        while (dicTeamCharacter.ContainsKey(btFreeSlot) == true)
        {
            btFreeSlot++;
        }
        pTeamCharacter.btSlot = btFreeSlot;
        pTeamCharacter.iUnitIndex = iUnitIndex;
        dicTeamCharacter.Add(pTeamCharacter.btSlot, pTeamCharacter);
    }
    
    // Team 제거 후 빈 슬롯으로 꽉차게 정렬. (사용 유무 상관없이 캐릭터 Index가 아예 없어짐. 체크해서 사용해야함)
    public void RemoveTeamAuto(byte btSlot)
    {
        dicTeamCharacter.Remove(btSlot);

        List<cTeamCharacter> listTemp = new List<cTeamCharacter>();
        for (byte i = 0; i < 5; i++)
        {
            if (dicTeamCharacter.ContainsKey(i) == true)
            {
                listTemp.Add(dicTeamCharacter[i]);
            }
        }
        dicTeamCharacter.Clear();
        for(byte i = 0; i < listTemp.Count; i++)
        {
            cTeamCharacter pTeamCharacter = new cTeamCharacter(listTemp[i]);
            pTeamCharacter.btSlot = i;
            dicTeamCharacter.Add(i, pTeamCharacter);
        }
    }
    // Team에 Unit이 있나 찾음.
    public bool CheckTeam(int iIndex)
    {
        foreach (byte btSlot in dicTeamCharacter.Keys)
        {
            if (dicTeamCharacter[btSlot].iCharacterIndex == iIndex)
            {
                return true;
            }
        }
        return false;
    }
    // 같은 캐릭터인가?.
    public bool IsSameCharacter(cTeamCharacter pTeamCharacter)
    {
        if (dicTeamCharacter.ContainsKey(pTeamCharacter.btSlot) == true &&
            dicTeamCharacter[pTeamCharacter.btSlot].iCharacterIndex == pTeamCharacter.iCharacterIndex)
        {
            return true;
        }
        return false;
    }
    // Team에 캐릭터 수.
    public byte CharacterCount()
    {
        return (byte)dicTeamCharacter.Count;
    }
    // 캐릭터 초기화.
    public void Reset()
    {
        dicTeamCharacter.Clear();
    }
    // 캐릭터 찾기.
    public cTeamCharacter GetTeamCharacter(int iCharacterIndex)
    {
        foreach (byte btSlot in dicTeamCharacter.Keys)
        {
            if (dicTeamCharacter[btSlot].iCharacterIndex == iCharacterIndex)
            {
                return dicTeamCharacter[btSlot];
            }
        }
        return null;
    }
    // 리더 캐릭터.
    public int GetLeaderCharacter() 
    {
        if (dicTeamCharacter.ContainsKey(0) == true)
        {
            return dicTeamCharacter[0].iCharacterIndex;
        }
        return 0;
    }
    // 복사
    public void Copy(cTeamInfo _pTeamInfo)
    {
        eTeamType = _pTeamInfo.eTeamType;
        dicTeamCharacter.Clear();
        foreach (byte btSlot in _pTeamInfo.dicTeamCharacter.Keys)
        {
            AddTeamCharacter(new cTeamCharacter(_pTeamInfo.dicTeamCharacter[btSlot]));
        }
    }
    // 비교.
    public bool Equal(cTeamInfo _pTeamInfo)
    {
        if (eTeamType != _pTeamInfo.eTeamType)
        {
            // 팀 타입이 달라서 실패.
            return false;
        }
        if (CharacterCount() != _pTeamInfo.CharacterCount())
        {
            // 팀 수가 달라서 실패.
            return false;
        }
        foreach (byte btSlot in dicTeamCharacter.Keys)
        {
            if (dicTeamCharacter.ContainsKey(btSlot) == true)
            {
                if (_pTeamInfo.dicTeamCharacter.ContainsKey(btSlot) == false)
                {
                    // 비교 대상이 없어서 실패.
                    return false;
                }
                if (dicTeamCharacter[btSlot].iCharacterIndex != _pTeamInfo.dicTeamCharacter[btSlot].iCharacterIndex)
                {
                    // 캐릭터가 달라서 실패.
                    return false;
                }
            }
        }
        return true;
    }

    // 계산된 팀 전투력.
    public int CalcTeamPower(CUserInfo pUserInfo)
    {
        int iCalcTeamPower = 0;
        foreach (byte key in dicTeamCharacter.Keys)
        {
            if (dicTeamCharacter.ContainsKey(key) == true)
            {
                CCharacter item = pUserInfo.GetCharacter(dicTeamCharacter[key].iCharacterIndex);
                if (item == null)
                {
                    continue;
                }
                iCalcTeamPower += item.iCalcPower;
            }
        }
        return iCalcTeamPower;
    }
}
