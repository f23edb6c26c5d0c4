using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Lays one block per level in a row LEVEL_INTERVAL_X apart inside levelsTransform and scrolls that
/// container sideways. Tapping a block loads the Game scene for that world and level.
/// </summary>
public class LevelSelectionController : SceneController {
	public const float LEVEL_INTERVAL_X = 4f;
	public const float TARGET_SCROLL_SPEED = 0.8f;
	public const float ADJUST_SCROLL_SPEED = 0.15f;

	private enum State { Normal, Exiting }

	private Touch? startTouch;
	private Vector2 startTouchPoint;

	/// <summary>
	/// Static so the previous scene can set it before loading this one. Defaults to world 1.
	/// </summary>
	public static int worldId = 1;

	public Text worldTitle;
	public Image worldProgress;
	public Image worldProgressBackground;
	public Transform levelsTransform;
	private List<Transform> levelTransforms;
	private float scrollX;
	private float scrollV;
	private int targetLevelIndex;
	private int levelIndex;
	private int previousLevelIndex;
	private int levelCount;

	private State state;

	protected override void TouchBegan (Touch? touch, Vector2 touchPoint) {
		this.startTouch = touch;
		this.startTouchPoint = touchPoint;
	}

	protected override void TouchMoved (Touch? touch, Vector2 touchPoint) {
		// Moves from other fingers are ignored. A null touch is never filtered.
		if (touch != null && touch.Value.fingerId != startTouch.Value.fingerId) {
			return;
		}

		// Velocity follows the drag distance from the start point, not the last frame. A 200 px
		// drag gives 0.2.
		scrollV = (touchPoint.x - startTouchPoint.x) * 0.001f;
	}

