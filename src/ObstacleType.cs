/// <summary>
/// Kind of obstacle, for the achievements of hitting birds and bats.
/// </summary>
public enum ObstacleType {
	None,
	Bird,
	Bat
}
