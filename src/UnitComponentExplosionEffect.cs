/// <summary>
/// Adds no members to Effect, so it behaves exactly as Effect does.
/// </summary>
public class UnitComponentExplosionEffect : Effect {
}
