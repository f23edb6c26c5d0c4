/*
 * A fan that pushes the nearest block in its facing line, along with blocks connected to it or
 * linked further downwind, one grid cell at a time. CheckBlocksToMove finds that block and
 * collects the group. It rejects the group if the first step is blocked; otherwise it marks the
 * blocks MovingWithFan and records a WindBlockGroup. Update spins the helix, scrolls the wind
 * segments and slides each group at WIND_SPEED. After each full cell, Update commits the grid move
 * and relinks, and it stops the group once the next cell is occupied. BuildWind sizes the trail to
 * reach the nearest block or a fixed cell when none is in line.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindBlock : Block {
  private Transform helixTransform;
  /// <summary>
  /// Nearest block in the fan's line, or null; CheckClosestBlock refreshes it.
  /// </summary>
  private Block closestBlock;
  /// <summary>
  /// Groups this fan is currently pushing.
  /// </summary>
  private List<WindBlockGroup> blockGroups;
  /// <summary>
  /// Wind segments ordered outward from the fan; index 0 is the one nearest the fan.
  /// </summary>
  private List<Transform> windTransforms;
  /// <summary>
  /// Alternates between the two wind prefabs for successive segments.
  /// </summary>
  private bool lastWindPath;

  public Orientation windOrientation;
  /// <summary>
  /// Unit step in local space; grid y maps to -z, so a grid move adds (x, -z). For example, Up
  /// (0,0,1) moves by (0,-1).
  /// </summary>
  public Vector3 windDirection;

  public void Init(Level level, Vector2 gridPoint, Orientation windOrientation) {
    transform.localScale = new Vector3(level.defaultScaleVector.x*0.85f, level.defaultScaleVector.y, level.defaultScaleVector.z*0.85f);
    base.Init(level, gridPoint, Color.NoColor);
    helixTransform = transform.FindChild("Helix");
    this.windOrientation = windOrientation;
    switch (windOrientation) {
      case Orientation.Up:
        windDirection = new Vector3(0, 0, 1);
        break;
      case Orientation.Right:
        windDirection = new Vector3(1, 0, 0);
        break;
      case Orientation.Down:
        windDirection = new Vector3(0, 0, -1);
        break;
      case Orientation.Left:
        windDirection = new Vector3(-1, 0, 0);
        break;
    }
    blockGroups = new List<WindBlockGroup>();
    windTransforms = new List<Transform>();
  }

  protected override void SetMaterial() {
    SetCubeMaterial(transform, "WindBlock");
  }

  public override void OnShow(bool onUndo, float delay) {
    base.OnShow(onUndo, delay);
    if (onUndo) {
      // On undo the target is recomputed and every Wind child is removed before the trail is
      // rebuilt.
      CheckClosestBlock();
      foreach (Transform t in transform) {
        if (t.name == "Wind") RemoveWindTransform(t);
      }
      BuildWind();
    }
  }

  private void BuildWind() {
    Vector2 closestGridPoint;
    if (closestBlock == null) {
      switch (windOrientation) {
        case Orientation.Down:
          closestGridPoint = new Vector2(gridPoint.x, 13 - 2);
          break;
        case Orientation.Left:
          closestGridPoint = new Vector2(-6 + 1, gridPoint.y);
          break;
        case Orientation.Right:
          closestGridPoint = new Vector2(21 - 1, gridPoint.y);
          break;
        default:  // Up
          closestGridPoint = new Vector2(gridPoint.x, -5 + 2);
          break;
      }
    } else {
      closestGridPoint = closestBlock.gridPoint;
    }
    // Trail length is the cell distance along the wind. For example, a fan at x 3 facing Right
    // with the nearest block at x 7 needs 4 segments.
    Vector2 diff = closestGridPoint - gridPoint;
    int needed;
    if (windOrientation == Orientation.Left || windOrientation == Orientation.Right) {
      needed = (int)Mathf.Abs(diff.x);
    } else {
      needed = (int)Mathf.Abs(diff.y);
    }
    // Not precise. Create extra transforms when needed to smooth transition and reuse them instead of destroying and recreating when possible
    if (windTransforms.Count > 0) {
      // A last segment that is still animating is dropped before counting.
      Transform last = windTransforms[windTransforms.Count - 1];
      if (GetAnimationCount(last) > 0) {  // Interrupt fade animation
        StopAnimations(last);
        RemoveWindTransform(last);
      }
    }
    // Surplus segments come off the far end; missing ones are appended at offset i along the wind.
    if (needed < windTransforms.Count) {
      while (needed < windTransforms.Count) {
        RemoveWindTransform(windTransforms[windTransforms.Count - 1]);
      }
    } else {
      for (int i = windTransforms.Count; i < needed; i++) {
        Transform t = CreateWindTransform();
        t.localPosition = windDirection*i + new Vector3(0, t.localPosition.y, 0);
        windTransforms.Add(t);
      }
    }
  }

  private Transform CreateWindTransform() {
    GameObject windGo = (GameObject)Instantiate(Resources.Load(lastWindPath ? "Wind2" : "Wind1"));
    windGo.name = "Wind";
    windGo.transform.SetParent(transform, false);
    // Segments are narrowed to 65% across the wind direction.
    if (windOrientation == Orientation.Left || windOrientation == Orientation.Right) {
      windGo.transform.localScale = new Vector3(windGo.transform.localScale.x, windGo.transform.localScale.y*0.65f, windGo.transform.localScale.z);
    } else {
      windGo.transform.localScale = new Vector3(windGo.transform.localScale.x*0.65f, windGo.transform.localScale.y, windGo.transform.localScale.z);
    }
    lastWindPath = !lastWindPath;
    return windGo.transform;
  }

  private void RemoveWindTransform(Transform windTransform) {
    // List.Remove returns false when the segment is no longer listed, so a second removal leaves
    // the list unchanged.
    windTransforms.Remove(windTransform);
    StopAnimations(windTransform);
    Destroy(windTransform.gameObject);
  }

  /// <summary>
  /// True for blocks in the fan's row or column on the side it faces; grid y increases downward, so
  /// Down means larger y.
  /// </summary>
  private bool BlockInLineOfEffect(Block block) {
    return (windOrientation == Orientation.Down && block.gridPoint.x == gridPoint.x && block.gridPoint.y > gridPoint.y)
        || (windOrientation == Orientation.Left && block.gridPoint.y == gridPoint.y && block.gridPoint.x < gridPoint.x)
        || (windOrientation == Orientation.Right && block.gridPoint.y == gridPoint.y && block.gridPoint.x > gridPoint.x)
        || (windOrientation == Orientation.Up && block.gridPoint.x == gridPoint.x && block.gridPoint.y < gridPoint.y);
  }

  /// <summary>
  /// Compares only the wind axis, so a linked block anywhere further downwind of block qualifies.
  /// </summary>
  private bool BlockInWindDirection(Block block, Block linkedBlock) {
    return (windOrientation == Orientation.Down && linkedBlock.gridPoint.y > block.gridPoint.y)
        || (windOrientation == Orientation.Left && linkedBlock.gridPoint.x < block.gridPoint.x)
        || (windOrientation == Orientation.Right && linkedBlock.gridPoint.x > block.gridPoint.x)
        || (windOrientation == Orientation.Up && linkedBlock.gridPoint.y < block.gridPoint.y);
  }

  /// <summary>
  /// Depth-first walk that also follows linked blocks lying downwind even when they are not
  /// connected, so blocks ahead are pushed along. It returns false at a block that is neither
  /// Starting nor Normal, or a fixed FoldBlock, and CheckBlocksToMove then starts no group.
  /// </summary>
  private bool CheckLinkedBlocksToMove(Block block, List<Block> checkedBlocks) {
    if (checkedBlocks.Contains(block)) {
      return true;
    }
    if (block.state != State.Starting && block.state != State.Normal || (block is FoldBlock && ((FoldBlock)block).isFixed)) {
      return false;
    }
    checkedBlocks.Add(block);
    foreach (Block linkedBlock in block.linkedBlocks) {
      if (checkedBlocks.Contains(linkedBlock)) continue;
      if (BlocksAreConnected(block, linkedBlock) || BlockInWindDirection(block, linkedBlock)) {
        if (!(CheckLinkedBlocksToMove(linkedBlock, checkedBlocks))) {
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Returns true only when a new group starts moving. The empty and blocked cases return before
  /// BuildWind runs.
  /// </summary>
  public bool CheckBlocksToMove() {
    CheckClosestBlock();
    bool found = false;
    if (closestBlock != null) {
      List<Block> movingBlocks = new List<Block>();
      if (CheckLinkedBlocksToMove(closestBlock, movingBlocks)) {
        if (movingBlocks.Count == 0) {
          return false;
        }
        WindBlockGroup group = new WindBlockGroup();
        group.Init(this, movingBlocks);
        // Tested without the effect, so a blocked group never starts.
        if (group.HasCollision(false)) {
          return false;
        }
        // Each block is marked moving and records this fan; connectors touching it are flagged.
        foreach (Block block in movingBlocks) {
          block.state = State.MovingWithFan;
          block.sourceWindBlocks.Add(this);
          foreach (Connector connector in level.connectors) {
            if (connector.state == Connector.State.Normal) {  // Connector state will be wrong after moving blocks with fan (without popping connectors up) -> Moved state
              if (connector.block1 == block || connector.block2 == block) {
                connector.moved = true;
              }
            }
          }
        }
        // Prevent blocks moving in a group from being added to subsequent groups
        foreach (WindBlockGroup windBlockGroup in blockGroups) {
          foreach (Block windBlock in windBlockGroup.blocks) {
            if (movingBlocks.Contains(windBlock)) movingBlocks.Remove(windBlock);
          }
        }
        // The group holds this same list, so blocks removed above also leave the group; it is kept
        // only if any block remains.
        if (movingBlocks.Count > 0) {
          blockGroups.Add(group);
          found = true;
        }
      }
    }
    BuildWind();
    return found;
  }

  /// <summary>
  /// Keeps the in-line block nearest the fan; on a tie the later block in level.blocks wins because
  /// of &lt;= and &gt;=. For example, a fan facing Right from x 2 with blocks at x 6 and x 4 keeps
  /// x 4.
  /// </summary>
  private void CheckClosestBlock() {
    closestBlock = null;
    foreach (Block _block in level.blocks) {
      if (BlockInLineOfEffect(_block) && (closestBlock == null ||
          (windOrientation == Orientation.Down && _block.gridPoint.y <= closestBlock.gridPoint.y) ||
          (windOrientation == Orientation.Left && _block.gridPoint.x >= closestBlock.gridPoint.x) ||
          (windOrientation == Orientation.Right && _block.gridPoint.x <= closestBlock.gridPoint.x) ||
          (windOrientation == Orientation.Up && _block.gridPoint.y >= closestBlock.gridPoint.y))) {
        closestBlock = _block;
      }
    }
  }

  protected override void Update() {
    base.Update();
    if (level.state != Level.State.Paused && level.state != Level.State.Normal) {
      return;
    }
    // The helix turns a fixed 2 degrees per frame.
    helixTransform.eulerAngles += new Vector3(0, 0, -2);
    // Segments drift outward at 2 units per second. When the nearest has moved over a unit, the
    // far one fades out and a new one is added at the fan, so the trail keeps its length.
    if (windTransforms.Count > 0) {
      foreach (Transform t in windTransforms) {
        t.localPosition += windDirection*2*Time.deltaTime;
      }
      Transform first = windTransforms[0];
      if (Vector3.Distance(first.localPosition, Vector3.zero) > 1) {
        Transform lastWindTransform = windTransforms[windTransforms.Count - 1];
        Run(new SequenceAnimation(lastWindTransform, new GenericAnimation[] {
          new MaterialFadeToAnimation(lastWindTransform, 0.4f, 0),
          new BlockAnimation(delegate {
            RemoveWindTransform(lastWindTransform);
          })
        }));
        Transform t = CreateWindTransform();
        t.SetAsFirstSibling();
        t.localPosition = new Vector3(0, t.localPosition.y, 0);
        windTransforms.Insert(0, t);
      }
    }
    // Indexed loop, because finished groups are removed inside it and i steps back.
    for (int i = 0; i < blockGroups.Count; i++) {
      WindBlockGroup group = blockGroups[i];
      if (group.blocks.Count == 0) {
        continue;
      }
      Block b = group.blocks[0];
      // Once the lead block has slid a full unit on the wind axis, the move is committed to every
      // block's grid point.
      if (((windOrientation == Orientation.Down || windOrientation == Orientation.Up) && Mathf.Abs(group.originalPosition.z - b.transform.localPosition.z) >= 1) ||
        ((windOrientation == Orientation.Left || windOrientation == Orientation.Right) && Mathf.Abs(group.originalPosition.x - b.transform.localPosition.x) >= 1)) {
        foreach (Block block in group.blocks) {
          block.gridPoint += new Vector2(windDirection.x, -windDirection.z);
        }
        level.LinkBlocks();
        // Returning leaves the whole Update, so the remaining groups wait for the next frame.
        if (group.blocks.Count == 0) {  // Blocks moved outside the screen
          return;
        }
        b = group.blocks[0];
        // The new position is the reference for the next cell; the collision test below looks one
        // cell ahead of the updated grid points.
        group.originalPosition = b.transform.localPosition;
        // When the next cell is occupied, blocks snap to their grid positions, return to Normal
        // and drop this fan. Flagged connectors are dropped, and the group is removed.
        if (group.HasCollision(true)) {
          foreach (Block block in group.blocks) {
            block.transform.localPosition = CalculateRealPosition(block.gridPoint);
            block.state = State.Normal;
            block.sourceWindBlocks.Remove(this);
            foreach (Connector connector in level.connectors) {
              if (connector.state == Connector.State.Normal && connector.moved) {  // Drop them when reaching the wall
                if (connector.block1 == block || connector.block2 == block) {
                  connector.Drop();
                }
              }
            }
          }
          blockGroups.Remove(group);
          i--;
          level.LinkBlocks();
        }
      } else {
        // Between cells the group slides smoothly and is snapped only when it stops.
        foreach (Block block in group.blocks) {
          block.transform.localPosition += windDirection*LevelController.WIND_SPEED*Time.deltaTime;
        }
      }
    }
  }
}

/// <summary>
/// Blocks one fan pushes together, tracked through the first block's position.
/// </summary>
public class WindBlockGroup {
  private WindBlock windBlock;
  public List<Block> blocks;
  /// <summary>
  /// Local position of blocks[0] when the current cell step began.
  /// </summary>
  public Vector3 originalPosition;

  /// <summary>
  /// blocks must be non-empty; the list is held by reference.
  /// </summary>
  public void Init(WindBlock windBlock, List<Block> blocks) {
    this.windBlock = windBlock;
    this.blocks = blocks;
    Block b = blocks[0];
    originalPosition = b.transform.localPosition;
  }

  /// <summary>
  /// Checks the cell one step downwind of every block and counts any block there that is outside
  /// the group. It does not stop at the first hit, so with showCollisionEffect every such pair gets
  /// an effect.
  /// </summary>
  public bool HasCollision(bool showCollisionEffect) {
    bool found = false;
    foreach (Block block in blocks) {
      List<Block> collisionBlocks = windBlock.level.BlocksAt(block.gridPoint + new Vector2(windBlock.windDirection.x, -windBlock.windDirection.z));
      if (collisionBlocks.Count > 0) {
        foreach (Block collisionBlock in collisionBlocks) {
          if (blocks.Contains(collisionBlock)) continue;  // Ignore blocks of the same group
          if (showCollisionEffect) {
            windBlock.level.CreateCollision(block, collisionBlock);
          }
          if (!found) {
            found = true;
          }
        }
      }
    }
    return found;
  }
}
