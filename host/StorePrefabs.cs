/*
 * The prefabs of the locks and the rate button, as a designer laid them out: what the code expects
 * to find set on them (a tag, an icon left empty until the picture is loaded).
 */
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void StorePrefabs()
        {
            // The home's rate button is one of the objects tagged FiveRate that a rating hides.
            Resources.Load<GameObject>("Prefabs/P000_Start/5StarRate").tag = "FiveRate";
            // A collect item's icon is empty until its picture is there; meanwhile it shows the download lock.
            Resources.Load<GameObject>("Prefabs/P000_Start/CollectItem").GetComponent<ColorMyWorld.UI_CollectItem>().icon.texture = null;
        }
    }
}
