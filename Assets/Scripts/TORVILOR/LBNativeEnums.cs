/*
 * Declares the shared enums that the platform bridges use to pick interstitial locations and to
 * report ad consent status.
 */
using UnityEngine;
/**
 * 包括Unity在内的多平台管理和调用Native层操作的类
 * 
 * 如果根据不同平台调用对应的Native操作代码，在这个类中执行。
 * 从这个类中调用CallAction方法 调用不同平台的具体实现。
 */
namespace TORVILOR
{
	public enum ChartboostLocation : int
	{
		Default = 0,
		Startup = 1,
		HomeScreen = 2,
		LevelComplete = 3,
	};

	public enum GDPRConsentStatus : int
	{
		SDK_NOT_INITIALIZED = 0,
		HAS_USER_CONSENT,
		NO_USER_CONSENT,
	};
}
