using UnityEngine;

namespace TORVILOR.MODULE.DailyBonus
{
    /// <summary>
    /// Puts the renderers and canvases under its object (particles, effects) on a sorting layer
    /// and order, so they draw above or below the panel's own canvases.
    /// </summary>
    public class SortLayerHelperScript : MonoBehaviour
    {
        public string LayerName
        {
            set
            {
                foreach (var renderer in GetComponentsInChildren<Renderer>(true))
                    renderer.sortingLayerName = value;
                foreach (var canvas in GetComponentsInChildren<Canvas>(true))
                    canvas.sortingLayerName = value;
            }
        }

        public int LayerValue
        {
            set
            {
                foreach (var renderer in GetComponentsInChildren<Renderer>(true))
                    renderer.sortingOrder = value;
                foreach (var canvas in GetComponentsInChildren<Canvas>(true))
                    canvas.sortingOrder = value;
            }
        }
    }
}
