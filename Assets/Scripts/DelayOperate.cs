/*
 * Schedules objects to appear after a delay and optionally hide again later. Each time the owner
 * is enabled, every entry with a positive spawn delay gets its own Delay component on one shared
 * scene object. That Delay hides the target, shows it again via Invoke, hides it after
 * recycleDelay if that is positive, and then removes itself.
 */
using System;
using UnityEngine;

public class DelayOperate : MonoBehaviour
{
	[Serializable]
	public class Operate
	{
		[Header ("延时销毁（大于0有效）")]
		public float recycleDelay;

		[Header ("延时出现（大于0有效）")]
		public float spawnDelay;
		[Header ("操作对象")]
		public GameObject obj;
	}

	[Header ("子节点用这个")]
	public Operate[] OperateArr;

	/// <summary>
	/// Shared by all instances and created once, so the Delay components live on it rather than on
	/// the owners that scheduled them.
	/// </summary>
	static GameObject delayObj;

	void OnEnable ()
	{
		if (OperateArr == null) {
			return;
		}

		if (delayObj == null) {
			delayObj = new GameObject ("delay_effects");
		}

		foreach (Operate item in OperateArr) {
			if (item.spawnDelay > 0 && item.obj != null) {
				Delay delay = delayObj.AddComponent<Delay> ();
				delay.obj = item.obj;
				delay.spawnDelay = item.spawnDelay;
				delay.recycleDelay = item.recycleDelay;
				delay.StartOperate ();
			}
		}
	}

	void Start ()
	{

	}
}

public class Delay : MonoBehaviour
{
	public GameObject obj;
	public float recycleDelay;
	public float spawnDelay;

	public void StartOperate ()
	{
		obj.SetActive (true);
		if (spawnDelay > 0) {
			obj.SetActive (false);
			Invoke ("spawn", spawnDelay);
		} else if (recycleDelay > 0) {
			Invoke ("recycle", recycleDelay);
		}
	}

	void spawn ()
	{
		if (obj == null) {
			Destroy (this);
			return;
		}

		obj.SetActive (true);
		if (recycleDelay > 0) {
			Invoke ("recycle", recycleDelay);
		} else {
			Destroy (this);
		}
	}

	void recycle ()
	{
		if (obj == null) {
			Destroy (this);
			return;
		}
		obj.SetActive (false);
		Destroy (this);
	}

	void OnDestroy ()
	{
		CancelInvoke ();
	}
}
