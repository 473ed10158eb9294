/// <summary>
/// Abstract Entity subclass with no members of its own.
/// </summary>
public abstract class Enemy : Entity {
}
