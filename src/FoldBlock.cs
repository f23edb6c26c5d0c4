/*
 * Runs a block that, when tapped, slides onto a same-coloured linked neighbour and is then
 * removed, dragging along the blocks its connectors pull in; the motion can pass from block to
 * block so a whole chain folds cell by cell. CanTap decides whether a tap is allowed. It uses
 * CheckInputBlocks to split the same-coloured group into chain ends and inner blocks, then does a
 * dry run of CheckCollisions. Fold claims a target, records blocksToFold and blocksToMove, and
 * cuts every other link. Update moves the block and its carried blocks toward the target. On
 * arrival it either hands the carried blocks and its connectors to the target and calls the
 * target's Fold(false), or ends the chain.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoldBlock : Block {

    /// <summary>
    /// The same-coloured group gathered by the flood fill; the list object is shared with, and
    /// assigned to, every block the fill visits.
    /// </summary>
    private List<Block> blocksToFold;

    /// <summary>
    /// The blocks carried by the fold; the list is filled through the connector check in
    /// CheckCollisions and handed from block to block along a fold chain.
    /// </summary>
    private List<Block> blocksToMove;

    /// <summary>
    /// The neighbour this block slides onto while Folding; Update also sets the target's own field
    /// before passing the fold on.
    /// </summary>
    public FoldBlock foldTargetBlock;

    /// <summary>
    /// A fixed block cannot be tapped, counts as a collision when a fold reaches it, and gets a
    /// FixedBlock child when shown.
    /// </summary>
    public bool isFixed;

    /// <summary>
    /// CanTap sets this on the first block of a group with no chain ends that passes every check;
    /// while another member of the group holds it, the rest of that group are refused.
    /// </summary>
    public bool multipleTappable;

    private static SoundRandomizer foldRandomizer;

    public void Init(Level level, Vector2 gridPoint, Color color, bool isFixed) {
        // Full default scale; ExpandBlock reshapes the blocks it spawns only after this Init.
        transform.localScale = level.defaultScaleVector;
        base.Init(level, gridPoint, color);
        this.isFixed = isFixed;
        blocksToFold = new List<Block>();
        blocksToMove = new List<Block>();
        foldTargetBlock = null;
        multipleTappable = false;

        if (foldRandomizer == null) {
            foldRandomizer = new SoundRandomizer();
            foldRandomizer.Init("Fold", 1, 5);
        }
    }

    protected override float GetTappableScale() {
        return 0.7f;
    }

    private void CreateFixedGameObject() {
        GameObject go = (GameObject)Instantiate(Resources.Load("FixedBlock"));
        go.name = "FixedBlock";
        // The child is parented without keeping its world position, and it is named so that
        // ChangeColor and OnShow can find it by name.
        go.transform.SetParent(transform, false);
        SetFixedBlockMaterial(go.transform);
    }

    private void SetFixedBlockMaterial(Transform fixedBlockTransform) {
        fixedBlockTransform.GetComponent<MeshRenderer>().material = MaterialCache.SharedInstance.GetMaterial("FixedBlock" + color);
    }

    public override void ChangeColor(Color color) {
        base.ChangeColor(color);
        Transform fixedBlockChild = transform.FindChild("FixedBlock");
        if (fixedBlockChild != null) {
            SetFixedBlockMaterial(fixedBlockChild);
        }
    }

    public override void OnShow(bool onUndo, float delay) {
        base.OnShow(onUndo, delay);
        // On undo any existing FixedBlock child is destroyed first, so that re-creating it below
        // does not stack a second one.
        if (onUndo) {
            Transform child = transform.FindChild("FixedBlock");
            if (child != null) {
                Destroy(child.gameObject);
            }
        }
        if (isFixed) {
            CreateFixedGameObject();
        }
    }

    public override void SaveTo(Block block) {
        base.SaveTo(block);
        FoldBlock b = (FoldBlock)block;
        // The target and both lists are remapped to the saved copies held by the state manager
        // rather than pointing at live blocks.
        if (foldTargetBlock != null) {
            b.foldTargetBlock = (FoldBlock)level.stateManager.GetSavedBlock(foldTargetBlock);
        }
        level.stateManager.CopyBlockListState(blocksToMove, b.blocksToMove);
        level.stateManager.CopyBlockListState(blocksToFold, b.blocksToFold);
    }

    public override bool CanTap() {
        return CanTap(true);
    }

    public bool CanTap(bool checkCollisions) {
        // A block that is not Normal, is fixed, or is tied by a connector to a fixed block cannot
        // start a fold.
        if (state != State.Normal || isFixed || HasConnectorToFixedBlock()) {
            return false;
        }
        int linkCount = 0;
        // Any linked block that is not Normal refuses the tap; otherwise the loop counts the
        // neighbours that could be folded onto.
        foreach (Block block in linkedBlocks) {
            if (block.state != State.Normal) {
                return false;
            }
            if (CanFold(block)) {
                linkCount++;
            }
        }
        List<Block> singleLinkBlocks = new List<Block>();
        List<Block> multipleLinkBlocks = new List<Block>();
        CheckInputBlocks(singleLinkBlocks, multipleLinkBlocks);
        // When the group has chain ends (blocks with exactly one foldable neighbour), only those
        // may be tapped; e.g. in a straight line of three, the middle block is refused.
        if (linkCount <= 0 || (singleLinkBlocks.Count != 0 && !singleLinkBlocks.Contains(this))) {
            return false;
        }
        FoldBlock myFoldTargetBlock = FindFoldTargetBlock();
        if (myFoldTargetBlock == null) {
            return false;
        }
        // OnClick stops here and leaves the collision test to Fold, which repeats it and shows
        // collision effects.
        if (!checkCollisions) {
            return true;
        }
        // The dry run marks this block Folding so that the flood fill, which only follows Normal
        // blocks, does not walk back through it. The fill also assigns the shared list to each
        // neighbour it visits.
        state = State.Folding;
        List<Block> blocksToFold = new List<Block>(this.blocksToFold);
        CheckLinkedBlocksToFold(blocksToFold);
        List<Block> blocksToMove = new List<Block>();
        bool hasCollision = CheckCollisions(true, myFoldTargetBlock, blocksToFold, blocksToMove, false);
        // Eğer Fold animasyonu başlıyorsa MovingWithFold durumundaki blokları ve kendini resetlememem lazım.
        foreach (Block block in blocksToMove) {
            if (block.state != State.Normal) {
                block.state = State.Normal;
            }
        }
        if (state != State.Normal) {
            state = State.Normal;
        }
        if (singleLinkBlocks.Count == 0 && !hasCollision) {
            // Eğer bloğun hiçbir single linki olmuyorsa ve kesişime neden olmuyorsa, diğer aynı renkli farklı bir bloktan
            // katlama yapılmadıysa (multipleTappable) işarete gerek kalmadan katlanabilir.
            bool multipleTappableActivated = false;
            // Only other members' flags count, so this block's own flag from an earlier call does
            // not refuse it.
            foreach (FoldBlock block in multipleLinkBlocks) {
                if (block == this || !block.multipleTappable) {
                    continue;
                }
                multipleTappableActivated = true;
                break;
            }
            if (!multipleTappableActivated) {
                // The flag stays set after returning, so later calls on other members of the group
                // see it.
                multipleTappable = true;
                return true;
            }
            return false;
        }
        return !hasCollision;
    }

    public override Transform ShowTappable() {
        Transform transform = base.ShowTappable();
        Block foldTargetBlock = FindFoldTargetBlock();
        // The arrow points from this block toward the neighbour it would fold onto, using the same
        // atan2(−z, x) yaw as ExpandBlock; e.g. a target at +x gives yaw 0 and one at +z gives
        // −90.
        tappableDirection = foldTargetBlock.transform.localPosition - this.transform.localPosition;
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, Mathf.Atan2(-tappableDirection.z, tappableDirection.x) * Mathf.Rad2Deg, transform.localEulerAngles.z);
        return transform;
    }

    public override void OnClick() {
        // Collisions are skipped here because Fold(true) runs the full check and shows the
        // collision effects itself.
        if (!CanTap(false)) {
            return;
        }
        base.OnClick();
        Fold(true);
    }

    private bool HasConnectorToFixedBlock() {
        foreach (Connector connector in level.connectors) {
            if (connector.state != Connector.State.Normal) {
                continue;
            }
            // Only Normal connectors count, and the fixed block may sit at either end.
            if ((connector.block1 == this && connector.block2 is FoldBlock && ((FoldBlock)connector.block2).isFixed) ||
                (connector.block2 == this && connector.block1 is FoldBlock && ((FoldBlock)connector.block1).isFixed)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Depth-first walk over the same-coloured group. It puts each block in singleLinkBlocks when
    /// it has exactly one foldable neighbour and in multipleLinkBlocks otherwise. It returns false
    /// as soon as a visited block is not Normal, and true for a block that is already placed.
    /// </summary>
    private bool CheckInputBlocks(List<Block> singleLinkBlocks, List<Block> multipleLinkBlocks) {
        if (state != State.Normal) {
            return false;
        }
        if (singleLinkBlocks.Contains(this) || multipleLinkBlocks.Contains(this)) {
            return true;
        }
        int linkCount = 0;
        foreach (Block block in linkedBlocks) {
            if (block.state == State.Expanding) {
                // A neighbour that is Expanding forces the count to 2, so a block touching an
                // expander is never a chain end.
                linkCount = 2;
                break;
            }
            // Fixed blocks, and blocks connected to a fixed one, count no foldable neighbours, so
            // with a count of 0 they land among the multiple-link blocks.
            if (!isFixed && CanFold(block) && !HasConnectorToFixedBlock()) {
                linkCount++;
            }
        }
        if (linkCount == 1) {
            singleLinkBlocks.Add(this);
        } else {
            multipleLinkBlocks.Add(this);
        }
        // Recursion follows only foldable neighbours; the placed-already check at the top stops
        // the walk from looping around a ring.
        foreach (Block block in linkedBlocks) {
            if (CanFold(block) && !((FoldBlock)block).CheckInputBlocks(singleLinkBlocks, multipleLinkBlocks)) {
                return false;
            }
        }
        return true;
    }

    private bool CanFold(Block block) {
        // A grid distance of at most 1 admits the four orthogonal neighbours and a block on the
        // same cell, but not diagonals (distance √2).
        return block.state == State.Normal && block.color == color && block is FoldBlock && Vector2.Distance(block.gridPoint, gridPoint) <= 1;
    }

    private void CheckBlocksToFold(List<Block> blocksToFold) {
        // The visiting block adopts the shared list as its own blocksToFold, so the Contains test
        // below also sees everything earlier calls added.
        this.blocksToFold = blocksToFold;
        blocksToFold.Add(this);
        foreach (Block block in linkedBlocks) {
            if (CanFold(block) && !this.blocksToFold.Contains(block)) {
                ((FoldBlock)block).CheckBlocksToFold(blocksToFold);
            }
        }
    }

    private void CheckLinkedBlocksToFold(List<Block> blocksToFold) {
        // Starts the fill from each foldable neighbour; the caller is Folding by then, so CanFold
        // never leads back to it.
        foreach (Block block in linkedBlocks) {
            if (CanFold(block)) {
                ((FoldBlock)block).CheckBlocksToFold(blocksToFold);
            }
        }
    }

    /// <summary>
    /// Returns the first foldable neighbour in linkedBlocks order. If that neighbour is not fixed
    /// and another Folding block already targets it, the result is null rather than the next
    /// neighbour. A fixed neighbour is returned without that test.
    /// </summary>
    private FoldBlock FindFoldTargetBlock() {
        foreach (Block block in linkedBlocks) {
            if (block != this && CanFold(block)) {
                if (!((FoldBlock)block).isFixed) {
                    foreach (Block checkBlock in block.linkedBlocks) {
                        if (checkBlock != this && checkBlock.state == State.Folding && checkBlock is FoldBlock) {
                            FoldBlock checkFoldBlock = (FoldBlock)checkBlock;
                            if (checkFoldBlock.foldTargetBlock == block) {
                                return null;
                            }
                        }
                    }
                }
                return (FoldBlock)block;
            }
        }
        return null;
    }

    /// <summary>
    /// Drops every Normal connector that Update marked as moved and that touches a carried block,
    /// and reports whether any was dropped; Update uses the result to decide whether FoldEnd plays.
    /// </summary>
    private bool DropConnectors() {
        bool droppedBlock = false;
        foreach (Connector connector in level.connectors) {
            if (connector.state == Connector.State.Normal && connector.moved) {
                if (blocksToMove.Contains(connector.block1) || blocksToMove.Contains(connector.block2)) {
                    connector.Drop();
                    if (!droppedBlock) {
                        droppedBlock = true;
                    }
                }
            }
        }
        return droppedBlock;
    }

    private bool CheckCollisions(bool isFirst, FoldBlock foldTargetBlock, List<Block> blocksToFold, List<Block> blocksToMove, bool showCollisionEffect) {
        bool hasCollision = false;
        // On the first fold of a chain, states left on the previous carried list are cleared.
        // Further along a chain, the carried list handed over by the previous block is merged into
        // the new one without duplicates.
        foreach (Block block in this.blocksToMove) {
            if (isFirst) {
                block.state = State.Normal; // Bir önceki kesişimin State'deki etkisini kaldırıyoruz...
            } else if (!blocksToMove.Contains(block)) {
                blocksToMove.Add(block);
            }
        }
        // A fixed block cannot be folded, so reaching one counts as a collision.
        if (isFixed) {
            hasCollision = true;
        } else {
            foreach (Connector connector in level.connectors) {
                if (connector.state != Connector.State.Normal) {
                    continue;
                }
                if (connector.block1 == this) {
                    // The far end of each Normal connector is asked to add itself to blocksToMove;
                    // a false answer counts as a collision and stops the scan.
                    if (!connector.block2.CheckBlocksToMove(this, this, blocksToFold, blocksToMove)) {
                        hasCollision = true;
                        break;
                    }
                } else if (connector.block2 == this) {
                    if (!connector.block1.CheckBlocksToMove(this, this, blocksToFold, blocksToMove)) {
                        hasCollision = true;
                        break;
                    }
                }
            }
        }
        if (!hasCollision) {
            foreach (Block block in blocksToMove) {
                // Each carried block would shift by the same one-cell offset as this block; e.g.
                // this block at (2,3) folding onto (3,3) sends a carried block at (2,5) to (3,5).
                Vector2 newGridPoint = block.gridPoint + foldTargetBlock.gridPoint - this.gridPoint;
                List<Block> blocksInDirection = level.BlocksAt(newGridPoint);
                if (blocksInDirection.Count > 0) {
                    Block firstBlock = blocksInDirection[0];
                    // Only the first block in that cell is examined, and the fold target and
                    // blocks already moving or folding are not obstacles. When showCollisionEffect
                    // is set, every clash gets an effect, not just the first.
                    if (firstBlock != foldTargetBlock && firstBlock.state != State.MovingWithFold && firstBlock.state != State.Folding) {
                        if (!hasCollision) {
                            hasCollision = true;
                        }
                        if (showCollisionEffect) {
                            level.CreateCollision(firstBlock, block);
                        }
                    }
                }
            }
        }
        return hasCollision;
    }

    private void Fold(bool isFirst) {
        // Fold only starts from Normal; a Folding block, or one with no target, does nothing.
        if (state != State.Normal) {
            return;
        }
        FoldBlock foldTargetBlock = FindFoldTargetBlock();
        if (foldTargetBlock == null) {
            return;
        }
        List<Block> blocksToFold = new List<Block>(this.blocksToFold);
        // Folding is set before the flood fill so that the fill excludes this block.
        state = State.Folding;
        CheckLinkedBlocksToFold(blocksToFold);
        List<Block> blocksToMove = new List<Block>();
        bool hasCollision = CheckCollisions(isFirst, foldTargetBlock, blocksToFold, blocksToMove, true);
        // On a collision every state and field the attempt touched is reset, leaving this block
        // Normal with no target and empty lists.
        if (hasCollision) {
            state = State.Normal;
            if (!isFirst)
                DropConnectors(); // Eğer ki MovingWithFold durumundaki blok kesişiyorsa connector'larını düşürmemiz lazım.
            this.blocksToFold.Clear();
            this.blocksToMove.Clear();
            foldTargetBlock.state = State.Normal;
            foreach (Block block in blocksToMove) {
                block.state = State.Normal;
            }
            if (this.foldTargetBlock != null) {
                this.foldTargetBlock = null;
            }
            return;
        }
        // For a tap, states are briefly set back to Normal so that SaveState records the layout
        // before the fold, and then Folding and MovingWithFold are applied.
        if (isFirst) {
            state = State.Normal;
            foreach (Block block in blocksToMove) {
                block.state = State.Normal;
            }
            if (level.stateManager != null) {
                level.stateManager.SaveState();
            }
            state = State.Folding;
            foreach (Block block in blocksToMove) {
                block.state = State.MovingWithFold;
            }
        }
        this.foldTargetBlock = foldTargetBlock;
        this.blocksToFold = blocksToFold;
        this.blocksToMove = blocksToMove;
        // Every link except the one to the target is cut on both sides; i steps back after
        // RemoveAt so the next block is not skipped.
        for (int i = 0; i < linkedBlocks.Count; i++) {
            Block block = linkedBlocks[i];
            if (block != foldTargetBlock) {
                block.linkedBlocks.Remove(this);
                linkedBlocks.RemoveAt(i);
                i--;
            }
        }
        // The fold sound plays once per tap, not for each block the chain passes through.
        if (isFirst) {
            level.PlayAudioClip(foldRandomizer.GetNextSoundName());
        }
    }

    public override void Rotate(Vector2 originGridPoint, bool clockwise) {
        base.Rotate(originGridPoint, clockwise);
        // After the base turn, the transform rotation is reset to identity.
        transform.localRotation = Quaternion.identity;
    }

    protected override void Update() {
        base.Update();
        // Only a Folding block moves, and only while the level is Normal or Starting.
        if (state != State.Folding || (level.state != Level.State.Normal && level.state != Level.State.Starting)) {
            return;
        }
        Vector3 vector = foldTargetBlock.transform.localPosition - transform.localPosition;
        // While more than one step remains (less a 0.005 tolerance), the block moves by a
        // FOLD_SPEED step and pushes the carried blocks by the same vector; otherwise the final
        // move lands exactly on the target.
        if (vector.magnitude > LevelController.FOLD_SPEED * Time.deltaTime - 0.005f) {
            vector = vector.normalized * LevelController.FOLD_SPEED * Time.deltaTime;
            transform.localPosition += vector;
            foreach (Block block in blocksToMove) {
                block.Move(ref vector);
                // Connectors touching a carried block are marked as moved, and DropConnectors
                // later uses that mark to pick the ones to drop.
                foreach (Connector connector in level.connectors) {
                    if (!connector.moved) {
                        if (connector.block1 == block || connector.block2 == block) {
                            connector.moved = true;
                        }
                    }
                }
            }
        } else {
            transform.localPosition += vector;
            // On arrival, connectors from this block to anything not carried are dropped; those
            // leading to carried blocks survive and are handed on below.
            foreach (Connector connector in level.connectors) {
                if (connector.state != Connector.State.Normal) {
                    continue;
                }
                if ((connector.block1 == this && !blocksToMove.Contains(connector.block2)) ||
                    (connector.block2 == this && !blocksToMove.Contains(connector.block1))) {
                    connector.Drop();
                }
            }
            foreach (Block block in blocksToMove) {
                block.Move(ref vector);
                // Carried blocks take the same whole-cell grid offset as this block; e.g. a move
                // from (2,3) to (3,3) adds (1,0) to each.
                block.gridPoint += foldTargetBlock.gridPoint - this.gridPoint;
            }
            this.gridPoint = foldTargetBlock.gridPoint;
            // With only the target left in linkedBlocks, this yields that target unless it is no
            // longer foldable or another Folding block claims it; the target's own next target
            // then decides whether the chain continues.
            foldTargetBlock = FindFoldTargetBlock();
            if (foldTargetBlock != null) {
                foldTargetBlock.foldTargetBlock = foldTargetBlock.FindFoldTargetBlock();
                if (foldTargetBlock.foldTargetBlock == null) { // Eğer katlanacak blok yoksa durum tekrar normale dönüyor.
                    foreach (Block block in blocksToMove) {
                        block.state = State.Normal;
                    }
                    // FoldEnd plays only when no moved connector had to be dropped.
                    bool droppedBlockWhileFolding = DropConnectors();
                    if (!droppedBlockWhileFolding) {
                        level.PlayAudioClip("FoldEnd");
                    }
                } else {
                    foreach (Connector connector in level.connectors) { // Kendisine bağlı olan Connector'un diğer bloğunu transfer ediyorum...
                        if (connector.state != Connector.State.Normal) {
                            continue;
                        }
                        if (connector.block1 == this) {
                            connector.block1 = foldTargetBlock;
                        } else if (connector.block2 == this) {
                            connector.block2 = foldTargetBlock;
                        }
                    }
                    // The target continues the chain with the same carried blocks; Fold(false)
                    // saves no state and plays no tap sound.
                    foldTargetBlock.blocksToMove = blocksToMove;
                    foldTargetBlock.Fold(false);
                }
            }
            // This block is finished: its carried list is detached, it is marked Folded and
            // removed, and links are rebuilt for the new layout.
            blocksToMove = new List<Block>();
            state = State.Folded;
            OnRemove(false);
            level.LinkBlocks();
        }
    }

}
