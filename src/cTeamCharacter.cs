/*
 * Places a character index and a unit index in a byte team slot. The copy constructor copies all
 * three fields, and the short constructor defaults the unit to 0.
 */
using UnityEngine;

public class cTeamCharacter
{
    public byte btSlot;
    public int iCharacterIndex;
    public int iUnitIndex;

    public cTeamCharacter()
    { }
    public cTeamCharacter(cTeamCharacter _p3v3Character)
    {
        btSlot = _p3v3Character.btSlot;
        iCharacterIndex = _p3v3Character.iCharacterIndex;
        iUnitIndex = _p3v3Character.iUnitIndex;
    }
    public cTeamCharacter(byte _btSlot, int _iCharacterIndex, int _iUnitIndex = 0)
    {
        btSlot = _btSlot;
        iCharacterIndex = _iCharacterIndex;
        iUnitIndex = _iUnitIndex;
    }
}
