using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's flow: the menu, the player's cell and the score.
/// </summary>
public class gameController : MonoBehaviour
{
    public string playerID = string.Empty;
    public int score;
    public string gameState = "onMenu";
    public InputField nameField;
    public GameObject menu;

    /// <summary>
    /// Called by cameraController 1.3 s after the player's last piece is gone.
    /// </summary>
    public void endGame()
    {
        gameState = "onMenu";
        menu.SetActive(true);
    }
}
