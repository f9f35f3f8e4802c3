/*
 * Follows the player's team. Each frame it averages the positions of all bodies that carry the
 * player ID, smooth-damps toward that point, and eases the orthographic size toward a value
 * derived from the heaviest body's mass. When no such body is found during play, it changes the
 * game state once and schedules an ad and then endGame.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class cameraController : MonoBehaviour
{
    public Text screenDebug;
    gameController gameController;
    bool onShake;

    Camera mainCamera;
    Vector3 originalPosition;

    Vector3 startMarker;
    Vector3 endMarker;
    float startTime;
    float journeyLength;

    float tempScale;
    objectRadar radar;

    float shakeDistance = 1f;
    float shakeDuration = .3f;
    int shakeCount = 10;
    float speed = 1f;
    Vector3 velocity = Vector3.zero;
    void Start()
    {
        radar = GameObject.Find("ObjectRadar").GetComponent<objectRadar>();
        gameController = GameObject.Find("GameController").GetComponent<gameController>();
        mainCamera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        //camera follow
        Vector3 averagePosition = Vector3.zero;
        float divider = 0;
        float maxSize = 0;
        bool foundPlayer = false;

        agarObjectController[] agarList = radar.getAllPlayerControllersByID(gameController.playerID);
        foreach (agarObjectController agarObject in agarList)
        {
            foundPlayer = true;
            averagePosition += agarObject.transform.position;
            divider += 1;
            if (agarObject.mass > maxSize)
                maxSize = agarObject.mass;
        }
        if (foundPlayer)
        {
            // Zoom target: the radius-like size times 1.5 plus 2, then raised to 0.55 and
            // multiplied by 22. Mass 31.4 gives 3.16 × 1.5 + 2 ≈ 6.74 and a size of about 63.
            // Lerping at 0.01 per frame makes the zoom change gradually.
            var newScale = Mathf.Sqrt(maxSize / 3.14f) * 1.5f + 2;
            if (newScale != tempScale)
            {
                tempScale = newScale;
            }
            mainCamera.orthographicSize = Mathf.Lerp(mainCamera.orthographicSize, Mathf.Pow(newScale, 0.55f) * 22, 0.01f);

            // z is fixed at -10 so the camera stays in front of the 2D scene.
            averagePosition = new Vector3(averagePosition.x / divider, averagePosition.y / divider, -10);
            transform.position = Vector3.SmoothDamp(transform.position, averagePosition, ref velocity, 0.1f, Mathf.Infinity, Time.deltaTime);
        }
        else
            if (gameController.gameState == "inGame")
            {
                // Changing the state first stops later frames from scheduling the ad and the end
                // again. The ad at 1 second comes before endGame at 1.3 seconds.
                gameController.gameState = "onEndGamePrepare";
                Invoke("showFullScreenAdd", 1f);
                Invoke("EndGame", 1.3f);
            }
        if (screenDebug)
        {
        }
    }

    public void EndGame()
    {
        gameController.endGame();
    }

    public void showFullScreenAdd()
    {
        if (adController.current)
            adController.current.showAd();
    }
}
