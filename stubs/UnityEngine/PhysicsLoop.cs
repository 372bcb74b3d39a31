// The engine loop's hook into the physics stand-in: Physics.Step runs once per fixed step (the physics part implements Simulate).
namespace UnityEngine
{
	public static partial class Physics
	{
		static partial void Simulate(float dt);

		internal static void Step(float dt) => Simulate(dt);
	}
}
