using System.Collections;
using System.Collections.Generic;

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

        public static T GetRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
