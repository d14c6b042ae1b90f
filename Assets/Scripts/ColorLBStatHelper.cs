/*
 * Sends analytics events through the inherited stat helper, starting with a device-info event when
 * InitMT runs and then a background event on each pause carrying accumulated timers. The isInit
 * flag gates both the per-frame TotalTime growth and every Track call. Timers are zeroed at init
 * and on each resume.
 */
using LIBIISTAT;
using UnityEngine;

public class ColorLBStatHelper : LBStatHelper
{
	/// <summary>
	/// Set only in InitMT; until then Update adds no time and Track drops every event.
	/// </summary>
	private bool isInit = false;

	public static new ColorLBStatHelper Instance
	{
		get
		{
			return LBStatHelper.CreateInstance<ColorLBStatHelper>();
		}
	}

	private const string MT_EVENT_DEVICE_INFO = "deviceinfo";
	private const string MT_EVENT_BACKGROUND = "background";

	public float TotalTime { get; private set; }

	public float MainPageTime { get; set; }

	public float ColorPageTime { get; set; }
	
	public override void InitMT()
	{
		base.InitMT();
		// Must be set before the Track call below, or the guard in Track would drop the
		// device-info event.
		this.isInit = true;
		Track(MT_EVENT_DEVICE_INFO,
			SystemInfo.deviceModel,
			SystemInfo.operatingSystem,
			SystemInfo.systemMemorySize,
			SystemInfo.graphicsDeviceName,
			SystemInfo.graphicsMemorySize,
			SystemInfo.graphicsDeviceType,
			SystemInfo.graphicsShaderLevel,
			SystemInfo.processorType);

		TotalTime = 0f;
		MainPageTime = 0f;
		ColorPageTime = 0f;
	}

	protected override void OnApplicationPause(bool pauseStatus)
	{
		base.OnApplicationPause(pauseStatus);
		if (pauseStatus)
		{
			// Reports the seconds since init or the last resume; MainPageTime and ColorPageTime
			// are only reported here, and their values are set by other code.
			Track(MT_EVENT_BACKGROUND, TotalTime, MainPageTime, ColorPageTime);
		}
		else
		{
			// Restarting from zero makes each background event cover one foreground session only,
			// e.g. 40s then 15s rather than 55s.
			TotalTime = 0f;
			MainPageTime = 0f;
			ColorPageTime = 0f;
		}
	}

	protected override void Update()
	{
		base.Update();
		if(isInit)
		{
			TotalTime += Time.deltaTime;
		}
	}

	public new void Track(string mt_event_name, params object[] param)
	{
		if (isInit)
		{
			base.Track(mt_event_name, param);
		}
	}
}
