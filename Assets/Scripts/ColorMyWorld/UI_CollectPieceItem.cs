/*
 * Shows one fragment of an artist's picture. SetParam splits a square cell into a near-square grid
 * and sizes the piece, frame and effects to one grid cell. SetItem then points the icon's UV rect
 * at the unlocked fragment, and an analytics event is sent.
 */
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
			// fragNum must be at least 1. For fragNum 6: row = floor(2.45) = 2 and col = 3; with
			// cellSize 576, a piece is 192 by 288 and effectScale = 288/576 + 0.15 = 0.65.
			int row = Mathf.FloorToInt(Mathf.Sqrt(this._artistClass.fragNum));
			int col = this._artistClass.fragNum / row;
			float itemWidth = cellSize / col;
			float itemHeight = cellSize / row;
			this.icon.texture = texture;
			float effectScale = ((itemWidth > itemHeight) ? itemWidth : itemHeight) / 576f + 0.15f;
			this.star.transform.localScale = Vector3.one * effectScale;
			this.light.transform.localScale = Vector3.one * effectScale;
			base.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
			this.content.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
			this.icon.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth, itemHeight);
			this.frame.GetComponent<RectTransform>().sizeDelta = new Vector2(itemWidth + 6f, itemHeight + 6f);
			this.SetItem(unlockNum, row, col, itemWidth, itemHeight);
			string themeKeys = string.Empty;
			bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(this._artistClass.key, out themeKeys);
			MagicTavernHelper.Track("bonusPage", new object[]
			{
				1,
				(LockManager.featureKey == (int)ImageListSceneManager.Features.reward) ? "2" : "",
				this._artistClass.key,
				hasTheme ? themeKeys : ""
			});
		}
		private void SetItem(int unlockNum, int itemRow, int itemCol, float itemWidth, float itemHeight)
		{
			int pieceNumber = 0;
			// Pieces are numbered from 1, row by row from the top, while UV y grows upward. Piece
			// 5 of a 2x3 grid is i=1, j=1, which gives uvRect (1/3, 0, 1/3, 1/2). An unlockNum
			// outside 1..row*col leaves the name and UV unchanged.
			for (int i = 0; i < itemRow; i++)
			{
				for (int j = 0; j < itemCol; j++)
				{
					pieceNumber++;
					if (unlockNum == pieceNumber)
					{
						base.name = pieceNumber.ToString();
						RawImage iconImage = this.icon.GetComponent<RawImage>();
						Vector2 itemUV = new Vector2(1f / itemCol, 1f / itemRow);
						Vector2 startUV = new Vector2(1f / itemCol * j, 1f - 1f / itemRow * (i + 1));
						iconImage.uvRect = new Rect(startUV.x, startUV.y, itemUV.x, itemUV.y);
					}
				}
			}
		}
	}
}
