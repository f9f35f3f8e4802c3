using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the cell's name: the name typed into the menu for the player, a random one for an AI cell.
/// </summary>
public class nameScript : MonoBehaviour
{
    public Text nameText;

    static string[] names = { "Atom", "Blob", "Comet", "Dot", "Echo", "Flux", "Gem", "Halo", "Ion", "Jelly", "Koi", "Lumen", "Moss", "Nova", "Orb", "Pix" };

    public string createNameField(bool isPlayer)
    {
        string playerName;
        if (isPlayer)
            playerName = GameObject.Find("GameController").GetComponent<gameController>().nameField.text;
        else
            playerName = names[Random.Range(0, names.Length)];
        setName(playerName);
        return playerName;
    }

    public void setName(string playerName)
    {
        nameText.text = playerName;
    }
}
