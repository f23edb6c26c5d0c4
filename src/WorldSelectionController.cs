/*
 * Runs a world picker that scrolls sideways. Start creates a preview for each visible world and
 * sets an auto-scroll target at the next incomplete world. Each frame, Update either steps toward
 * targetWorldIndex or runs free scrolling with velocity, damping, a push back from the edges and a
 * snap to the nearest world. When the nearest world changes, Update swaps the shown preview, the
 * progress bar and the indicator. The touch handlers turn drags into velocity and turn a short tap
 * near the centre into a scene exit, which runs at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldSelectionController : SceneController {
	/// <summary>
	/// Scroll x that centres world 0; world i centres at -12 - 16 * i, for example world 2 at -44.
	/// </summary>
	private const float FIRST_WORLD_X = -12f;
	private const float WORLD_UI_INTERVAL_X = 16f;
	/// <summary>
	/// Added once per frame, not scaled by frame time.
	/// </summary>
	private const float TARGET_SCROLL_SPEED = 0.4f;
	private const float ADJUST_SCROLL_SPEED = 0.11f;

	public Transform worldsTransform;
	public Image worldProgress;
	public WorldIndicators worldIndicators;

	private List<WorldUI> worldUIs;
	private float scrollX;
	private float scrollV;
	private int worldIndex;
	private int previousWorldIndex;
	private State state;
	private Touch? startTouch;
	private Vector2 startTouchPoint;
	private Vector2 previousTouchPoint;

	/// <summary>
	/// -1 means free scrolling; any other index makes Update auto-scroll there and makes the touch
	/// handlers ignore input.
	/// </summary>
	public static int targetWorldIndex = -1;



	void Start() {
		worldUIs = new List<WorldUI> ();
		for(int i = 0; i < WorldsData.SharedInstance.Count(); ++i) {
			WorldData worldData = WorldsData.SharedInstance.GetWorldDataByIndex(i);
			PlayerWorldData playerWorldData = PlayerData.SharedInstance.GetWorldDataById(worldData.id);
			
			if(playerWorldData.visible) {
				GameObject go = (GameObject)Instantiate(Resources.Load("WorldUI"), 
					new Vector3(i * WORLD_UI_INTERVAL_X, 0f, 0f), Quaternion.identity);
				string scriptName = "WorldUI" + worldData.id;
				// The component class is found by name, so world id n needs a class named WorldUI
				// followed by n.
				go.AddComponent(System.Type.GetType(scriptName));
				WorldUI worldUI = (WorldUI)go.GetComponent(scriptName);

				worldUI.Init(worldData);

				worldUI.transform.SetParent(worldsTransform, false);
				worldUIs.Add(worldUI);
			}
		}
		worldIndicators.Init(worldUIs.Count);

		scrollX = WorldPositionX(0);
		previousWorldIndex = -1;
		targetWorldIndex = PlayerData.SharedInstance.GetNextIncompleteWorldIndex();
	}

	private float WorldPositionX(int worldIndex) {
		return FIRST_WORLD_X - WORLD_UI_INTERVAL_X * worldIndex;
	}

	private void Scroll(float x) {
		worldsTransform.position = new Vector3(scrollX, worldsTransform.position.y, worldsTransform.position.z);
	}

	/// <summary>
	/// Ties keep the lower index because the test is strict: at x = -20, worlds 0 and 1 are both 8
	/// away and world 0 wins. With no worlds the result is -1.
	/// </summary>
	private void GetClosestWorldIndex(float positionX, out int worldIndex, out float minDistanceX) {
		worldIndex = -1;
		minDistanceX = float.MaxValue;
		for(int i = 0; i < worldUIs.Count; ++i) {
			float distanceX = Mathf.Abs(WorldPositionX(i) - positionX);
			if(distanceX < minDistanceX) {
				worldIndex = i;
				minDistanceX = distanceX;
			}
		}
	}

	protected override void Update() {
		base.Update();

		float distanceX;
		GetClosestWorldIndex(scrollX, out worldIndex, out distanceX);
		
		if(targetWorldIndex == -1) {
			// Past either end, a constant push of 3.5 per frame moves the view back inside.
			if(scrollX > FIRST_WORLD_X) {
				scrollV -= 3.5f;
			}
			else if(scrollX < WorldPositionX(worldUIs.Count - 1)) {
				scrollV += 3.5f;
			}
			else {
				// A spring toward the nearest world that stops acting within 0.3, so the view can
				// settle.
				float difference = WorldPositionX(worldIndex) - scrollX;
				if(Mathf.Abs(difference) > 0.3f) {
					scrollV += difference * ADJUST_SCROLL_SPEED;
				}
			}
			// Velocity moves the view by frame time and then loses 15% each frame.
			scrollX += scrollV * Time.deltaTime;
			scrollV *= 0.85f;
			Scroll(scrollX);
		}
		else {
			float xDifference = WorldPositionX(targetWorldIndex) - scrollX;
			float xMagnitude = Mathf.Abs(xDifference);
			// For example, going from world 0 at -12 to world 1 at -28 takes 16 / 0.4 = 40 frames.
			// Reaching the target clears it, which returns control to free scrolling.
			if(xMagnitude > 0.3f) {
				scrollX += Mathf.Sign(xDifference) * TARGET_SCROLL_SPEED;
				Scroll(scrollX);
			}
			else {
				targetWorldIndex = -1;
			}
		}

		// The selection does not change during the exit animation.
		if(worldIndex != previousWorldIndex && state != State.Exiting) {
			worldUIs[worldIndex].Show(audioSource);
			if(previousWorldIndex != -1) {
				worldUIs[previousWorldIndex].Hide();
			}

			// Fraction of levels completed; 3 of 12 gives 0.25.
			worldProgress.GetComponent<Image>().fillAmount =
				(float)PlayerData.SharedInstance.GetWorldDataByIndex(worldIndex).CompletedLevels() /
				(float)WorldsData.SharedInstance.GetWorldDataByIndex(worldIndex).levelCount;

			worldIndicators.ChangeSelectedWorldIndex(worldIndex, previousWorldIndex);

			previousWorldIndex = worldIndex;
		}

		// Drives the demo script of the world nearest the view every frame.
		worldUIs[worldIndex].UpdateLevel();
	}

	protected override void TouchBegan(Touch? touch, Vector2 touchPoint) {
		if(targetWorldIndex != -1 || state == State.Exiting) {
			return;
		}

		startTouch = touch;
		startTouchPoint = touchPoint;
		previousTouchPoint = touchPoint;
	}

	/// <summary>
	/// Drags are ignored while the view is past either end, so the edge push is not overridden.
	/// </summary>
	protected override void TouchMoved(Touch? touch, Vector2 touchPoint) {
		if(targetWorldIndex != -1 || state == State.Exiting ||
			scrollX > FIRST_WORLD_X || scrollX < WorldPositionX(worldUIs.Count - 1)) {
			return;
		}

		// Only the finger that started the gesture steers; a null touch skips this check.
		if(touch != null && touch.Value.fingerId != startTouch?.fingerId) return;

		// Velocity comes from movement since the last event: 200 pixels gives 260, which the clamp
		// cuts to 230.
		scrollV = (touchPoint.x - previousTouchPoint.x) * 1.3f;
		scrollV = Mathf.Clamp(scrollV, -230f, 230f);

		previousTouchPoint = touchPoint;
	}

	protected override void TouchEnded(Touch? touch, Vector2 touchPoint) {
		if(targetWorldIndex != -1 || state == State.Exiting) {
			return;
		}

		// A move over 20 pixels counts as a swipe. Anything shorter counts as a tap, which must
		// land within 90 pixels of the screen's vertical centre and within 8 units of the world
		// origin.
		float distance = Vector2.Distance(touchPoint, startTouchPoint);
		if(distance > 20f) {
			audioSource.Play("Swipe");
		}
		else if(Mathf.Abs(touchPoint.y - Screen.height / 2f) < 90f) {
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(new Vector3(touchPoint.x, touchPoint.y, worldsTransform.position.z));
			if(Mathf.Abs(worldPosition.x) < 8f) {
				audioSource.Play("ButtonClick");
				ExitScene(new BlockAnimation(delegate{
					WorldData worldData = WorldsData.SharedInstance.GetWorldDataByIndex(worldIndex);
					PlayerWorldData playerWorldData = PlayerData.SharedInstance.GetWorldDataById(worldData.id);
					LevelSelectionController.worldId = playerWorldData.id;
					
					// A finished world opens level selection; otherwise play starts at its first
					// incomplete level.
					if(playerWorldData.CompletedLevels() == worldData.levelCount) 
						SceneManager.LoadScene("LevelSelection");
					else {
						LevelController.worldId = playerWorldData.id;
						LevelController.levelIndex = playerWorldData.GetFirstIncompleteLevelIndex();
						SceneManager.LoadScene("Game");
					}
				}));
			}
		}
	}

	public void Back() {
		audioSource.Play("ButtonClick");
		ExitScene(new BlockAnimation(delegate{
			SceneManager.LoadScene("Main");
		}));
	}

	private void ExitScene(BlockAnimation onFadeEnd) {
		// Only the first call goes through; later calls return at once because state stays
		// Exiting.
		if(state != State.Normal) {
			return;
		}

		state = State.Exiting;

		audioSource.Play("PerspectiveChange");

		// The camera change, a half-second pause and the scene transition run in order, and
		// onFadeEnd runs last.
		Run(new SequenceAnimation(
			new CameraFadeToOrthographic(Camera.main.transform, 0.3f, 7.5f),
			new DelayAnimation(0.5f),
			new BlockAnimation(delegate{
				sceneTransition.Exit(onFadeEnd);
			})
		));
	}

	private enum State {
		Normal,
		Exiting
	}
}
