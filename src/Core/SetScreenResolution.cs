/*
 * Keeps the screen at or above minWidth x minHeight, 1024x768 by default. Start runs
 * CheckMinScreenResolution, which acts only when the current size is smaller in either dimension.
 * In windowed mode it resizes to exactly the minimum if the desktop resolution can hold it; in
 * fullscreen it picks a small mode from GetSupportedResesList, which filters Screen.resolutions to
 * modes at or above the minimum.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetScreenResolution : MonoBehaviour {

	public bool isLinuxFullScreen = true;
	public static int minWidth = 1024;
	public static int minHeight = 768;
	// Use this for initialization
	void Start ()
	{
		CheckMinScreenResolution(minWidth, minHeight);
	}
	
	/// <summary>
	/// Reapplies the desktop resolution in fullscreen; passing false does nothing.
	/// </summary>
	public static void SetLinuxScreenResolution (bool isFullScreen)
	{
		if (isFullScreen)
		{
			Resolution r = Screen.currentResolution;
			Screen.SetResolution (r.width, r.height, isFullScreen, r.refreshRate);
		}
	}
	
	public static void CheckMinScreenResolution (int minWidth, int minHeight)
	{
		// The minimum comes from the static fields, not from the parameters of the same names.
		Resolution minResolution = GetMinResolution ();
		if (Screen.height < minResolution.height || Screen.width < minResolution.width)
		{
		    Resolution currentResolution = Screen.currentResolution;
		    if (!Screen.fullScreen)
			{
				if (IsResMoreEqual(Screen.currentResolution, minResolution))
					Screen.SetResolution(minResolution.width, minResolution.height, false);
			}
		    else
			{
				List<Resolution> resesList = GetSupportedResesList();
				currentResolution = resesList[0];
				// Replaces the kept mode with any mode strictly smaller in both dimensions, moving
				// toward the smallest qualifying mode; from 1920x1080, 1280x1024 replaces it, but
				// 1024x1200 does not.
				foreach (Resolution res in resesList)
					if (IsResMore(currentResolution, res))
						currentResolution = res;
				Screen.SetResolution(currentResolution.width, currentResolution.height, true, currentResolution.refreshRate);
			}
		}
	}
	
	public static bool IsResMore (Resolution first, Resolution second)
	{
		if (first.width > second.width && first.height > second.height)
			return true;
		return false;
	}
	
	public static bool IsResMoreEqual (Resolution first, Resolution second)
	{
		if (first.width >= second.width && first.height >= second.height)
			return true;
		return false;
	}
	
	public static bool IsResEqual (Resolution first, Resolution second)
	{
		if (first.width == second.width && first.height == second.height)
			return true;
		return false;
	}
	
	private static Resolution GetMinResolution ()
	{
		return new Resolution
		{
			width = minWidth,
			height = minHeight,
			refreshRate = Screen.currentResolution.refreshRate
		};
	}
	
	public static Resolution GetCurrentResolution ()
	{
		return new Resolution
		{
			width = Screen.width,
			height = Screen.height,
			refreshRate = Screen.currentResolution.refreshRate
		};
	}

	public static List<Resolution> GetSupportedResesList ()
	{
		return GetSupportedResesList(GetMinResolution ());
	}

	private static List<Resolution> GetSupportedResesList (Resolution minResolution)
	{
		List<Resolution> resolutions = new List<Resolution>();
		foreach (Resolution res in Screen.resolutions)
		{
			if (IsResMoreEqual(res, minResolution))
				resolutions.Add(res);
		}
		// When no mode meets the minimum, the list holds one fallback: starting from the desktop
		// resolution, any mode at least as large in both dimensions replaces it, so the result is
		// never empty.
		if (resolutions.Count == 0)
		{
			Resolution max = Screen.currentResolution;
			foreach (Resolution res in Screen.resolutions)
			{
				if (IsResMoreEqual(res, max))
					max = res;
			}
			resolutions.Add(max);
		}
		return resolutions;
	}
}
