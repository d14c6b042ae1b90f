/*
 * Static helpers used across the game: A/B group state, a per-version PlayerPrefs flag, quadratic
 * Bezier sampling, parenting and sprite helpers, UI pixel-scale lookup, partial-screen capture,
 * and store price and currency lookup. The capture path starts in SavePartScreenByGo, which turns
 * a RectTransform into screen pixels using GetPixelSizeAdjustment. SavePartScreenshot then renders
 * Camera.main into a texture and crops and un-premultiplies it through GetTexture2DByPartScreen,
 * before writing a PNG. Price and currency lookups walk the same list of dictionary entries from
 * the native layer, matched by productID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using System.IO;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;

/**
 * 没找到合适的命名空间
 * 只能写在这里了
 * DeerCSUtils 作为常见UI操作的归类集合
 * 基本都是静态发方法 方便使用
 * 如果需要维护状态 请停止在这里做 并新建一个类 来做对应的功能
 * */
public class DeerCSUtils
{
    /// <summary>
    /// Created lazily on first access; every field the class keeps is static.
    /// </summary>
    private static DeerCSUtils s_instance;
    public static DeerCSUtils SharedInstance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new DeerCSUtils();
            }
            return s_instance;
        }
    }

    public enum ABConfVersionType
    {
        AType,
        BType,
        OldUserType,
        NoneType,
    }

    /// <summary>
    /// NoneType means not yet initialised; InitABConfVersion replaces it on first use.
    /// </summary>
    public static ABConfVersionType sABType = ABConfVersionType.NoneType;

    public static ABConfVersionType GetCurrentABType()
    {
        InitABConfVersion();
        if (sABType == ABConfVersionType.NoneType)
        {
            Debug.LogError("AB测试数据初始化失败，请检查 DeerCSUtils.InitABConfVersion，查找原因");
        }
        return sABType;
    }

    public static void InitABConfVersion()
    {
        // Only NoneType is overwritten, so a value already assigned to this public field by other
        // code is kept.
        if (sABType != ABConfVersionType.NoneType)
        {
            return;
        }
        // Every first initialisation lands in group A.
        sABType = ABConfVersionType.AType;
    }

    /**
     * 是不是老用户
     */
    public static bool IsOldUser()
    {
        // True until SetInstallABConfVersion has stored 1 under the current app version.
        return GetInstallABConfVersion() == 0;
    }

    public static int GetInstallABConfVersion()
    {
        // The key is Application.version itself, so each new app version starts again from the
        // default 0.
        return PlayerPrefs.GetInt(UnityEngine.Application.version, 0);
    }

    public static void SetInstallABConfVersion()
    {
        PlayerPrefs.SetInt(UnityEngine.Application.version, 1);
        // Save writes the value to storage at once instead of waiting for a normal quit.
        PlayerPrefs.Save();
    }


    /**
    * 计算两阶贝塞尔曲线上的点
    */
    public static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1 - t;
        float tt = t * t;
        // Quadratic Bernstein form with one control point: at t = 0.5 the weights are 0.25, 0.5
        // and 0.25.
        return u * u * p0 + 2 * u * t * p1 + tt * p2;
    }


    /**
     * 获取两阶贝塞尔曲线所有的点数组
     */
    public static Vector3[] GetBeizerList(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, int pointCount)
    {
        Vector3[] beizerList = new Vector3[pointCount];
        // t runs from 1/pointCount up to 1, so the start point is left out and the end point is
        // always the last entry. For example, pointCount 4 gives t = 0.25, 0.5, 0.75 and 1, while
        // pointCount 0 gives an empty array.
        for (int i = 1; i <= pointCount; i++)
        {
            beizerList[i - 1] = CalculateQuadraticBezierPoint(i / (float)pointCount, startPoint, controlPoint, endPoint);
        }

        return beizerList;
    }

    public static GameObject AddChild(GameObject parent, GameObject child, bool layerFollowParent = true)
    {
        if (layerFollowParent && parent != null)
        {
            // The layer is copied only when a parent exists; a null parent moves the child to the
            // scene root.
            child.layer = parent.layer;
        }
        child.transform.SetParent(parent == null ? null : parent.transform);
        // The local transform is reset after reparenting, so the child sits at the parent's origin
        // with unit scale and no rotation.
        child.transform.localScale = Vector3.one;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    public static Sprite GetSpriteByTexture(Texture2D texture)
    {
        if (texture == null)
        {
            Debug.LogError("DeerCSUtils.GetSpriteByTexture texture is null");
            return null;
        }
        // Covers the full texture, and pivot Vector2.zero puts the sprite's pivot at its
        // bottom-left corner.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    /**
    * 世界坐标转本地坐标
    */
    public static Vector3 GetLocalPosByWorldPos(GameObject parentGo, Vector3 worldPos)
    {
        // A throwaway child lets Unity do the inverse transform. Destroy is deferred to the end of
        // the frame, so the temporary object lingers until then.
        GameObject temp = new GameObject();
        temp.transform.parent = parentGo.transform;
        temp.transform.position = worldPos;
        Vector3 resultPos = temp.transform.localPosition;
        GameObject.Destroy(temp);
        return resultPos;
    }

    /**
    * 获取世界坐标和本地坐标的像素转换比
    */
    public static float GetPixelSizeAdjustment()
    {
        float pixelSize = 1.0f;
        GameObject gameUI = GameObject.Find("GameUI");
        if (gameUI == null)
        {
            Debug.LogWarning("DeerCSUtils.GetPixelSizeAdjustment No find GameUI, return default value");
            return pixelSize;
        }

        CanvasScaler canvasScaler = gameUI.GetComponent<CanvasScaler>();
        // In landscape the height ratio converts screen pixels into canvas reference units: a 768
        // reference height on a 1536-pixel-high screen gives 0.5. In portrait the width ratio is
        // used instead.
        pixelSize = canvasScaler.referenceResolution.y / Screen.height;
        if (Screen.width < Screen.height)
        {
            pixelSize = canvasScaler.referenceResolution.x / Screen.width;
        }
        return pixelSize;
    }

    public static void CreateTxtFile(string path, string name, string info)
    {
        // The name always gets a .txt suffix, and File.WriteAllText replaces any existing file.
        string filePath = path + "//" + name + ".txt";
        File.WriteAllText(filePath, info, Encoding.UTF8);

        Debug.Log("保存完毕，请检查是否保存成功！");
        Debug.Log("保存路径 ： " + filePath);
    }

    public static string GetStringByTxtPath(string path, string name)
    {
        string filePath = path + "//" + name + ".txt";
        Debug.Log("读取文件的路径：" + filePath);
        // The text comes from a TextAsset loaded through ResourcesManager, not from the file
        // system.
        var textAsset  = ResourcesManager.LoadByRelativePath(filePath) as TextAsset;
        return textAsset.text;
    }

    public static Texture2D RemoveTextureBlackEdged(Texture2D texture)
    {
        Color[] colors = texture.GetPixels();
        for (int i = 0; i < colors.Length; i++)
        {
            var color = colors[i];
            // Divides each colour channel by alpha to undo premultiplication; a channel of 0.25
            // with alpha 0.5 becomes 0.5. Fully transparent pixels are left as they are.
            if (color.a == 0)
            {
                continue;
            }
            color.r = color.r / color.a;
            color.g = color.g / color.a;
            color.b = color.b / color.a;
            colors[i] = color;
        }
        texture.SetPixels(colors);
        return texture;
    }

    public static void SavePartScreenByGo(GameObject go, string savePath)
    {
        RectTransform rect = go == null ? null : go.GetComponent<RectTransform>();
        if (go == null || rect == null)
        {
            Debug.LogError("DeerCSUtils.SavePartScreenByGo Error!");
            return;
        }

        Rect bounds = rect.rect;
        float pixelSize = GetPixelSizeAdjustment();

        // Dividing by pixelSize turns the rect's size and offset from canvas units into screen pixels.
        // Each coordinate starts at the screen centre minus half the captured size, then shifts by
        // the rect's offset.
        int x = (int)(Screen.width / 2 - bounds.width / 2 / pixelSize + bounds.x / pixelSize);
        int y = (int)(Screen.height / 2 - bounds.height / 2 / pixelSize + bounds.y / pixelSize);

        var graphicsDeviceType = SystemInfo.graphicsDeviceType;
        if (graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D9 ||
            graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11 ||
            graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D12)
        {
            // On Direct3D the rect's y offset is subtracted instead of added, mirroring it about
            // the screen centre.
            y = (int)(Screen.height / 2 - bounds.height / 2 / pixelSize - bounds.y / pixelSize);
        }

        int width = (int)(bounds.width / pixelSize);
        int height = (int)(bounds.height / pixelSize);
        SavePartScreenshot(x, y, width, height, savePath);
    }

    public static Texture2D GetTexture2DByPartScreen(int x, int y, int w, int h)
    {
        var cam = Camera.main;

        // A fresh screen-sized target with a 24-bit depth buffer receives one manual render of
        // Camera.main. targetTexture is reset straight after, so the camera draws to the screen
        // again.
        RenderTexture main = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        cam.targetTexture = main;
        cam.Render();
        cam.targetTexture = null;

        Texture2D content = new Texture2D(w, h, TextureFormat.RGBA32, false);
        // ReadPixels reads from the active RenderTexture, so it is set before the read and cleared
        // afterwards; Apply uploads the copied pixels.
        RenderTexture.active = main;
        content.ReadPixels(new Rect(x, y, w, h), 0, 0);
        content.Apply();
        RenderTexture.active = null;
        return RemoveTextureBlackEdged(content);
    }

    public static void SavePartScreenshot(int x, int y, int w, int h, string savePath)
    {
        var content = GetTexture2DByPartScreen(x, y, w, h);
        File.WriteAllBytes(savePath, content.EncodeToPNG());
        // Frees assets that are no longer referenced after the capture.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 获取iap的价格，只有数字，没有货币单位，直接 / 100即可
    /// </summary>
    /// <returns></returns>
    public static string GetProductNumericPriceByIapId(string iapId, bool isMagicTavern)
    {
        var productInfoList = LBNative.Instance.GetProductInfoList();
        return GetProductNumericPriceByIapId(productInfoList, iapId, isMagicTavern);
    }

    public static string GetProductNumericPriceByIapId(List<System.Object> productInfoList, string iapId, bool isMagicTavern)
    {
        // Each entry must be a Dictionary<string, object> with a string productID, or the casts
        // throw. The first matching entry that yields a price wins.
        foreach (var productInfo in productInfoList)
        {
            var dic = (Dictionary<string, object>)productInfo;
            var productID = (string)dic["productID"];

            if (productID == iapId)
            {
                //productPriceNumber: isMagicTavern ? (int(amount * 100)) : amount
                if (dic.ContainsKey("productPriceNumber"))
                {
                    var price = System.Convert.ToSingle(dic["productPriceNumber"]);
                    // With isMagicTavern the result is whole cents: 4.99 times 100 is about 499
                    // and Convert.ToInt32 rounds it to 499. Otherwise the price gets two decimals
                    // with a dot, as 4.99.
                    return isMagicTavern ? System.Convert.ToInt32(price * 100).ToString() : price.ToString("F2", CultureInfo.InvariantCulture);
                }

                var productPrice = dic["productPrice"];
                var str = (string)productPrice;
                // Without a numeric field, characters up to the first digit are skipped, so $4.99
                // is read from 4.99 onward. Of the digits and separators from there, the last '.'
                // or ',' before one or two digits is the decimal point and the others group
                // thousands, so 4.99 US$, 4,99 € and 1.234,56 read the same on any device locale.
                var index = 0;
                foreach (var c in str)
                {
                    if (c >= '0' && c <= '9')
                    {
                        break;
                    }
                    index++;
                }
                if (index < str.Length)
                {
                    var end = index;
                    while (end < str.Length && (str[end] >= '0' && str[end] <= '9' || str[end] == '.' || str[end] == ','))
                    {
                        end++;
                    }
                    var n = str.Substring(index, end - index);
                    var point = n.LastIndexOfAny(new[] { '.', ',' });
                    var fraction = point >= 0 && n.Length - point <= 3 ? "." + n.Substring(point + 1) : "";
                    n = (fraction == "" ? n : n.Substring(0, point)).Replace(".", "").Replace(",", "") + fraction;
                    var price = System.Convert.ToSingle(n, CultureInfo.InvariantCulture);
                    return isMagicTavern ? System.Convert.ToInt32(price * 100).ToString() : price.ToString("F2", CultureInfo.InvariantCulture);
                }
            }
        }

        // No matching entry, or a match whose price text has no digit, yields 0.
        return "0";
    }

    /// <summary>
    /// 获取productCurrencyCode
    /// </summary>
    /// <returns></returns>
    public static string GetProductCurrencyCodeByIapId(List<System.Object> productInfoList, string iapId)
    {
        foreach (var productInfo in productInfoList)
        {
            var dic = (Dictionary<string, object>)productInfo;
            var productID = (string)dic["productID"];

            if (productID == iapId)
            {
                //productCurrencyCode
                if (dic.ContainsKey("productCurrencyCode"))
                {
                    // A matching entry without a currency code does not end the search. Later
                    // entries with the same productID are still checked, and USD is the fallback.
                    return (string)dic["productCurrencyCode"];
                }
            }
        }

        return "USD";
    }
    

    public static string GetProductCurrencyCodeByIapId(string iapId)
    {
        var productInfoList = LBNative.Instance.GetProductInfoList();
        return GetProductCurrencyCodeByIapId(productInfoList, iapId);
    }
}
