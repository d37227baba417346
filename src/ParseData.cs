/*
 * Reads the creation and last-update timestamps of the Parse save object held by SaveManager. Both
 * getters share one fallback: when no object is loaded or the timestamp has no value, they log an
 * error and return the current offset time, so callers always get a DateTime.
 */
using UnityEngine;
using System;

public class ParseData {
	public static DateTime GetGameStartTime () {
		if (SaveManager.ParseSaveObj != null) {
			if (SaveManager.ParseSaveObj.CreatedAt.HasValue == false) {
				Debug.LogError("CreatedAt time of parse data is null!");
				return TimeManager.GetCurrentTimeWithOffset();
			}
			return SaveManager.ParseSaveObj.CreatedAt.Value;
		}
		
		Debug.LogError("No parse object loaded!");
		return TimeManager.GetCurrentTimeWithOffset();
	}
	
	public static DateTime GetLastSaveTime () {
		if (SaveManager.ParseSaveObj != null) {
			if (SaveManager.ParseSaveObj.UpdatedAt.HasValue == false) {
				Debug.LogError("UpdatedAt time of parse data is null!");
				return TimeManager.GetCurrentTimeWithOffset();
			}
			return SaveManager.ParseSaveObj.UpdatedAt.Value;
		}
		
		Debug.LogError("No parse object loaded!");
		return TimeManager.GetCurrentTimeWithOffset();
	}
}
