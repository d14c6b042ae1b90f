/*
 * Base effect that runs doEffect once at Start and reset when destroyed.
 */
using UnityEngine;

public abstract class BaseRecycleAbleEffect : MonoBehaviour
{
	protected virtual void doEffect()
	{
		return;
	}

	void Start()
	{
		doEffect();
	}

	void OnDestroy()
	{
		reset();
	}

	public virtual void reset()
	{
                
	}
}
