/*
 * Picks and applies the screen resolution, keeping the choice in PlayerPrefs under the three SAVE_
 * keys. Only 16:9 and 16:10 resolutions count as supported. The supported list is
 * Screen.resolutions merged by string form, sorted by width and then height, then filtered by
 * aspect ratio. SetSavedResolution reuses a saved size while it is still in that list. Otherwise
 * it picks a replacement, saves it and stores fullscreen as on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ResolutionUtil {
	public static string SAVE_RESOLUTION_WIDTH = "SAVE_RESOLUTION_WIDTH";
	public static string SAVE_RESOLUTION_HEIGHT = "SAVE_RESOLUTION_HEIGHT";
	public static string SAVE_RESOLUTION_FULLSCREEN = "SAVE_RESOLUTION_FULLSCREEN";

	public static int DEFAULT_HEIGHT = 768;
	public static int DEFAULT_WIDTH = 1280;

	static List<float> supportedAspectRatios = new List<float>()
	{
		16f / 9f,
		16f / 10f,
	};

	public static bool IsSupportedAspectRatio(Resolution resolution) {
		float aspect = (float)resolution.width / resolution.height;

		// Mathf.Epsilon is the smallest positive float, so this is in effect an exact match. For
		// 1920x1080 the division gives the same float as 16f/9f, while 1366x768 does not match.
		return supportedAspectRatios.Any(a => Mathf.Abs(a - aspect) < Mathf.Epsilon);
	}

	public static void SetSavedResolution()
	{
		// The -1 defaults never match a listed resolution, so the first run always goes into the
		// replacement branch.
		int saveResolutionWidth = PlayerPrefs.GetInt(SAVE_RESOLUTION_WIDTH, -1);
		int saveResolutionHeight = PlayerPrefs.GetInt(SAVE_RESOLUTION_HEIGHT, -1);
		bool fullscreen = PlayerPrefs.GetInt(SAVE_RESOLUTION_FULLSCREEN, 1) == 1;

		var supportedResolutions = GetSupportedResolutions();
		bool resolutionSupported = supportedResolutions.Any(x => x.width == saveResolutionWidth && x.height == saveResolutionHeight);

		if(!resolutionSupported) {
			var newResolution = Screen.currentResolution;
			// The fallback order is the desktop's current resolution if its aspect is supported,
			// then the last, widest entry of the sorted supported list, and then DEFAULT_WIDTH x
			// DEFAULT_HEIGHT if the list is empty.
			if(!IsSupportedAspectRatio(newResolution)) {
				if (supportedResolutions.Count >= 1) {
					newResolution = supportedResolutions[supportedResolutions.Count - 1];
				}
				else {
					newResolution = new Resolution();
					newResolution.width = DEFAULT_WIDTH;
					newResolution.height = DEFAULT_HEIGHT;
				}
			}

			saveResolutionWidth = newResolution.width;
			saveResolutionHeight = newResolution.height;

			PlayerPrefs.SetInt(SAVE_RESOLUTION_WIDTH, saveResolutionWidth);
			PlayerPrefs.SetInt(SAVE_RESOLUTION_HEIGHT, saveResolutionHeight);
			PlayerPrefs.SetInt(SAVE_RESOLUTION_FULLSCREEN, 1);
			PlayerPrefs.Save();

		}

		Screen.SetResolution(saveResolutionWidth, saveResolutionHeight, fullscreen);
		Debug.Log("Set resolution to " + saveResolutionWidth + "x" + saveResolutionHeight);
	}

	public static string GetResolutionString(Resolution res) {
		return res.width + "x" + res.height;
	}

	public static List<Resolution> GetSupportedResolutions() {
		var uniqueList = GetUniqueScreenResolutions();
		var clonedList = new List<Resolution>(uniqueList);
		// The loop iterates a copy, because removing from the list being enumerated would throw an
		// InvalidOperationException.
		foreach (var res in clonedList) {
			if (!IsSupportedAspectRatio(res)) {
				uniqueList.Remove(res);
			}
		}

		return uniqueList;
	}

	private static List<Resolution> GetUniqueScreenResolutions() {
		Dictionary<string, Resolution> unique = new Dictionary<string, Resolution>();

		Resolution[] resolutions = Screen.resolutions;
		foreach(Resolution res in resolutions) {
			// Only entries whose string form is identical are merged, and the later one overwrites
			// the earlier.
			unique[res.ToString()] = res;
		}

		List<string> keys = unique.Keys.ToList();
		// The list is sorted ascending by width, with ties broken by height, so the last element
		// is the widest.
		keys.Sort((a, b) => {
			int comparison = unique[a].width.CompareTo(unique[b].width);

			return comparison != 0 ? comparison : unique[a].height.CompareTo(unique[b].height);
		});

		Resolution[] sortedResolutions = new Resolution[keys.Count];
		for(int i = 0; i < keys.Count; i++) {
			sortedResolutions[i] = unique[keys[i]];
		}

		return sortedResolutions.ToList();
	}
}
