// The example: starts the game as Unity would on the phone and reads commands, one a line, from
// standard input; after each it prints the run's state. See README.md for the commands.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int seed;
		if (args.Length > 0 && int.TryParse(args[0], out seed)) UnityEngine.Random.InitState(seed);

		Scene scene = Scene.Build();
		scene.Frames(1);
		Console.WriteLine(scene.State());

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line.Trim());
			if (!scene.Command(line, Console.Out)) break;
		}
		return 0;
	}
}
