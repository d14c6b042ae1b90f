/*
 * Reads, writes, scales and crops textures. Loading puts LRUManager as a byte cache in front of
 * LBNative file reads, and SaveTextureCoroutine writes into that same cache, so a later
 * LoadTexture2DByIO of the path can be served from it. Saving takes the text before the last '/'
 * as the directory and creates it first. Scaling and cropping draw into RenderTextures and read
 * the pixels back. Small helpers fill transparent edges, list PNGs, delete files and convert a
 * time to seconds since 1970.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using LBLibraryLRUCache;
using TORVILOR;

/// <summary>
/// Texture2d数据的读写处理
/// 解码策略：RGBA32
/// </summary>
public static class Texture2DIO
{
    //定义保存Alpha值的分位阈值
    private const int LOW_ALPHA = 0x00;

    /// <summary>
    /// 保持Texture2D数据为PNG格式到指定路径
    /// </summary>
    public static void SaveTexture(Texture2D texture, string url)
    {
        // The url must contain '/', or LastIndexOf returns -1 and Substring(0, -1) throws
        // ArgumentOutOfRangeException; for "a/b/c.png" the directory is "a/b".
        string subPath = url.Substring(0, url.LastIndexOf('/'));
        Debug.Log("Save Texture2D: " + subPath);
        // 如果路径不存在
        if (!LBNative.Instance.IsPathExist(subPath))
        {
            LBNative.Instance.CreatePath(subPath);
        }

        // 如果路径不存在，抛出异常
        if (!LBNative.Instance.IsPathExist(subPath))
        {
            throw new DirectoryNotFoundException("Create " + subPath + " fail!!");
        }
        // 读取Texture为PNG图片
        byte[] bytes = texture.EncodeToPNG();
        //创建文件
        LBNative.Instance.WriteFile(url, bytes);
        Debug.Log("Save Texture2D: " + url);
    }

    /// <summary>
    /// PNG encoding runs before the first yield. After that the directory is polled once per frame
    /// and an exception is thrown after two seconds. The bytes are handed to LRUManager, the cache
    /// LoadTexture2DByIO reads.
    /// </summary>
    public static IEnumerator SaveTextureCoroutine(Texture2D texture, string url)
    {
        byte[] bytes = texture.EncodeToPNG();

        yield return null;

        string subPath = url.Substring(0, url.LastIndexOf('/'));
        // 如果路径不存在
        if (!LBNative.Instance.IsPathExist(subPath))
        {
            LBNative.Instance.CreatePath(subPath);
        }

        float startTime = Time.realtimeSinceStartup;
        // 如果路径不存在
        while (!LBNative.Instance.IsPathExist(subPath))
        {
            if (Time.realtimeSinceStartup - startTime > 2f)
            {
                throw new Exception("Create Path " + subPath + " fail!!");
            }
            yield return null;
        }

        //创建文件
        LRUManager.Instance.WriteFile(url, bytes);
    }

    /// <summary>
    /// Returns at once, because the directory is made on a later frame, so a caller must not write
    /// into it right away.
    /// </summary>
    public static void CreatePath(string url)
    {
        CoroutineManager.Instance.DoAction(CreatePathCoroutine(url));
    }

    /// <summary>
    /// Takes a file path and creates its parent directory, waiting one frame first.
    /// </summary>
    public static IEnumerator CreatePathCoroutine(string url)
    {
        yield return null;

        string subPath = url.Substring(0, url.LastIndexOf('/'));
        // 如果路径不存在
        if (!LBNative.Instance.IsPathExist(subPath))
        {
            LBNative.Instance.CreatePath(subPath);
        }

        float startTime = Time.realtimeSinceStartup;
        // 如果路径不存在
        while (!LBNative.Instance.IsPathExist(subPath))
        {
            if (Time.realtimeSinceStartup - startTime > 2f)
            {
                throw new Exception("Create Path " + subPath + " fail!!");
            }
            yield return null;
        }
    }

    /// <summary>
    /// 加载Texture2D为CPU解码
    /// </summary>
    public static Texture2D LoadTexture2DByIO(string url)
    {
        // A missing file gives null with a warning, the same result as bytes that fail to decode.
        if (!LBNative.Instance.IsPathExist(url))
        {
            Debug.LogWarning("Load " + url + " fail!");
            return null;
        }

        // On a cache miss the file is read and stored under its path; on a hit the disk is not
        // read.
        byte[] bytes = null;
        //如果缓存池有数据
        if (!LRUManager.Instance.HasKey(url))
        {
            bytes = LBNative.Instance.ReadFile(url);
            LRUManager.Instance.WriteFile(url, bytes);
        }
        else
        {
            bytes = LRUManager.Instance.ReadFile(url);
        }

        // LoadImage resizes this texture to the decoded image; the last argument makes it linear.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false, true);
        texture.wrapMode = TextureWrapMode.Clamp;
        // A one-pixel result counts as failure, so a real 1x1 PNG also returns null; failed
        // textures are destroyed at once.
        if (texture.LoadImage(bytes) && texture.width * texture.height > 1)
        {
            texture.name = Path.GetFileNameWithoutExtension(url);
            Debug.Log("Load Texture2D: " + url);
            return texture;
        }
        else
        {
            //释放Texture资源
            GameObject.DestroyImmediate(texture);
            return null;
        }
    }

    public static Texture2D RenderTextureToTexture2D(RenderTexture rt, TextureFormat format = TextureFormat.RGBA32)
    {
        if (rt == null)
            return null;

        // ReadPixels copies from the active RenderTexture, so rt is made active for the read and
        // the previous one is restored.
        RenderTexture prev = RenderTexture.active;//避免当前的RenderTexture被释放，先进行保存，最后设置回来
        RenderTexture.active = rt;//将RenderTextrue设置为当前的RenderTexture
        Texture2D texture = new Texture2D(rt.width, rt.height, format, false);//将图片信息保存到Texture2D中
        texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        texture.Apply();
        RenderTexture.active = prev;//将当前的RenderTexture设置回来
        return texture;
    }

    public static void RenderingTexture2D(Texture2D t, RenderTexture rt)
    {
        Graphics.Blit(t, rt);
    }

    /// <summary>
    /// A scale within 0.00001 of 1 returns a same-size pixel copy. Any other scale blits into a
    /// RenderTexture of the scaled size, truncated to whole pixels, and reads it back: 2048x1536 at
    /// 0.5 gives 1024x768. The caller owns the result.
    /// </summary>
    public static Texture2D ZoomTexture2D(Texture2D src, float scale = 1f)
    {
        if (src == null)
            return null;

        if (Math.Abs(scale - 1f) > 0.00001f)
        {
            if (src == null)
                return null;

            int width = (int)(src.width * scale);
            int height = (int)(src.height * scale);

            //创建RenderTexture
            RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
            rt.name = Time.realtimeSinceStartup.ToString();
            //设置为活动RenderTexture, 开始向RenderTexture绘制
            RenderTexture.active = rt;
            //渲染纹理
            Graphics.Blit(src, rt);

            //新建一个Texture2D, 将RenderTexture上的像素数据读取过来
            Texture2D result = new Texture2D(width, height);
            result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            result.Apply();
            GameObject.Destroy(rt);
            return result;
        }
        else
        {
            Texture2D result = new Texture2D(src.width, src.height, src.format, false);
            result.SetPixels32(src.GetPixels32());
            result.Apply();
            return result;
        }
    }

    /// <summary>
    /// Gives each fully transparent pixel the average RGB of its up to four filled neighbours and
    /// keeps its alpha at 0. Each of the four passes reads only the previous pass's colours, so the
    /// filled band grows by one pixel per pass. Example: a clear pixel next to (200,100,0) and
    /// (100,50,50) becomes (150,75,25,0). The result is a new texture with the source's name.
    /// </summary>
    public static Texture2D FixTransparency(this Texture2D tex)
    {
        int width = tex.width;
        int height = tex.height;
        int size = width * height;
        Color32[] colors = tex.GetPixels32();
        Color32[] paddedColors = new Color32[size];
        // opaque marks the pixels that serve as sources in this pass; done gathers the pixels
        // filled in this pass and becomes opaque for the next one.
        bool[] opaque = new bool[size];
        bool[] done = new bool[size];

        for (int i = 0; i < size; i++)
        {
            if (colors[i].a != 0)
            {
                opaque[i] = true;
                done[i] = true;
                paddedColors[i] = colors[i];
            }
        }
        int passes = 4;
        for (int i = 0; i < passes; i++)
        {
            for (int j = 0; j < size; j++)
            {
                if (!opaque[j])
                {
                    int count = 0;
                    int r = 0, g = 0, b = 0;

                    if (j > 0 && opaque[j - 1])
                    {
                        Color32 c = colors[j - 1];
                        r += c.r;
                        g += c.g;
                        b += c.b;
                        count++;
                    }

                    if (j < size - 1 && opaque[j + 1])
                    {
                        Color32 c = colors[j + 1];
                        r += c.r;
                        g += c.g;
                        b += c.b;
                        count++;
                    }

                    if (j >= width && opaque[j - width])
                    {
                        Color32 c = colors[j - width];
                        r += c.r;
                        g += c.g;
                        b += c.b;
                        count++;
                    }

                    if (j < size - width && opaque[j + width])
                    {
                        Color32 c = colors[j + width];
                        r += c.r;
                        g += c.g;
                        b += c.b;
                        count++;
                    }

                    if (count > 0)
                    {
                        paddedColors[j] = new Color32((byte)(r / count), (byte)(g / count), (byte)(b / count), 0);
                        done[j] = true;
                    }
                }
            }

            for (int j = 0; j < size; j++)
            {
                colors[j] = paddedColors[j];
                opaque[j] = done[j];
            }
        }

        Texture2D result = new Texture2D(width, height) { name = tex.name };
        result.SetPixels32(colors);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Copies rect into a new texture of that size, ARGB32 if isTransparent and RGB24 otherwise,
    /// and leaves RenderTexture.active null.
    /// </summary>
    public static Texture2D ClipRenderTextureToTexture2D(RenderTexture renderTexture, Rect rect, bool isTransparent = false)
    {
        if (renderTexture == null)
        {
            Debug.LogError("Clip RenderTexture: Texture is Null!");
            return null;
        }
        Texture2D result = new Texture2D((int)rect.width, (int)rect.height, isTransparent == true?TextureFormat.ARGB32:TextureFormat.RGB24, false);
        RenderTexture.active = renderTexture;
        result.ReadPixels(rect, 0, 0);
        result.Apply();
        RenderTexture.active = null;
        return result;
    }

    /// <summary>
    /// Lists only the .png files directly inside url, not in subfolders; a missing directory gives
    /// an empty list.
    /// </summary>
    public static List<string> ReadAllTexture2DPath(string url)
    {
        List<string> paths = new List<string>();
        // 设置读取类型：Png
        string type = "*.png";

        // 如果路径存在
        if (Directory.Exists(url))
        {
            // 获取所有类型Png文件
            string[] files = Directory.GetFiles(url, type);

            // 逐一读取文件
            for (int i = 0; i < files.Length; i++)
            {
                paths.Add(files[i]);
            }
        }

        return paths;
    }

    public static void DeleteFile(string path)
    {
        if (LBNative.Instance.IsPathExist(path))
            File.Delete(path);
    }

    /// <summary>
    /// Counts whole seconds from 1970-01-01 converted to local time; Convert.ToInt32 throws
    /// OverflowException outside the int range.
    /// </summary>
    public static int TurnToTimeStamp(DateTime dt)
    {
        DateTime dateStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //获取当地时间
        int timeStamp = Convert.ToInt32((long)(dt - dateStart).TotalSeconds);//时间差（秒）
        return timeStamp;
    }
}
