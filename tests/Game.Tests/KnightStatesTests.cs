// The enemies' state machine (AILogic) through one enemy of the first commit, the Knight as the host's prefab makes it:
// patrol while the player is far, pursue when it comes near, attack at sword's length, die when its health runs out.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class KnightStatesTests : Play
	{
		private AILogic logic;

		private void RunUntil(System.Type state, float seconds)
		{
			for (int i = 0; i < seconds * 60 && !state.IsInstanceOfType(logic.CurrentState); i++)
				Type("frames 1");
			Assert.IsType(state, logic.CurrentState);
		}

		[Fact]
		public void KnightPatrolsPursuesAttacksAndDies()
		{
			ToMainMenu();
			GameplayManager.inGame = true;
			EnemySpawner.okToEngage = true;
			Transform player = Scenes.Player.transform;
			player.position = new Vector3(30f, 0f, 0f);
			Transform knight = PoolBoss.SpawnInPool(Scenes.Knight.transform, Vector3.zero, Quaternion.identity);
			logic = knight.GetComponentInChildren<AILogic>();
			RunUntil(typeof(KnightPatrolState), 5f);
			player.position = knight.position + new Vector3(6f, 0f, 0f);
			RunUntil(typeof(KnightPursueState), 5f);
			for (int i = 0; i < 600 && !(logic.CurrentState is KnightAttackState); i++)
			{
				player.position = knight.position + new Vector3(1.5f, 0f, 0f);
				Type("frames 1");
			}
			Assert.IsType<KnightAttackState>(logic.CurrentState);
			knight.GetComponentInChildren<HealthMod>().currentHealth = 0f;
			RunUntil(typeof(KnightDieState), 5f);
		}
	}
}
