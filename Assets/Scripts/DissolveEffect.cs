/*
 * Lowers a renderer's _DissolvePower every frame, starting after an optional Invoke delay, and
 * stops once it drops below EndThreshold; destroying the object stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class DissolveEffect : MonoBehaviour
{
	public float DissolveSpeed = 0.2f;
	public float DissolveDelay = 0;
	public float EndThreshold = 0.2f;

	Coroutine mCoroutineID;
	float mSliceAmount;
	bool mDissolving;

	// Use this for initialization
	void Start ()
	{
		if (DissolveDelay > 0) {
			Invoke ("onDissolve", DissolveDelay);
		} else {
			onDissolve ();
		}
	}

	void onDissolve ()
	{
		mDissolving = true;
		mCoroutineID = StartCoroutine (onCoroutine ());
	}

	IEnumerator onCoroutine ()
	{
		while (mDissolving) {
			mSliceAmount -= Time.deltaTime * DissolveSpeed;
			// The slice starts at 0, so the power starts at 0.65; with speed 0.2 and threshold 0.2
			// it drops below the threshold after about 2.9 seconds.
			GetComponent<Renderer> ().material.SetFloat ("_DissolvePower", 0.65f + Mathf.Sin (0.9f) * mSliceAmount);
			if (GetComponent<Renderer> ().material.GetFloat ("_DissolvePower") < EndThreshold) {
				mDissolving = false;
			}
			yield return null;
		}
	}

	void OnDestroy ()
	{
		if (mCoroutineID != null) {
			StopCoroutine (mCoroutineID);
		}
	}
}
