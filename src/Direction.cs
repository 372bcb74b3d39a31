/// <summary>
/// The eight aim directions, clockwise from Up in 45 degree steps; adding 4 gives the opposite one.
/// </summary>
public enum Direction {
	Up,
	UpRight,
	Right,
	DownRight,
	Down,
	DownLeft,
	Left,
	UpLeft
}
