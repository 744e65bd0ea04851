using System;
using UnityEngine;

/// <summary>
/// Starts the game as the engine player would (scene "startup") and feeds it typed input.
/// An optional argument names the file that keeps the saved progress.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		if (args.Length > 0) PlayerPrefs.FilePath = args[0];
		Commands.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			Commands.Run(line, Console.Out);
	}
}
