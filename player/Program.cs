using System;
using System.IO;

/// <summary>
/// Plays Unity's part for the game: dotnet run --project player [-- --seed N --data DIR], then
/// commands on standard input, one a line.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int seed = Environment.TickCount;
		string data = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--seed")
			{
				seed = int.Parse(args[i + 1]);
			}
			else if (args[i] == "--data")
			{
				data = args[i + 1];
			}
			else
			{
				Console.Error.WriteLine("usage: player [--seed N] [--data DIR]");
				return 2;
			}
		}
		if (data == null)
		{
			data = Path.Combine(Path.GetTempPath(), "ItemRescue-" + Guid.NewGuid().ToString("N"));
		}
		Player.Start(data, seed, true);
		Commands.Run(Console.In);
		UnityEngine.Host.Quit();
		return 0;
	}
}
