/*
 * Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text) and
 * GraphicRaycaster: they hold what the game sets and reads; nothing is drawn. Graphic and MaskableGraphic are not abstract
 * here, so a placeholder can fill a field of those types.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get; set; } = true;
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        CanvasRenderer _canvasRenderer;
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (!_canvasRenderer) _canvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return _canvasRenderer;
            }
        }

        /// <summary>Sizes the rect to the graphic's content, where it has one.</summary>
        public virtual void SetNativeSize() { }

        protected void SizeTo(float width, float height)
        {
            if (rectTransform != null) rectTransform.sizeDelta = new Vector2(width, height);
        }
    }

    public class MaskableGraphic : Graphic
    {
        [Serializable] public class CullStateChangedEvent : UnityEvent<bool> { }
        public CullStateChangedEvent onCullStateChanged { get; set; } = new CullStateChangedEvent();
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        float _fillAmount = 1f;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
        public override Texture mainTexture { get { return m_Sprite ? m_Sprite.texture : null; } }

        public override void SetNativeSize()
        {
            if (m_Sprite) SizeTo(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture) SizeTo(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    /// <summary>Takes a canvas's clicks; clicks are fed straight to objects here, so it holds nothing.</summary>
    public class GraphicRaycaster : EventSystems.UIBehaviour { }
}
