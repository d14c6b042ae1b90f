using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
	public class UI_CollectPieceItem : MonoBehaviour
	{
		public RawImage icon;
		public Transform frame;
		public GameObject iconMask;
		public GameObject lockGameObject;
		public Transform content;
		public Transform star;
		public Transform light;
		private ArtistClass _artistClass;
		public void SetParam(int unlockNum, ArtistClass artistClass, Texture texture, float cellSize)
		{
			this._artistClass = artistClass;
			int num = Mathf.FloorToInt(Mathf.Sqrt((float)this._artistClass.fragNum));
			int num2 = this._artistClass.fragNum / num;
			float num3 = cellSize / (float)num2;
			float num4 = cellSize / (float)num;
			this.icon.texture = texture;
			float num5 = ((num3 > num4) ? num3 : num4) / 576f + 0.15f;
			this.star.transform.localScale = Vector3.one * num5;
			this.light.transform.localScale = Vector3.one * num5;
			base.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(num3, num4);
			this.content.GetComponent<RectTransform>().sizeDelta = new Vector2(num3, num4);
			this.icon.GetComponent<RectTransform>().sizeDelta = new Vector2(num3, num4);
			this.frame.GetComponent<RectTransform>().sizeDelta = new Vector2(num3 + 6f, num4 + 6f);
			this.SetItem(unlockNum, num, num2, num3, num4);
			string text = string.Empty;
			bool flag = ParseJsonData.artistCorrespondThemeDic.TryGetValue(this._artistClass.key, out text);
			MagicTavernHelper.Track("bonusPage", new object[]
			{
				1,
				(LockManager.featureKey == 3) ? "2" : "",
				this._artistClass.key,
				flag ? text : ""
			});
		}
		private void SetItem(int unlockNum, int itemRow, int itemCol, float itemWidth, float itemHeight)
		{
			int num = 0;
			for (int i = 0; i < itemRow; i++)
			{
				for (int j = 0; j < itemCol; j++)
				{
					num++;
					if (unlockNum == num)
					{
						base.name = num.ToString();
						RawImage component = this.icon.GetComponent<RawImage>();
						Vector2 vector = new Vector2(1f / (float)itemCol, 1f / (float)itemRow);
						Vector2 vector2 = new Vector2(1f / (float)itemCol * (float)j, 1f - 1f / (float)itemRow * (float)(i + 1));
						component.uvRect = new Rect(vector2.x, vector2.y, vector.x, vector.y);
					}
				}
			}
		}
	}
}
