/*
 * Recolors this object's sprite with a random hue at 70–90% saturation and value each time
 * OnMouseEventFromFungus is called.
 */
using UnityEngine;

namespace Fungus.Examples
{
    public class SpriteColorChangeFromFungusMouseEvent : MonoBehaviour
    {
        private SpriteRenderer rend;

        // Start is called before the first frame update
        void Start()
        {
            // Cached once here for every later recolor.
            rend = GetComponent<SpriteRenderer>();
        }

        void OnMouseEventFromFungus()
        {
            rend.color = Color.HSVToRGB(Random.value, Random.Range(0.7f, 0.9f), Random.Range(0.7f, 0.9f));
        }
    }
}
