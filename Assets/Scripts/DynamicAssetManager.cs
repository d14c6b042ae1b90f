/*
 * Caches runtime-loaded Texture2D objects per path and writable flag, tracks which callers hold
 * each one by reference key, and destroys textures that no key holds any longer. GetTexture loads
 * through one of two static delegates, one of which must be set first, and stores the entry in
 * mCached; RemoveTexture only drops a key. A coroutine started from Init sweeps the cache about
 * every two seconds, disposing unreferenced textures one per frame, then optionally unloading
 * unused assets and forcing a garbage collection. Entries stay in the dictionary after their
 * texture is destroyed, and a later GetTexture refills them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

public class DynamicAssetManager : MonoSingleton<DynamicAssetManager>
{
    public bool logDetails = false;

    /// <summary>
    /// Cache entry holding one texture and the reference keys that hold it; the entry is kept for
    /// reuse after its texture is destroyed.
    /// </summary>
    public class TextureInfo
    {
        public Texture2D texture;
        public bool writeable;
        public string path;
        /// <summary>
        /// Used as a set: AddReference skips duplicates, so a key counts once however often it
        /// requests the texture.
        /// </summary>
        public List<string> referenceTag = new List<string>();
        public int count
        {
            get
            {
                return referenceTag.Count;
            }
        }
        /// <summary>
        /// Destroys the texture when no key remains or force is true, and nulls the field so that
        /// GetTexture reloads it later.
        /// </summary>
        public void Dispose(bool force = false)
        {
            if(count == 0 | force)
            {
                UnityEngine.Object.Destroy(texture);
                texture = null;
            }
        }

        /// <summary>
        /// Waits one frame before the unforced dispose, so a key added during that frame keeps the
        /// texture alive.
        /// </summary>
        public IEnumerator Dispose()
        {
            yield return null;
            Dispose(false);
        }

        public void RemoveReference(string referenceKey)
        {
            if (referenceTag.Contains(referenceKey))
            {
                referenceTag.Remove(referenceKey);
            }
        }

        public void AddReference(string referenceKey)
        {
            if (!referenceTag.Contains(referenceKey))
            {
                referenceTag.Add(referenceKey);
            }
        }
    }

    /// <summary>
    /// Preferred loader, given the path, the inverse of the writable flag and hasAlpha; the bytes
    /// delegate is used only when this is null.
    /// </summary>
    public static Func<string, bool, bool, Texture2D> LoadTextureDelegate;
    public static Func<string, byte[]> LoadTextureBytesDelegate;

    /// <summary>
    /// The key is path plus "_" plus the writable flag, e.g. "ui/icon.png_False", so writable and
    /// read-only copies of one file are separate entries.
    /// </summary>
    private Dictionary<string, TextureInfo> mCached = new Dictionary<string, TextureInfo>();

    public bool isAutoCallUnityReleaseEnabled = true;
    public bool isAutoCallSystemGC = true;
    DynamicAssetManager mInstance;

    private IEnumerator CheckReference()
    {
        while (enabled && gameObject.activeSelf)
        {   //防止活动关闭后协程还在执行不了资源卸载的退出游戏的情况
            if (logDetails)
            {
                Debug.Log(Instance.LogStatusInfo());
            }

            yield return oneSecond;

            // Iterates a copy of the keys because the loop yields across frames while GetTexture
            // may add entries. Each Dispose costs a frame, so 10 live textures take 10 frames.
            List<string> keys = mCached.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                if (mCached[key].texture != null)
                {
                    yield return mCached[key].Dispose();
                }
            }

            yield return oneSecond;
            if (isAutoCallUnityReleaseEnabled)
            {
                yield return Resources.UnloadUnusedAssets();
            }

            if (isAutoCallSystemGC)
            {
                yield return null;
                GC.Collect();
            }
        }
    }

    /// <summary>
    /// Runs only the tail of the sweep, leaving the cache untouched.
    /// </summary>
    public IEnumerator DisposeDynamicAsset()
    {
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Disposes only entries whose sole reference is GetTexture's default referenceKey; entries
    /// held by any other key are left alone.
    /// </summary>
    public IEnumerator UnloadAllUnreferencedTextures()
    {
        List<string> keys = mCached.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            var key = keys[i];
            var value = mCached[key];
            if (value.texture != null)
            {
                if (value.referenceTag.Count == 1 && value.referenceTag[0] == "")
                {
                    value.referenceTag.Clear();
                    yield return value.Dispose();
                }
            }
        }
    }


    /// <summary>
    /// Builds a rich-text report with a header of count, summed texture size and total allocated
    /// memory, then one line per live texture.
    /// </summary>
    public string LogStatusInfo()
    {
        StringBuilder builder = new StringBuilder();

        string strAll = "Total Textures: {0}  <color=red>Memories: {1:F1}MB/{2:F1}MB</color>\n";
        string strFormat = "References: {0} <-- <color=green>{4:F1}MB {1}</color> writable: {2}   GO: <color=green>{3}</color>\n";

        int count = 0;
        float sizeInMB = 0;
        string infoString = string.Empty;

        foreach(TextureInfo textureInfo in mCached.Values)
        {
            if(textureInfo.texture)
            {
                // Converts bytes to MB, e.g. 4194304 / 1048576 = 4.0.
                float textureInMB = Profiler.GetRuntimeMemorySizeLong(textureInfo.texture) * 1.0f / 1048576;
                sizeInMB += textureInMB;
                count++;
                infoString += string.Format(strFormat, textureInfo.count, textureInfo.path.PadRight(60), textureInfo.writeable.ToString().PadRight(10), string.Join("  ", textureInfo.referenceTag.ToArray()), textureInMB);
            }
        }

        float totalSizeInMB = Profiler.GetTotalAllocatedMemoryLong() * 1.0f / 1048576;
        builder.AppendFormat(strAll, count, sizeInMB, totalSizeInMB);
        builder.Append(infoString);
        
        return builder.ToString().Replace('\\', '/');
    }

    static WaitForSeconds oneSecond = new WaitForSeconds(1);

    protected override void Init()
    {
        base.Init();
        StartCoroutine(CheckReference());
    }

    float t = 0;
    public Texture2D GetTexture(string path, bool textureWritable = false, string referenceKey = "", bool hasAlpha = true)
    {
        try
        {
            // The exception is caught below and becomes a logged null return.
            if (DynamicAssetManager.LoadTextureDelegate == null && DynamicAssetManager.LoadTextureBytesDelegate == null)
            {
                throw new Exception("LoadTextureDelegate not set yet!");
            }

            TextureInfo textureInfo = null;
            string key = path + "_" + textureWritable.ToString();

            if (mCached.ContainsKey(key))
            {
                textureInfo = mCached[key];
                if (textureInfo.texture != null)
                {
                    textureInfo.AddReference(referenceKey);
                }
            }

            if (textureInfo == null)
            {
                textureInfo = new TextureInfo()
                {
                    writeable = textureWritable,
                    path = path
                };
            }
        else if (textureInfo.texture != null && textureInfo.texture.width > 2)      //预览模式下重新加载换装不会重新加载资源
        {
            // A cached texture wider than 2 pixels is returned as is; a 2-pixel-wide one, like the
            // placeholder the bytes path creates, falls through and is reloaded into the same
            // object.
            return textureInfo.texture;
        }

            textureInfo.AddReference(referenceKey);

            if (DynamicAssetManager.LoadTextureDelegate != null)
            {
                if (!textureInfo.texture)
                {
                    textureInfo.texture = DynamicAssetManager.LoadTextureDelegate(path, !textureInfo.writeable, hasAlpha);
                    if (!textureInfo.texture)
                    {
                        //load faild 
                        Debug.LogError("load failed: " + path);
                        return null;
                    }
                }

                textureInfo.texture.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                textureInfo.texture.name = path.Split('/').Last();
                textureInfo.texture.wrapMode = TextureWrapMode.Clamp;
                // Stored only after a successful load, so a failed load of a new path leaves no
                // entry.
                mCached[key] = textureInfo;

                return textureInfo.texture;
            }
            else if (DynamicAssetManager.LoadTextureBytesDelegate != null)
            {
                var bytes = DynamicAssetManager.LoadTextureBytesDelegate(path);

                if (!textureInfo.texture)
                {
                    // 2x2 placeholder; LoadImage below resizes it to the decoded image.
                    textureInfo.texture = new Texture2D(2, 2, hasAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false);
                }

                textureInfo.texture.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                textureInfo.texture.name = path.Split('/').Last();
                textureInfo.texture.wrapMode = TextureWrapMode.Clamp;
                // Passing true for non-writable textures drops the CPU-side pixel copy after
                // upload.
                if (!textureInfo.texture.LoadImage(bytes, !textureInfo.writeable))
                {
                    //load faild 
                    Debug.LogError("load failed: " + path);
                    return null;
                }
                mCached[key] = textureInfo;

                return textureInfo.texture;
            }
            else
            {
                Debug.LogError("Texture load delegate not set!");
            }
        }
        catch(Exception e)
        {
            Debug.LogError("Load Faild:" + path + "\n" + e.Message + "\n" + e.StackTrace);
        }

        return null;
    }

    /// <summary>
    /// Only drops the key; the next sweep destroys the texture once no key remains. Path, writable
    /// flag and key must match the GetTexture call.
    /// </summary>
    public void RemoveTexture(string path, bool textureWritable = false, string referenceKey = "", bool logInfo = true)
    {
        if (string.IsNullOrEmpty(path)) {
            return;
        }

        string key = path + "_" + textureWritable.ToString();
        if (mCached.ContainsKey(key))
        {
            mCached[key].RemoveReference(referenceKey);
        }
        else
        {
            if (logInfo)
            {
                Debug.LogWarning("not find: " + key);
            }
        }
    }

    static Sprite m_TransparentSprite = null;

    /// <summary>
    /// Lazily built 2x2 white texture with zero alpha, shared by all callers and kept outside
    /// mCached, so the sweep never destroys it.
    /// </summary>
    public static Sprite transparentSprite
    {
        get
        {
            if (m_TransparentSprite == null)
            {
                Texture2D Transparent = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                Transparent.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;

                Color32 color = new Color32(255, 255, 255, 0);
                Transparent.SetPixels32(new Color32[] { color, color, color, color });
                Transparent.Apply();

                // Pivot is the bottom-left corner; at 100 pixels per unit the sprite spans 0.02
                // world units.
                m_TransparentSprite = Sprite.Create(Transparent, new Rect(0, 0, Transparent.width, Transparent.height), Vector2.zero * 0.5f, 100, 0, SpriteMeshType.FullRect);
                m_TransparentSprite.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
                m_TransparentSprite.name = "transparentSprite";
            }

            return m_TransparentSprite;
        }
    }
}
