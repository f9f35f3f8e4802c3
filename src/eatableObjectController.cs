/*
 * Gives the sprite a new random opaque color each time it is enabled.
 */
using UnityEngine;

public class eatableObjectController : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<SpriteRenderer>().color = new Color(Random.value, Random.value, Random.value);
    }
}
