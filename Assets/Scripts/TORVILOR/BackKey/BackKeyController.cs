using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVILOR.BackKey
{
    /// <summary>
    /// The phone's back key: it closes the page on top (the open ColorMyWorld.UIBase page drawn last);
    /// with no page open on the home scene it leaves the game, as a phone app's first screen does.
    /// </summary>
    public static class BackKeyController
    {
        private const string HomeScene = "p000_Start";

        public static void OnBackKey()
        {
            var top = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(IsPage)
                .OrderBy(page => DrawOrder(page.transform), Comparer<List<int>>.Create(CompareDrawOrder)).LastOrDefault();
            if (top != null)
                top.SendMessage("Close");
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == HomeScene)
                Application.Quit();
        }

        /// <summary>
        /// A UIBase page that is no part of another page; a loading screen is none, as the player waits
        /// for it to end, nor a lock over a picture (tagged "Lock").
        /// </summary>
        private static bool IsPage(MonoBehaviour behaviour)
        {
            if (behaviour is ColorMyWorld.Loading || behaviour.CompareTag("Lock") || !IsUIBase(behaviour))
                return false;
            Transform parent = behaviour.transform.parent;
            return parent == null || !parent.GetComponentsInParent<MonoBehaviour>(true).Any(IsUIBase);
        }

        private static bool IsUIBase(MonoBehaviour behaviour)
        {
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ColorMyWorld.UIBase<>))
                    return true;
            }
            return false;
        }

        /// <summary>The sibling indices from the root down: a later one is drawn over an earlier one.</summary>
        private static List<int> DrawOrder(Transform transform)
        {
            var order = new List<int>();
            for (; transform != null; transform = transform.parent)
                order.Insert(0, transform.GetSiblingIndex());
            return order;
        }

        private static int CompareDrawOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return a.Count.CompareTo(b.Count);
        }
    }
}
