// An enemy's state machine: keeps its current AIState, runs it each frame while enabled, switches by key through the state table and by event through the event table, and reverts to the state an event interrupted.
using UnityEngine;

public class AILogic : MonoBehaviour
{
	// The key that means "back to the state before the interruption" (StateType.BackToLastState, stateEnum.lastSaveStateAction).
	public const int BackToLastState = -1;

	public AITransitionTable stateTransitionTable;
	public AITransitionTable eventTransitionTable;

	// The enemy's die state: once in it, events and reverts no longer move the enemy (only an explicit switch, on respawn, does).
	public AIState dieState;

	private AIState currentState;
	private AIState interruptedState;

	void Update()
	{
		if (enabled && currentState != null)
		{
			currentState.Execute();
		}
	}

	public void SwitchToState(int key)
	{
		if (key == BackToLastState)
		{
			Revert();
			return;
		}
		AIState next = stateTransitionTable != null ? stateTransitionTable.GetState(key) : null;
		if (next == null)
		{
			Debug.LogWarning("[AILogic] " + name + " has no state under key " + key);
			return;
		}
		interruptedState = null;
		ChangeTo(next);
	}

	// An event (LogicEvent.HIT ...) switches to the state filed under it in the event table; the interrupted state is kept for Revert.
	public void RegisterEvent(int logicEvent)
	{
		if (IsDead())
		{
			return;
		}
		AIState next = eventTransitionTable != null ? eventTransitionTable.GetState(logicEvent) : null;
		if (next == null || next == currentState)
		{
			return;
		}
		if (interruptedState == null)
		{
			interruptedState = currentState;
		}
		ChangeTo(next);
	}

	// Back to the state that the last event interrupted; nothing to do when no event is pending.
	public void Revert()
	{
		if (interruptedState == null || IsDead())
		{
			return;
		}
		AIState back = interruptedState;
		interruptedState = null;
		ChangeTo(back);
	}

	private void ChangeTo(AIState next)
	{
		if (next == currentState)
		{
			return;
		}
		if (currentState != null)
		{
			currentState.Exit();
		}
		currentState = next;
		next.Enter();
	}

	private bool IsDead()
	{
		if (currentState == null)
		{
			return false;
		}
		if (currentState == dieState)
		{
			return true;
		}
		return stateTransitionTable != null && currentState == stateTransitionTable.GetState(EnemyDefines.STATE_DIE);
	}
}
