/*
 * Holds inspector lists of objects tied to medium and low effect-quality levels.
 */
using UnityEngine;

public class EffectLevel : MonoBehaviour
{
	[Header ("中等效果需删除对象")]
	public GameObject[] MiddleLevelHideObj;
	[Header ("低等效果需删除对象")]
	[Header ("也会隐藏中等效果对象，所以可不必把中等特效对象再拖到这里面")]
	public GameObject[] LowLevelHideObj;


	public void DealLevel ()
	{
	}
}
