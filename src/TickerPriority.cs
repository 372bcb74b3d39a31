/// <summary>
/// The eleven slots a TickerBase runs in order each fixed step (also the Init order of scene behaviours).
/// </summary>
public enum TickerPriority {
	First,
	BeforeRunner,
	Runner,
	BeforeCannon,
	CannonCannon,
	Cannon,
	AfterCannon,
	BulletBoy,
	AfterBulletBoy,
	Camera,
	Late
}
