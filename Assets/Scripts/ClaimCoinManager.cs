/*
 * Builds a claim-coin panel from a Resources prefab and parents it under a canvas. It then starts
 * the panel through ClaimCoinScript.Show and returns the script so callers can attach more
 * callbacks.
 */
using System;
using UnityEngine;

public class ClaimCoinManager
{
    public static ClaimCoinScript Show(bool isLandscape, Texture2D coinTex, int coinCount, Action<int> onVideoPlayed, Canvas renderCanvas = null, Transform origin = null)
    {
        if (renderCanvas == null)
        {
            // Falls back to a Canvas found in the scene when the caller passes none.
            renderCanvas = MonoBehaviour.FindObjectOfType<Canvas>();
        }

        ClaimCoinScript claimCoinScript = GameObject.Instantiate(Resources.Load<GameObject>(isLandscape ? "ClaimCoinL" : "ClaimCoinP")).GetComponent<ClaimCoinScript>();
        claimCoinScript.transform.SetParent(renderCanvas.transform);
        claimCoinScript.transform.localScale = Vector3.one;
        claimCoinScript.transform.localPosition = Vector3.zero + Vector3.up * 20;

        claimCoinScript.Show(coinTex, onVideoPlayed, coinCount, origin);

        return claimCoinScript;
    }
}
