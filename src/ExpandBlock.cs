/*
 * Runs a block that, when tapped, slides one grid cell at a time in one of four directions,
 * leaving a trail of same-coloured FoldBlocks behind it until it meets another block. Expand drops
 * the block's connectors, spawns the first trail block and switches to Expanding. Update then
 * moves and regrows the block each frame and spawns one trail block per cell. On meeting a block
 * it either links the trail to that block with a Connector or ends quietly, then switches to
 * ExpandingLauncher, which squashes the mesh and removes the block. expandSourceBlock names the
 * newest trail block, and SaveTo, CopyTo and OnShow keep it consistent with saved state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExpandBlock : Block {

    /// <summary>
    /// Indices of the mesh vertices at x = ±0.5 and z = 0, found once from the first instance's
    /// mesh and shared by every ExpandBlock; ExpandingLauncher pushes these along −z.
    /// </summary>
    private static int[] expandVertexIndices;

    /// <summary>
    /// The newest FoldBlock in the trail; it is created shrunk to half a cell and grown to full
    /// size as this block advances.
    /// </summary>
    public FoldBlock expandSourceBlock;

    public Orientation expandOrientation;

    /// <summary>
    /// Unit world-space step matching expandOrientation; the matching grid step is (x, −z) of it,
    /// because grid y grows against world z.
    /// </summary>
    public Vector3 expandDirection;

    /// <summary>
    /// Local position where the move through the current cell began; the distance from it drives
    /// the half-cell and full-cell checks in Update.
    /// </summary>
    private Vector3 originalPosition;

    private float expandRotation;

    /// <summary>
    /// Per-instance copy of the undeformed vertices, used to undo the launcher squash when Init
    /// runs again on the same instance.
    /// </summary>
    private Vector3[] originalVertices;

    private static SoundRandomizer expandRandomizer;

    public void Init(Level level, Vector2 gridPoint, Color color, Orientation expandOrientation) {
        // The footprint starts at 85% of a full cell in x and z; Update grows it back to the
        // default scale while expanding.
        transform.localScale = new Vector3(level.defaultScaleVector.x * 0.85f, level.defaultScaleVector.y, level.defaultScaleVector.z * 0.85f);
        base.Init(level, gridPoint, color);
        SetExpandOrientation(expandOrientation);
        this.tappableDirection = expandDirection;
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        // The edge-vertex scan runs only for the first instance, and its indices are reused for
        // every later ExpandBlock mesh.
        if (expandVertexIndices == null) {
            List<int> rv = new List<int>();
            for (int i = 0; i < mesh.vertices.Length; i++) {
                if (Mathf.Abs(mesh.vertices[i].x) == 0.5f && mesh.vertices[i].z == 0) {
                    rv.Add(i);
                }
            }
            expandVertexIndices = rv.ToArray();
        }
        // The first Init records the undeformed vertices; a later Init writes them back, undoing
        // the ExpandingLauncher deformation.
        if (originalVertices == null) {
            originalVertices = mesh.vertices;
        } else {
            mesh.vertices = originalVertices;
        }
        expandSourceBlock = null;

        if (expandRandomizer == null) {
            expandRandomizer = new SoundRandomizer();
            expandRandomizer.Init("Expand", 1, 5);
        }
    }

    protected override void SetMaterial() {
        // Element 0 gets the colour's side material and element 1 the top material, both looked up
        // by name in the shared cache.
        GetComponent<MeshRenderer>().materials = new Material [] { MaterialCache.SharedInstance.GetMaterial("Block" + color + "Side"), MaterialCache.SharedInstance.GetMaterial("Block" + color) };
    }

    private void SetExpandOrientation(Orientation orientation) {
        this.expandOrientation = orientation;
        switch (orientation) {
            case Orientation.Up:
                this.expandDirection = new Vector3(0, 0, 1);
                break;
            case Orientation.Right:
                this.expandDirection = new Vector3(1, 0, 0);
                break;
            case Orientation.Down:
                this.expandDirection = new Vector3(0, 0, -1);
                break;
            case Orientation.Left:
                this.expandDirection = new Vector3(-1, 0, 0);
                break;
        }        
        // Yaw in degrees, measured from +x toward −z: Up gives −90, Right 0, Down 90, Left 180.
        // The mesh is then turned by that value minus 90, so Down leaves it unrotated. An
        // orientation outside these four keeps the previous direction.
        expandRotation = Mathf.Atan2(-expandDirection.z, expandDirection.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0, expandRotation - 90, 0);
    }

    protected override float GetTappableScale() {
        return 0.75f;
    }

    protected override Transform CreateTappableTransform() {
        Transform rv = base.CreateTappableTransform();
        // Subtracting the block's own yaw (expandRotation − 90) leaves a local yaw of 90 modulo
        // 360 for every orientation; for Up the block's euler y reads 180, and −90 − 180 = −270 ≡
        // 90.
        rv.localRotation = Quaternion.Euler(rv.localEulerAngles.x, expandRotation - transform.localEulerAngles.y, rv.localEulerAngles.z);
        return rv;
    }

    public override void OnShow(bool onUndo, float delay) {
        base.OnShow(onUndo, delay);
        // After an undo the trail block is snapped onto its cell, because a save taken
        // mid-expansion can hold it offset by the quarter-cell shift from ExpandNewBlock.
        if (onUndo && expandSourceBlock != null) {
            expandSourceBlock.transform.localPosition = Block.CalculateRealPosition(expandSourceBlock.gridPoint);
        }
    }

    public override void CopyTo(Block block) {
        base.CopyTo(block);
        ExpandBlock b = (ExpandBlock)block;
        // The copy goes through SetExpandOrientation so that its direction, yaw and transform
        // rotation are rebuilt, not just the enum.
        b.SetExpandOrientation(this.expandOrientation);
        b.originalPosition = this.originalPosition;
    }

    public override void SaveTo(Block block) {
        base.SaveTo(block);
        ExpandBlock b = (ExpandBlock)block;
        if (expandSourceBlock != null) {
            // The reference is remapped to the saved copy of the trail block, so the saved state
            // does not point at the live object.
            b.expandSourceBlock = (FoldBlock)level.stateManager.GetSavedBlock(expandSourceBlock);
        }
    }

    public override bool CanTap() {
        return state == State.Normal;
    }

    public override void OnClick() {
        base.OnClick();
        if (state != State.Normal) {
            return;
        }
        if (level.stateManager != null) {
            // State is saved before Expand, so an undo returns to the moment before the slide
            // began.
            level.stateManager.SaveState();
        }
        Expand();
    }

    private void ExpandNewBlock() {
        if (expandSourceBlock != null) {
            // The previous trail block may still be a half-cell stub, so it is restored to full
            // size before the next one is spawned.
            expandSourceBlock.transform.localScale = level.defaultScaleVector;
        }
        GameObject expandSourceBlockGameObject = (GameObject)Instantiate(Resources.Load("FoldBlock"), Vector3.zero, Quaternion.identity);
        expandSourceBlock = expandSourceBlockGameObject.GetComponent<FoldBlock>();
        expandSourceBlock.Init(level, gridPoint, color, false);
        // The new block shrinks only along the expand axis, by half the default z scale, and moves
        // a quarter unit back so it covers the half cell behind the expander; e.g. expanding Right
        // with a default z of 1, its x scale drops by 0.5 and its x position by 0.25.
        expandSourceBlock.transform.localScale -= new Vector3(Mathf.Abs(expandDirection.x), 0, Mathf.Abs(expandDirection.z)) * level.defaultScaleVector.z / 2;
        expandSourceBlock.transform.localPosition -= expandDirection * 0.25f;
        // The new block joins the level's block list and links to its neighbours at once, so later
        // fold and collision checks can see it.
        level.blocks.Add(expandSourceBlock);
        level.LinkNearBlocks(expandSourceBlock);
    }

    private void Expand() {
        // Every Normal connector attached to this block is dropped, because the block is leaving
        // its cell.
        foreach (Connector connector in level.connectors) {
            if (connector.state != Connector.State.Normal) {
                continue;
            }
            if (connector.block1 == this || connector.block2 == this) {
                connector.Drop();
            }
        }
        ExpandNewBlock();
        // originalPosition is taken before any movement, so Update measures travel from the
        // starting cell.
        originalPosition = transform.localPosition;
        state = State.Expanding;
        level.PlayAudioClip(expandRandomizer.GetNextSoundName());
    }

    public override void Rotate(Vector2 originGridPoint, bool clockwise) {
        base.Rotate(originGridPoint, clockwise);
        // A 90-degree turn: clockwise steps Up → Right → Down → Left → Up, and counter-clockwise
        // steps the reverse way.
        switch (expandOrientation) {
            case Orientation.Up:
                SetExpandOrientation(clockwise ? Orientation.Right : Orientation.Left);
                break;
            case Orientation.Right:
                SetExpandOrientation(clockwise ? Orientation.Down : Orientation.Up);
                break;
            case Orientation.Down:
                SetExpandOrientation(clockwise ? Orientation.Left : Orientation.Right);
                break;
            case Orientation.Left:
                SetExpandOrientation(clockwise ? Orientation.Up : Orientation.Down);
                break;
        }
    }

    protected override void Update() {
        base.Update();
        // Motion stops while the level is in any state other than Normal or Starting.
        if (level.state != Level.State.Normal && level.state != Level.State.Starting) {
            return;
        }
        switch (state) {
            case ExpandBlock.State.Expanding:
                transform.localPosition += expandDirection * LevelController.EXPAND_SPEED * Time.deltaTime;
                // Growth is capped at the default scale; at 0.01 per frame from 85% of a default
                // of 1, it takes 15 frames.
                transform.localScale = new Vector3(Mathf.Min(level.defaultScaleVector.x, transform.localScale.x + 0.01f), level.defaultScaleVector.y, Mathf.Min(level.defaultScaleVector.z, transform.localScale.z + 0.01f));
                // Looks one cell ahead in grid space, which is why the world z component is
                // negated.
                List<Block> blocksInDirection = level.BlocksAt(gridPoint + new Vector2(expandDirection.x, -expandDirection.z));
                blocksInDirection.Remove(this);
                blocksInDirection.Remove(expandSourceBlock); //ExpandBlock asla kendisi ile çarpışamaz
                if (blocksInDirection.Count > 0) {
                    Block block = blocksInDirection[0];
                    // Two expanders meet head-on: this one's trail block is made full size on this
                    // block's current cell, and this block is removed.
                    if (block is ExpandBlock && ((ExpandBlock)block).state == State.Expanding) {
                        if (expandSourceBlock != null) {
                            expandSourceBlock.transform.localScale = level.defaultScaleVector;
                            expandSourceBlock.transform.localPosition = Block.CalculateRealPosition(gridPoint);
                        }
                        OnRemove(false);
                        break;
                    }
                    // NoColorBlocks, and same-coloured FoldBlocks or same-coloured ExpandBlocks
                    // that are not Normal, end the slide with only a sound; any other block gets a
                    // Connector from the trail block and a collision effect.
                    if (!(block is NoColorBlock)) {
                        if (block.color != expandSourceBlock.color || !(block is FoldBlock || (block is ExpandBlock && ((ExpandBlock)block).state != State.Normal))) {
                            // An expander that is not Normal does not become a connector end
                            // itself; its trail block is used instead.
                            if (block is ExpandBlock && ((ExpandBlock)block).state != State.Normal) {
                                block = ((ExpandBlock)block).expandSourceBlock;
                            }
                            GameObject connector = (GameObject)Instantiate(Resources.Load("Connector"), Vector3.zero, Quaternion.identity);
                            Connector connectorBehaviour = connector.GetComponent<Connector>();
                            connectorBehaviour.Init(level, expandSourceBlock, block);
                            connectorBehaviour.OnShow(false);
                            level.connectors.Add(connectorBehaviour);
                            level.CreateCollision(this, block);
                        } else {
                            level.PlayAudioClip("ExpandEnd");
                        }
                    } else {
                        level.PlayAudioClip("ExpandEnd");
                    }
                    // Whichever case applied, links are rebuilt and the launcher-collapse phase
                    // starts.
                    level.LinkBlocks();
                    state = State.ExpandingLauncher;
                    break;
                }
                // Halfway through a cell the trail stub is promoted to full size and shifted
                // forward a quarter unit. With a full-scale component of 1, the stub's 0.5 passes
                // the axis test and the restored 1 does not, so this happens once per cell.
                if (Vector3.Distance(transform.localPosition, originalPosition) >= 0.5f) {
                    if (Vector3.Scale(expandSourceBlock.transform.localScale, expandDirection).magnitude < 1) {
                        expandSourceBlock.transform.localScale = level.defaultScaleVector;
                        expandSourceBlock.transform.localPosition += expandDirection * 0.25f;
                    }
                }
                // After a whole cell of travel the block commits to the next grid cell and snaps
                // onto it, absorbing any overshoot.
                if (Vector3.Distance(transform.localPosition, originalPosition) >= 1) {
                    gridPoint += new Vector2(expandDirection.x, -expandDirection.z);
                    transform.localPosition = Block.CalculateRealPosition(gridPoint);
                    // Outside the safe area no trail block is spawned and originalPosition is not
                    // reset; the state stays Expanding.
                    if (level.BlockIsOutsideSafeArea(this)) {
                        level.LinkBlocks(); // Araya bir şey girince aramızdaki linkler kopuyordu.
                        break;
                    }
                    ExpandNewBlock();
                    originalPosition = transform.localPosition;
                }
                break;
            case ExpandBlock.State.ExpandingLauncher:
                Mesh mesh = GetComponent<MeshFilter>().mesh;
                Vector3[] vertices = mesh.vertices;
                // Each frame moves the cached edge vertices, in mesh space, toward −z by 3% of the
                // default z scale, collapsing the block's front.
                foreach (int vertexIndex in expandVertexIndices) {
                    vertices[vertexIndex] += new Vector3(0, 0, -level.defaultScaleVector.z) * 0.03f;
                }
                mesh.vertices = vertices;
                // Completion is judged by the first cached vertex alone; with a default z of 1 it
                // passes −0.5 after 17 frames (−0.51).
                if (vertices[expandVertexIndices[0]].z <= -level.defaultScaleVector.z / 2) {
                    // Before removal the trail block is returned to full size on its own cell, so
                    // the trail ends flush.
                    expandSourceBlock.transform.localScale = level.defaultScaleVector;
                    expandSourceBlock.transform.localPosition = Block.CalculateRealPosition(expandSourceBlock.gridPoint);
                    OnRemove(false);
                    level.LinkBlocks();
                }
                break;
        }
    }
}
