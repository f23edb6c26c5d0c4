/*
 * Runs the game scene around a Level. It loads the level for the current worldId and levelIndex,
 * turns taps into block clicks and drives the undo, restart, pause and back buttons. LoadLevel
 * passes Level.Init a callback, so wins and losses come back here. A win leads to
 * AdvanceToNextLevel, which saves progress, slides the coloured blocks onto the level target, and
 * then picks the next level or scene through CheckNextScene. The static worldId, levelIndex and
 * isEnd carry that choice across scene loads. The controller's own state gates input: taps act
 * only while InLevel, and most buttons as well.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : SceneController
{
	public enum State
	{
		BetweenLevels,
		InLevel,
		Paused,
		Exiting
	}

	public const float FOLD_SPEED = 7.0f;
	public const float EXPAND_SPEED = 7.0f;
	public const float NO_COLOR_SPEED = 6.0f;
	public const float AREA_COLOR_SPEED = 0.8f;
	public const float WIND_SPEED = 5.5f;
	public const float ROTATE_SPEED = 5.0f;

	/// <summary>
	/// When true, the scene loads the level named End. LoadLevel then hides restart and skips
	/// titles and hints, losses show no banner, and a win leads to WorldSelection.
	/// </summary>
	public static bool isEnd = false;
	public static int  worldId = 1;
	public static int levelIndex = 27;

	public PauseMenu pauseMenu;
	public Button restartButton, undoButton, pauseButton;
	public Text levelTitleText;
	public Image worldProgress, worldProgressBackground;
	public ImpactAnimation impactAnimation;
	public HelpHand helpHand;
	public TutorialText tutorialText;
	public Level level;
	public LevelTarget levelTarget;
	private SoundRandomizer blockSlideRandomizer;
	private SoundRandomizer blockTargetRandomizer;
	private int placedBlocks;
	/// <summary>
	/// Seconds since the tappable highlights were last refreshed in Update.
	/// </summary>
	private float timeSinceLastTapCheck;

	public State state = State.InLevel;

	protected override void TouchBegan(Touch? touch, Vector2 touchPoint)
	{
		if (state != State.InLevel || level.state != Level.State.Normal)
		{
			return;
		}
	}

	protected override void TouchMoved(Touch? touch, Vector2 touchPoint)
	{
		if (state != State.InLevel || level.state != Level.State.Normal)
		{
			return;
		}
	}

	protected override void TouchEnded(Touch? touch, Vector2 touchPoint)
	{
		if (state != State.InLevel || level.state != Level.State.Normal)
		{
			return;
		}
		// In the End level a tap fades the restart button in, since LoadLevel left it hidden
		// there.
		if (isEnd)
		{
			ToggleButton(restartButton, true);
		}
		Block block = GetClosestTappableBlockAtTouchPoint(touchPoint);
		if (block != null)
		{
			helpHand.Hide();
			tutorialText.Hide();
			block.OnClick();
			// Undo is shown only when the state manager reports a state it can revert to.
			ToggleButton(undoButton, level.stateManager.CanRevert());
		}
	}

	private Block GetClosestTappableBlockAtTouchPoint(Vector2 touchPoint)
	{
		Block block = null;
		float minDistance = float.MaxValue;
		// Uses the level's world z as the depth value for the screen-to-world conversion.
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(new Vector3(touchPoint.x, touchPoint.y, level.transform.position.z));
		foreach (Block tmpBlock in level.blocks)
		{
			float distance = Vector3.Distance(tmpBlock.transform.position, touchPosition);
			// Only blocks within 2 units are candidates, and the nearest tappable one wins, in any
			// order; e.g. with blocks at 0.8 and 1.5, the 0.8 one is picked if tappable, else the
			// 1.5 one.
			if (distance >= minDistance || distance > 2.0f)
			{
				continue;
			}
			if (tmpBlock != null && tmpBlock.CanTap())
			{
				block = tmpBlock;
				minDistance = distance;
			}
		}
		return block;
	}
	
	public void OnUndoButtonClick()
	{
		// Undo also works after a loss: the banner is hidden and the level set back to Normal
		// before reverting.
		if (state != State.InLevel || (level.state != Level.State.Normal && level.state != Level.State.GameLost) || !level.stateManager.CanRevert())
		{
			return;
		}
		if (level.state == Level.State.GameLost)
		{
			impactAnimation.HideImmediately();
			level.SetState(Level.State.Normal);
		}
		OnButtonClick(() =>
		{
			level.stateManager.RevertToSavedState();
			ToggleButton(undoButton, level.stateManager.CanRevert());
		});
	}

	public void OnRestartButtonClick()
	{
		if (state != State.InLevel)
		{
			return;
		}
		OnButtonClick(() =>
		{
			// Connectors, blocks, then every other child of the level except HelpHand are removed
			// before LoadLevel rebuilds the same level.
			level.ClearConnectors();
			level.ClearBlocks(false);
			ClearLevelObjects();
			LoadLevel();
			impactAnimation.HideBackground();
		});
	}

	public void OnPauseButtonClick()
	{
		if (state != State.InLevel)
		{
			return;
		}
		OnButtonClick(() =>
		{
			state = State.Paused;
			pauseMenu.Show();
		});
	}

	public void OnPlayButtonClick()
	{
		if (state != State.Paused)
		{
			return;
		}
		OnButtonClick(() =>
		{
			// Input stays blocked until the menu's hide animation finishes and sets InLevel.
			pauseMenu.Hide(new BlockAnimation(() => {
				state = State.InLevel;
			}));
		});
	}

	public void OnBackButtonClick()
	{
		OnButtonClick(() =>
		{
			state = State.Exiting;
			pauseMenu.Hide(null);
			audioSource.Play("PerspectiveChange");
			if (levelTarget != null)
			{
				levelTarget.Hide();
			}
			// Waits 0.25 s, runs the orthographic camera fade with the arguments 0.3 and 7.5, and
			// waits 0.5 s before the exit. From End it loads Main; otherwise LevelSelection opens
			// on the current world.
			Run(new SequenceAnimation(new GenericAnimation[] {
				new DelayAnimation(0.25f),
				new CameraFadeToOrthographic(Camera.main.transform, 0.3f, 7.5f),
				new DelayAnimation(0.5f),
				new BlockAnimation(() =>
				{
					sceneTransition.Exit(new BlockAnimation(() => {
						if (isEnd)
						{
							isEnd = false;
							SceneManager.LoadScene("Main");
						}
						else
						{
							LevelSelectionController.worldId = worldId;
							SceneManager.LoadScene("LevelSelection");
						}
					}));
				})
			}));
		});
	}

	private void Start()
	{
		pauseMenu.Init(this);
		SetWorldProgress();
		LoadLevel();
		blockSlideRandomizer = new SoundRandomizer();
		blockSlideRandomizer.Init("BlockSlide", 1, 5);
		blockTargetRandomizer = new SoundRandomizer();
		blockTargetRandomizer.Init("BlockTarget", 1, 5);
	}
	
	public void SetWorldProgress()
	{
		// Both sides are cast to float to avoid integer division; e.g. 6 completed of 24 levels
		// gives a fill of 0.25.
		worldProgress.GetComponent<Image>().fillAmount = (float) PlayerData.SharedInstance.GetWorldDataById(worldId).CompletedLevels() / (float) WorldsData.SharedInstance.GetWorldDataById(worldId).levelCount;
	}
	
	public void ToggleWorldProgress(bool show)
	{
		StopAnimations(worldProgress.transform);
		// The bar fades to full opacity while its background fades only to 0.39.
		Run(new CanvasImageFadeToAnimation(worldProgress.transform, 0.5f, show ? 1.0f : 0.0f));
		Run(new CanvasImageFadeToAnimation(worldProgressBackground.transform, 0.5f, show ? 0.39f : 0.0f));
	}
	
	public void LoadLevel()
	{
		ToggleButton(restartButton, !isEnd);
		ToggleButton(undoButton, false);
		ToggleButton(pauseButton, true);
		if (!isEnd)
		{
			// Levels are shown one-based: levelIndex 0 is shown as 1.
			string levelText = LanguageManager.Instance.GetTextValue("Game.Level") + '\n' + (levelIndex + 1);
			levelTitleText.text = WorldsData.SharedInstance.GetWorldDataById(worldId).Name + "\n\n" + levelText;
			impactAnimation.RunTitleAnimation(levelText, true, false);
			WorldData worldData = WorldsData.SharedInstance.GetWorldDataById(worldId);
			HelpHandData helpHandData = worldData.GetHelpHandData(levelIndex);
			if (helpHandData != null)
			{
				helpHand.Show(helpHandData);
			}
			string tutorialText = worldData.GetTutorialText(levelIndex);
			if (tutorialText != null)
			{
				this.tutorialText.Show(tutorialText);
			}
		}
		// Init must come before LevelLoader.Load because it creates the block and connector lists
		// and the state manager.
		level.Init(true, (Level.State levelState, Level.GameLossReason gameLossReason) =>
		{
			switch (levelState)
			{
				case Level.State.GameWon:
					// Leaving InLevel blocks taps and most buttons during the 0.85 s wait before
					// advancing.
					state = State.BetweenLevels;
					Run(new SequenceAnimation(new GenericAnimation[] {
						new DelayAnimation(0.85f),
						new BlockAnimation(() =>
						{
							if (isEnd)
							{
								sceneTransition.Exit(new BlockAnimation(() => {
									isEnd = false;
									// After the End level is won, the world with id 666 is made
									// visible and saved, and WorldSelection opens at that world's
									// index.
									PlayerData.SharedInstance.GetWorldDataById(666).visible = true;
									PlayerData.SharedInstance.Save();
									WorldSelectionController.targetWorldIndex = WorldsData.SharedInstance.GetWorldDataById(666).index;
									SceneManager.LoadScene("WorldSelection");
								}));
							}
							else
							{
								AdvanceToNextLevel();
							}
						})
					}));
					break;
				case Level.State.GameLost:
					if (isEnd)
					{
						// Losses in the End level show no banner.
						return;
					}
					string gameLostReasonKey;
					switch (gameLossReason)
					{
						case Level.GameLossReason.OutsideSafeArea:
							gameLostReasonKey = "Game.GameLost.OutsideSafeArea";
							break;
						default:
							// Any reason other than OutsideSafeArea takes its text from the level
							// kind: area-colour levels get the black message, all others the
							// colour message.
							if (level.hasAreaColorBlocks)
							{
								gameLostReasonKey = "Game.GameLost.MoreThanOneBlack";
							}
							else
							{
								gameLostReasonKey = "Game.GameLost.MoreThanOneColor";
							}
							break;
					}
					impactAnimation.RunTitleAnimation(LanguageManager.Instance.GetTextValue("Game.GameOver") + "\n<size=40>" + LanguageManager.Instance.GetTextValue(gameLostReasonKey) + "</size>", false, true);
					break;
			}
		});
		if (isEnd)
		{
			LevelLoader.Load(level, "End");
		}
		else
		{
			// Names pair the world id with the one-based level number; worldId 2 with levelIndex 4
			// loads Level2-5.
			LevelLoader.Load(level, "Level" + worldId + "-" + (levelIndex + 1));
		}
		if (isEnd)
		{
			// End has no target, so levelTarget is cleared; the back handler checks for null.
			levelTarget = null;
		}
		else
		{
			levelTarget.Init(level);
		}
		level.PlayAudioClip("LevelStart");
		state = State.InLevel;
	}

	public void AdvanceToNextLevel()
	{
		ToggleButton(pauseButton, false);
		// Read before levelIndex moves on. If it returns false and every world is complete, play
		// ends at RealEnd; otherwise CheckNextScene decides.
		bool completedLevelBefore = PlayerData.SharedInstance.GetWorldDataById(worldId).GetLevelData(levelIndex).OnCompleted();
		PlayerData.SharedInstance.Save();
		levelIndex++;
		SetWorldProgress();
		ToggleButton(restartButton, false);
		ToggleButton(undoButton, false);
		level.ClearConnectors();
		// Integer Random.Range excludes its upper bound, so a message numbered 1 to 6 is picked.
		impactAnimation.RunTitleAnimation(LanguageManager.Instance.GetTextValue("Game.LevelCompleted." + Random.Range(1, 7)), true, false);
		Run(new SequenceAnimation(new GenericAnimation[] {
			new BlockAnimation(() =>
			{
				ToggleWorldProgress(true);
			}),
			new DelayAnimation(1.5f),
			new BlockAnimation(() =>
			{
				ToggleWorldProgress(false);
			})
		}));
		
		placedBlocks = 0;
		// Slot i receives the level block whose colour matches target i; NoColor blocks are
		// skipped.
		Block[] coloredLevelBlocks = new Block[levelTarget.targetBlocks.Count];
		foreach (Block block in level.blocks)
		{
			block.OnLevelEnd();
			if (block.color != Block.Color.NoColor)
			{
				for (int i = 0; i < levelTarget.targetBlocks.Count; ++i)
				{
					if (levelTarget.targetBlocks[i].color == block.color)
					{
						coloredLevelBlocks[i] = block;
					}
				}
			}
			if (block is FoldBlock && ((FoldBlock)block).isFixed)
			{
				Run(new ScaleAnimation(block.transform.FindChild("FixedBlock"), 1.0f, 0.0f));
			}
		}
		
		for (int i = 0; i < coloredLevelBlocks.Length; i ++)
		{
			Block block = coloredLevelBlocks[i];
			// The offset to the target is applied one axis at a time, z then x then y, at 0.06 or
			// 0.05 s per unit; e.g. 3 units on z take 0.18 s. Blocks start 0.25 s apart.
			Vector3 newPosition = levelTarget.targetBlocks[i].transform.position - block.transform.position;
			Run(new SequenceAnimation(new GenericAnimation[] {
					new DelayAnimation(0.4f + 0.25f * i),
					new BlockAnimation(() =>
					{
						level.PlayAudioClip(blockSlideRandomizer.GetNextSoundName());
					}),
					new TranslateByAnimation(block.transform, 0.06f * Mathf.Abs(newPosition.z), new Vector3(0.0f, 0.0f, newPosition.z)),
					new TranslateByAnimation(block.transform, 0.05f * Mathf.Abs(newPosition.x), new Vector3(newPosition.x, 0.0f, 0.0f)),
					new TranslateByAnimation(block.transform, 0.05f * Mathf.Abs(newPosition.y), new Vector3(0.0f, newPosition.y, 0.0f)),
					new BlockAnimation(() =>
					{
						block.transform.parent = null;
						placedBlocks++;

						// The block that lands last starts the finish. Targets are destroyed, and
						// blocks shrink 0.25 s apart in reverse slot order, the last slot first.
						if (placedBlocks == coloredLevelBlocks.Length)
						{
							for (int j = coloredLevelBlocks.Length - 1; j >=  0; j--)
							{
								Transform transform = coloredLevelBlocks[j].transform;
								Destroy(levelTarget.targetBlocks[j].gameObject);
								Run(new SequenceAnimation(new GenericAnimation[] {
									new DelayAnimation((coloredLevelBlocks.Length - j - 1) * 0.25f),
									new DelayAnimation(0.25f),
									new BlockAnimation(() =>
									{
										level.PlayAudioClip(blockTargetRandomizer.GetNextSoundName());
									}),
									new ScaleAnimation(transform, 0.3f, 0.0f)
								}));
							}
							// After 2 s the board is cleared and the next level or scene is
							// chosen.
							Run(new SequenceAnimation(new GenericAnimation[] {
								new DelayAnimation(2.0f),
								new BlockAnimation(() =>
								{
									level.ClearBlocks(false);
									ClearLevelObjects();
									bool allWorldsComplete = PlayerData.SharedInstance.AllWorldsComplete();
									if (completedLevelBefore)
									{							
										CheckNextScene(allWorldsComplete);
									}
									else
									{
										if (allWorldsComplete)
										{
											sceneTransition.Exit(new BlockAnimation(() => {
												SceneManager.LoadScene("RealEnd");
											}));
										}
										else
										{
											CheckNextScene(allWorldsComplete);
										}
									}
								})
							}));
						}
					})
				}));
		}
	}
	
	void CheckNextScene(bool allWorldsComplete)
	{
		int incompleteLevelIndex = PlayerData.SharedInstance.GetWorldDataById(worldId).GetFirstIncompleteLevelIndex();
		// -1 means every level in this world is complete.
		if (incompleteLevelIndex == -1)
		{
			// If all worlds are complete and levelIndex is still inside this world, the next level
			// loads directly. Otherwise the scene moves to the next world, or reloads Game as the
			// End level when GetNextWorldIndex returns -1.
			if (allWorldsComplete && levelIndex < WorldsData.SharedInstance.GetWorldDataById(worldId).levelCount)
			{
				LoadLevel();
			}
			else
			{
				sceneTransition.Exit(new BlockAnimation(() => {
					int nextWorldIndex = PlayerData.SharedInstance.GetNextWorldIndex(worldId, allWorldsComplete);
					if (nextWorldIndex == -1)
					{						
						isEnd = true;
						SceneManager.LoadScene("Game");
					}
					else
					{
						WorldSelectionController.targetWorldIndex = nextWorldIndex;
						SceneManager.LoadScene("WorldSelection");
					}
				}));
			}
		}
		else
		{

			// If a level is incomplete, play jumps to the first such level.
			levelIndex = incompleteLevelIndex;
			LoadLevel();
		}
	}

	private void ClearLevelObjects()
	{
		foreach (Transform transform in level.transform)
		{
			// The HelpHand child is kept so helpHand still refers to a live object for the next
			// LoadLevel.
			if (transform.name != "HelpHand")
			{
				Destroy(transform.gameObject);
			}
		}
	}

	public void ToggleButton(Button button, bool show)
	{
		// Only the button image's alpha changes.
		Run(new CanvasImageFadeToAnimation(button.transform, 0.5f, show ? 1.0f : 0.0f));
	}

	protected override void Update()
	{
		base.Update();
		if (level == null)
		{
			return;
		}

		timeSinceLastTapCheck += Time.deltaTime;
		// Tappable highlights refresh every 0.2 s instead of every frame, and the timer resets
		// after each pass.
		if (timeSinceLastTapCheck > 0.2f)
		{
			foreach (Block block in level.blocks)
			{
				if (block.CanTap())
				{
					block.ShowTappable();
				}
				else
				{
					block.HideTappable();
				}
			}
			timeSinceLastTapCheck = 0.0f;
		}
	}
}
