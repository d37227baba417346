/*
 * Converts real clock time into game time, where two real hours make one game year. A shared
 * offset, set by SetParseTimeOffset, is added to the local clock wherever the current time is
 * read. Start picks the game start time, and every Update recomputes the elapsed span that the
 * year and month getters read, so those return zero until the first Update.
 */
using UnityEngine;
using System;

public class TimeManager : MonoBehaviour
{
	private static System.DateTime s_startTimestamp;
	private static System.TimeSpan s_timeSinceStart;
	private static System.TimeSpan s_timeOffset = TimeSpan.Zero;

	void Awake ()
	{
	}

	void Start ()
	{
		// A save object with a CreatedAt value supplies the start time through ParseData;
		// otherwise the profile's gameStartTime is used.
		if ( SaveManager.ParseSaveObj != null && SaveManager.ParseSaveObj.CreatedAt != null )
		{
			s_startTimestamp = ParseData.GetGameStartTime();
		}
		else
		{
			s_startTimestamp = SaveManager.ProfileData.gameStartTime;
		}
	}

	void Update ()
	{
		System.DateTime currentTimestamp = System.DateTime.Now.Add(s_timeOffset);
		s_timeSinceStart = currentTimestamp.Subtract(s_startTimestamp);
	}

	public static void SetParseTimeOffset( System.TimeSpan timeOffset )
	{
		Debug.Log ("Set parse time offset to " + timeOffset);
		s_timeOffset = timeOffset;
	}

	public static int GetGameYearsSinceStart()
	{
		return (int)(s_timeSinceStart.TotalHours / 2.0f);
	}

	public static int GetGameMonthsRemainder()
	{
		// There are twelve months per two hours: an odd hour adds 6 and each 10 minutes adds 1, so
		// 3h25m elapsed gives 6 + 2 = 8 months, alongside 1 year.
		return ((s_timeSinceStart.Hours % 2) * 6) + ((s_timeSinceStart.Minutes % 60) / 10);
	}

	public static float GetGameFractionalYearsSinceTimestamp( System.DateTime timestamp )
	{
		// A timestamp 3 hours in the past gives 1.5; the From variant below flips the sign for
		// future times.
		float totalHours = (float)GetCurrentTimeWithOffset().Subtract(timestamp).TotalHours;
		float totalYears = totalHours / 2.0f;
		return totalYears;
	}

	public static float GetGameFractionalYearsFromTimestamp( System.DateTime timestamp )
	{
		float totalHours = (float)timestamp.Subtract(GetCurrentTimeWithOffset()).TotalHours;
		float totalYears = totalHours / 2.0f;
		return totalYears;
	}

	public static float GetGameFractionalYearsForRealSeconds( float realSeconds )
	{
		float totalHours = realSeconds / 3600.0f;
		float totalYears = totalHours / 2.0f;
		return totalYears;
	}

	public static System.DateTime GetCurrentTimeWithOffset()
	{
		return DateTime.Now.Add(s_timeOffset);
	}
}
