using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls the texture of a RawImage at a constant speed by moving its UV rect.
/// </summary>
public class ScrollTexture : MonoBehaviour
{
    [SerializeField]
    private RawImage rawImage;
    [SerializeField, Tooltip("UV units per second.")]
    private Vector2 speed = new Vector2(0.1f, 0f);

    private void Update()
    {
        if (rawImage == null)
        {
            return;
        }

        Rect uvRect = rawImage.uvRect;
        // Kept within 0..1, since the texture repeats.
        uvRect.x = Mathf.Repeat(uvRect.x + speed.x * Time.deltaTime, 1f);
        uvRect.y = Mathf.Repeat(uvRect.y + speed.y * Time.deltaTime, 1f);
        rawImage.uvRect = uvRect;
    }
}
