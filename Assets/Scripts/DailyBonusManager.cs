/*
 * Opens the daily bonus panel only when a gift is claimable: it loads a landscape or portrait
 * prefab from Resources, hands the caller's icons, coin amounts, layer, camera and callbacks to
 * its main script, and returns that script.
 */
using TORVILOR.MODULE.DailyBonus;
using UnityEngine;

public class DailyBonusManager
{
	public static DailyBonusMainScript Show(
		Texture2D[] itemIcons,
		Texture2D[] boxGiftIcons,
		int[] coins,
		string layerName,
		System.Action<RectTransform> charCallback,
		System.Action<int, int> onSaveGiftClaimed,
		bool isLandscape = true,
		System.Action onDailyPanelClose = null,
		Camera panelCamera = null)
	{
		// Nothing is instantiated when this check fails, so callers must handle a null result.
		if (!TORVILOR.MODULE.DailyBonus.DailyBonusHelper.IsShouldClaimed(coins))
		{
			UnityEngine.Debug.Log("daily gift NOT ready for claim !");
			return null;
		}

		if (panelCamera == null)
			panelCamera = Camera.main;
		var go = Object.Instantiate(
			Resources.Load<GameObject>(isLandscape ? "DailyBonusPanel" : "DailyBonusPanel_Portrait"));
		var dailyBonusMainScript = go.GetComponent<DailyBonusMainScript>();
		dailyBonusMainScript.isLandscape = isLandscape;
		dailyBonusMainScript.SetCamera(panelCamera);
		dailyBonusMainScript.itemIcons = itemIcons;
		dailyBonusMainScript.boxGiftIcons = boxGiftIcons;
		dailyBonusMainScript.OnDailyPanelClose = onDailyPanelClose;
		dailyBonusMainScript.OnSaveGiftClaimed = onSaveGiftClaimed;
		dailyBonusMainScript.LayerName = layerName;
		dailyBonusMainScript.coinNums = coins;
		// Runs after every field is set, letting the caller attach content under charRoot.
		charCallback?.Invoke(dailyBonusMainScript.charRoot);

		return dailyBonusMainScript;
	}
}
