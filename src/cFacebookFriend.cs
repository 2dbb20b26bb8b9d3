/*
 * Holds one Facebook friend's details plus two flags for send and response checks.
 */
using UnityEngine;

public class cFacebookFriend
{

    public long id;//속도를 중시하여 long으로 변환

    public string name;
    public bool installed;
    public string gender;
    public string picture = null;

    public bool bCheckSend;
    public bool bCheckReponse;
}
