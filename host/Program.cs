// The start: boots the game and reads commands from standard input until it ends or the game quits.
using System;
using System.IO;

public static class Program {
	/// <summary>Saves go to $GAME_SAVE_DIR, else to a "save" folder under the user's local application data.</summary>
	public static string SaveFolder() {
		string folder = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		return string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "blocks-game", "save") : folder;
	}

	public static int Main() {
		Shell shell = new Shell(SaveFolder(), Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				if (!shell.Execute(line)) {
					break;
				}
			} catch (Exception e) {
				Console.WriteLine("error: " + e);
			}
		}
		return 0;
	}
}
