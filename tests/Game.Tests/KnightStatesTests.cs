// The enemies' state machine (AILogic) through one enemy of the first commit, the Knight as the host's prefab makes it:
// patrol while the player is far, pursue when it comes near, attack at sword's length; each seen by what its state does.
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class KnightStatesTests : Play
	{
		private void RunUntil(Func<bool> done, float seconds, Action each = null)
		{
			for (int i = 0; i < seconds * 60 && !done(); i++)
			{
				if (each != null)
					each();
				Type("frames 1");
			}
			Assert.True(done());
		}

		[Fact]
		public void KnightPatrolsPursuesAndAttacks()
		{
			ToMainMenu();
			GameplayManager.inGame = true;
			EnemySpawner.okToEngage = true;
			Transform player = Scenes.Player.transform;
			player.position = new Vector3(30f, 0f, 0f);
			Knight knight = PoolBoss.SpawnInPool(Scenes.Knight.transform, Vector3.zero, Quaternion.identity).GetComponent<Knight>();
			// Patrol: it walks to a point of its own, not to the far player.
			RunUntil(() => knight.targetMod.target != null && knight.targetMod.target != player, 5f);
			player.position = knight.transform.position + new Vector3(6f, 0f, 0f);
			// Pursue: it paths to the player.
			RunUntil(() => knight.targetMod.target == player && knight.pathFindMod.IsPathfinding, 5f);
			// Attack at sword's length: it stops pathing and starts its charge.
			RunUntil(() => knight.attackState.attacking, 10f, () => player.position = knight.transform.position + new Vector3(1.5f, 0f, 0f));
			Assert.False(knight.pathFindMod.enabled);
		}
	}
}
