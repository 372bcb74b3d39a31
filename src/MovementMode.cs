/// <summary>
/// How a cannon rotation moves between its directions.
/// </summary>
public enum MovementMode {
	Continuous,
	Discrete,
	Tween
}
