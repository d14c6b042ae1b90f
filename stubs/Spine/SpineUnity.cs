/*
 * Stand-in for spine-unity (Spine.Unity): the skeleton components hold their data asset and an
 * AnimationState that their Update advances by Time.deltaTime; nothing is drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
    }

    public abstract class AtlasAssetBase : ScriptableObject
    {
        public abstract int MaterialCount { get; }
    }

    public class SpineAtlasAsset : AtlasAssetBase
    {
        public Material[] materials = new Material[0];
        public override int MaterialCount { get { return materials == null ? 0 : materials.Length; } }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeleton;
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Dictionary<Material, Material> CustomMaterialOverride { get; } = new Dictionary<Material, Material>();
        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }
        public bool valid { get { return skeleton != null; } }

        /// <summary>
        /// This stub builds an empty Skeleton whether or not skeletonDataAsset is set. spine-unity
        /// instead leaves the renderer invalid when the data asset is missing.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = new Skeleton();
        }

        public virtual void Awake() { Initialize(false); }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        AnimationState state;
        public AnimationState AnimationState { get { return state ?? (state = new AnimationState()); } }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState();
        }

        public virtual void Update() { AnimationState.Update(Time.deltaTime); }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeleton;
        AnimationState state;
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Texture OverrideTexture { get; set; }
        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }
        public AnimationState AnimationState { get { return state ?? (state = new AnimationState()); } }
        public bool IsValid { get { return skeleton != null; } }
        /// <summary>
        /// Gives OverrideTexture alone, so it is null when no override is set; spine-unity falls
        /// back to the atlas texture.
        /// </summary>
        public override Texture mainTexture { get { return OverrideTexture; } }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            skeleton = new Skeleton();
            state = new AnimationState();
        }

        protected virtual void Awake() { Initialize(false); }
        public virtual void Update() { AnimationState.Update(Time.deltaTime); }
    }
}
