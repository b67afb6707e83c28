/*
 * Checks once, at start, whether the device has any network and whether IsFirstLogin is 0, and
 * shows the warning or request panel for each case; the two Close methods hide them again.
 */
using UnityEngine;

public class CheckInternetAvailibility : MonoBehaviour
{
    public GameObject WarningPanel;
    public GameObject RequestPanel;

    // Start is called before the first frame update
    void Start()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            WarningPanel.SetActive(true);
        }

        if (GameConstants.IsFirstLogin == 0)
        {
            RequestPanel.SetActive(true);
        }
    }

    public void CloseWarningPanel()
    {
        WarningPanel.SetActive(false);
    }

    public void CloseRequestPanel()
    {
        RequestPanel.SetActive(false);
    }
}
