/*
 * Makes the sibling Image ignore pointer raycasts on pixels whose alpha is below the threshold;
 * applied once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI
{
    [RequireComponent(typeof(Image))]
    public class ImageAlphaRaycast : MonoBehaviour
    {
        [SerializeField, Range(0.01f, 1f)] private float _threshold = 0.1f;

        private void Awake()
        {
            Image image = GetComponent<Image>();
            image.alphaHitTestMinimumThreshold = _threshold;
        }
    }
}
