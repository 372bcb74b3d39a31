using System;

/// <summary>
/// Ads left to show on one day (RunnerSaveGame.VideoViewsLeft, InterstitialsLeft).
/// </summary>
public class AdViewsInDay
{
	public DateTime Day;
	public int AdsLeft;
}
