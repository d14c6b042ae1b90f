using UnityEngine;

namespace TORVILOR
{
    public static class UnityHelper
    {
        /// <summary>A copy of the Resources prefab at path, or null when there is none.</summary>
        public static GameObject InstantiatePrefab(string path)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("No prefab: " + path);
                return null;
            }
            return Object.Instantiate(prefab);
        }
    }
}
