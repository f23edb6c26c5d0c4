/*
 * Turns a colourless block into a FoldBlock once exactly one distinct colour is found among its
 * counted linked neighbours. CheckNoColor keeps one indicator per neighbour offset, each showing
 * that neighbour's colour. When one colour remains, it builds the replacement FoldBlock, drops
 * this block's connectors and sets the state to ChangingColor. Update then shrinks this block and
 * grows the FoldBlock each frame until the FoldBlock reaches full width, when the level swaps them
 * and relinks. foldBlock and targetColor carry that pending change through copy, save and undo.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoColorBlock : Block {
  /// <summary>
  /// Indicators keyed by the neighbour's local-position offset from this block, so there is at most
  /// one per direction.
  /// </summary>
  private Dictionary<Vector3, NoColorLink> links;
  /// <summary>
  /// Replacement block, made once the colour is settled; Init resets it to null.
  /// </summary>
  private FoldBlock foldBlock;
  /// <summary>
  /// Colour of the single remaining neighbour colour; CopyTo copies it and SaveTo builds the saved
  /// FoldBlock in it.
  /// </summary>
  private Block.Color targetColor;

  public override void Init(Level level, Vector2 gridPoint, Block.Color color) {
    transform.localScale = level.defaultScaleVector;
    base.Init(level, gridPoint, color);
    // Each Init starts with an empty indicator map and no pending FoldBlock.
    links = new Dictionary<Vector3, NoColorLink>();
    foldBlock = null;
  }

  protected override void SetMaterial() {
    SetCubeMaterial(transform, "NoColorBlock");
  }

  public override void OnShow(bool onUndo) {
    // On undo, a restored pending FoldBlock is shown again and the neighbours are checked again,
    // which rebuilds the indicators.
    if (onUndo) {
      if (foldBlock != null) {
        foldBlock.OnShow(false);
      }
      CheckNoColor();
    }
  }

  public override void OnRemove(bool onUndo) {
    base.OnRemove(onUndo);
    // On undo, the pending FoldBlock goes with this block, and indicators are destroyed at once
    // rather than animated, so a later restore starts from an empty map.
    if (onUndo) {
      if (foldBlock != null) {
        foldBlock.OnRemove(onUndo);
      }
      foreach (var link in links.Values) {
        Destroy(link.gameObject);
      }
      links.Clear();
    }
  }

  public override void CopyTo(Block block) {
    base.CopyTo(block);
    NoColorBlock noColorBlock = (NoColorBlock)block;
    noColorBlock.targetColor = targetColor;
  }

  /// <summary>
  /// A state saved mid-change gets its own hidden FoldBlock (scale zero) in the target colour, made
  /// at this grid point.
  /// </summary>
  public override void SaveTo(Block block) {
    base.SaveTo(block);
    NoColorBlock noColorBlock = (NoColorBlock)block;
    if (foldBlock != null) {
      GameObject foldBlockGo = (GameObject)Instantiate(Resources.Load("FoldBlock"), Vector3.zero, Quaternion.identity);
      noColorBlock.foldBlock = foldBlockGo.GetComponent<FoldBlock>();
      noColorBlock.foldBlock.Init(level, gridPoint, targetColor, false);
      noColorBlock.foldBlock.transform.localScale = Vector3.zero;
    }
  }

  public override bool CanTap() {
    return false;
  }

  /// <summary>
  /// Shrinks the indicator to zero over 0.2 s, then destroys it; callers update links themselves.
  /// </summary>
  private void RemoveLink(NoColorLink link) {
    Run(new SequenceAnimation(link.transform, new GenericAnimation[] {
      new ScaleAnimation(link.transform, 0.2f, 0),
      new BlockAnimation(delegate {
        Destroy(link.gameObject);
      })
    }));
  }

  public void CheckNoColor() {
    // Once the change has started, neither indicators nor the FoldBlock are rebuilt.
    if (state == State.ChangingColor) return;
    List<Block.Color> colors = new List<Block.Color>();
    List<NoColorLink> displayedLinks = new List<NoColorLink>();
    foreach (Block linkedBlock in linkedBlocks) {
      // Expand blocks, area-colour blocks and colourless neighbours neither count toward the
      // colour nor get an indicator.
      if (linkedBlock is ExpandBlock) continue;
      if (linkedBlock is AreaColorBlock) continue;
      if (linkedBlock.color == Color.NoColor) continue;
      if (!colors.Contains(linkedBlock.color)) colors.Add(linkedBlock.color);
      Vector3 relativePosition = linkedBlock.transform.localPosition - transform.localPosition;
      NoColorLink link = links.ContainsKey(relativePosition) ? links[relativePosition] : null;
      // Links are keyed by offset to the neighbour, so a neighbour of a new colour at the same
      // offset gets a fresh indicator and the old one is removed here.
      if (link == null || linkedBlock.color != link.color) {  // Reused indicator cannot change color
        if (link != null) RemoveLink(link);
        Transform t = ((GameObject)Instantiate(Resources.Load("NoColorLinkIndicator"))).transform;
        t.name = "NoColorLink";
        t.SetParent(transform, false);
        // Yaw points the indicator at the neighbour: offset (1,0,0) gives Atan2(0,1) = 0 degrees,
        // and (0,0,1) gives Atan2(-1,0) = -90 degrees.
        t.localRotation = Quaternion.Euler(t.localEulerAngles.x, Mathf.Atan2(-relativePosition.z, relativePosition.x) * 57.29578f, t.localEulerAngles.z);
        link = t.GetComponent<NoColorLink>();
        link.Init(linkedBlock.color);
        // The new indicator animates to scale 1 over 0.2 s.
        Run(new ScaleAnimation(t, 0.2f, 1));
        links[relativePosition] = link;
      }
      displayedLinks.Add(link);
    }
    // Indicators not matched to a counted neighbour in this pass, such as one for a neighbour that
    // left or lost its colour, are removed.
    Vector3[] linkKeys = new Vector3[links.Count];
    links.Keys.CopyTo(linkKeys, 0);
    foreach (Vector3 linkKey in linkKeys) {  // Cannot remove link while enumerating
      NoColorLink link = links[linkKey];
      if (!displayedLinks.Contains(link)) {
        RemoveLink(link);
        links.Remove(linkKey);
      }
    }
    // Exactly one distinct colour is needed; two different colours, or none, leave the block
    // unchanged.
    if (colors.Count == 1) {
      state = State.ChangingColor;
      targetColor = colors[0];
      GameObject foldBlockGo = (GameObject)Instantiate(Resources.Load("FoldBlock"), Vector3.zero, Quaternion.identity);
      foldBlock = foldBlockGo.GetComponent<FoldBlock>();
      foldBlock.Init(level, gridPoint, targetColor, false);
      // Starts flat, with zero width and depth at full height, and Update grows it.
      foldBlock.transform.localScale = new Vector3(0, level.defaultScaleVector.y, 0);
      foreach (NoColorLink link in links.Values) {
        RemoveLink(link);
      }
      links.Clear();
      // Normal connectors attached to this block are dropped as it starts to change.
      foreach (Connector connector in level.connectors) {
        if (connector.state == Connector.State.Normal) {
          if (connector.block1 == this || connector.block2 == this) {
            connector.Drop();
          }
        }
      }
      // Random.Range with ints excludes the upper bound, so this picks NoColor1, NoColor2 or
      // NoColor3.
      level.PlayAudioClip("NoColor" + UnityEngine.Random.Range(1, 4));
    }
  }

  protected override void Update() {
    base.Update();
    if (state != Block.State.ChangingColor || (level.state != Level.State.Paused && level.state != Level.State.Normal)) {
      return;
    }
    // Each axis shrinks by NO_COLOR_SPEED per second, floored at zero, while the FoldBlock grows
    // at the same rate, capped at the default scale.
    transform.localScale = new Vector3(
        Mathf.Max(0, transform.localScale.x - LevelController.NO_COLOR_SPEED*Time.deltaTime),
        Mathf.Max(0, transform.localScale.y - LevelController.NO_COLOR_SPEED*Time.deltaTime),
        Mathf.Max(0, transform.localScale.z - LevelController.NO_COLOR_SPEED*Time.deltaTime));
    foldBlock.transform.localScale = new Vector3(
        Mathf.Min(level.defaultScaleVector.x, foldBlock.transform.localScale.x + LevelController.NO_COLOR_SPEED*Time.deltaTime),
        Mathf.Min(level.defaultScaleVector.y, foldBlock.transform.localScale.y + LevelController.NO_COLOR_SPEED*Time.deltaTime),
        Mathf.Min(level.defaultScaleVector.z, foldBlock.transform.localScale.z + LevelController.NO_COLOR_SPEED*Time.deltaTime));
    // Only x is tested; because Min caps it at the default value, exact equality is reached.
    if (foldBlock.transform.localScale.x == level.defaultScaleVector.x) {
      level.ReplaceBlock(this, foldBlock);
      level.LinkBlocks();
    }
  }
}
