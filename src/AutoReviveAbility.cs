/// <summary>
/// Ability with the id "AutoRevive" and only the base class's do-nothing behaviour.
/// </summary>
public class AutoReviveAbility : Ability 
{
	public static string IdStatic = "AutoRevive";

	public override string AbilityId { get { return IdStatic; } }

}
