/// <summary>
/// Who asks GameTime for a time scale; the highest active request wins.
/// </summary>
public enum SlowMoPriority {
	Trigger,
	SlowMo,
	DrillHead,
	Highest
}
