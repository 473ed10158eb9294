// Starts the game: scene 0 (the boot splash), then whatever the game asks for, driven by typed commands from
// standard input or from a script file given as the first argument.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameHost host = new GameHost();
			host.Start();
			if (args.Length > 0)
			{
				using (StreamReader script = new StreamReader(args[0]))
					host.Run(script);
			}
			else
				host.Run(Console.In);
			return 0;
		}
	}
}
