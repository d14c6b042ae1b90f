/*
 * Runs one color-by-number picture. Init loads the areas' progress, reading the saved JSON or, on
 * the first run, copying the JSON text from the picture's asset bundle into a writable file. It
 * then pairs each PartController with its entry by GameObject name and hides finished areas. After
 * that it loads the full picture and writes a preview about 1024 pixels high once per key.
 * ShowTargetColorAreas opens the areas of one colour, Update refreshes the number labels when the
 * zoom changes, and SaveState writes the shared TextureMsg back to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 特定图块，由很多小块组成
/// 此为Canvas控制器
/// </summary>
public class CanvasController : MonoBehaviour
{

    #region Data

    #region 数据结构实例化
    /// <summary>
    /// 主图
    /// </summary>
    private TextureMsg m_textureMsg;
    /// <summary>
    /// The live progress data; PartController.Click records finishes in it, and SaveState writes it
    /// out.
    /// </summary>
    public TextureMsg MTextureMsg => m_textureMsg;

    /// <summary>
    /// 主图路径
    /// </summary>
    public string textureBytePath;

    /// <summary>
    /// 部件主图路径
    /// </summary>
    public List<PartTex> texturePartBytePaths;

    [Serializable]
    public class PartTex
    {
        public RawImage part;
        public string partPath;
    }

    /// <summary>
    /// 部件列表
    /// </summary>
    public List<PartController> listParts;
    #endregion

    /// <summary>
    /// Json文件运行时保存目录
    /// </summary>
    public static string RuntimeJsonDir = null;
    /// <summary>
    /// Json文件内置数据目录
    /// </summary>
    private static string InnerJsonDir = "PatternConfigData";

    /// <summary>
    /// 键值，用于对应颜色包
    /// </summary>
    private string m_key;
    public string Key => m_key;

    #endregion

    #region Logic
    private bool active = true;

    public bool Active
    {
        get { return active; }
        set { active = value; }
    }

    /// <summary>
    /// Starts at zero so the first Update always refreshes the labels.
    /// </summary>
    private Vector3 preScale = Vector3.zero;

    void Awake()
    {
        RuntimeJsonDir = TORVILOR.LBNative.Instance.GetWritableFolderPath("") + InnerJsonDir;
        //设置Json文件路径
        if (!TORVILOR.LBNative.Instance.IsPathExist(RuntimeJsonDir))
        {
            TORVILOR.LBNative.Instance.CreatePath(RuntimeJsonDir);
        }
    }

    /// <summary>
    /// Builds the path from the static directory and sets up that directory if Awake has not run
    /// yet; key "cat" gives ".../PatternConfigData/cat.json".
    /// </summary>
    public static string GetRuntimeJsonPath(string key)
    {
        if (string.IsNullOrEmpty(RuntimeJsonDir))
        {
            RuntimeJsonDir = TORVILOR.LBNative.Instance.GetWritableFolderPath("") + InnerJsonDir;
            //设置Json文件路径
            if (!TORVILOR.LBNative.Instance.IsPathExist(RuntimeJsonDir))
            {
                TORVILOR.LBNative.Instance.CreatePath(RuntimeJsonDir);
            }
        }
        return RuntimeJsonDir + "/" + key + ".json";
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="key">键值</param>
    public void Init(string key)
    {
        m_key = key;
        // With no data the parts stay uninitialised, and their methods return early.
        if (!InitJsonFile(key))
        {
            print(Key + ": Cannot Found Json File!");
            return;
        }
        foreach (var part in listParts)
        {
            // Each part's GameObject name must match a SubTextureMsg Name. Otherwise Find returns
            // null and reading FinishIndex below throws.
            SubTextureMsg subTextureMsg = m_textureMsg.SubTextures.Find(s => s.Name == part.gameObject.name);

            part.Init(subTextureMsg);
            // The mosaic and collider stay off until ShowTargetColorAreas picks a colour.
            part.SetActive(false);
            // 如果这个区域已涂完，直接隐藏
            if (subTextureMsg.FinishIndex > -1)
            {
                part.SetFinish();
            }
        }
        // The picture loads on later frames, after the parts are ready.
        StartCoroutine(InitTexture(key));
        active = true;
    }

    IEnumerator InitTexture(string key)
    {
        if (ParseJsonData.artistDataDic.TryGetValue(key, out ArtistClass artistClass))
        {
            // The bundle path and image name joined by '|' form the texture key; it is kept so
            // OnDestroy releases the same texture.
            string originPath = artistClass.svgPath + "|" + textureBytePath;
            m_originPath = originPath;
            yield return null;
            Texture2D texture = DynamicAssetManager.Instance.GetTexture(originPath, false, null, false);
            GetComponent<RawImage>().texture = texture;
            // 已有压缩版
            string zoomIconPath = TORVILOR.LBNative.Instance.GetWritableFolderPath("") + "ZoomIcon/" + key + ".png";
            // The preview is written only once per key; later loads stop here.
            if (TORVILOR.LBNative.Instance.IsPathExist(zoomIconPath))
            {
                yield break;
            }
            yield return null;
            // 目标大小
            float targetSize = 1024f;
            // Example: a 4096-high picture gives scale 0.25 and a 1024-high preview.
            float scale = targetSize / texture.height;
            Texture2D zoomIcon = Texture2DIO.ZoomTexture2D(texture, scale);
            yield return null;

            Texture2DIO.SaveTexture(zoomIcon, zoomIconPath);
            yield return null;

            GameObject.Destroy(zoomIcon);
            yield return null;
        }
    }

    /// <summary>
    /// 查找画板下对应部件
    /// </summary>
    /// <param name="go">目标部件游戏对象物件</param>
    /// <returns>找到的部件控制脚本</returns>
    public PartController GetPart(GameObject go)
    {
        return listParts.Find(g => g.gameObject == go);
    }

    public void InitFromDetail(string key)
    {
        // Shows the saved preview from disk instead of the full picture; if none exists,
        // LoadTexture2DByIO gives null and the image is left blank. Unlike Init, it does not hide
        // finished areas or set active.
        StartCoroutine(InitZoomTexture(key));
        m_key = key;
        if (!InitJsonFile(key))
        {
            print(Key + ": Cannot Found Json File!");
            return;
        }
        foreach (var part in listParts)
        {
            SubTextureMsg subTextureMsg = m_textureMsg.SubTextures.Find(s => s.Name == part.gameObject.name);

            part.Init(subTextureMsg);
            part.SetActive(false);
        }
    }

    public IEnumerator InitZoomTexture(string key)
    {
        // 已有压缩版
        string zoomIconPath = TORVILOR.LBNative.Instance.GetWritableFolderPath("") + "ZoomIcon/" + key + ".png";
        Texture2D saveTex = Texture2DIO.LoadTexture2DByIO(zoomIconPath);
        m_zoomTexture = saveTex;
        yield return null;

        GetComponent<RawImage>().texture = saveTex;
    }

    /// <summary>
    /// 显示目标颜色区域
    /// </summary>
    /// <param name="index">目标颜色区域</param>
    public void ShowTargetColorAreas(int index)
    {
        // 直接显示对应序号为目标的区域
        // 其余区域则隐藏
        foreach (PartController part in listParts)
        {
            // Only areas whose ShowNum equals index open; PartController.SetActive keeps finished
            // areas shut anyway.
            part.SetActive(part.subTextureMsg.ShowNum == index);
        }
    }
    #endregion

    #region Part Change Template

    public void SaveState()
    {
        JsonTool.SaveJson(GetRuntimeJsonPath(m_key), m_textureMsg);
    }

    /// <summary>
    /// 重置状态
    /// </summary>
    public void ResetState()
    {
        // Data first, then the parts, then the save, so the file ends up holding the cleared
        // state.
        m_textureMsg.ResetState();
        foreach (PartController part in listParts)
        {
            part.ResetState();
        }
        SaveState();
    }
    #endregion

    void Update()
    {
        // A label's visibility depends on its size on screen, so labels are rechecked only when
        // lossyScale changes, for example on zoom.
        if (active && transform.lossyScale != preScale)
        {
            foreach (PartController part in listParts)
            {
                part.ShowNum();
            }

            preScale = transform.lossyScale;
        }
    }

    private bool InitJsonFile(string key)
    {
        #region Init Data
        string jsonSaveDataPath = GetRuntimeJsonPath(key);
        // Saved progress takes priority over the bundled data.
        if (TORVILOR.LBNative.Instance.IsPathExist(jsonSaveDataPath))
        {
            m_textureMsg = JsonTool.ReadJson<TextureMsg>(jsonSaveDataPath);
            return true;
        }
        else
        {
            string jsonDataText = null;
            if (ParseJsonData.artistDataDic.TryGetValue(key, out ArtistClass artistClass))
            {
                TextAsset[] textAssets = DownloadModule.DownloadAssetBundleManager.Instance.LoadAllAssets<TextAsset>(artistClass.svgPath);
                // The first text asset whose name has no '.' is taken as the JSON; names with an
                // extension are skipped.
                foreach (TextAsset asset in textAssets)
                {
                    // 读取出不等于PNG资源的TextAsset
                    if (!asset.name.Contains('.'))
                    {
                        jsonDataText = asset.text;
                        break;
                    }
                }
            }

            Debug.Log(jsonDataText);

            if (string.IsNullOrEmpty(jsonDataText))
            {
                return false;
            }

            JsonTool.StringToJson(jsonDataText, out m_textureMsg);
            // The copy is saved at once, so later loads take the runtime file.
            JsonTool.SaveJson(jsonSaveDataPath, m_textureMsg);

            return true;
        }
        #endregion
    }

    private void OnDestroy()
    {
        // Set only once InitTexture has found the key, so nothing is released otherwise.
        if(string.IsNullOrEmpty(m_originPath) == false){
            DynamicAssetManager.Instance.RemoveTexture(m_originPath, false, null, true);
        }
        // The preview InitZoomTexture loaded from disk belongs to this view alone.
        if (m_zoomTexture != null)
        {
            Destroy(m_zoomTexture);
        }
    }

    private string m_originPath;
    private Texture2D m_zoomTexture;
}

/// <summary>
/// Sorts colours into groups of 8 levels per channel, packed into one int.
/// </summary>
public static class ColorGroup
{
    const int STEP = 32;

    public static int GetColorGroup(Color color)
    {
        // Scales each channel to 0–256, moves 256 down to 255 and divides by 32, giving 0–7.
        // Example: (1, 0.5, 0) gives r 7, g 4, b 0, so the group is 7 + 4*256 = 1031.
        int r = Mathf.RoundToInt(color.r * 256);
        int g = Mathf.RoundToInt(color.g * 256);
        int b = Mathf.RoundToInt(color.b * 256);

        if (r == 256)
        {
            r -= 1;
        }
        if (g == 256)
        {
            g -= 1;
        }
        if (b == 256)
        {
            b -= 1;
        }

        r /= STEP;
        g /= STEP;
        b /= STEP;
        return r + g * 256 + b * 65536;
    }

    public static Color GetBaseColor(int groupId)
    {
        // Multiplying by 32 first turns each packed 0–7 level into its byte start. Example:
        // 1031*32 = 32992 gives r 224 and g 128, with 32992/256/256 = 0 for b. Each channel
        // becomes (level + 1/64) / 256.
        groupId *= STEP;
        int r = groupId % 256;
        groupId /= 256;
        int g = groupId % 256;
        groupId /= 256;
        int b = groupId % 256;
        return new Color((r + 0.015625f) / 256, (g + 0.015625f) / 256, (b + 0.015625f) / 256, 1);
    }
}
