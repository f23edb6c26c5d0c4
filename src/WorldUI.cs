/*
 * Base class for an animated world preview that plays its own level as a demo. Init loads the
 * level file named after the world id, sets the title and finds the play button. Show starts the
 * level and Hide pauses it, and both fade the title and the button. Subclasses script UpdateLevel
 * with step and stepTimeElapsed, which AdvanceStep moves forward and resets. Hide does not reset
 * step, so showing the preview again continues the script where it stopped.
 */
using UnityEngine;

public abstract class WorldUI : AnimatedBehaviour {

	protected Level level;
	private TextMesh title;
	private Transform playButtonTransform;
	protected bool initialized;
	public State state;

	protected float stepTimeElapsed;
	protected int step;



	public void Init (WorldData worldData) {

		level = transform.GetComponent<Level>();
		level.Init(false, delegate{
			// The Level callback sets this flag; subclass scripts do nothing until it is set.
			initialized = true;
		});
		LevelLoader.Load(level, "World" + worldData.id);
		level.LinkBlocks();

		title = transform.FindChild("Title").GetComponent<TextMesh>();
		title.text = worldData.Name;
		playButtonTransform = transform.FindChild("PlayButton");
	}

	public virtual void Show(SceneAudioSource audioSource) {
		state = State.Showing;

		level.SetState(Level.State.Starting);
		level.SetAudioSource(audioSource);

		// Once the script has moved past its first step, showing the preview again brings the
		// title back at once; otherwise a later step of the script fades it in.
		if(step > 0) ShowTitle();
		ShowPlayButton();
	}

	public void Hide() {
		state = State.None;

		level.SetState(Level.State.Paused);
		level.SetAudioSource(null);

		HideTitle();
		HidePlayButton();
	}

	protected void ShowTitle() {
		// Keeps a scripted title step from fading the title in after Hide.
		if(state != State.Showing) return;

		StopAnimations(title.transform);
		Run(new TextMeshFadeToAnimation(title.transform, 1f, 1f));
	}

	protected void HideTitle() {
		StopAnimations(title.transform);
		Run(new TextMeshFadeToAnimation(title.transform, 1f, 0f));
	}

	public void ShowPlayButton() {
		StopAnimations(playButtonTransform);
		// The button fades only to a 0.25 tint, not to full.
		Run(new MaterialTintFadeToAnimation(playButtonTransform, 1f, 0.25f));
	}

	public void HidePlayButton() {
		StopAnimations(playButtonTransform);
		Run(new MaterialTintFadeToAnimation(playButtonTransform, 1f, 0f));
	}

	protected void AdvanceStep() {
		step++;
		stepTimeElapsed = 0f;
	}

	public abstract void UpdateLevel();

	public enum State {
		None,
		Showing
	}
}
