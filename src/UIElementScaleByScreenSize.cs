using UnityEngine;

/// <summary>
/// Physical screen size, for sizing touch interaction by centimetres instead of pixels.
/// </summary>
public static class UIElementScaleByScreenSize
{
	// Used when the device does not report its dpi.
	private const float DEFAULT_SCREEN_WIDTH_CM = 20f;

	public static float screenWidthCM
	{
		get
		{
			if (Screen.dpi <= 0)
			{
				return DEFAULT_SCREEN_WIDTH_CM;
			}
			return Screen.width / Screen.dpi * 2.54f;
		}
	}
}
