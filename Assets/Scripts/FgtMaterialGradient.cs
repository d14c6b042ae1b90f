/*
 * Starts the renderer's _TintColor transparent, then each frame sets it from the gradient sampled
 * at elapsed time times timeMultiplier; destruction resets the time.
 */
using UnityEngine;

public class FgtMaterialGradient:BaseRecycleAbleEffect
{
	public Gradient Gradient;
	public float timeMultiplier = 1f;
	// Use this for initialization
	protected override void doEffect ()
	{
		GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color (0, 0, 0, 0));
	}

	Color curColor;
	float time;

	void Update ()
	{
		time += Time.deltaTime * timeMultiplier;
		curColor = Gradient.Evaluate (time);

		GetComponent<Renderer> ().material.SetColor ("_TintColor", curColor);
	}

	public override void reset ()
	{
		time = 0;
	}
}
