/*
 * Fades the sprite from one random color to the next over four seconds, with alpha kept at 0.1.
 */
using UnityEngine;

public class backgroundColorChanger : MonoBehaviour
{
    SpriteRenderer spriteRenderer;
    float currentTime = 0f;
    float alpha = 0.1f;
    Color newColor = new Color(1, 1, 1, .1f);
    Color oldColor = new Color(1, 1, 1, .1f);
    float changeTime = 4f;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;
        // The old target becomes the new start color, matching the color last shown, so the next
        // fade begins without a jump.
        if (currentTime > changeTime)
        {
            oldColor = newColor;
            newColor = new Color(Random.value, Random.value, Random.value, alpha);
            currentTime = 0f;
        }
        else
        {
            spriteRenderer.color = Color.Lerp(oldColor, newColor, currentTime / changeTime);
        }
    }
}
