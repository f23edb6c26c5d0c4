// Drives the game as a player would: boots the host's scenes, runs frames, taps blocks and clicks buttons.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session {
	public readonly StringWriter Output = new StringWriter();
	public readonly Shell Shell;
	public readonly string SaveFolder;

	/// <summary>A fresh game with an empty save; with a scene, straight into it as the scene before would load it.</summary>
	/// <summary>A layout, when given, is played in place of the first level of world 1.</summary>
	public Session(string scene = null, int world = 1, int level = 0, bool end = false, string saveFolder = null, string layout = null) {
		typeof(PlayerData).GetField("sharedInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		LevelController.worldId = world;
		LevelController.levelIndex = level;
		LevelController.isEnd = end;
		LevelSelectionController.worldId = world;
		SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Shell = new Shell(SaveFolder, Output);
		if (layout != null) {
			string resources = Path.Combine(SaveFolder, "Resources");
			foreach (string file in Directory.GetFiles(Engine.resourcesPath, "*", SearchOption.AllDirectories)) {
				string copy = Path.Combine(resources, Path.GetRelativePath(Engine.resourcesPath, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			File.WriteAllText(Path.Combine(resources, "Level1-1.txt"), layout);
			Engine.resourcesPath = resources;
		}
		if (scene != null) {
			Engine.LoadScene(scene);
		}
	}

	public Session Do(params string[] commands) {
		foreach (string command in commands) {
			Shell.Execute(command);
		}
		return this;
	}

	public string Show() => Shell.Show();

	public Level Level(string name = "Level") => GameObject.Find(name).GetComponent<Level>();

	public Block Block(int x, int y, string level = "Level") => Level(level).BlocksAt(new Vector2(x, y)).First();

	/// <summary>Taps the block at that grid point where the screen shows it, then waits.</summary>
	public Session Tap(int x, int y, float wait = 2) {
		Vector3 p = Camera.main.WorldToScreenPoint(Block(x, y).transform.position);
		return Do($"tap {p.x} {p.y}", $"wait {wait}");
	}

	public string Blocks(string level = "Level") =>
		string.Join(" ", Level(level).blocks.Select(b => $"{b.GetType().Name[0]}{b.color}({b.gridPoint.x},{b.gridPoint.y})"));
}
