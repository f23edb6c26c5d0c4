// The scenes, built by name when loaded, as the Unity scene files would hold them: each with its camera,
// scene transition, audio source, music manager and controller, and the controller's fields wired.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each registered callback builds a scene's objects at load, mostly as roots with no parent, and
/// wires the controller's public fields to the objects it needs. Every scene calls Common first,
/// then builds its controller and canvases.
/// </summary>
public static class Scenes {
	public static void Register() {
		Engine.RegisterScene("VELRONIX", () => {
			Common();
			// The logo sits on a canvas of its own, apart from the transition canvas that Common
			// makes.
			Build.Image("Logo", Canvas(), 1, "VelronixLogo");
			Build.Component<VELRONIXController>("VELRONIXController");
		});
		Engine.RegisterScene("Main", () => {
			Common();
			Build.Level("FoldTitle", new Vector3(-7, 3, 14));
			MainController controller = Build.Component<MainController>("MainController");
			// The letters end spread out, the outer ones farther.
			controller.letterXPositions = new[] { -8, -3, 2, 5 };
			// Each call to Canvas makes a new root canvas, so a scene may hold several objects
			// named "Canvas".
			Transform canvas = Canvas();
			// A button's image takes the sprite named after it plus "Button" (here "PlayButton"),
			// and the shell's click command finds it by its object name, "Play".
			Build.Button("Play", canvas, controller.OnPlayButtonClick, "Main.Play");
			Build.Button("Settings", canvas, controller.OnSettingsButtonClick, "Main.Settings");
			controller.exitButton = Build.Button("Exit", canvas, controller.OnExitButtonClick, "Main.Exit");
		});
		Engine.RegisterScene("Settings", () => {
			Common();
			SettingsController controller = Build.Component<SettingsController>("SettingsController");
			Transform canvas = Canvas();
			// The volume buttons get no label key, so they have no Label child.
			controller.fxVolumeButtonTransform = Build.Button("FxVolume", canvas, controller.OnFxVolumeButtonClick).transform;
			controller.musicButtonTransform = Build.Button("Music", canvas, controller.OnMusicVolumeButtonClick).transform;
			controller.resetGameButtonTransform = Build.Button("ResetGame", canvas, controller.OnResetGameButtonClick, "Settings.ResetGame").transform;
			controller.creditsButtonTransform = Build.Button("Credits", canvas, controller.OnCreditsButtonClick, "Settings.Credits").transform;
			Build.Button("Back", canvas, controller.OnBackButtonClick, "Button.Back");
			// An overlay starts at alpha 0 with raycasts blocked off, so the shell's click command
			// cannot reach Yes or No until the controller shows it.
			Transform resetGame = Build.Overlay("ResetGameCanvas", canvas);
			controller.resetGameCanvas = resetGame.GetComponent<Canvas>();
			Build.Text("ResetGameQuestion", resetGame, 1, "Settings.ResetGameQuestion");
			Build.Button("Yes", resetGame, controller.OnResetGameYesButtonClick, "Settings.Yes");
			Build.Button("No", resetGame, controller.OnResetGameNoButtonClick, "Settings.No");
			Transform credits = Build.Overlay("CreditsCanvas", canvas);
			controller.creditsCanvas = credits.GetComponent<Canvas>();
			// Job and author start transparent, with no translation key.
			controller.job = Build.Text("Job", credits, 0);
			controller.author = Build.Text("Author", credits, 0);
			// Its name differs from the scene's own Back button, so the click command can tell the
			// two apart.
			Build.Button("CreditsBack", credits, controller.OnCreditsBackButtonClick, "Button.Back");
		});
		Engine.RegisterScene("WorldSelection", () => {
			Common();
			WorldSelectionController controller = Build.Component<WorldSelectionController>("WorldSelectionController");
			// The centred world's demo lies around the screen's middle.
			controller.worldsTransform = Build.Object("Worlds").transform;
			controller.worldsTransform.localPosition = new Vector3(-12, 12, 20);
			// Turned like a Level, so children laid out on the grid have x to the right and y down
			// the screen.
			controller.worldsTransform.localRotation = Quaternion.Euler(-90, 0, 0);
			Transform canvas = Canvas();
			// Here the progress background is not kept in a field, unlike in LevelSelection.
			Build.Image("WorldProgressBackground", canvas, 0.39f);
			controller.worldProgress = Build.Image("WorldProgress", canvas);
			controller.worldIndicators = Build.Component<WorldIndicators>("WorldIndicators", canvas);
			Build.Button("Back", canvas, controller.Back, "Button.Back");
		});
		Engine.RegisterScene("LevelSelection", () => {
			Common();
			LevelSelectionController controller = Build.Component<LevelSelectionController>("LevelSelectionController");
			// The level blocks stand across the screen's middle.
			controller.levelsTransform = Build.Object("Levels").transform;
			controller.levelsTransform.localPosition = new Vector3(0, 6, 14);
			controller.levelsTransform.localRotation = Quaternion.Euler(-90, 0, 0);
			Transform canvas = Canvas();
			controller.worldTitle = Build.Text("WorldTitle", canvas);
			controller.worldProgressBackground = Build.Image("WorldProgressBackground", canvas, 0.39f);
			controller.worldProgress = Build.Image("WorldProgress", canvas);
			Build.Button("Back", canvas, controller.Back, "Button.Back");
		});
		Engine.RegisterScene("Game", () => {
			Common();
			LevelController controller = Build.Component<LevelController>("LevelController");
			// The level and the targets share this position and rotation, so LevelTarget's column
			// at BOUNDS_MAX_X + 2 in local grid units stands just right of the board.
			Vector3 boardPosition = new Vector3(-9, 4, 14);
			controller.level = Build.Level("Level", boardPosition);
			GameObject helpHand = Build.Box("HelpHand", controller.level.transform);
			// The help hand is a child of the level and starts with a transparent material.
			helpHand.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);
			controller.helpHand = helpHand.AddComponent<HelpHand>();
			// The targets stand beside the board, outside the level so that clearing it keeps them.
			controller.levelTarget = Build.Component<LevelTarget>("LevelTarget");
			controller.levelTarget.transform.localPosition = boardPosition;
			controller.levelTarget.transform.localRotation = controller.level.transform.localRotation;
			Transform canvas = Canvas();
			// In this scene the progress bar starts transparent.
			controller.worldProgressBackground = Build.Image("WorldProgressBackground", canvas, 0);
			controller.worldProgress = Build.Image("WorldProgress", canvas, 0);
			controller.restartButton = Build.Button("Restart", canvas, controller.OnRestartButtonClick);
			controller.undoButton = Build.Button("Undo", canvas, controller.OnUndoButtonClick);
			controller.pauseButton = Build.Button("Pause", canvas, controller.OnPauseButtonClick);
			controller.tutorialText = Build.Text("TutorialText", canvas, 0).gameObject.AddComponent<TutorialText>();
			// The impact title and its background are children of this object; RunTitleAnimation
			// fades the title to 1 and the background to 0.7.
			ImpactAnimation impactAnimation = Build.Component<ImpactAnimation>("ImpactAnimation", canvas);
			impactAnimation.background = Build.Image("ImpactBackground", impactAnimation.transform, 0);
			impactAnimation.titleText = Build.Text("ImpactTitle", impactAnimation.transform, 0);
			controller.impactAnimation = impactAnimation;
			Transform pause = Build.Overlay("PauseMenu", canvas);
			// Play and Back here call the PauseMenu, not the controller, and the level title lives
			// in the pause overlay, so it is seen only while that overlay is shown.
			PauseMenu pauseMenu = pause.gameObject.AddComponent<PauseMenu>();
			controller.pauseMenu = pauseMenu;
			controller.levelTitleText = Build.Text("LevelTitle", pause);
			Build.Button("Play", pause, pauseMenu.OnPlayButtonClick, "Game.Play");
			Build.Button("Back", pause, pauseMenu.OnBackButtonClick, "Button.Back");
		});
		Engine.RegisterScene("RealEnd", () => {
			Common();
			Build.Level("End", new Vector3(-8, 4, 12));
			RealEndController controller = Build.Component<RealEndController>("RealEndController");
			Build.Button("Back", Canvas(), controller.Back, "Button.Back");
		});
	}

	/// <summary>What every scene holds: camera, transition, sound effects and music.</summary>
	private static void Common() {
		// The camera comes first, then a SceneTransition image at alpha 0 on a canvas of its own,
		// an audio source for sound effects, and the music.
		Build.Camera();
		Build.Image("SceneTransition", Canvas("TransitionCanvas"), 0).gameObject.AddComponent<SceneTransition>();
		Build.Object("AudioSource").AddComponent<AudioSource>().gameObject.AddComponent<SceneAudioSource>();
		GameObject music = Build.Object("MusicManager");
		// The clip is loaded from the "Music" resource and set on the AudioSource before
		// MusicManager is added next to it.
		music.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Music");
		music.AddComponent<MusicManager>();
	}

	/// <summary>
	/// Makes a new root object holding only a Canvas component and returns its transform.
	/// </summary>
	private static Transform Canvas(string name = "Canvas") {
		return Build.Component<Canvas>(name).transform;
	}
}
