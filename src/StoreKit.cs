/*
 * Provides one shared StoreKit component, which is found in the scene or created on first access.
 */
using UnityEngine;

public class StoreKit : MonoBehaviour
{
    #region ## 필드 ##
    private bool isTryProductsInfo = false;
    private bool isSetProductsInfo = false;
    #endregion // 필드
    #region ## 싱글톤 ##
    private static StoreKit _instance;
    public static StoreKit instance
    {
        get
        {
            if (_instance == null)
            {
                // Reuses a StoreKit already in the scene, and creates a new GameObject to hold one
                // only when none exists.
                _instance = FindObjectOfType(typeof(StoreKit)) as StoreKit;
                if (_instance == null)
                {
                    _instance = new GameObject("StoreKit").AddComponent<StoreKit>();
                }
            }
            return _instance;
        }
    }
    #endregion // 싱글톤
}