	protected override void TouchEnded (Touch? touch, Vector2 touchPoint) {
		// Taps and swipes are ignored while scrolled past either edge, so the bounce-back in
		// Update finishes first.
		if (!ScrollPositionInBounds())
			return;

		// Releases more than 20 px from the start count as swipes, and shorter ones as taps.
		float touchInterval = Vector2.Distance(touchPoint, startTouchPoint);
		// Ignore touches with some length
		if (touchInterval > 20f) {
			// if the input was a swipe, make the grid move slightly to the direction of the swipe
			Vector2 touchVector = touchPoint - startTouchPoint;
			// A 100 px swipe sets the velocity to 20 units per second before drag slows it.
			float newScrollV = touchVector.x * 0.2f;
			scrollV = newScrollV;
			audioSource.Play("Swipe");
		}
		// if it's a single touch
		else {
			// check if it was targeted towards a level block
			if (Mathf.Abs(touchPoint.y - Screen.height / 2f) < 150) {
				Vector3 realTouchPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPoint.x, touchPoint.y, levelsTransform.position.z));
				int closestLevelIndex;
				float distanceX;
				// Passing container x minus touch x makes the distance the gap between the touch
				// and block i in world x.
				GetClosestLevelIndex(levelsTransform.position.x - realTouchPoint.x, out closestLevelIndex, out distanceX);
				if (distanceX < 90f) {
					// Exiting stops Update from scrolling and makes Back ignore later presses.
					state = State.Exiting;
					audioSource.Play("ButtonClick");
					// animate not touched level blocks outside
					for (int i = 0; i < levelTransforms.Count; i++) {
						// The chosen block grows to 1.2 times its scale, and every other block
						// shrinks to zero.
						Run (new ScaleAnimation(levelTransforms [i], 0.6f, i == closestLevelIndex ? levelTransforms [i].localScale.x * 1.2f : 0f));
					}
					// fade world title and progress bar away
					Run (new CanvasTextFadeToAnimation(worldTitle.transform, 0.6f, 0f));
					Run (new CanvasImageFadeToAnimation(worldProgress.transform, 0.6f, 0f));
					Run (new CanvasImageFadeToAnimation(worldProgressBackground.transform, 0.6f, 0f));
					// animate level blocks into place, then zoom in the camera, wait a little and return to the scene
					Run (new SequenceAnimation(new GenericAnimation[] {
						new TranslateToAnimation(levelsTransform, 0.6f, new Vector3(-LevelPositionX(closestLevelIndex), levelsTransform.position.y, levelsTransform.position.z)),
						new CameraFadeToOrthographic(Camera.main.transform, 0.3f, 6f),
						new DelayAnimation(0.2f),
						new BlockAnimation(() => { 
							// Exit ignores repeat calls, so only the first exit request loads a
							// scene.
							sceneTransition.Exit(new BlockAnimation(() => {
								// The static fields must be set before LoadScene, because the Game
								// scene reads them.
								LevelController.worldId = worldId;
								LevelController.levelIndex = closestLevelIndex;
								SceneManager.LoadScene("Game");
							}));
						})
					}));
				}
			}
		}
	}

	public void Back() {
		// Once a level is opening, Back does nothing, so two scene loads can't start.
		if (state != State.Normal)
			return;

		OnButtonClick(delegate {
			state = State.Exiting;
			sceneTransition.Exit(new BlockAnimation(delegate {
				SceneManager.LoadScene("WorldSelection");
			}));
		});
	}

	// Use this for initialization
	void Start () {
		WorldData worldData = WorldsData.SharedInstance.GetWorldDataById(worldId);
		worldTitle.text = worldData.Name;
		// Fraction of completed levels. For example, 3 of 12 gives a fill of 0.25.
		worldProgress.GetComponent<Image>().fillAmount = (float)(PlayerData.SharedInstance.GetWorldDataById(worldId).CompletedLevels()) / (float)(WorldsData.SharedInstance.GetWorldDataById(worldId).levelCount);
		levelTransforms = new List<Transform>();
		levelCount = worldData.levelCount;
		// -1 means there is no auto-scroll target. It stays -1 when every level is completed.
		targetLevelIndex = -1;
		float offsetX = 0;
		for (int i = 0; i < levelCount; i++) {
			CreateLevelBlock(offsetX, i);
			offsetX += LEVEL_INTERVAL_X;
			// if this level isn't completed and there's no target level yet, set this as the target level so the screen scrolls to this level slowly at the start
			if (targetLevelIndex == -1 && !PlayerData.SharedInstance.GetWorldDataById(worldId).GetLevelData(i).IsCompleted()) {
				targetLevelIndex = i;
			}
		}
		// -1 makes the first Update treat the closest level as newly selected.
		previousLevelIndex = -1;
	}

	private void CreateLevelBlock(float x, int levelIndex) {
		GameObject levelBlockPrefab = Resources.Load("LevelBlock") as GameObject;
		// SetParent with worldPositionStays false keeps (x, 0, -6) as a position local to
		// levelsTransform.
		GameObject levelBlock = (GameObject)Instantiate(levelBlockPrefab, new Vector3(x, 0, -6), Quaternion.identity);
		levelBlock.transform.SetParent(levelsTransform, false);
		// set the number text for this block
		levelBlock.transform.FindChild("Text").GetComponent<TextMesh>().text = Convert.ToString(levelIndex + 1);
		
		// get the extra block object, move and rotate it
		Transform extraBlockTransform = levelBlock.transform.FindChild("ExtraBlock");
		// The extra block sits at z +1 on even levels and -1 on odd ones.
		extraBlockTransform.transform.localPosition = new Vector3(0, 0, ((levelIndex % 2 == 0) ? 1 : -1));

		if (PlayerData.SharedInstance.GetWorldDataById(worldId).GetLevelData(levelIndex).IsCompleted()) {
			SetBlockMaterial(levelBlock.transform, "LevelCompleteBlock");
			// set the extra block material
			SetBlockMaterial(extraBlockTransform, "LevelCompleteBlock");
		}
		else {
			SetBlockMaterial(levelBlock.transform, "LevelBlock");
			// set the extra block material
			SetBlockMaterial(extraBlockTransform, "LevelBlock");
		}

		// store the transform
		levelTransforms.Add(levelBlock.transform);
	}

	/// <summary>
	/// Slot 0 takes the top material and slot 1 takes the "Side" one. Both keys must exist in
	/// MaterialCache.
	/// </summary>
	private void SetBlockMaterial(Transform transform, string materialName) {
		transform.GetComponent<MeshRenderer>().materials = new Material[] {
			MaterialCache.SharedInstance.GetMaterial(materialName),
			MaterialCache.SharedInstance.GetMaterial(materialName + "Side")
		};
	}

	/// <summary>
	/// For example, level index 3 sits at x 12.
	/// </summary>
	private float LevelPositionX(int levelIndex) {
		return LEVEL_INTERVAL_X * levelIndex;
	}

	private bool ScrollPositionInBounds() {
		// Valid scroll range runs from -4 * levelCount up to 3. With 10 levels that is -40..3, one
		// interval past the last block at -36.
		return scrollX <= 3f && scrollX >= -LEVEL_INTERVAL_X * levelCount;
	}

	private void Scroll(float x) {
		levelsTransform.position = new Vector3(scrollX, levelsTransform.position.y, levelsTransform.position.z);
	}

	/// <summary>
	/// With levelCount 0 this returns index -1 and float.MaxValue.
	/// </summary>
	private void GetClosestLevelIndex(float positionX, out int levelIndex, out float minDistanceX) {
		levelIndex = -1;
		minDistanceX = float.MaxValue;
		// search for the closest level given the position
		for (int i = 0; i < levelCount; i++) {
			// A block is centred when the container x equals minus its position, so the distance
			// is |x_i + positionX|.
			float tmpMinDistanceX = Mathf.Abs(LevelPositionX(i) + positionX);
			if (tmpMinDistanceX < minDistanceX) {
				levelIndex = i;
				minDistanceX = tmpMinDistanceX;
			}
		}
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();

		if (state == State.Exiting)
			return;

		float minDistanceX;
		// Tracks the block currently nearest the world origin.
		GetClosestLevelIndex(scrollX, out levelIndex, out minDistanceX);

		// if no target level is set
		if (targetLevelIndex == -1) {
			// if we're collider with the right or left side of the screen, use force to make the screen bounce back
			if (scrollX > 3f) {
				// The push of 2.5 per frame is not scaled by deltaTime, so it repeats every frame
				// until the scroll is back in bounds.
				scrollV -= 2.5f;
			}
			else if (scrollX < -LEVEL_INTERVAL_X * levelCount) {
				scrollV += 2.5f;
			}
			scrollX += scrollV * Time.deltaTime;
			// apply drag to the screen
			scrollV *= 0.9f;
			Scroll(scrollX);
		}
		else {
			// Grab the target level and see how far is the screen away from it
			float distance = LevelPositionX(targetLevelIndex) + scrollX;
			// If the distance is not small, make the screen go towards it slowly
			if (Mathf.Abs(distance) > 1) {
				// Steps of 0.8 can't jump over the ±1 window, so the target is always reached. For
				// example, from 1.1 one step lands at 0.3.
				scrollX -= Mathf.Sign(distance) * TARGET_SCROLL_SPEED;
				Scroll(scrollX);
			}
			// If the distance is small, clear the target
			else {
				// The target is never set again, so free scrolling takes over for good.
				targetLevelIndex = -1;
			}
		}

		// Runs only when the nearest level changes.
		if (levelIndex != previousLevelIndex) {
			// if the selected level is solved, move the extra block down
			if (PlayerData.SharedInstance.GetWorldDataById(worldId).GetLevelData(levelIndex).IsCompleted()) {
				Transform extraBlockTransform = levelTransforms[levelIndex].FindChild("ExtraBlock");
				// if the extra block is not down and there's no animation playing inside, run the animation
				if (extraBlockTransform.localPosition != Vector3.zero && GetAnimationCount(extraBlockTransform) == 0) {
					// Slides the extra block to its local origin over 0.4 s.
					Run(new TranslateLocalToAnimation(extraBlockTransform, 0.4f, Vector3.zero));
				}
			}

			previousLevelIndex = levelIndex;
		}
	}
}
