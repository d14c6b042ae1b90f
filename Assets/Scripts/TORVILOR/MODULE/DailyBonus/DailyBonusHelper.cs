/*
 * Tracks a five-day daily login bonus in PlayerPrefs and supplies localized text, fonts, day
 * colors and sound paths for its panel. Two values are stored: the index of the last claimed day
 * and the date of the last claim. Item state, day color and whether a claim is due are derived
 * from them, compared against today's local date. SetItemGot stamps today and advances the index
 * by one. Language-dependent members read I18N.isChinese on every call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ContainerCoreMain;
namespace TORVILOR.MODULE.DailyBonus
{
	public class DailyBonusHelper
	{
		static Font _font;
		static bool _isChinese;


		public static readonly WaitForSeconds QuarterSecond = new WaitForSeconds(0.25f);
		static readonly Color BlueText = new Color(4 / 255f, 113 / 255f, 196 / 255f);
		static readonly Color PinkText = new Color(120 / 255f, 36 / 255f, 73 / 255f);
		static readonly Color YellowText = new Color(141 / 255f, 81 / 255f, 17 / 255f);

		static readonly string[] NameOfDay_ZH = { "第一天", "第二天", "第三天", "第四天", "第五天" };
		static readonly string[] NameOfDay_EN = { "Day 1", "Day 2", "Day 3", "Day 4", "Day 5" };

		static readonly Dictionary<string, string> TextFields = new Dictionary<string, string>()
		{
			{DAILY_BONUS, "Daily Bonus"},
			{NO_THANKS, "Lose it"},
			{ONE_MORE, "One More"},
			{LOG_IN_EVERYDAY, "Please log in every day to get bonus! "},
			{ONLY_GET_IN_DAILY, "You can only get this in daily bonus!"},
		};


		static readonly Dictionary<string, string> TextFields_ZH = new Dictionary<string, string>()
		{
			{DAILY_BONUS, "每日登录奖励"},
			{NO_THANKS, "放弃福利"},
			{ONE_MORE, "免费再领一次"},
			{LOG_IN_EVERYDAY, "每天登录游戏，可以获得更丰富的奖励哦！"},
			{ONLY_GET_IN_DAILY, "选只有领取每日登录奖励才能获得它哦！"},
		};

		const string DAILY_BONUS = "DAILY_BONUS";
		const string NO_THANKS = "NO_THANKS";
		const string ONE_MORE = "ONE_MORE";
		const string LOG_IN_EVERYDAY = "LOG_IN_EVERYDAY";
		const string ONLY_GET_IN_DAILY = "ONLY_GET_IN_DAILY";


		public static bool IsChinese { get { return I18N.isChinese; } }

		public static Font GetFont()
		{
			// Reloads when no font is cached or the language changed since the last load, so
			// switching language swaps between the two fonts.
			if (!_font || _isChinese != IsChinese)
			{
				_font = Resources.Load<Font>(IsChinese ? "Font/simhei" : "Font/Berlin X-Bold");
				_isChinese = IsChinese;
			}
			return _font;
		}

		const string BONUS_KEY = "bonus_key";
		const string BONUS_CLAIM_DATE = "bonus_claim_date";

		/// <summary>
		/// Index of the last claimed day; -1 means nothing claimed yet, so day 0 is the next one.
		/// </summary>
		public static int GotDayInx { get { return PlayerPrefs.GetInt(BONUS_KEY, -1); } }

		public static string GetNameOfDay(int inx)
		{
			if (!IsChinese)
			{
				// inx must be 0 to 4, matching the five day names.
				return NameOfDay_EN[inx];
			}
			return NameOfDay_ZH[inx];
		}


		public static Color GetNameOfDayColor(int inx)
		{
			// Index 4 and above is always pink; otherwise the next day to claim is yellow, e.g.
			// with GotDayInx 1, day 2 is yellow.
			if (inx >= 4) { return PinkText; }
			if (inx == GotDayInx + 1) { return YellowText; }
			return BlueText;
		}


		public static ItemState GetItemState(int inx)
		{
			if (inx <= GotDayInx) { return ItemState.Got; }
			// The next day shows as PreGot only while nothing has been claimed today; after
			// today's claim it stays Normal until the date changes.
			if (inx == GotDayInx + 1 && GetClaimedDateString() != GetDateString()) { return ItemState.PreGot; }
			return ItemState.Normal;
		}


		public static bool IsShouldClaimed(int[] coins = null)
		{
			// Due when nothing was claimed today and either fewer than five days are claimed or
			// coins is non-empty; coins is only checked once GotDayInx reaches 4.
			return GetClaimedDateString() != GetDateString()
				&& ((GotDayInx >= 4 && coins.IsNotEmpty()) || GotDayInx < 4);
		}


		static string GetDateString()
		{
			var now = DateTime.Now;
			// Local date with unpadded month and day, used only for equality against the stored
			// string.
			return string.Format("{0}-{1}-{2}", now.Year, now.Month, now.Day);
		}

		static string GetClaimedDateString() { return PlayerPrefs.GetString(BONUS_CLAIM_DATE, ""); }
		public static void SaveClaimedDate() { PlayerPrefs.SetString(BONUS_CLAIM_DATE, GetDateString()); }


		public static void SetItemGot()
		{
			SaveClaimedDate();
			// Each call advances the index by one, so the first claim turns -1 into 0.
			PlayerPrefs.SetInt(BONUS_KEY, GotDayInx + 1);
		}


		public static readonly Vector2 ITEM_BOUND = new Vector2(450, 300);
		public static readonly Vector2 ITEM_BOUND_PORTRAIT = new Vector2(460, 454);


		public const string AUDIO_COME_TOMORROW = "AUDIO_COME_TOMORROW";
		public const string AUDIO_CHEERS_GIFT = "AUDIO_CHEERS_GIFT";
		public const string AUDIO_CHEERS_BOX = "AUDIO_CHEERS_BOX";

		public static readonly Dictionary<string, List<string>> AUDIO_NAMES = new Dictionary<string, List<string>>()
		{
			{AUDIO_COME_TOMORROW, new List<string>(){"Libby_001"}},
			{AUDIO_CHEERS_GIFT, new List<string>(){"Libby_004","Libby_005"}},
			{AUDIO_CHEERS_BOX, new List<string>(){"Libby_010","Libby_011","Libby_012"}},
		};

		public static string PanelTitle { get { return GetText(DAILY_BONUS); } }
		public static string BtnThanksText { get { return GetText(NO_THANKS); } }

		static string GetText(string key)
		{
			// Only the five key constants exist in these tables.
			if (!IsChinese) return TextFields[key];

			return TextFields_ZH[key];
		}

		public static string GetSoundName(string key)
		{
			// Picks one random clip name for the key and prefixes the language folder, e.g.
			// "English/Libby_004".
			return (IsChinese ? "Chinese/" : "English/") + AUDIO_NAMES[key].GetRandom();
		}


	}


	/// <summary>
	/// Got means claimed, PreGot means the next day claimable today, Normal covers everything else.
	/// </summary>
	public enum ItemState
	{
		Got,
		PreGot,
		Normal,
	}

	public enum ClaimFrom
	{
		Day,
		DayMore,
		Box,
		BoxMore
	}
}
