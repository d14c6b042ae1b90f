/*
 * Drives a language-specific loading screen. Start picks the Chinese or English slider, spinner
 * and label, and shows only that panel. It then caches the spinner's start position and the bar
 * width, and starts a looping label animation. Callers move the bar with ProgressTo or
 * ProgressToCoroutine, whose tween slides the spinner along with the bar value. Start must run
 * first, since both rely on the fields it sets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TORVILOR;
using Spine.Unity;

public class LaunchSceneScript : MonoBehaviour {
	public RectTransform Panel_EN;
	public RectTransform Panel_CN;
	public Slider ProgressBar_CN;
	public Slider ProgressBar_EN;	
	public SkeletonGraphic Loading_CN;
	public SkeletonGraphic Loading_EN;
	public Text LoadingText_CN;
	public Text LoadingText_EN;
	public Text HealthText;
	public Text CopyRightText;
	
	Slider ProgressBar;
	SkeletonGraphic Loading;
	Text LoadingText;
	Vector2 sourcePos;
	float progressBarWidth;
	string loadingStr;
	int loadingStrLength;
	int updateCount;
	
	IEnumerator Start(){
		HealthText.gameObject.SetActive(SettingReader.ScriptableObject.showHealthNotice);		
		var isChinese = I18N.isChinese;
		if(isChinese){
			ProgressBar = ProgressBar_CN;
			Loading = Loading_CN;
			LoadingText = LoadingText_CN;
		} else {
			ProgressBar = ProgressBar_EN;
			Loading = Loading_EN;
			LoadingText = LoadingText_EN;
		}
		Panel_CN.gameObject.SetActive(isChinese);
		Panel_EN.gameObject.SetActive(!isChinese);

		loadingStr = I18N.Get("LOADING");
		LoadingText.font = I18N.Font(true);
		loadingStrLength = loadingStr.Length;
		if (SettingReader.ScriptableObject.showTorvilorGameCode && isChinese) {
            CopyRightText.text = SettingReader.ScriptableObject.GetCopyRightString();
		}else{
		    CopyRightText.text = null;
        }
        sourcePos = Loading.rectTransform.anchoredPosition;
		progressBarWidth = ProgressBar.GetComponent<RectTransform> ().rect.width;
		StartCoroutine(UpdateText());

		yield return null;
	}
	
	IEnumerator UpdateText(){
		while(isActiveAndEnabled){
			// Drops 3, 2, 1, then 0 trailing characters in a cycle, so with a 10-character string
			// the shown length goes 7, 8, 9, 10, 7. The string needs at least three characters.
			LoadingText.text = loadingStr.Substring(0,loadingStrLength - (3-(updateCount % 4)));
			updateCount ++;
			yield return G.HalfSeconds;
		}
	}
	
	public void ProgressTo(float progress){
		ProgressBar.DOValue (progress, 0.3f).OnUpdate (delegate {
			// The spinner's x follows the bar: with value 0.5 and width 400 it sits 200 units
			// right of its cached start.
			float x = sourcePos.x + ProgressBar.value * progressBarWidth;
			float y = sourcePos.y;
			if(Loading.rectTransform){
				Loading.rectTransform.anchoredPosition = new Vector2(x,y);
			}
		});
	}

	public IEnumerator ProgressToCoroutine(float progress) {
		yield return ProgressBar.DOValue (progress, 0.3f).OnUpdate (delegate {
			float x = sourcePos.x + ProgressBar.value * progressBarWidth;
			float y = sourcePos.y;
			if(Loading.rectTransform){
				Loading.rectTransform.anchoredPosition = new Vector2(x,y);
			}
		}).WaitForCompletion();
	}

	void OnDestroy () {
		// Stops the slider's tweens without completing them, so OnUpdate no longer moves the
		// spinner.
		ProgressBar.DOKill (false);
	}
}
