/*
 * Reads commands from standard input on a background thread and hands them to a real-time Player
 * between frames, so the game keeps running while no command waits. After each command, game
 * exceptions and the screen text are printed. End of input or quit stops the loop and the engine.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs frames in real time and takes the player's commands from
/// standard input (one a line) between frames, printing after each what the player sees.
/// </summary>
public static class Program
{
	const string Help = "commands: show | press N|name | type N text | key KeyCode... | drag x,y x,y ... | wait seconds | quit";

	public static int Main(string[] args)
	{
		// Scene.Build resets the engine, so it has to run before the Player steps any frame.
		Scene.Build();
		Player player = new Player(realTime: true);

		BlockingCollection<string> commands = new BlockingCollection<string>();
		// ReadLine blocks, so reading runs apart from the frame loop; as a background thread it
		// does not keep the process alive once Main returns.
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Add(line);
			}
			// Ends the loop below once every queued command has been taken.
			commands.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();

		player.Wait(0.5f);
		Report(player);
		Console.WriteLine(player.Show());
		while (!commands.IsCompleted)
		{
			// TryTake does not wait: with nothing queued, one real-time frame runs instead.
			if (commands.TryTake(out string line))
			{
				if (!Run(player, line.Trim()))
				{
					break;
				}
			}
			else
			{
				player.Step();
			}
			Report(player);
		}
		PlayerLoop.Quit();
		Report(player);
		return 0;
	}

	/// <summary>Runs one command and prints the screen; false for quit.</summary>
	static bool Run(Player player, string line)
	{
		if (line.Length == 0)
		{
			return true;
		}
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words[0].ToLowerInvariant();
		// Quit and exit stop without an echo or a last screen.
		if (command == "quit" || command == "exit")
		{
			return false;
		}
		Console.WriteLine("> " + line);
		try
		{
			switch (command)
			{
				case "show":
					break;
				case "press":
					// The rest of the line is the name, so a label with spaces such as "Change
					// game" still matches.
					player.Press(line.Substring(line.IndexOf(' ') + 1).Trim());
					break;
				case "type":
					// The first word is the field and everything after its space is the text,
					// spaces kept; "type 2" alone sets empty text.
					string rest = line.Substring(line.IndexOf(' ') + 1).TrimStart();
					int space = rest.IndexOf(' ');
					player.Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? string.Empty : rest.Substring(space + 1));
					break;
				case "key":
					player.Key(words.Skip(1).Select(w => Enum.Parse<KeyCode>(w, true)).ToArray());
					break;
				case "drag":
					player.Drag(words.Skip(1).Select(Point).ToArray());
					break;
				case "wait":
					player.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				default:
					Console.WriteLine(Help);
					// An unknown command prints the help and skips the screen.
					return true;
			}
		}
		catch (Exception e) when (e is InvalidOperationException || e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			// Bad input, such as "wait" with no seconds or an unknown KeyCode, is reported and the
			// screen still shown; any other exception ends the program.
			Console.WriteLine("? " + e.Message + "\n" + Help);
		}
		Report(player);
		Console.WriteLine(player.Show());
		return true;
	}

	static Vector2 Point(string text)
	{
		string[] xy = text.Split(',');
		// "0.5,0.25" gives (0.5, 0.25); the invariant culture makes "." the decimal point.
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	/// <summary>Prints the game's exceptions as they happen.</summary>
	static void Report(Player player)
	{
		foreach (Exception e in player.TakeExceptions())
		{
			// Only the first stack-trace line, where the exception was thrown, is kept.
			string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
			Console.WriteLine($"! exception: {e.GetType().Name}: {e.Message} {where}");
		}
	}
}
