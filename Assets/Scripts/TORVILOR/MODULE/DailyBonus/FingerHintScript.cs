/*
 * Blinks a Spine finger hint for as long as the object lives: shown for 1.666 s, then hidden for 3
 * s, repeating. SetFingerClickTarget moves it and turns it on, optionally with a checker that can
 * suppress each showing and a callback told whether it showed. HideFinger keeps it off until it is
 * targeted again.
 */
using UnityEngine;

using System;
using System.Collections;
using Spine.Unity;


namespace TORVILOR.MODULE.DailyBonus
{
	public class FingerHintScript : MonoBehaviour
	{
		public SkeletonGraphic graphic;

		bool isShowFinger;

		Action<bool> onFingerHint;
		Func<bool> checkShouldShow;
		static WaitForSeconds SHOWTIME = new WaitForSeconds(1.666f);
		static WaitForSeconds HIDETIME = new WaitForSeconds(3f);

		IEnumerator Start()
		{
			yield return ShowFingerHint();
		}

		public void HideFinger()
		{
			isShowFinger = false;
			// Hides at once; later cycles stay hidden because each cycle rereads isShowFinger.
			graphic.enabled = isShowFinger;
		}

		public void SetFingerClickTarget(Transform target, Vector3 offset,Action<bool>onHint=null, Func<bool> checker = null)
		{
			isShowFinger = true;
			transform.position = target.position + offset;
			onFingerHint = onHint;
			checkShouldShow = checker;
		}


		IEnumerator ShowFingerHint(Transform target = null)
		{
			if (target != null)
			{
				SetFingerClickTarget(target, Vector3.zero);
			}
			while (true)
			{
				var isShow = isShowFinger && (checkShouldShow == null || checkShouldShow());
				graphic.enabled = isShow;

				if (onFingerHint != null)
				{
					onFingerHint(isShow);
				}

				yield return SHOWTIME;
				// Always hidden during the pause, whatever the check decided.
				graphic.enabled = false;
				yield return HIDETIME;
			}
		}

	}
}
