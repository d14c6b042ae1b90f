/*
 * Changes an analytics sender so that nothing is posted before DoInit is called. Until then, each
 * post reports failure through its callback and is logged as cached, and resending stays off.
 * After DoInit, stored events are resent with their conf version replaced by a fixed value.
 */
using System;
using System.Collections;
using LIBIISTAT;
using UnityEngine;

public class ALBEZAStatHelper:LIBIISTAT.LBStatHelper
{
	public static int ab_confversion=0;
	public static int ab_interstital_Delay=0;
	public static int ab_level_adstart=0;
	private static int remoteConfversion=1030;

	bool isInit;

	public override void InitMT ()
	{
		LBStatLog.Log ("ALBEZAStatHelper>InitMT");
		base.InitMT ();
		LBStatLog.IsStartResend = false;
	}

	protected override void SetServerURL ()
	{
		LBStatHelper.Instance.SetUrl (false);
	}

	public void DoInit ()
	{
		isInit = true;
		LBStatLog.IsStartResend = true;
	}

	protected override void ResendTrackMTEvent (LBStatFailedMsgEntity jsdata)
	{
		if (isInit) {
			// Stored events are rebuilt from their JSON and recorded type so the conf version
			// field can be overwritten before sending.
			object eventData = JsonUtility.FromJson (jsdata.json, jsdata.data_type);
			if (jsdata.data_type == typeof(LIBIISTAT.LBStateData_BaseData)) {
				(eventData as LIBIISTAT.LBStateData_BaseData).confVersion = GetConfVersion ();
			} else if (jsdata.data_type == typeof(LIBIISTAT.LBStateData_ADSData)) {
				(eventData as LIBIISTAT.LBStateData_ADSData).confVersion = GetConfVersion ();
			}

			jsdata.json = JsonUtility.ToJson (eventData);
			base.ResendTrackMTEvent (jsdata);
		}
	}

	protected override void DoPost (string url, string appkey, string json, System.Action failed_callback)
	{
		if (isInit) {
			base.DoPost (url, appkey, json, failed_callback);
		} else {
			failed_callback.Invoke ();
			LBStatLog.Log ("LBStat 获取configversion失败>缓存事件:" + json);
		}
	}

	/// <summary>
	/// Does nothing, so session starts are not tracked by this sender.
	/// </summary>
	public override void TrackSessionIn ()
	{
	}

	IEnumerator DelayInit ()
	{
		yield return new WaitForSeconds (3f);
		DoInit ();
	}

	protected override string GetConfVersion ()
	{
		return remoteConfversion.ToString ();
	}
}
