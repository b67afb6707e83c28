/*
 * Initializes the mobile ads SDK at startup and shows the bottom banner only when the active scene
 * is named Menu.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

public class AdInitializer : MonoBehaviour
{
    void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        if (SceneManager.GetActiveScene().name == "Menu")
        {
            AdManager.ShowBannerAdBottom();
        }
    }
}
