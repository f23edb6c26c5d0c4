/*
 * Turns every block within its radius, plus whatever is connected to them, 90 degrees around
 * itself when tapped while all level blocks are Normal. OnClick saves undo state, reparents that
 * group and its connectors under this transform, and records the starting yaw. Update spins the
 * transform each frame; if a turning block comes near a block outside the group, the direction
 * flips and the group spins back. At the end the yaw is restored and the group is returned to the
 * level. Each block's grid rotation is applied only when no collision occurred, and the level
 * relinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateBlock : Block {
  /// <summary>
  /// Blocks parented under this transform for the current turn; cleared when the turn ends.
  /// </summary>
  private List<Block> rotatingBlocks;
  /// <summary>
  /// Every other level block, including this one; these are tested for collisions each frame.
  /// </summary>
  private List<Block> otherBlocks;
  /// <summary>
  /// Area tiles marking the cells within radius.
  /// </summary>
  private List<Transform> areaTransforms;
  /// <summary>
  /// Yaw at the start of a turn; both end tests measure from it, and the transform snaps back to
  /// it.
  /// </summary>
  private float initialRotationAngle;

  public int radius;
  public bool clockwise;
  /// <summary>
  /// Set when a turning block hits another; it makes the turn run back toward the start.
  /// </summary>
  public bool collisionFound;

  public void Init(Level level, Vector2 gridPoint, int radius, bool clockwise) {
    // Negative x scale mirrors the model for counter-clockwise blocks; width and depth are 85% of
    // the default.
    transform.localScale = new Vector3((clockwise ? 1 : -1)*level.defaultScaleVector.x*0.85f, level.defaultScaleVector.y, level.defaultScaleVector.z*0.85f);
    base.Init(level, gridPoint, Color.NoColor);
    this.radius = radius;
    this.clockwise = clockwise;
    rotatingBlocks = new List<Block>();
    otherBlocks = new List<Block>();
    // A block reused from the cache drops the area tiles of its earlier life.
    if (areaTransforms != null) foreach (Transform areaTransform in areaTransforms) Destroy(areaTransform.gameObject);
    areaTransforms = new List<Transform>();
  }

  protected override void SetMaterial() {
    SetCubeMaterial(transform, "RotateBlock");
  }

  protected override Transform CreateTappableTransform() {
    Transform r = ((GameObject)Instantiate(Resources.Load("RotateTappableIndicator"))).transform;
    r.name = "TappableIndicator";
    r.SetParent(transform, false);
    return r;
  }

  public override void OnShow(bool onUndo, float delay) {
    base.OnShow(onUndo, delay);
    // Abs removes the mirroring sign; positions and scales are divided by it so tiles come out in
    // grid units under the scaled parent.
    float scale = Mathf.Abs(originalScale.x);
    // Scans the square around gridPoint and keeps cells whose centre is within radius. For
    // example, radius 1 keeps the centre and its four direct neighbours, since the diagonals are
    // about 1.41 away.
    for (int x = (int)(gridPoint.x - radius); x <= gridPoint.x + radius; x++) {
      for (int y = (int)(gridPoint.y - radius); y <= gridPoint.y + radius; y++) {
        if (Vector2.Distance(gridPoint, new Vector2(x, y)) <= radius) {
          // Grid y grows downward, hence local z = -(y - gridPoint.y); tiles start one unit up.
          Vector3 v = new Vector3(x - gridPoint.x, 1, -y + gridPoint.y)/scale;
          GameObject areaGo = (GameObject)Instantiate(Resources.Load("RotateArea"), v, Quaternion.Euler(90, 0, 0));
          areaGo.transform.SetParent(transform, false);
          // On undo, tiles appear at once at final scale and height. Otherwise they pop in by
          // column (0.05 s per x), overshoot to 1.2, settle and drop one unit.
          if (onUndo) {
            areaGo.transform.localScale = Vector3.one/scale;
            areaGo.transform.localPosition = new Vector3(areaGo.transform.localPosition.x, 0, areaGo.transform.localPosition.z);
          } else {
            areaGo.transform.localScale = Vector3.zero;
            Run(new SequenceAnimation(new GenericAnimation[] {
              new DelayAnimation(delay + 0.2f + 0.05f*x),
              new ScaleAnimation(areaGo.transform, 0.35f, 1.2f/scale),
              new ScaleAnimation(areaGo.transform, 0.15f, 1/scale),
              new TranslateLocalByAnimation(areaGo.transform, 0.35f, new Vector3(0, -1, 0)),
            }));
          }
          areaTransforms.Add(areaGo.transform);
        }
      }
    }
  }

  public override bool CanTap() {
    return state == State.Normal;
  }

  public override void OnClick() {
    foreach (Block block in level.blocks) {
      // Any block not in the Normal state cancels the tap.
      if (block.state != State.Normal) return;
    }
    // Saved before anything changes, so undo returns to the layout before the turn.
    if (level.stateManager != null) level.stateManager.SaveState();
    state = State.Rotating;
    level.state = Level.State.Rotating;
    level.PlayAudioClip("Rotate");
    foreach (Block block in level.blocks) {
      // Blocks inside the radius seed the search; connected blocks outside it join through the
      // recursion.
      if (block != this && Vector2.Distance(gridPoint, block.gridPoint) <= radius) {
        CheckLinkedBlocksToRotate(block, rotatingBlocks);
      }
    }
    foreach (Block block in level.blocks) {
      if (!(rotatingBlocks.Contains(block))) otherBlocks.Add(block);
    }
    initialRotationAngle = transform.localRotation.eulerAngles.y;
  }

  /// <summary>
  /// Depth-first walk that adds each connected block to checkedBlocks and parents it under this
  /// transform. A connector found by BlocksAreConnected is marked Rotating and parented as well.
  /// Returns false on reaching a block that is neither Starting nor Normal, or a fixed FoldBlock;
  /// blocks added before that stay in the list.
  /// </summary>
  private bool CheckLinkedBlocksToRotate(Block block, List<Block> checkedBlocks) {
    if (checkedBlocks.Contains(block) || block == this) {
      return true;
    }
    if (block.state != State.Starting && block.state != State.Normal || (block is FoldBlock && ((FoldBlock)block).isFixed)) {
      return false;
    }
    checkedBlocks.Add(block);
    block.transform.SetParent(transform);
    foreach (Block linkedBlock in block.linkedBlocks) {
      if (checkedBlocks.Contains(linkedBlock)) continue;
      Connector connector;
      if (BlocksAreConnected(block, linkedBlock, out connector)) {
        if (connector != null) {
          connector.state = Connector.State.Rotating;
          connector.transform.SetParent(transform);
        }
        if (!(CheckLinkedBlocksToRotate(linkedBlock, checkedBlocks))) {
          return false;
        }
      }
    }
    return true;
  }

  public override void OnLevelEnd() {
    base.OnLevelEnd();
    // Tiles move to the level and then shrink away 0.05 s apart, after which they are destroyed.
    for (int i = 0; i < areaTransforms.Count; i++) {
      Transform areaTransform = areaTransforms[i];
      areaTransform.SetParent(level.transform);
      Run(new SequenceAnimation(new GenericAnimation[] {
        new DelayAnimation(0.5f + i*0.05f),
        new ScaleAnimation(areaTransform, 0.4f, 0),
        new BlockAnimation(delegate {
          Destroy(areaTransform.gameObject);
        })
      }));
    }
  }

  protected override void Update() {
    base.Update();
    // Runs only during a turn, while the level is Paused, Normal or Rotating.
    if (state != State.Rotating || (level.state != Level.State.Paused && level.state != Level.State.Normal && level.state != Level.State.Rotating)) {
      return;
    }
    // A turning block within 0.75 world units of a non-turning one counts as a hit: it sets the
    // flag, flips the direction and creates a collision effect. The breaks stop at the first hit
    // found in a frame.
    foreach (Block rotatingBlock in rotatingBlocks) {
      foreach (Block block in otherBlocks) {
        if (Vector3.Distance(rotatingBlock.transform.position, block.transform.position) < 0.75f) {
          collisionFound = true;
          clockwise = !clockwise;
          level.CreateCollision(rotatingBlock, block);
          break;
        }
      }
      if (collisionFound) break;
    }
    // Turns by a fixed ROTATE_SPEED degrees per frame; the step is not scaled by deltaTime.
    transform.Rotate(new Vector3(0, clockwise ? LevelController.ROTATE_SPEED : -LevelController.ROTATE_SPEED, 0));
    // DeltaAngle handles wraparound: a start yaw of 350 and a current yaw of 80 give 90, which
    // ends a normal turn.
    if ((collisionFound && Mathf.Abs(Mathf.DeltaAngle(initialRotationAngle, transform.localRotation.eulerAngles.y)) <= 5) || (!collisionFound && Mathf.Abs(Mathf.DeltaAngle(initialRotationAngle, transform.localRotation.eulerAngles.y)) >= 90)) {  // Rotation ended
      state = State.Normal;
      level.state = Level.State.Normal;
      // Undoes the flip made on collision, restoring the configured direction.
      if (collisionFound) {
        clockwise = !clockwise;
      }
      // The transform snaps back, and the turn is carried by each block's own Rotate about this
      // grid point.
      transform.localRotation = Quaternion.Euler(0, initialRotationAngle, 0);
      foreach (Block rotatingBlock in rotatingBlocks) {
        rotatingBlock.transform.SetParent(level.transform);
        if (!collisionFound) {
          rotatingBlock.Rotate(gridPoint, clockwise);
        }
        // Connectors of the turned blocks return to Normal and are parented to the level.
        foreach (Connector connector in level.connectors) {
          if (connector.block1 == rotatingBlock || connector.block2 == rotatingBlock) {
            connector.state = Connector.State.Normal;
            connector.transform.SetParent(level.transform);
          }
        }
      }
      rotatingBlocks.Clear();
      otherBlocks.Clear();
      if (collisionFound) collisionFound = false;
      level.LinkBlocks();
    }
  }
}
