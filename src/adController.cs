/*
 * Puts interstitial ads behind a cooldown. A timer sets timeCheck after a delay, and showAd
 * displays an ad only once timeCheck is set and then restarts the timer with the longer ad-to-ad
 * delay.
 */
using UnityEngine;

public class adController : MonoBehaviour
{
    [HideInInspector]
    public static adController current;
    int gameStartCounter;
    bool timeCheck;
    int startGameDelayTime = 30;
    int ad2adDelayTime = 60;

    [HideInInspector]
    public bool showAds = true;


    // Use this for initialization
    void Awake()
    {
        current = this;
    }

    void Start()
    {
        if (showAds)
        {
            Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
            timeCheckStart(startGameDelayTime);
        }
    }

    public void onGameStart()
    {
       
    }

    /// <summary>
    /// Cancelling any pending timer first makes each call restart the countdown instead of stacking
    /// timers: 30 seconds at start, then 60 after each ad.
    /// </summary>
    public void timeCheckStart(int delayTime)
    {
        timeCheck = false;
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }

    void timeCheckActivate()
    {
        timeCheck = true;
    }

    public void showAd()
    {
        if (timeCheck && showAds)
        {
            Heyzap.HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }
}
