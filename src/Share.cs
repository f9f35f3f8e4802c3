/*
 * Captures the screen as a PNG while swapping two sets of scene objects in and out, saves the
 * image to the app's persistent data folder, and, outside the editor, sends it through an Android
 * send intent with a score message. The public share method starts the capture coroutine only when
 * the isProcessing flag shows no capture is running. The score is read from the scene object named
 * GameController, which Start looks up once, so Start must run before share is called.
 */
using UnityEngine;
using System.Collections;
using GameAnalyticsSDK;

public class Share : MonoBehaviour
{

    bool isProcessing;
    gameController gameController;
    public GameObject[] objectsToDisable;
    public GameObject[] objectsToEnable;

    void Start()
    {
        gameController = GameObject.Find("GameController").GetComponent<gameController>();
    }


    public void share()
    {
        if (!isProcessing)
            StartCoroutine(ShareScreenshot());
    }

    /// <summary>
    /// Logs an analytics design event with the current score. It then shows objectsToEnable and
    /// hides objectsToDisable so the capture shows that layout, and restores both sets right after
    /// the pixels are read.
    /// </summary>
    public IEnumerator ShareScreenshot()
    {
        GameAnalytics.NewDesignEvent("shareButtonTab", gameController.score);

        isProcessing = true;

        // Disable the objects
        foreach (GameObject obj in objectsToDisable)
        {
            obj.SetActive(false);
        }

        // Enable the objects
        foreach (GameObject obj in objectsToEnable)
        {
            obj.SetActive(true);
        }

        // Take screenshot
        yield return new WaitForEndOfFrame();
        // The end-of-frame wait above lets rendering finish, so ReadPixels copies the fully drawn
        // frame, swapped objects included, across the whole screen.
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();

        // Disable the objects
        foreach (GameObject obj in objectsToEnable)
        {
            obj.SetActive(false);
        }

        // Enable the objects
        foreach (GameObject obj in objectsToDisable)
        {
            obj.SetActive(true);
        }

        // Save screenshot
        byte[] dataToSave = screenshot.EncodeToPNG();
        // The texture is destroyed as soon as it is encoded, because the byte array holds all that
        // is saved. The file name is the local time to the second, so two captures in the same
        // second share one path.
        Destroy(screenshot);
        string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        System.IO.File.WriteAllBytes(destination, dataToSave);

        // Android Java classes exist only on the device, so the intent is built only outside the
        // editor.
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "My score on #celgame: " + gameController.score + " http://goo.gl/xSSytv");

            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // The intent is launched from Unity's current activity, which hosts the player.
            currentActivity.Call("startActivity", intentObject);
        }
        // The flag is cleared only after the intent is started, which lets share run again.
        isProcessing = false;
    }
}
