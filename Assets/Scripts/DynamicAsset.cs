/*
 * Fetches a texture by path through DynamicAssetManager and puts it on whichever display component
 * sits on the same GameObject. The path comes from the assigned DynamicAssetData, or from
 * targetPath when no usable asset is set. LoadTexture is the hub: it decides whether a reload is
 * needed and calls LoadImage, which releases the previous path and fetches the new one. It then
 * checks the component accessors in a fixed order and applies the texture to the first component
 * found. The accessors cache their component and store it in target, which later checks read.
 * Awake, Start and Update call LoadTexture when autoLoad is set, and OnDestroy releases the
 * current path during play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using ContainerCoreMain;

using Debug = UnityEngine.Debug;

#pragma warning disable 0618, 0649
/// <summary>
/// Because of this attribute, Awake, Start and Update also run in the editor, so LoadTexture runs
/// outside play mode; LoadImage and OnDestroy only call RemoveTexture when Application.isPlaying is
/// true.
/// </summary>
[ExecuteInEditMode]
/// <summary>
/// This script can be placed on any object that needs to have a texture.
/// Handles MeshRenderer, SpriteRenderer, UI.Texture, and UI.Sprite.
/// </summary>
public class DynamicAsset : MonoBehaviour
{
    /// <summary>
    /// When set, and its path is not ".bytes", this asset's path is used before targetPath when
    /// LoadImage chooses what to fetch.
    /// </summary>
    [SerializeField] public DynamicAssetData assetData;
    /// <summary>
    /// Passed unchanged to every GetTexture and RemoveTexture call, so fetching and releasing use
    /// the same flag for a path.
    /// </summary>
    [SerializeField] public bool textureWriteEnable;
    [SerializeField] public bool autoLoad = true;
    /// <summary>
    /// When true, a component that already holds a sprite, texture or override texture keeps it,
    /// and only empty slots are filled.
    /// </summary>
    [SerializeField] public bool isForceNoUpdate;
    [SerializeField] public bool isAutoNativeSize; //如果目标是一个图片，等比例压缩
    /// <summary>
    /// Awake and Start respect this flag, but Update checks only autoLoad, so preview objects still
    /// load every frame when autoLoad is on.
    /// </summary>
    [SerializeField] public bool isForPreView; //如果为true，则只在Inspector预览它，awake或start时候不需要自动加载
    /// <summary>
    /// A negative value means no material is chosen: the plain mesh and skinned mesh branches then
    /// do nothing, and the Spine branch logs an error.
    /// </summary>
    [SerializeField] public int materialIndex = -1;
    /// <summary>
    /// Shader property name passed to every SetTexture call in the material branches.
    /// </summary>
    [SerializeField] public string nameId = "_MainTex";
    [SerializeField] private string _spriteName;
    /// <summary>
    /// Holds the display component found by the accessors. Most accessors set it only while it is
    /// null, but mSkeleton and mSkeletonUI overwrite it whenever their component exists.
    /// ChangeSpineSkeleton casts it.
    /// </summary>
    [NonSerialized] public UnityEngine.Object target = null;
    /// <summary>
    /// Path of the texture fetched last; it is compared with assetData.path and targetPath to
    /// decide on a reload, and released on change or destroy.
    /// </summary>
    [NonSerialized] public string currentPath = null;
    [NonSerialized] public string targetPath = null;    //目标路径，例如：目标asset中的路径可能为空，在加载时会赋予它一个targetpath
    /// <summary>
    /// Cached lookup used by rect and pivot; only rect refreshes it.
    /// </summary>
    [NonSerialized] private SpriteInfo spriteInfo = null;
    [NonSerialized] private int checkCount = 0;
    Texture2D mTexture;
    RawImage _RawImage;
    Image _Image;
    SkeletonGraphic _SkeletonUI;
    SpriteRenderer _SpriteRender;
    MeshRenderer _mMeshRenderer;
    SkinnedMeshRenderer _mSkinnedMeshRenderer;
    Material mOriginalMat;
    SetTextureScript _script;
    SkeletonRenderer _skeleton;

    /// <summary>
    /// UV rectangle used by the texture, in pixels.
    /// </summary>

    public Rect rect
    {
        get
        {
            // The lookup is lazy. If the cached entry's name differs from spriteName, it is looked
            // up again: cached "a" with spriteName "b" triggers a new lookup. A fallback entry
            // with an empty name never matches a non-empty spriteName, so it is looked up on every
            // access.
            if (spriteInfo == null && assetData && !string.IsNullOrEmpty(spriteName))
            {
                spriteInfo = assetData.GetSpriteInfo(spriteName);
            }
            if (spriteInfo != null && spriteInfo.name != spriteName)
            {
                spriteInfo = assetData.GetSpriteInfo(spriteName);
            }
            if (spriteInfo != null)
            {
                return spriteInfo.rect;
            }
            return Rect.zero;
        }
    }

    /// <summary>
    /// Atlas that contains the sprite.
    /// </summary>

    public DynamicAssetData dynamicAssetData
    {
        get
        {
            return assetData;
        }
        set
        {
            // This runs the spriteName setter against the previous asset. If there was none, the
            // setter does nothing and _spriteName keeps its old value.
            if (assetData != value) spriteName = "";
            assetData = value;

            if (assetData && !string.IsNullOrEmpty(assetData.path))
            {
                // Forces a reload even when currentPath already equals the new path.
                LoadTexture(true);
            }
        }
    }

    /// <summary>
    /// Texture's pivot.
    /// </summary>

    public Vector2 pivot
    {
        get
        {
            if (spriteInfo != null)
            {
                return spriteInfo.pivot;
            }
            // Centre pivot (0.5, 0.5) when no sprite info has been cached.
            return Vector2.one * .5f;
        }
    }

    public Vector2 offset
    {
        get
        {
            // Reads trimInfo from the asset, which must be assigned.
            return assetData.trimInfo.GetCenterOffset();
        }
    }

    /// <summary>
    /// Name of the sprite this texture uses for its dynamic textures.
    /// </summary>

    public string spriteName
    {
        get
        {
            if (_spriteName != null)
            {
                return _spriteName;
            }
            return "";
        }
        set
        {
            // Without an asset the setter changes nothing, not even _spriteName.
            if (assetData != null)
            {
                Sprite sprite = null;
                if (string.IsNullOrEmpty(value))
                {
                    _spriteName = "";
                }
                else
                {
                    _spriteName = value;
                    // Returns null until mTexture is loaded, which then clears the sprite on the
                    // component.
                    sprite = CreateSprite();
                }

                // The Image accessor is checked first, so an Image takes precedence over a
                // SpriteRenderer.
                if (mImage)
                {
                    mImage.sprite = sprite;
                }
                else if (mSpriteRender)
                {
                    mSpriteRender.sprite = sprite;
                }
            }
        }
    }

    /// <summary>
    /// The currently loaded texture.
    /// </summary>
    public Texture2D mainTexture
    {
        get
        {
            return mTexture;
        }
    }

    RawImage mRawImage
    {
        get
        {
            // Each of these accessors claims target only when nothing has claimed it yet, so the
            // first accessor to find its component in a given call order owns target.
            if (target == null)
            {
                if (_RawImage == null) _RawImage = GetComponent<RawImage>();
                if (_RawImage)
                {
                    target = _RawImage;
                };
            }
            return _RawImage;
        }
    }

    Image mImage
    {
        get
        {
            if (target == null)
            {
                if (_Image == null) _Image = GetComponent<Image>();
                if (_Image)
                {
                    target = _Image;
                };
            }

            return _Image;
        }
    }
    SkeletonRenderer mSkeleton
    {
        get
        {
            // Unlike most accessors, this one reassigns target whenever a SkeletonRenderer exists,
            // so even reading IsSpine updates target.
            if (_skeleton == null) _skeleton = GetComponent<SkeletonRenderer>();
            if (_skeleton)
            {
                target = _skeleton;

            }
            return _skeleton;
        }
    }
    /// <summary>
    /// Whether a SkeletonRenderer is attached.
    /// </summary>
    public bool IsSpine
    {
        get
        {
            return (mSkeleton != null);
        }
    }

    public bool IsSpineUI
    {
        get
        {
            return (mSkeletonUI != null);
        }
    }

    SkeletonGraphic mSkeletonUI
    {
        get
        {
            // Also reassigns target whenever a SkeletonGraphic exists, which IsSpineUI triggers as
            // well.
            if (_SkeletonUI == null) _SkeletonUI = GetComponent<SkeletonGraphic>();
            if (_SkeletonUI)
            {
                target = _SkeletonUI;

            }
            return _SkeletonUI;
        }
    }

    SpriteRenderer mSpriteRender
    {
        get
        {
            if (target == null)
            {
                if (_SpriteRender == null) _SpriteRender = GetComponent<SpriteRenderer>();
                if (_SpriteRender)
                {
                    target = _SpriteRender;
                };
            }
            return _SpriteRender;
        }
    }

    MeshRenderer mMeshRenderer
    {
        get
        {
            if (target == null)
            {
                if (_mMeshRenderer == null) _mMeshRenderer = GetComponent<MeshRenderer>();
                if (_mMeshRenderer)
                {
                    target = _mMeshRenderer;
                };
            }
            return _mMeshRenderer;
        }
    }

    SkinnedMeshRenderer mSkinnedMeshRenderer
    {
        get
        {
            if (target == null)
            {
                if (_mSkinnedMeshRenderer == null) _mSkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
                if (_mSkinnedMeshRenderer)
                {
                    target = _mSkinnedMeshRenderer;
                };
            }
            return _mSkinnedMeshRenderer;
        }
    }

    SetTextureScript mScript
    {
        get
        {
            if (target == null)
            {
                if (_script == null) _script = GetComponent<SetTextureScript>();
                if (_script)
                {
                    target = _script;
                };
            }

            return _script;
        }
    }


    /// <summary>
    /// Chooses the source path, assetData first and targetPath second. During play it releases the
    /// old path only when the path changes, then fetches the texture for currentPath on every call.
    /// The isForceReload argument is not read here.
    /// </summary>
    void LoadImage(bool isAssetReady, bool isPathReady, bool isForceReload)
    {
        if (isAssetReady)
        {
            if (string.IsNullOrEmpty(assetData.path))
            {
                Debug.LogError("Missing Path: " + assetData.name, assetData);
                return;
            }
            if (Application.isPlaying && currentPath != assetData.path)
            {
                DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable, gameObject.GetHierarchyPath(), true);
            }
            currentPath = assetData.path;
        }
        else if (isPathReady)
        {
            if (Application.isPlaying && currentPath != targetPath)
            {
                DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable, gameObject.GetHierarchyPath(), true);
            }
            currentPath = targetPath;
        }
        //图像的加载计数放到这里，外面添加带病导致每帧都在增加计数，所以还是放到这里，导致太多过期图像超大占用超大内存，10g，20g之类的，很快就crash了，以前计数放到外面每秒计数还是只是几K， 
        mTexture = DynamicAssetManager.Instance.GetTexture(currentPath, textureWriteEnable, gameObject.GetHierarchyPath(), true);

    }

    /// <summary>
    /// Works only when target already holds a SkeletonAnimation or SkeletonGraphic; otherwise
    /// neither the skeleton nor assetData changes. Initialize(true) rebuilds the skeleton from the
    /// new data.
    /// </summary>
    public void ChangeSpineSkeleton(SkeletonDataAsset dataAsset, DynamicAssetData assetData)
    {
        var spine = target as SkeletonAnimation;
        if (spine)
        {
            spine.skeletonDataAsset = dataAsset;
            spine.Initialize(true);
            this.assetData = assetData;
        }
        else
        {
            var spineUI = target as SkeletonGraphic;
            if (spineUI)
            {
                spineUI.skeletonDataAsset = dataAsset;
                spineUI.Initialize(true);
                this.assetData = assetData;
            }
        }
    }

    /// <summary>
    /// Loads the texture if needed and applies it to the attached renderer or graphic.
    /// </summary>
    public void LoadTexture(bool forceLoad = false)
    {


        // Either an explicit targetPath or a usable asset is enough to proceed.
        bool isPathReady = !string.IsNullOrEmpty(targetPath);
        // An asset whose path is exactly ".bytes" counts as not ready.
        bool isAssetReady = !(assetData == null || assetData.path == ".bytes");
        if (!isPathReady && !isAssetReady)
        {
            return; //说明当前无数据处于未准备好状态
        }

        //强制加载，或，如果没有设置纹理，或者初次加载或改变了dynamicasset.asset，或者没属性，或，宽度小于32，那么则加载图集资源
        if (mTexture == Texture2D.whiteTexture || (assetData && currentPath != assetData.path) || !mTexture || forceLoad || mTexture.width <= 32 || (currentPath != targetPath && !assetData))
        {


            // Reloads when the texture is missing or is the built-in white texture, when the asset
            // path changed, when forced, or when the width is 32 or less. A 32-pixel-wide texture
            // is therefore fetched again on every call.
            LoadImage(isAssetReady, isPathReady, forceLoad);


        }

        // Components are tried in this order, and the first one present receives the texture
        // before the method returns.
        if (mImage != null)
        {
            if (mImage.sprite == null || !isForceNoUpdate)
            {
                // CreateSprite reuses the SpriteInfo's cached sprite unless forceLoad is true or
                // the info is dirty.
                mImage.sprite = CreateSprite(forceLoad);
            }
            if (isAutoNativeSize && mImage.sprite)
            {
                mImage.SetNativeSize();
            }
            return;
        }
        if (mRawImage != null)
        {
            if (mRawImage.texture == null || !isForceNoUpdate)
            {
                mRawImage.texture = mTexture;
            }
            if (isAutoNativeSize && mTexture)
            {
                mRawImage.SetNativeSize();
            }

            return;
        }
        if (mSpriteRender != null)
        {
            if (mSpriteRender.sprite == null || !isForceNoUpdate)
            {
                mSpriteRender.sprite = CreateSprite(forceLoad);
            }
            return;
        }
        if (mSkeletonUI != null)
        {
            if (mSkeletonUI.OverrideTexture == null || !isForceNoUpdate)
            {
                mSkeletonUI.OverrideTexture = mainTexture;
            }
            if (isAutoNativeSize && mainTexture)
            {
                mSkeletonUI.SetNativeSize();
            }

            return;
        }
        if (mMeshRenderer != null)
        {
            // sharedMaterials are the shared material assets, so the plain mesh branch changes
            // them for every renderer that uses them.
            var ms = mMeshRenderer.sharedMaterials;
            //防止重复更新，取消更新
            if (ms != null && materialIndex >= 0 && materialIndex < ms.Length && ms[materialIndex] && ms[materialIndex].mainTexture && ms[materialIndex].mainTexture == mTexture && ms[materialIndex].mainTexture.width >= 128)
            {
                // Skips the update when the material already shows this texture and the texture is
                // at least 128 pixels wide; narrower textures are assigned again on every call.
                return;
            }
            // For Spine, the atlas material is copied with the new texture and registered in
            // CustomMaterialOverride instead of being edited directly.
            if (IsSpine)
            {
                if (materialIndex < 0)
                {
                    Debug.LogError("Please set the right material index.", gameObject); return;
                }
                if (!mSkeleton.SkeletonDataAsset)
                {
                    Debug.LogError("No SkeletonDataAsset set", gameObject); return;
                }
                // Exactly one atlas asset is accepted: more than one, or none, logs an error and
                // stops.
                if (mSkeleton.SkeletonDataAsset.atlasAssets.Length > 1)
                {
                    Debug.LogError("Not support more than 1 atlas, but you may have more than 1 page for 1 atlas", gameObject); return;
                }
                if (mSkeleton.SkeletonDataAsset.atlasAssets.Length < 1)
                {
                    Debug.LogError("Not atlas, error file need be fixed", gameObject); return;
                }

                SpineAtlasAsset atlasAsset = mSkeleton.SkeletonDataAsset.atlasAssets[0] as SpineAtlasAsset;
                if (atlasAsset == null)
                {
                    return;
                }

                // The original material is captured once per component and reused on later calls.
                if (mSkeleton.SkeletonDataAsset.atlasAssets != null && mOriginalMat == null)
                {
                    if (materialIndex < atlasAsset.MaterialCount)
                    {
                        mOriginalMat = atlasAsset.materials[materialIndex];
                    }
                    else
                    {
                        Debug.LogError("Please fixed atlas file config, using materials larger than atlas have", gameObject);
                    }
                }

                if (mOriginalMat == null)
                {
                    Debug.LogError(string.Format("material with index {0} could not be found.",
                        materialIndex), gameObject); return;
                };


                // Maps a copied material back to its atlas source by name, for example
                // "Skin(Clone)" becomes "Skin"; if no match is found, the current material stays.
                if (mOriginalMat.name.Contains("Clone"))
                {
                    string name = mOriginalMat.name.Replace("(Clone)", "");
                    var material = atlasAsset.materials.FirstOrDefault(t => t.name == name);
                    if (material != null)
                    {
                        mOriginalMat = material;
                    }
                }
                else
                {
                    var material = atlasAsset.materials[materialIndex];
                    if (material != null)
                    {
                        mOriginalMat = material;
                    }
                }


                // A new material instance is made on each pass through this branch, and the
                // override at the next lines replaces any earlier entry for the same original.
                var tMat = Material.Instantiate(mOriginalMat);
                tMat.SetTexture(nameId, mainTexture);

                if (mSkeleton.CustomMaterialOverride.ContainsKey(mOriginalMat)) mSkeleton.CustomMaterialOverride.Remove(mOriginalMat);
                mSkeleton.CustomMaterialOverride.Add(mOriginalMat, tMat);
                return;
            }

            // An index outside the material array leaves every material unchanged.
            var mat = materialIndex >= 0 && materialIndex < ms.Length ? mMeshRenderer.sharedMaterials[materialIndex] : null;
            if (mat) mat.SetTexture(nameId, mainTexture);
            return;
        }
        if (mSkinnedMeshRenderer != null)
        {
            var ms = mSkinnedMeshRenderer.sharedMaterials;

            //防止非常频繁的更新，导致mush没了，所以取消重绘
            if (ms != null && materialIndex >= 0 && materialIndex < ms.Length && ms[materialIndex] && ms[materialIndex].mainTexture && ms[materialIndex].mainTexture == mTexture && ms[materialIndex].mainTexture.width >= 128)
            {
                return;
            }
            // Writes into the shared material at the given index; a negative index does nothing.
            if (materialIndex >= 0)
            {
                mSkinnedMeshRenderer.sharedMaterials[materialIndex].SetTexture(nameId, mainTexture);
                return;
            }
            return;
        }
        if (mScript)
        {
            // The material is taken from the SetTextureScript for materialIndex and gets the
            // texture only while target is set.
            Material tMat = mScript.GetMaterial(materialIndex);
            if (target != null)
            {
                tMat.SetTexture(nameId, mainTexture);
            }

            return;
        }
    }

    /// <summary>
    /// Create a sprite to use for drawing this texture.
    /// </summary>

    Sprite CreateSprite(bool forceReload = false)
    {
        // Uses a local lookup rather than the cached spriteInfo field. GetSpriteInfo may return an
        // unnamed fallback entry, so a missing name can still produce a sprite.
        var spriteInfo = assetData ? assetData.GetSpriteInfo(_spriteName) : null;
        if (spriteInfo == null)
        {
            Debug.Log("ERROR: Not sprite info set for this with name:" + _spriteName, gameObject);
            return null;
        }
        return spriteInfo.CreateSprite(mTexture, forceReload);
    }

    /// <summary>
    /// Awake and Start both call LoadTexture; the reload check usually keeps the second call from
    /// fetching again.
    /// </summary>
    void Awake()
    {
        if (autoLoad && !isForPreView)
        {
            LoadTexture();
        }
    }

    void Start()
    {
        if (autoLoad && !isForPreView)
        {
            LoadTexture();
        }
    }


    /// <summary>
    /// Release the texture on destroy.
    /// </summary>
    protected virtual void OnDestroy()
    {
        // Releases only during play, with the same flag and hierarchy path used when fetching.
        if (Application.isPlaying)
        {
            DynamicAssetManager.Instance.RemoveTexture(currentPath, textureWriteEnable, gameObject.GetHierarchyPath(), true);
        }
    }

    void OnEnable()
    {
        if (mImage != null ||
            mRawImage != null ||
            mSpriteRender != null ||
            mMeshRenderer != null ||
            mSkinnedMeshRenderer != null)
        {
        }
    }

    void Update()
    {
        // Runs every frame, so the reload and skip checks in LoadTexture decide how often the
        // manager and materials are touched.
        if (autoLoad)
        {
            LoadTexture();
        }
    }
}
#pragma warning restore 0618, 0649
