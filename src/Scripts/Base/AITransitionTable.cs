// An enemy's table of states by key: the state table (patrol, pursue, attack ...) or the event table (the state an event such as LogicEvent.HIT leads to).
using System.Collections.Generic;

public class AITransitionTable
{
	private readonly Dictionary<int, AIState> states = new Dictionary<int, AIState>();

	public void AddState(int key, AIState state)
	{
		states[key] = state;
	}

	// The state filed under the key, or null.
	public AIState GetState(int key)
	{
		AIState state;
		states.TryGetValue(key, out state);
		return state;
	}
}
