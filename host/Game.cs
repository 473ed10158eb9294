// Scene 1, the one game scene where the menus and play live.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void BuildGame()
		{
			Debug.Log("[Host] the game scene waits for its scripts to join the build");
		}
	}
}
