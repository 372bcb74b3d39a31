/// <summary>
/// What a cannoneer is doing; Tick integrates the trajectory while Flying or Falling.
/// </summary>
public enum CannoneerState {
	Initializing,
	Idle,
	Controlled,
	Flying,
	Falling,
	Dying
}
