using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's flow: fills the map, starts the player's cell from the menu, steers it by the pointer,
/// keeps the score and ends the game.
/// </summary>
public class gameController : MonoBehaviour
{
    public string playerID = string.Empty;
    public int score;
    public string gameState = "onMenu";
    public InputField nameField;
    public GameObject menu;

    // The map is a square of mapSize centred on the origin, with the walls at its edge.
    public float mapSize = 600f;
    public int aiCount = 25;
    public int eatableObjectCount = 700;
    public int virusCount = 20;

    void Start()
    {
        // Refills once a second, so eaten food, cells and viruses come back.
        InvokeRepeating("fillMap", 0f, 1f);
    }

    void fillMap()
    {
        poolManager pool = poolManager.current;
        for (int i = objectRadar.current.getOtherPlayerControllersByID(playerID).Length; i < aiCount; i++)
            pool.SpawnPlayer(randomPoint());
        for (int i = countActive(pool.eatableObjects); i < eatableObjectCount; i++)
            pool.SpawnEatableObject(randomPoint());
        for (int i = countActive(pool.viruses); i < virusCount; i++)
            pool.SpawnVirus(randomPoint());
    }

    int countActive(List<GameObject> objects)
    {
        return objects.FindAll(o => o.activeInHierarchy).Count;
    }

    Vector3 randomPoint()
    {
        return new Vector3(Random.Range(-mapSize / 2f, mapSize / 2f), Random.Range(-mapSize / 2f, mapSize / 2f), 0f);
    }

    /// <summary>
    /// The Play button.
    /// </summary>
    public void startGame()
    {
        menu.SetActive(false);
        playerID = poolManager.current.SpawnPlayer(randomPoint()).GetComponent<agarObjectController>().playerStart();
        score = 0;
        gameState = "inGame";
    }

    void Update()
    {
        if (gameState != "inGame")
            return;
        float totalMass = 0f;
        foreach (agarObjectController piece in objectRadar.current.getAllPlayerControllersByID(playerID))
        {
            // Each piece heads from the screen's centre toward the held pointer.
            if (Input.GetMouseButton(0))
                piece.goToDirection(Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
            totalMass += piece.mass;
        }
        // The score is the highest total mass reached in this game.
        if (totalMass > score)
            score = (int)totalMass;
    }

    /// <summary>
    /// The Split button.
    /// </summary>
    public void split()
    {
        foreach (agarObjectController piece in objectRadar.current.getAllPlayerControllersByID(playerID))
            piece.split();
    }

    /// <summary>
    /// The Eject button.
    /// </summary>
    public void eject()
    {
        foreach (agarObjectController piece in objectRadar.current.getAllPlayerControllersByID(playerID))
            piece.eject();
    }

    /// <summary>
    /// Called by cameraController 1.3 s after the player's last piece is gone.
    /// </summary>
    public void endGame()
    {
        gameState = "onMenu";
        menu.SetActive(true);
    }
}
