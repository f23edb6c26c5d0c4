/*
 * Drives the title screen. Start loads the title level, then Update plays a scripted sequence that
 * clicks blocks one by one, each only after the level reports all blocks normal. After the eighth
 * click the blocks of the four letters are grouped by grid column and slid apart toward
 * letterXPositions, and then two more clicks follow. The three menu buttons all go through
 * ExitScene, which flattens the camera, waits, and fades the scene transition before running the
 * given action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainController : SceneController {

	public Button exitButton;

	public TextMesh[] letterTextMeshes;
	public Transform[] letterParentTransforms;
	public int[] letterXPositions;
	/// <summary>
	/// Sizes letterBlocks and the separation loop, so letterXPositions needs at least this many
	/// entries. The completion check in step 9 counts up to a literal 4.
	/// </summary>
	private int LETTER_COUNT = 4;
	/// <summary>
	/// World units each letter block moves per frame; the two outer letters move twice this.
	/// </summary>
	private const float SEPARATION_SPEED = 0.02f;
	private Level level;
	/// <summary>
	/// Time since the current step began, reset by AdvanceStep.
	/// </summary>
	private float stepTimeElapsed;
	private int step;
	/// <summary>
	/// One block list per letter, filled on the first frame of step 9.
	/// </summary>
	private List<Block>[] letterBlocks;

	public void OnPlayButtonClick() {
		OnButtonClick(delegate {
			ExitScene(new BlockAnimation(delegate {
				SceneManager.LoadScene("WorldSelection");
			}));
		});
	}

	public void OnSettingsButtonClick() {
		OnButtonClick(delegate {
			ExitScene(new BlockAnimation(delegate {
				SceneManager.LoadScene("Settings");
			}));
		});
	}

	public void OnExitButtonClick() {
		OnButtonClick(delegate {
			ExitScene(new BlockAnimation(delegate {
				Application.Quit();
			}));
		});
	}

	/// <summary>
	/// Plays the sound and animates the camera to orthographic size 7.5 over 0.3 s. After a 0.2 s
	/// wait it hands onFadeEnd to the scene transition, which runs it once the screen is covered.
	/// </summary>
	private void ExitScene(BlockAnimation onFadeEnd) {
		audioSource.Play("PerspectiveChange");
		Run(new SequenceAnimation(new GenericAnimation[] {
			new CameraFadeToOrthographic(Camera.main.transform, 0.3f, 7.5f),
			new DelayAnimation(0.2f),
			new BlockAnimation(delegate {
				sceneTransition.Exit(onFadeEnd);
			})
		}));
	}

	// Use this for initialization
	void Start () {
		// The scene must contain an object named FoldTitle with a Level component. The level is
		// initialised, filled from the layout of the same name, and its blocks linked before its
		// state is set.
		GameObject levelGameObject = GameObject.Find("FoldTitle");
		level = levelGameObject.GetComponent<Level>();
		level.Init(false, null);
		// find the blocks and store them
		LevelLoader.Load(level, "FoldTitle");
		level.LinkBlocks();
		// set the level state to starting
		level.SetState(Level.State.Starting);
		// init the letter blocks lists
		letterBlocks = new List<Block>[LETTER_COUNT];
		// Every list must exist before GatherLetterBlocks adds to it.
		for (int i = 0; i < LETTER_COUNT; i++) {
			letterBlocks[i] = new List<Block>();
		}
	}

	private void AdvanceStep() {
		step += 1;
		stepTimeElapsed = 0;
	}

	/// <summary>
	/// Splits blocks with grid y up to 4 into letters by column: x below 5 goes to letter 0, 5 to 7
	/// to letter 1, 8 and 9 to letter 2, and 10 and above to letter 3. Step 9 calls it only while
	/// letter 0 is empty, since a second call would add every block again.
	/// </summary>
	private void GatherLetterBlocks() {
		foreach(Block block in level.blocks) {
			// only blocks up to row 4 belong to the letters
			if (block.gridPoint.y > 4)
				continue;
			if (block.gridPoint.x < 5) {
				letterBlocks[0].Add(block);
			}
			else if (block.gridPoint.x < 8) {
				letterBlocks[1].Add(block);
			}
			else if (block.gridPoint.x < 10) {
				letterBlocks[2].Add(block);
			}
			else {
				letterBlocks[3].Add(block);
			}
		}
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();

		// Time accumulates in every step, but only steps 0 and 10 read it.
		stepTimeElapsed += Time.deltaTime;
		switch (step) {
			// wait some time
			case 0:
				if (stepTimeElapsed > 1.5f) {
					AdvanceStep();
				}
				break;
			case 1:
				// Returning keeps the same step, so the next fold starts only after the previous
				// one has settled.
				if (!level.AllBlocksNormal())
					return;
				// Index 0 is taken directly, so the layout must have a block at each of these grid
				// points.
				Block block1 = level.BlocksAt(new Vector2(8, 4))[0];
				block1.OnClick();
				AdvanceStep();
				break;
			case 2:
				if (!level.AllBlocksNormal())
					return;
				Block block2 = level.BlocksAt(new Vector2(2, 1))[0];
				block2.OnClick();
				AdvanceStep();
				break;
			case 3:
				if (!level.AllBlocksNormal())
					return;
				Block block3 = level.BlocksAt(new Vector2(10, 3))[0];
				block3.OnClick();
				AdvanceStep();
				break;
			case 4:
				if (!level.AllBlocksNormal())
					return;
				Block block4 = level.BlocksAt(new Vector2(2, 4))[0];
				block4.OnClick();
				AdvanceStep();
				break;
			case 5:
				if (!level.AllBlocksNormal())
					return;
				Block block5 = level.BlocksAt(new Vector2(12, 2))[0];
				block5.OnClick();
				AdvanceStep();
				break;
			case 6:
				if (!level.AllBlocksNormal())
					return;
				Block block6 = level.BlocksAt(new Vector2(10, 5))[0];
				block6.OnClick();
				AdvanceStep();
				break;
			case 7:
				if (!level.AllBlocksNormal())
					return;
				Block block7 = level.BlocksAt(new Vector2(12, 8))[0];
				block7.OnClick();
				AdvanceStep();
				break;
			case 8:
				if (!level.AllBlocksNormal())
					return;
				Block block8 = level.BlocksAt(new Vector2(12, 3))[0];
				block8.OnClick();
				AdvanceStep();
				break;
			case 9:
				if (!level.AllBlocksNormal())
					return;
				// get the letter blocks
				if (letterBlocks[0].Count == 0) {
					GatherLetterBlocks();
					// make the fixed blocks disappear				
					foreach (Block block in level.blocks) {
						Transform fixedBlockTransform = block.transform.FindChild("FixedBlock");
						if (fixedBlockTransform != null) {
							// Fixed-block markers shrink to nothing before the letters separate.
							Run(new ScaleAnimation(fixedBlockTransform, 0.5f, 0f));
						}
					}
				}
				int completedLetters = 0;
				// separate the letters
				for (int i = 0; i < LETTER_COUNT; i++) {
					// Letters 0 and 1 move left and letters 2 and 3 move right, each until its
					// first block passes its target x in letterXPositions.
					bool isLeft = i < LETTER_COUNT / 2;
					List<Block> letterBlockList = letterBlocks[i];
					// All blocks of a letter move together, so the first block's position stands
					// for the whole letter.
					Block firstBlock = letterBlockList[0];
					// if the block didn't reach the destination, move the block a little more
					if ((isLeft && firstBlock.transform.position.x > letterXPositions[i]) || (!isLeft && firstBlock.transform.position.x < letterXPositions[i])) {
						foreach (Block block in letterBlockList) {
							// For example, letter 0 moves by 0.02 * -1 * 2 = -0.04 per frame and
							// letter 1 by -0.02.
							block.transform.position = new Vector3(block.transform.position.x + SEPARATION_SPEED * (isLeft ? -1 : 1) * (i == 0 || i == LETTER_COUNT - 1 ? 2 : 1), block.transform.position.y, block.transform.position.z);
						}
					}
					// else, the letter has been separated
					else {
						completedLetters++;
					}
				}
				// if all letters are separated, advance
				if (completedLetters == 4) {
					AdvanceStep();
				}
				break;
			// wait
			case 10:
				// Waits half a second after the letters stop, without checking block states.
				if (stepTimeElapsed < 0.5f)
					return;
				Block block9 = level.BlocksAt(new Vector2(7, 9))[0];
				block9.OnClick();
				AdvanceStep();
				break;
			// After this step no case matches, so the sequence stays idle.
			case 11:
				if (!level.AllBlocksNormal())
					return;
				Block block10 = level.BlocksAt(new Vector2(7, 6))[0];
				block10.OnClick();
				AdvanceStep();
				break;
		}
	}
}
