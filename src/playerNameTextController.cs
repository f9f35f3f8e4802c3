using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mass label on the player's cell.
/// </summary>
public class playerNameTextController : MonoBehaviour
{
    public void setMass(float mass)
    {
        // Shows whole units, so mass 10.7 reads 10.
        GetComponent<Text>().text = ((int)mass).ToString();
    }
}
