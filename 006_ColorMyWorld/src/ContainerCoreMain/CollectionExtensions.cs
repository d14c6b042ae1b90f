using System.Collections;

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
    }
}
