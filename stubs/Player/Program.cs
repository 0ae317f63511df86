// The host program: dotnet run --project stubs/Player -- [--seed N] [--data DIR] [--player NAME] [SCRIPT]
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		int seed = 0;
		string data = "UserData", player = "player1", script = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
			else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--player" && i + 1 < args.Length) player = args[++i];
			else script = args[i];
		}
		TextReader input = script == null ? Console.In : new StreamReader(script);
		Host.Start(data, seed, player);
		string line;
		while (!Host.Quitting && (line = input.ReadLine()) != null) Host.Execute(line);
		Host.Quit();
		return 0;
	}
}
