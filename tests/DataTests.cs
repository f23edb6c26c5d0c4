/*
 * Replays the shipped levels and the world-selection demos through Session and checks how each one
 * ends. PlayNoted opens a level, reads the taps noted in that level's text file and plays them
 * until the level is decided. One test runs PlayNoted for every level of every world, and then for
 * the end level, and expects one win and one loss each. The other test shows each world's demo in
 * turn and counts the sounds it plays.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The shipped data: every level plays as its layout notes, every demo plays to its end.</summary>
public class DataTests {
	/// <summary>
	/// Counts logged sound names made of the name followed only by digits, so "Fold" counts "Fold"
	/// and "Fold12" but not "FoldTitle".
	/// </summary>
	static int Played(string name) => AudioSource.played.Count(n => Regex.IsMatch(n, "^" + name + "[0-9]*$"));

	/// <summary>Plays the taps of the layout's "# win:" or "# loses:" line, until the level is won or lost.</summary>
	static Level.State PlayNoted(int world, int level, bool end, string note) {
		Session s = new Session("Game", world: world, level: level, end: end).Do("wait 3");
		// The level index is zero-based but the file number is not, so world 2 index 0 reads
		// Level2-1.txt; the end level always reads End.txt.
		string name = end ? "End" : "Level" + world + "-" + (level + 1);
		string line = File.ReadLines(Path.Combine(Engine.resourcesPath, name + ".txt")).First(l => l.StartsWith("# " + note + ":"));
		foreach (Match tap in Regex.Matches(line, @"\((-?\d+),(-?\d+)\)")) {
			s.Tap(int.Parse(tap.Groups[1].Value), int.Parse(tap.Groups[2].Value), 0.1f);
			// After each tap this waits at most 40 steps of 0.1 (4 in all) and stops early once
			// the level is won or lost.
			for (int i = 0; i < 40 && s.Level().state != Level.State.GameWon && s.Level().state != Level.State.GameLost; i++) {
				s.Do("wait 0.1");
			}
		}
		return s.Level().state;
	}

	[Fact]
	public void EveryLevelIsWonAndLostWithTheMovesItsLayoutNotes() {
		new Session();
		for (int i = 0; i < WorldsData.SharedInstance.Count(); i++) {
			WorldData world = WorldsData.SharedInstance.GetWorldDataByIndex(i);
			for (int level = 0; level < world.levelCount; level++) {
				Assert.True(Level.State.GameWon == PlayNoted(world.id, level, false, "win"), "win " + world.id + "-" + level);
				Assert.True(Level.State.GameLost == PlayNoted(world.id, level, false, "loses"), "lose " + world.id + "-" + level);
			}
		}
		Assert.Equal(Level.State.GameWon, PlayNoted(1, 0, true, "win"));
		Assert.Equal(Level.State.GameLost, PlayNoted(1, 0, true, "loses"));
	}

	[Fact]
	public void EveryWorldsDemoTapsItsBlocksAndShowsItsTitle() {
		Session s = new Session();
		// Makes world 666 visible so that six demos run, one for each entry in sounds.
		PlayerData.SharedInstance.GetWorldDataById(666).visible = true;
		Engine.LoadScene("WorldSelection");
		s.Do("wait 1");
		var sounds = new[] { ("Fold", 6), ("Expand", 4), ("Fold", 16), ("Fold", 4), ("Rotate", 4), ("AreaColor", 2) };
		for (int i = 0; i < sounds.Length; i++) {
			WorldSelectionController.targetWorldIndex = i;
			// Clears the log so each count covers only this demo's 14-second wait.
			AudioSource.played.Clear();
			s.Do("wait 14");
			Assert.Equal(sounds[i].Item2, Played(sounds[i].Item1));
			Assert.Contains("textmesh Title \"" + WorldsData.SharedInstance.GetWorldDataByIndex(i).Name + "\"", s.Show());
		}
	}
}
