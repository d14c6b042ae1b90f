/*
 * Describes an atlas as a ScriptableObject: a texture path, trim data, and a list of named
 * rectangles (SpriteInfo) inside that texture. Lookups go by name, and GetSpriteInfo falls back to
 * the first entry with an empty name. SpriteInfo.CreateSprite builds a Unity Sprite from a
 * rectangle clamped to the texture and caches it on the entry until the entry is dirty or a reload
 * is forced. GetSprite adds a per-asset cache keyed by name on top of that, and the editing
 * helpers add, update and remove entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DynamicAssetData : ScriptableObject
{
    [SerializeField]
    public string path;

    [SerializeField]
    public TrimInfo trimInfo;

    [SerializeField]
    public List<SpriteInfo> sprites;

    /// <summary>
    /// Not serialized, so it starts empty after loading and is filled lazily; an entry whose sprite
    /// has lost its texture is rebuilt.
    /// </summary>
    [NonSerialized]
    private Dictionary<string, Sprite> mSpriteDict;

    /// <summary>
    /// Number of sprites in the atlas.
    /// </summary>

    public int Count { get { if (sprites != null) { return sprites.Count; } return 0; } }
    /// <summary>
    /// Both original dimensions must be nonzero for the trim data to count.
    /// </summary>
    public bool IsTrimValid { get { return trimInfo != null && trimInfo.originWidth != 0 && trimInfo.originHeight != 0; } }

    /// <summary>
    /// Helper function that checks to see if the atlas contains a sprite.
    /// </summary>
    public bool Contains(string name)
    {
        // Creates the list if it is null and scans every entry, returning true if any name
        // matches.
        var isContains = false;
        if (sprites == null) sprites = new List<SpriteInfo>();
        foreach (var spriteInfo in sprites)
        {
            if (spriteInfo.name == name)
            {
                isContains = true;
            };
        }
        return isContains;
    }

    /// <summary>
    /// Helper function that returns the specified sprite by name.
    /// </summary>
    public SpriteInfo GetSpriteInfo(string name)
    {
        // An exact name match comes first; otherwise the first entry with an empty name is
        // returned. For example, with "icon" absent and an entry named "" present, the "" entry is
        // returned. The result is null when neither exists.
        SpriteInfo found = null;
        if (sprites == null) sprites = new List<SpriteInfo>();
        for (int i = 0; i < sprites.Count; ++i)
        {
            SpriteInfo s = sprites[i];
            if (s.name == name)
            {
                found = s;
                break;
            }
        }

        //多图模式采用的动态创建的图集得到的默认Rect的值都是Nullstring
        for (int i = 0; found == null && i < sprites.Count; ++i)
        {
            SpriteInfo s = sprites[i];
            if (string.IsNullOrEmpty(s.name))
            {
                found = s;
                break;
            }
        }

        return found;
    }

    public List<SpriteInfo> GetListOfSprites(string match)
    {
        // With an empty query, the live list itself is returned, not a copy.
        if (string.IsNullOrEmpty(match)) return sprites;

        List<SpriteInfo> list = new List<SpriteInfo>();

        // Split the search string into individual words
        string[] keywords = match.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < keywords.Length; ++i)
            keywords[i] = keywords[i].ToLower();

        // Matching ignores case and requires every keyword to appear somewhere in the name: "red
        // btn" matches "Btn_Red_Big" but not "Btn_Blue". Null entries and entries with empty names
        // are skipped.
        for (int i = 0, imax = sprites.Count; i < imax; ++i)
        {
            SpriteInfo sp = sprites[i];
            if (sp == null || string.IsNullOrEmpty(sp.name)) continue;

            string spriteName = sp.name.ToLower();
            int matches = 0;

            // Determine how many keywords match this sprite
            for (int b = 0; b < keywords.Length; ++b)
            {
                if (spriteName.Contains(keywords[b])) ++matches;
            }

            // All keywords must be found within this sprite
            if (matches == keywords.Length) list.Add(sp);
        }
        return list;
    }


    /// <summary>
    /// Get the sprite with the specified name.
    /// </summary>

    public Sprite GetSprite(string spriteName, Texture2D texture)
    {
        if (mSpriteDict == null) mSpriteDict = new Dictionary<string, Sprite>();
        // A cached sprite is returned only while its texture still exists; on a cache hit the
        // texture argument is ignored.
        if (mSpriteDict.ContainsKey(spriteName) && mSpriteDict[spriteName].texture) return mSpriteDict[spriteName];

        SpriteInfo si = sprites.FirstOrDefault(t => t.name == spriteName);
        if (si != null)
        {
            return GetSprite(si, texture);
        }
        return null;
    }

    /// <summary>
    /// Get the sprite for the specified sprite info.
    /// </summary>

    public Sprite GetSprite(SpriteInfo spriteInfo, Texture2D texture)
    {
        if (mSpriteDict == null) mSpriteDict = new Dictionary<string, Sprite>();
        if (spriteInfo != null && mSpriteDict.ContainsKey(spriteInfo.name) && mSpriteDict[spriteInfo.name].texture) return mSpriteDict[spriteInfo.name];

        if (spriteInfo != null)
        {
            // Passes no forceReload, so the info's own cached sprite is reused if it has a
            // texture. A null name makes the dictionary calls throw ArgumentNullException.
            spriteInfo.sprite = spriteInfo.CreateSprite(texture);
            mSpriteDict[spriteInfo.name] = spriteInfo.sprite;
            return spriteInfo.sprite;
        }
        return null;
    }

    /// <summary>
    /// Return the sprite at the specified index.
    /// </summary>

    public SpriteInfo RectAt(int index)
    {
        // Returns null for any index outside the list.
        return (index < sprites.Count && index >= 0) ? sprites[index] : null;
    }

    /// <summary>
    /// Remove the specified sprite from the sprite atlas.
    /// </summary>

    public void Remove(SpriteInfo selected)
    {
        // List.Remove deletes only the first occurrence of the entry.
        if (sprites.Contains(selected))
        {
            sprites.Remove(selected);
        }
    }

    public void Remove(List<SpriteInfo> selected)
    {
        foreach (var item in selected)
        {
            if (sprites.Contains(item))
            {
                sprites.Remove(item);
            }
        }
    }

    /// <summary>
    /// Helper function that adds a new sprite to the atlas.
    /// </summary>
    public void Add(string name, Rect rect = new Rect(), string guid = null)
    {
        // Updates an entry with the same name, or adds one if none exists. An update overwrites
        // rect and textureGUID even with the defaults, so Add("a") resets "a" to an empty rect and
        // a null GUID.
        if (sprites == null) sprites = new List<SpriteInfo>();
        var info = sprites.FirstOrDefault(t => t.name == name);
        if (info == null)
        {
            info = new SpriteInfo()
            {
                name = name,
                rect = rect,
                textureGUID = guid
            };
            sprites.Add(info);
        }
        else
        {
            info.rect = rect;
            info.textureGUID = guid;
        }
    }

}

[Serializable]
public class TrimInfo
{
    /// <summary>
    /// 原始图像宽度
    /// </summary>
    public int originWidth;
    /// <summary>
    /// 原始图像高度
    /// </summary>
    public int originHeight;
    /// <summary>
    /// 有效区域
    /// </summary>
    public Rect trimRect;

    /// <summary>
    /// 获得裁剪后的偏移量
    /// </summary>
    public Vector2 GetCenterOffset()
    {
        // The offset of the trimmed area's centre from the original image centre: with an original
        // of 100x80 and trimRect (10, 20, 40, 20), the centre (30, 30) minus (50, 40) gives (-20,
        // -10).
        return this.trimRect.center - new Vector2(this.originWidth, this.originHeight) / 2;
    }
}

[Serializable]
public class SpriteInfo
{
    [SerializeField]
    public string name;

    [SerializeField]
    public Rect rect;

    [SerializeField]
    public Vector2 pivot = new Vector2(.5f, .5f);

    [SerializeField]
    public Vector4 border;


    [SerializeField]
    public string textureGUID;


    [NonSerialized]
    public string originalName;

    [NonSerialized]
    public SpriteAlignment alignment;


    [NonSerialized]
    public Sprite sprite;

    [NonSerialized]
    public Texture2D texture;

    [NonSerialized]
    public bool isDirty;

    /// <summary>
    /// Create a sprite using the specified sprite information.
    /// </summary>

    public Sprite CreateSprite(Texture2D texture, bool forceReload = false)
    {
        // A missing texture yields null, and the cached sprite is left as it is.
        if (!texture) return null;

        // Reuses the existing sprite while it still has a texture, unless the entry is dirty or a
        // reload is forced.
        if (sprite != null && sprite.texture && !(isDirty || forceReload)) return sprite;

        var texRect = rect;

        isDirty = false;
        // A zero width or height means the whole texture.
        if (texRect.width == 0f || texRect.height == 0f)
        {
            texRect.width = texture.width;
            texRect.height = texture.height;
        }

        // Clamps the rectangle to the texture: x = 200 and width 100 on a 256-pixel-wide texture
        // gives xMax 256, so the width becomes 56.
        texRect.xMin = Mathf.Max(0f, texRect.xMin);
        texRect.xMax = Mathf.Min(texture.width, texRect.xMax);
        texRect.yMin = Mathf.Max(0f, texRect.yMin);
        texRect.yMax = Mathf.Min(texture.height, texRect.yMax);

        // Uses 100 pixels per unit, extrude 1, a full-rect mesh and the stored border.
        sprite = Sprite.Create(texture, texRect, pivot, 100, 1, SpriteMeshType.FullRect, border);
        // Falls back to the texture's name when the entry has no name.
        sprite.name = name ?? texture.name;
        return sprite;
    }
}
