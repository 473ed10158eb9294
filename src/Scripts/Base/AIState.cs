// One behaviour state of an enemy (patrol, pursue, attack, got hit, die ...): AILogic enters it, runs it each frame while it is current, and leaves it on a switch.
public interface AIState
{
	// The state's key (EnemyDefines numbering); the same number the enemy files it under in its state table.
	int stateID { get; }

	void Enter();

	void Execute();

	void Exit();
}
