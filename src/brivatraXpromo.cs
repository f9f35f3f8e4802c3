/*
 * Checks network reachability every five seconds and shows the promo object only on a local-area
 * connection. The button opens a store page whose referrer carries utmContent, and it logs an
 * analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class brivatraXpromo : MonoBehaviour
{
    public GameObject promoObject;
    public Image promoImage;
    public Text promoText;
    public string utmContent;

    void OnEnable()
    {
        // IsInvoking keeps a second repeating check from starting when OnEnable runs again while
        // one is still scheduled.
        if (!IsInvoking("internetCheckRepeater"))
            InvokeRepeating("internetCheckRepeater", 0f, 5f);
    }

    void internetCheckRepeater()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            promoObject.SetActive(true);
        else
            promoObject.SetActive(false);
    }
    public void onPromoButtonPress()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.amelosinteractive.snake&referrer=utm_source%3DBrivatraXpromo%26utm_campaign%3Dcom.amelosinteractive.cel%26utm_content%3D"+ utmContent);
        GameAnalytics.NewDesignEvent("xPromoButtonPress");
    }
}
