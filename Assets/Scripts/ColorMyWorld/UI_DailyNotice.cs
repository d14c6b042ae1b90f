/*
 * Notice popup that shows the localized daily tip and closes through its close button.
 */
using Spine.Unity;
using UnityEngine;

using UnityEngine.UI;

namespace ColorMyWorld
{
	public class UI_DailyNotice : UIBase<UI_DailyNotice>
	{
		public RawImage icon;
		public ChangeTextByLanguage textPanel;
		public ButtonBase closeBtn;
		private void Start()
		{
			this.textPanel.SetText("daily:tips");
			this.closeBtn.InitButton(null, delegate(GameObject o)
			{
				this.Close();
			}, ButtonBase.EffectTypes.SCALE);
		}
	}
}
