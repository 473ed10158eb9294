// Each test starts the game as the host does: a fresh engine, the game's statics as at load, and its own save folder.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class Play : IDisposable
	{
		protected readonly GameHost host;
		protected readonly StringWriter transcript = new StringWriter();
		private readonly TextWriter console = Console.Out;
		private readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected Play()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", saveDir);
			Console.SetOut(transcript);
			host = new GameHost(transcript);
			host.Start();
		}

		/// <summary>Types the commands, one a line, as a player would at the host's prompt.</summary>
		protected void Type(params string[] commands)
		{
			foreach (string c in commands)
				host.Execute(c);
		}

		protected string Log { get { return transcript.ToString(); } }

		/// <summary>What a player does with the pad, one after another: pushes the stick (left, right, up, down), presses A or B.</summary>
		protected void Pad(params string[] moves)
		{
			foreach (string m in moves)
				if (m == "A" || m == "B")
				{
					string button = "key JoystickButton" + (m == "A" ? "0" : "1");
					Type(button + " down", "frames 1", button + " up", "seconds 3");
				}
				else
				{
					string axis = m == "left" || m == "right" ? "axis Horizontal " : "axis Vertical ";
					Type(axis + (m == "right" || m == "up" ? "1" : "-1"), "frames 1", axis + "0", "seconds 0.2");
				}
		}

		/// <summary>Lets the boot splash load the game scene and the main menu come in.</summary>
		protected void ToMainMenu()
		{
			for (int i = 0; i < 600 && Application.loadedLevel != 1; i++)
				Type("frames 1");
			Type("seconds 3");
		}

		/// <summary>Play, then Continue through the mode, knight, controls and ability screens with what they offer first.</summary>
		protected void ThroughTheSetUpScreens()
		{
			Type("press PlayButton", "seconds 2");
			for (int i = 0; i < 4; i++)
				Type("press ContinueButton", "seconds 2");
		}

		/// <summary>A second start of the game on the same save folder.</summary>
		protected void Restart()
		{
			host.Start();
		}

		public void Dispose()
		{
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
			if (Directory.Exists(saveDir))
				Directory.Delete(saveDir, true);
		}
	}
}
