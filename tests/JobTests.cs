/*
 * Plays each of the game's jobs end to end through Session commands. The checks look at the
 * current scene, the text dump from Show, the sound names logged in AudioSource.played, and
 * PlayerData. Each test builds its own Session, which clears the PlayerData instance, sets the
 * static level fields and uses a new save folder. Tests that reload progress build a second
 * Session on the first one's SaveFolder, so that the save is read back from disk. The waits give
 * scene loads and animations time to run before each assertion.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SmartLocalization;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, played through the host's scenes as a player would.</summary>
public class JobTests {
	/// <summary>
	/// Unlike the helper in DataTests, this allows exactly one trailing digit, so "Fold10" would
	/// not be counted.
	/// </summary>
	static int Played(string prefix) => AudioSource.played.Count(n => Regex.IsMatch(n, "^" + prefix + "[0-9]$"));

	[Fact]
	public void SplashPlaysItsSoundAndOpensTheTitle() {
		// No scene is loaded here, so reaching Main depends on the host's own start-up running
		// within five seconds of waiting.
		new Session().Do("wait 5");
		Assert.Equal("Main", Engine.sceneName);
		Assert.Contains("QuavaTo", AudioSource.played);
	}

	[Fact]
	public void TitlePlaysItsFoldsAndSpreadsTheLetters() {
		Session s = new Session("Main").Do("wait 25");
		Level level = s.Level("FoldTitle");
		Assert.Equal(10, Played("Fold"));
		// Precision 1 compares after rounding to one decimal place, so the block from grid point
		// (1,0) must end at about -8 in world space, and the one from (10,0) at about 5.
		Assert.Equal(-8, level.BlocksAt(new Vector2(1, 0))[0].transform.position.x, 1);
		Assert.Equal(5, level.BlocksAt(new Vector2(10, 0))[0].transform.position.x, 1);
		Assert.Empty(level.BlocksAt(new Vector2(7, 6)));
	}

	[Fact]
	public void TitleButtonsOpenWorldsAndSettingsAndQuit() {
		Session s = new Session("Main").Do("click Play", "wait 2");
		Assert.Equal("WorldSelection", Engine.sceneName);
		// Back returns to the title before each next click, because Settings and Exit are title
		// buttons.
		s.Do("click Back", "wait 2", "click Settings", "wait 2");
		Assert.Equal("Settings", Engine.sceneName);
		s.Do("click Back", "wait 2", "click Exit", "wait 2");
		Assert.True(s.Shell.Quit);
	}

	[Fact]
	public void SettingsTurnEffectsAndMusicOffAndOnAndSaveThem() {
		Session s = new Session("Settings").Do("wait 1", "click FxVolume", "click Music");
		Assert.Contains("image FxVolume FxOffVolumeButton", s.Show());
		Assert.Contains("image Music MusicOffVolumeButton", s.Show());
		// The effects volume is read from the object named AudioSource, and the music state from
		// MusicManager's own source.
		Assert.Equal(0, GameObject.Find("AudioSource").GetComponent<AudioSource>().volume);
		Assert.False(MusicManager.SharedInstance.GetComponent<AudioSource>().isPlaying);
		// With effects off, the Show dump after a Credits click must not name the ButtonClick
		// sound.
		Assert.DoesNotContain("ButtonClick", s.Do("click Credits").Show());
		// A second Session on the same folder reads the save back, which shows that both switches
		// were stored and not only kept in memory.
		Session again = new Session("Settings", saveFolder: s.SaveFolder).Do("wait 1");
		Assert.Contains("image FxVolume FxOffVolumeButton", again.Show());
		Assert.False(MusicManager.SharedInstance.GetComponent<AudioSource>().isPlaying);
		again.Do("click Music", "click FxVolume");
		Assert.True(MusicManager.SharedInstance.GetComponent<AudioSource>().isPlaying);
		Assert.Contains("image FxVolume FxVolumeButton", again.Show());
	}

	[Fact]
	public void SettingsResetAsksFirstThenWipesTheSave() {
		Session s = new Session("Settings").Do("wait 1");
		// Progress is saved first so that the reset has something to wipe; otherwise the final
		// zero count would prove nothing.
		PlayerData.SharedInstance.GetWorldDataById(1).GetLevelData(0).OnCompleted();
		PlayerData.SharedInstance.Save();
		// Yes is clicked before the dialog is open and must be reported as missing in Output; only
		// after ResetGame does the question appear.
		s.Do("click Yes", "click ResetGame", "wait 1");
		Assert.Contains("no button Yes", s.Output.ToString());
		Assert.Contains("Reset all progress?", s.Show());
		s.Do("click No", "wait 1");
		Assert.DoesNotContain("Reset all progress?", s.Show());
		// Confirming goes back to Main with world 1 showing no completed levels.
		s.Do("click ResetGame", "wait 1", "click Yes", "wait 2");
		Assert.Equal("Main", Engine.sceneName);
		Assert.Equal(0, PlayerData.SharedInstance.GetWorldDataById(1).CompletedLevels());
	}

	[Fact]
	public void CreditsShowInTurnThenHide() {
		// The credits advance by time: after 1.5 the first job shows, 3 later the next, and after
		// 20 more none are left.
		Session s = new Session("Settings").Do("wait 1", "click Credits", "wait 1.5");
		Assert.Contains("text Job \"Game by\"", s.Show());
		s.Do("wait 3");
		Assert.Contains("text Job \"Music by\"", s.Show());
		s.Do("wait 20");
		Assert.DoesNotContain("text Job", s.Show());
		// CreditsBack must hide the credits early, well before their timed end.
		s.Do("click Credits", "wait 1.5", "click CreditsBack", "wait 1");
		Assert.DoesNotContain("text Job", s.Show());
	}

	[Fact]
	public void WorldSelectionScrollsBetweenDemosAndOpensTheCentredWorld() {
		Session s = new Session("WorldSelection").Do("wait 7");
		string show = s.Show();
		// A fresh save leaves world 666 hidden, so there are five indicators here against six once
		// it is revealed.
		Assert.Equal(5, Regex.Matches(show, "image WorldIndicator").Count);
		Assert.Contains("textmesh Title \"Fold\" alpha 1 ", show);
		// Dragging 300 pixels to the left scrolls on to the next world; tapping at (640,360) then
		// opens world 2 at level index 0.
		s.Do("drag 700 360 400 360", "wait 3");
		Assert.Contains("Swipe", AudioSource.played);
		s.Do("tap 640 360", "wait 3");
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(2, LevelController.worldId);
		Assert.Equal(0, LevelController.levelIndex);
		// Once the first two levels of all five worlds are complete, the same tap opens
		// LevelSelection for world 1 instead of a level.
		s = new Session();
		for (int i = 0; i < 5; i++) {
			PlayerData.SharedInstance.GetWorldDataByIndex(i).GetLevelData(0).OnCompleted();
			PlayerData.SharedInstance.GetWorldDataByIndex(i).GetLevelData(1).OnCompleted();
		}
		Engine.LoadScene("WorldSelection");
		s.Do("wait 2", "tap 640 360", "wait 3");
		Assert.Equal("LevelSelection", Engine.sceneName);
		Assert.Equal(1, LevelSelectionController.worldId);
	}

	[Fact]
	public void LevelSelectionMarksFinishedLevelsAndOpensTheTappedOne() {
		Session s = new Session();
		PlayerData.SharedInstance.GetWorldDataById(1).GetLevelData(0).OnCompleted();
		Engine.LoadScene("LevelSelection");
		s.Do("wait 2");
		// Level blocks are taken in the order Engine.Objects lists them; with one level done, the
		// two blocks differ in their green channel (0.67 against 0.84).
		Transform[] levels = Engine.Objects.Where(o => o.name == "LevelBlock").Select(o => o.transform).ToArray();
		Assert.Equal(2, levels.Length);
		Assert.Equal(0.67f, levels[0].GetComponent<MeshRenderer>().materials[0].color.g, 2);
		Assert.Equal(0.84f, levels[1].GetComponent<MeshRenderer>().materials[0].color.g, 2);
		Assert.InRange(GameObject.Find("Levels").transform.position.x, -5, -3);
		// Dragging 260 pixels right and tapping at (640,360) opens level index 0.
		s.Do("drag 640 360 900 360", "wait 2", "tap 640 360", "wait 3");
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(0, LevelController.levelIndex);
	}

	[Fact]
	public void ALevelShowsItsTitleHelpTutorialTargetsAndTapHints() {
		Session s = new Session("Game").Do("wait 1");
		Assert.Contains("text ImpactTitle \"Level\\n1\"", s.Show());
		Assert.Contains("text TutorialText \"Tap a block", s.Show());
		// Targets are compared in order, red first and then blue.
		Assert.Equal(new[] { Block.Color.Red, Block.Color.Blue }, GameObject.Find("LevelTarget").GetComponent<LevelTarget>().targetBlocks.Select(b => b.color));
		s.Do("wait 1.5");
		// After 2.5 of waiting in all, the tappable block at (3,4) shows an indicator scaled to
		// 0.7, while the block at (4,4) has none.
		Assert.Equal(0.7f, s.Block(3, 4).transform.FindChild("TappableIndicator").localScale.x, 2);
		Assert.Null(s.Block(4, 4).transform.FindChild("TappableIndicator"));
		Transform hand = GameObject.Find("HelpHand").transform;
		Assert.Equal(1, hand.GetComponent<MeshRenderer>().materials[0].color.a, 1);
		Assert.Equal(3, hand.localPosition.x);
	}

	[Fact]
	public void WinningSlidesTheBlocksIntoTheTargetsSavesAndOpensTheNextLevel() {
		// The last tap waits only 0.5, so the win is checked before the slide animations end; the
		// following wait of 6 lets both slides and target sounds play.
		Session s = new Session("Game").Do("wait 1").Tap(3, 4).Tap(7, 7, 0.5f);
		Assert.Equal(Level.State.GameWon, s.Level().state);
		s.Do("wait 6");
		Assert.Equal(2, Played("BlockSlide"));
		Assert.Equal(2, Played("BlockTarget"));
		Assert.True(File.Exists(Path.Combine(s.SaveFolder, "PlayerData.gd")));
		Assert.True(PlayerData.SharedInstance.GetWorldDataById(1).GetLevelData(0).IsCompleted());
		Assert.Equal(1, LevelController.levelIndex);
		// This is the next level's layout, loaded after the win moved levelIndex to 1.
		Assert.Equal("FRed(5,0) FRed(5,-1) FBlue(6,0) FBlue(6,-1) FBlue(6,-2) FGreen(2,3) FGreen(3,3)", s.Blocks());
	}

	[Fact]
	public void LosingShowsGameOverWithItsReason() {
		Session s = new Session("Game", world: 3).Do("wait 1").Tap(4, 4).Tap(8, 4);
		Assert.Contains("Game Over\\n<size=40>More than one block of a colour is left", s.Show());
		Assert.Contains("LevelFail", AudioSource.played);
		// The final tap waits 4 so that the block has time to leave the board.
		s = new Session("Game", world: 2, level: 1).Do("wait 1").Tap(8, 4).Tap(4, 4, 4);
		Assert.Contains("Game Over\\n<size=40>A block left the board", s.Show());
		Assert.Contains("image ImpactBackground", s.Show());
	}

	[Fact]
	public void UndoRestartPauseAndBack() {
		Session s = new Session("Game", world: 3).Do("wait 1").Tap(4, 4);
		Assert.Contains("image Undo UndoButton alpha 1", s.Show());
		s.Do("click Undo", "wait 1");
		Assert.DoesNotContain("image Undo", s.Show());
		Assert.Equal("FRed(4,4) FRed(5,4) NNoColor(6,4) FBlue(7,4) FBlue(8,4)", s.Blocks());
		// Undoing a losing move returns the level to Normal and clears the Game Over text; only
		// the last move is undone, so the first fold remains.
		s.Tap(4, 4).Tap(8, 4).Do("click Undo", "wait 1");
		Assert.Equal(Level.State.Normal, s.Level().state);
		Assert.DoesNotContain("Game Over", s.Show());
		Assert.Equal("FRed(5,4) NNoColor(6,4) FBlue(7,4) FBlue(8,4)", s.Blocks());
		s.Do("click Restart", "wait 2");
		Assert.Equal(5, s.Level().blocks.Count);
		// While paused a tap must not remove a block, so the count stays 5; after Play the same
		// tap drops it to 4.
		s.Do("click Pause", "wait 1").Tap(5, 4);
		Assert.Contains("text LevelTitle \"No Colour\\n\\nLevel\\n1\"", s.Show());
		Assert.Equal(5, s.Level().blocks.Count);
		s.Do("click Play", "wait 1").Tap(5, 4);
		Assert.Equal(4, s.Level().blocks.Count);
		s.Do("click Pause", "wait 1", "click Back", "wait 3");
		Assert.Equal("LevelSelection", Engine.sceneName);
		// From the end level, Back on the pause menu leads to Main instead of LevelSelection.
		new Session("Game", end: true).Do("wait 1", "click Pause", "wait 1", "click Back", "wait 3");
		Assert.Equal("Main", Engine.sceneName);
	}

	[Fact]
	public void WinningTheEndLevelRevealsWorld666() {
		Session s = new Session("Game", end: true);
		// The first two levels of all five worlds are completed beforehand, as winning the end
		// level would need.
		for (int i = 0; i < 5; i++) {
			PlayerData.SharedInstance.GetWorldDataByIndex(i).GetLevelData(0).OnCompleted();
			PlayerData.SharedInstance.GetWorldDataByIndex(i).GetLevelData(1).OnCompleted();
		}
		s.Do("wait 1").Tap(10, 4).Tap(4, 6, 4);
		Assert.Equal("WorldSelection", Engine.sceneName);
		Assert.True(PlayerData.SharedInstance.GetWorldDataById(666).visible);
		s.Do("wait 8");
		Assert.Equal(6, Regex.Matches(s.Show(), "image WorldIndicator").Count);
		Assert.Contains("textmesh Title \"Area\" alpha 1 ", s.Show());
	}

	[Fact]
	public void RealEndPlaysItsFoldsAndGoesBack() {
		Session s = new Session("RealEnd").Do("wait 7");
		Assert.Equal(6, Played("Fold"));
		s.Do("click Back", "wait 1.5");
		Assert.Equal("Main", Engine.sceneName);
	}

	[Fact]
	public void ProgressIsSavedAndLoadedAcrossRuns() {
		Session s = new Session("Game").Do("wait 1").Tap(3, 4).Tap(7, 7, 4);
		new Session(saveFolder: s.SaveFolder);
		Assert.True(PlayerData.SharedInstance.GetWorldDataById(1).GetLevelData(0).IsCompleted());
		Assert.False(PlayerData.SharedInstance.GetWorldDataById(1).GetLevelData(1).IsCompleted());
	}

	[Fact]
	public void TextsComeByKeyFromTheDeviceLanguageAndLabelsFollowAChange() {
		// The UI culture is saved here and restored in finally, with the language reset to "en",
		// so that later tests start in English.
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try {
			// A layout is passed only so that Session copies the resources into the save folder;
			// fr.txt is then written to that copy, not to the shipped files.
			Session s = new Session(layout: "Fold 1 1 Red\n");
			File.WriteAllText(Path.Combine(Engine.resourcesPath, "Localization", "fr.txt"), "Main.Play=Jouer\n");
			CultureInfo.CurrentUICulture = new CultureInfo("fr");
			Engine.LoadScene("Main");
			Assert.Contains("text Label \"Jouer\"", s.Show());
			LanguageManager.Instance.ChangeLanguage(new SmartCultureInfo("en"));
			Assert.Contains("text Label \"Play\"", s.Show());
			// Reads the private OnChangeLanguage delegate by reflection and counts its handlers;
			// leaving Main and loading it again must leave the count unchanged.
			System.Func<int> listeners = () => ((System.Delegate)typeof(LanguageManager).GetField("OnChangeLanguage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LanguageManager.Instance)).GetInvocationList().Length;
			int mainListeners = listeners();
			Engine.LoadScene("Settings");
			Engine.LoadScene("Main");
			Assert.Equal(mainListeners, listeners());
		} finally {
			CultureInfo.CurrentUICulture = culture;
			LanguageManager.Instance.ChangeLanguage(new SmartCultureInfo("en"));
		}
	}

	[Fact]
	public void SoundsComeFromTheListWithoutRepeatsAndMusicCarriesOver() {
		Session s = new Session().Do("wait 5");
		SoundRandomizer randomizer = new SoundRandomizer();
		// With names 1 to 5, five draws must give each of Fold1 to Fold5 exactly once.
		randomizer.Init("Fold", 1, 5);
		string[] names = Enumerable.Range(0, 5).Select(i => randomizer.GetNextSoundName()).ToArray();
		Assert.Equal(new[] { "Fold1", "Fold2", "Fold3", "Fold4", "Fold5" }, names.OrderBy(n => n));
		Assert.All(names, n => Assert.NotNull(AudioManager.SharedInstance.GetAudioClip(n)));
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => AudioManager.SharedInstance.GetAudioClip("Nothing"));
		MusicManager music = MusicManager.SharedInstance;
		s.Do("click Settings", "wait 2");
		Assert.Same(music, MusicManager.SharedInstance);
		// The music must have been started only once across the scene change, since the same
		// MusicManager is kept.
		Assert.Single(AudioSource.played, "Music");
	}

	[Fact]
	public void AnimationsRunInTurnWithTheirDelaysAndRepeats() {
		new Session();
		AnimatedBehaviour behaviour = new GameObject("Animated").AddComponent<AnimatedBehaviour>();
		Transform target = behaviour.transform;
		int runs = 0;
		// After 60 frames, runs of 3 and an x of 3 show that the two-step sequence ran three
		// times, each pass moving the target by 1.
		behaviour.Run(new SequenceAnimation(target, true, 3, new GenericAnimation[] {
			new TranslateLocalByAnimation(target, 0.1f, new Vector3(1, 0, 0)),
			new BlockAnimation(() => runs++)
		}));
		for (int i = 0; i < 60; i++) {
			Engine.Frame();
		}
		Assert.Equal(3, runs);
		Assert.Equal(3, target.localPosition.x, 3);
		// Once the repeats are done, no animation is left registered for the target.
		Assert.Equal(0, behaviour.GetAnimationCount(target));
	}
}
