/*
 * Plain data record for one paint entry: key, file name, file and SVG paths, index, last write
 * time and paint type.
 */
using UnityEngine;
using System.IO;

namespace ColorMyWorld
{
[HideInInspector]
public class PaintClass
{
    public string key;
    public string fileName;
    public string filePath;
    public string svgPath;

    public int index;
    public long lastWriteTime; //while from File info

    public int paintType;
}
}
