/*
 * Plays the closing scene: it loads the RealEnd layout into the End level object, and Update
 * clicks six blocks in a fixed order, 0.7 s apart, after an initial 1.5 s wait. Back fades to the
 * main scene and ignores repeated presses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RealEndController : SceneController {

	private enum State { Normal, Exiting }

	private Level level;

	private float stepTimeElapsed;
	private int step;
	/// <summary>
	/// Once step passes this value Update stops early; step 7 only adds a 0.2 s pause.
	/// </summary>
	private int MAX_STEP = 7;
	private State state;

	public void Back() {
		if (state != State.Normal)
			return;

		// Set before the fade starts so that later presses hit the check above.
		state = State.Exiting;
		sceneTransition.Exit(new BlockAnimation(delegate {
			SceneManager.LoadScene("Main");
		}));
	}

	// Use this for initialization
	void Start () {
		// load the level
		GameObject levelGameObject = GameObject.Find("End");
		level = levelGameObject.GetComponent<Level>();
		level.Init(false, null);

		// parse the raw text
		LevelLoader.Load(level, "RealEnd");
		level.LinkBlocks();
		level.SetState(Level.State.Starting);
	}

	private void AdvanceStep() {
		step += 1;
		stepTimeElapsed = 0;
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();

		if (step > MAX_STEP)
			return;

		stepTimeElapsed += Time.deltaTime;
		switch (step) {
			case 0:
				if (stepTimeElapsed > 1.5f) {
					AdvanceStep();
				}
				break;
			case 1:
				// These clicks are timed rather than waiting for blocks to settle. Index 0 is
				// taken directly, so each grid point must hold a block.
				Block block1 = level.BlocksAt(new Vector2(4, 1))[0];
				block1.OnClick();
				AdvanceStep();
				break;
			case 2:
				if (stepTimeElapsed < 0.7f)
					return;
				Block block2 = level.BlocksAt(new Vector2(7, 2))[0];
				block2.OnClick();
				AdvanceStep();
				break;
			case 3:
				if (stepTimeElapsed < 0.7f)
					return;
				Block block3 = level.BlocksAt(new Vector2(11, 2))[0];
				block3.OnClick();
				AdvanceStep();
				break;
			case 4:
				if (stepTimeElapsed < 0.7f)
					return;
				Block block4 = level.BlocksAt(new Vector2(4, 6))[0];
				block4.OnClick();
				AdvanceStep();
				break;
			case 5:
				if (stepTimeElapsed < 0.7f)
					return;
				Block block5 = level.BlocksAt(new Vector2(8, 6))[0];
				block5.OnClick();
				AdvanceStep();
				break;
			case 6:
				if (stepTimeElapsed < 0.7f)
					return;
				Block block6 = level.BlocksAt(new Vector2(12, 7))[0];
				block6.OnClick();
				AdvanceStep();
				break;
			case 7:
				if (stepTimeElapsed < 0.2f)
					return;
				AdvanceStep();
				break;
		}
	}
}
