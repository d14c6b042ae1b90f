/*
 * Drives one palette swatch. Init tints the swatch images, picks a readable colour for the number,
 * and gives the progress image its own material on the Unlit/WaveProgress shader. It then wires
 * the toggle so that selecting the swatch highlights that colour's areas on the manager's canvas,
 * takes the bar's particle and marks the id selected. SetCompress animates the material's
 * _Progress value, SetToggle switches the selection from code, and OnDestroy frees the material.
 */
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class ColorIcon : MonoBehaviour
    {
        [SerializeField]
        private Image normal;

        [SerializeField]
        private Image chose;

        [SerializeField]
        private Text num;

        [SerializeField]
        private Image compress;

        private int showId;

        public int ShowId { get { return showId; } }

        private DoodleSceneManager manager;
        private ColorBar colorBar;

        public ToggleBase btn;

        public void Init(DoodleSceneManager manager, ColorBar colorBar, int showNum, Color color, float progress)
        {
            this.manager = manager;
            this.colorBar = colorBar;
            num.text = showNum.ToString();
            // Weighted luminance of the colour, using the 0.299/0.587/0.114 weights. Pure red
            // gives 0.299, so the number is drawn white and the shader colour is raised by 0.1 per
            // channel. At exactly 0.5 the text is black yet the colour is still raised, because
            // the two tests use < and >.
            float brightness = color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
            num.color = brightness < 0.5f ? Color.white : Color.black;
            normal.color = color;
            chose.color = color;
            showId = showNum;
            // Each icon gets a new material so each swatch's _Progress can differ; OnDestroy
            // destroys it.
            Material mat = new Material(Shader.Find("Unlit/WaveProgress"));

            Color sColor;
            if (brightness > 0.5f)
                sColor = new Color(color.r - 0.1f, color.g - 0.1f, color.b - 0.1f);
            else
                sColor = new Color(color.r + 0.1f, color.g + 0.1f, color.b + 0.1f);
            mat.SetColor("_Color", sColor);
            mat.SetFloat("_Progress", progress);
            compress.material = mat;
            if (btn == null)
            {
                btn = GetComponent<ToggleBase>(); //仅为测试事先配置的按钮
            }
            btn.InitButton((go, isOn) =>
            {
                if (isOn)
                {
                    manager.SvgTexture.ShowTargetColorAreas(showId);
                    colorBar.BorrowOutParticle(btn.toggleSelf.graphic.transform);
                    this.colorBar.SetSelected(showId);
                }
            });
        }

        /// <summary>
        /// 设置压缩值
        /// </summary>
        public void SetCompress(float com, Action<ColorIcon> callBack = null)
        {
            // A colour bomb sets the target value at once and calls back immediately, with no
            // tween.
            if (manager.CurUsePropsType == ePropsType.ColorBomb)
            {
                compress.material.SetFloat("_Progress", com);
                callBack?.Invoke(this);
                return;
            }
            // Otherwise the tween runs from the current _Progress to com, taking 0.03 s during
            // auto draw and 0.3 s otherwise. The callback runs when the tween completes.
            float duration = manager.CurUsePropsType == ePropsType.AutoDraw ? 0.03f : 0.3f;
            Material mat = compress.material;
            DOTween.To(GetCompress, f =>
             {
                 mat.SetFloat("_Progress", f);
             }, com, duration).OnComplete(() =>
             {
                 callBack?.Invoke(this);
             });
        }

        private void OnDestroy()
        {
            Destroy(compress.material);
        }

        public float GetCompress()
        {
            return compress.material.GetFloat("_Progress");
        }

        /// <summary>
        /// 设置toggle show
        /// </summary>
        public void SetToggle(bool isOn, bool isPlay = true)
        {
            if (btn == null)
            {
                btn = GetComponent<ToggleBase>(); //仅为测试事先配置的按钮
            }
            if (isOn)
            {
                btn.ButtonInvoke(true, isPlay);
                colorBar.BorrowOutParticle(btn.toggleSelf.graphic.transform);
            }
            else
            {
                btn.toggleSelf.SetIsOnWithoutNotify(false);
                colorBar.ReturnParticle(btn.toggleSelf.graphic.transform);
            }
        }
    }
}
