// Stand-in for the ad network SDK wrapper: ads are logged instead of shown, and every rewarded
// video is reported as watched to the end.
using System;
using UnityEngine;

public class IronSourceManager : MonoBehaviour
{
    public static IronSourceManager instance;

    public static bool IsRVAvailable => instance != null;

    public bool Deliver = true;

    private void Awake()
    {
        instance = this;
    }

    public void ShowInterstitial()
    {
        if (Deliver)
        {
            Debug.Log("Interstitial ad shown");
        }
    }

    public void ShowRV(Action<bool> onDone)
    {
        Debug.Log("Rewarded video shown");
        onDone(true);
    }
}
