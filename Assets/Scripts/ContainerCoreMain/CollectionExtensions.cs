using System;
using System.Collections;
using System.Collections.Generic;
using TORVILOR.MODULE;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ContainerCoreMain
{
    public static class CollectionExtensions
    {
        public static bool IsEmpty(this ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static bool IsNotEmpty(this ICollection collection)
        {
            return !collection.IsEmpty();
        }

        /// <summary>One element picked at random.</summary>
        public static T GetRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>The component of type T on the object, added when it has none.</summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            var found = component.GetComponent<T>();
            return found != null ? found : component.gameObject.AddComponent<T>();
        }

        /// <summary>The object's path from its root, names joined by '/'.</summary>
        public static string GetHierarchyPath(this GameObject go)
        {
            var path = go.name;
            for (var parent = go.transform.parent; parent != null; parent = parent.parent)
                path = parent.name + "/" + path;
            return path;
        }

        /// <summary>
        /// Calls onUp when the pointer is released on the object; replaceOthers drops the handlers
        /// set before instead of adding to them.
        /// </summary>
        public static void OnUpClick(this GameObject go, Action<GameObject, PointerEventData> onUp, bool replaceOthers)
        {
            var listener = EventTriggerListener.Get(go);
            if (replaceOthers)
                listener.OnUp = onUp;
            else
                listener.OnUp += onUp;
        }

        /// <summary>
        /// The largest rectangle of the texture's proportions inside maxWidth x maxHeight, times
        /// scale; unless enlarge, never above the texture's own size.
        /// </summary>
        public static Rect BestFit(this Texture texture, float maxWidth, float maxHeight, float scale = 1f, bool enlarge = false)
        {
            var ratio = Mathf.Min(maxWidth / texture.width, maxHeight / texture.height);
            if (!enlarge)
                ratio = Mathf.Min(ratio, 1f);
            return new Rect(0, 0, texture.width * ratio * scale, texture.height * ratio * scale);
        }
    }
}
