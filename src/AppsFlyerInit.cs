/*
 * Keeps this object alive across scene loads, then gives the AppsFlyer SDK its dev key and app id
 * before starting it.
 */
using UnityEngine;

public class AppsFlyerInit : MonoBehaviour
{
    bool tokenSent;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        // Set the iTunes app id
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
    }
}
