using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Values and helpers shared by the whole game: scene names, server addresses (read from the
/// default settings), keys, the ANTI_CHEAT offsets, math helpers and shared temporaries.
/// </summary>
public static class CDefine
{
    //-------------------------------
    // Scene
    //-------------------------------
    public const string strSceneTitle = "Title";
    public const string strScenePatch = "Patch";
    public const string strSceneCharacterStart = "CharacterStart";
    public static string strSceneMain = "Main";
    public const string strSceneCharacter = "Character";
    public const string strSceneLoading = "Loading";
    public static string strSceneGamePlay = "GamePlay";
    public const string strSceneEnding = "Ending";
    public const string strSceneResult = "Result";
    public const string strSceneResultMuhan = "ResultMuhan";
    public const string strSceneResultPVP = "ResultPVP";
    public const string strSceneStatue = "Statue";

    // Main BGM list after the ending; the last entry is played.
    public static string[] strListMainBGM = { "bg_main", "bg_ending_main" };

    //-------------------------------
    // Server (DefaultSetting.xml)
    //-------------------------------
    public static string ACCOUNT_URL { get { return GetURL("account"); } }
    public static string TIME_URL { get { return GetURL("time"); } }
    public static string TIME_URL2 { get { return GetURL("time2"); } }
    public static string TIME_URL3 { get { return GetURL("time3"); } }

    static string GetURL(string strName)
    {
        ResourceSwitcher.DefaultSetting setting = ResourceSwitcher.GetDefaultSetting(strName);
        if (setting == null)
            return string.Empty;

        return "http://" + setting.url + ":" + setting.port + "/" + strName;
    }

    //-------------------------------
    // App, store, keys
    //-------------------------------
    public const string APP_PACKAGE_NAME = "com.example.actionrpg";
    public const string DEMONG_HUNTER_1_PAY_PACKAGE_NAME = "com.example.actionrpg.paid";
    public const string ADCOLONY_ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";
    public const string RSA_KEY = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQD2FaYxPDAKCJC+fzsOkJeq4tM289rI5TsfZv6tZ2ZSxEZ++DweHL+U50m631bfk+fZqrTIMYEZj4yBjXPP8Eqb0JxbRPYtheF/YFSVYhsBQgteFf9mvv35kZBU+/8Edphwn+Long5SJ3XPncGimgpR9MU007JV3teDC8ON/At2lQIDAQAB";
    public const byte STORETYPE = 0;
    public const string APP_QUIT = "EH_btn_Quit_OK";

    // Save file: link<n>.lkt, encrypted with ENCRYPT_KEY + file name (CFileControl.SaveFile).
    public const string SAVE_FILE_NAME = "link";
    public const string ENCRYPT_KEY = "<FILE_ENCODE_KEY>";
    public const string ENCRYPT_USER_KEY = "<USER_ID_KEY>";
    public const string ENCRYPT_PACKAGE_NAME = "<PACKAGE_NAME_KEY>";
    public const string ks_BIT_KEY = "<BIT_KEY>";

    public const int iCloudType = 1;
    public const int iCloudDataType = 2;

    //-------------------------------
    // Prefabs (Prefabs/demong_ui/)
    //-------------------------------
    public const string DEMONG_SHOP_SET = "demong_shop_set";
    public const string DEMONG_K_FREE_GOLD_SET = "demong_k_free_gold_set";

    //-------------------------------
    // Game values
    //-------------------------------
    public const int DEFAULT_RUNE_ITEM_INDEX = 600001;
    public const int LIMIT_COMMON_LEVEL = 100;
    public const byte MAX_GRADE = 6;
    public static float[] fPotentialExp = { 1.0f, 1.5f, 2.0f, 3.0f };
    public static int[] iBotUpgrade = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
    public static int[] iGachaCharacterLimit = { 10, 20, 30, 50, 100 };

    public enum eText
    {
        TEXT_DECRYPT_ERROR = 10009001,
        Mail_Update_Contents = 10009002,
        Mail_Update_Contents_3 = 10009003,
    }

    // Weeks since the last login within which the login week comment shows.
    public enum eConstant
    {
        DAY_DISPLAY_LOGINWEEK = 1,
    }

    // Item indexes of the update compensation mails (gold, ruby).
    public enum eTitle
    {
        Update_Compensation = 899998,
        Update_Compensation_2 = 899999,
    }

    //-------------------------------
    // ANTI CHEAT : values are kept as offset + value
    //-------------------------------
    public const int ANTI_CHEAT_I = 7391;
    public const float ANTI_CHEAT_F = 64.0f;
    public const double ANTI_CHEAT_D = 64.0;
    public const long ANTI_CHEAT_L = 7391L;
    public const short ANTI_CHEAT_S = 739;
    public const ushort ANTI_CHEAT_US = 739;
    public const byte ANTI_CHEAT_BT = 73;

    //-------------------------------
    // Math
    //-------------------------------
    public const float DegreeToRadian = 0.017453292f;
    public const float DegToRad = 0.017453292f;
    public const float GT = 9.8f;
    public const int _DEF_SECONDS_IN_A_MINUTE = 60;
    public const int MESH_VISITED = NavMesh.AllAreas;

    public static Vector2 v2Resolution = new Vector2(1280f, 720f);
    public static Vector2 v2ResolutionHalf = new Vector2(640f, 360f);

    public static System.Random randSeed = new System.Random();

    //shared temporaries
    public static Vector3 v3Temp;
    public static Vector3 v3Temp4;
    public static Vector2 v2Temp;
    public static float fTemp;
    public static float fTemp3;
    public static string strTemp = string.Empty;
    public static string strTemp3 = string.Empty;
    public static NavMeshHit pNavMeshHit;

    static long m_lGUIDCount = 0;

    public static void DebugLog(object oLog)
    {
        Debug.Log(oLog);
    }

    public static void DebugLogError(object oLog)
    {
        Debug.LogError(oLog);
    }

    // Server number in the top byte, a running count below.
    public static void CreateGUID(ref long lGUID, byte btServerNo)
    {
        lGUID = ((long)btServerNo << 56) | (++m_lGUIDCount);
    }

    // Part of the whole: CalPercent(100, 25) = 0.25.
    public static float CalPercent(float fTotal, float fValue)
    {
        if (fTotal == 0f)
            return 0f;

        return fValue / fTotal;
    }

    public static float CalPercent(double dTotal, double dValue)
    {
        if (dTotal == 0.0)
            return 0f;

        return (float)(dValue / dTotal);
    }

    // Angle in degrees (0 ~ 360) of the vector from (x2, y2) to (x1, y1).
    public static float CalDegree(float x1, float y1, float x2, float y2)
    {
        float fDegree = Mathf.Atan2(y1 - y2, x1 - x2) * Mathf.Rad2Deg;
        if (fDegree < 0f)
            fDegree += 360f;

        return fDegree;
    }

    // Rounds half away from zero at iDigits decimals.
    public static double ToHalfAdjust(double dValue, double iDigits = 0)
    {
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue >= 0 ? System.Math.Floor((dValue * dCoef) + 0.5) / dCoef
                          : System.Math.Ceiling((dValue * dCoef) - 0.5) / dCoef;
    }

    // Rounds away from zero at iDigits decimals.
    public static double ToRoundUp(double dValue, double iDigits = 0)
    {
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Ceiling(dValue * dCoef) / dCoef
                          : System.Math.Floor(dValue * dCoef) / dCoef;
    }

    // Cuts off below fDigits decimals.
    public static float FloorPoint(float fValue, float fDigits)
    {
        float fCoef = Mathf.Pow(10f, fDigits);

        return Mathf.Floor(fValue * fCoef) / fCoef;
    }

    public static float GetDistance2D(Vector3 v3From, Vector3 v3To)
    {
        float fX = v3To.x - v3From.x;
        float fZ = v3To.z - v3From.z;

        return Mathf.Sqrt(fX * fX + fZ * fZ);
    }

    public static bool IsSame2D(Vector3 v3A, Vector3 v3B)
    {
        return v3A.x == v3B.x && v3A.z == v3B.z;
    }

    // Euler rotation facing from v3From toward v3To on the ground plane.
    public static Vector3 GetRotation2D(Vector3 v3From, Vector3 v3To)
    {
        float fDegree = Mathf.Atan2(v3To.x - v3From.x, v3To.z - v3From.z) * Mathf.Rad2Deg;
        if (fDegree < 0f)
            fDegree += 360f;

        return new Vector3(0f, fDegree, 0f);
    }

    // UI position (centre origin, v2Resolution units) to screen pixels.
    public static Vector3 ConvertPosUItoScreen(Vector3 v3UIPos)
    {
        Vector3 v3Screen = v3UIPos;
        v3Screen.x = (v3UIPos.x + v2ResolutionHalf.x) / v2Resolution.x * Screen.width;
        v3Screen.y = (v3UIPos.y + v2ResolutionHalf.y) / v2Resolution.y * Screen.height;

        return v3Screen;
    }

    // "w12" -> 12; an empty or unreadable text is 0.
    public static int ParseIntRemoveW(string strValue)
    {
        int iValue = 0;
        if (string.IsNullOrEmpty(strValue))
            return iValue;

        int.TryParse(strValue.Replace("w", string.Empty).Replace("W", string.Empty), out iValue);
        return iValue;
    }
}
