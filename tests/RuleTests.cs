/*
 * Checks single game rules with small layouts written inline or with shipped levels chosen by
 * world and level. Play puts an inline layout in place of world 1's first level and waits for it
 * to appear. Results are read through Session.Blocks, which lists each block as the first letter
 * of its type, its colour and its grid point, in Level.blocks order. Complete marks levels as done
 * in PlayerData before a move, so that the progression tests start from a chosen save.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: each block kind, the win and loss rules, undo and progression.</summary>
public class RuleTests {
	static Session Play(string layout) => new Session("Game", layout: layout).Do("wait 1.5");

	static void Complete(int worldIndex, params int[] levels) {
		foreach (int level in levels) {
			PlayerData.SharedInstance.GetWorldDataByIndex(worldIndex).GetLevelData(level).OnCompleted();
		}
	}

	[Fact]
	public void OnlyTheEndOfAGroupFoldsAndTheChainCollapsesIntoTheLastBlock() {
		Session s = Play("Fold 4 4 Red\nFold 5 4 Red\nFold 6 4 Red\nFold 6 6 Blue\nFold 7 6 Blue\n");
		// The middle block of the red group is clicked directly and nothing changes, so the count
		// stays 5.
		s.Block(5, 4).OnClick();
		s.Do("wait 1");
		Assert.Equal(5, s.Level().blocks.Count);
		// Tapping the end at (4,4) collapses the chain of three reds into the last block, leaving
		// only (6,4).
		s.Tap(4, 4);
		Assert.Equal("FRed(6,4) FBlue(6,6) FBlue(7,6)", s.Blocks());
	}

	[Fact]
	public void AFoldCarriesTheBlocksJoinedToItThenDropsTheConnector() {
		// The red at (3,3) moves one step to the right, and the blues joined to it by the
		// connector shift by one as well: (3,4) to (4,4) and (2,4) to (3,4).
		Session s = Play("Fold 3 3 Red\nFold 4 3 Red\nFold 3 4 Blue\nFold 2 4 Blue\nConnector 3 3 3 4\n").Tap(3, 3);
		Assert.Equal("FRed(4,3) FBlue(4,4) FBlue(3,4)", s.Blocks());
		Assert.Empty(s.Level().connectors);
		Assert.Contains("ConnectorDisappear", AudioSource.played);
	}

	[Fact]
	public void AChainStopsWhereACarriedBlockWouldHitAnotherAndFixedBlocksNeverFold() {
		Session s = Play("Fold 1 3 Red\nFold 2 3 Red\nFold 3 3 Red\nFold 1 4 Blue\nFold 3 4 White fixed\nConnector 1 3 1 4\nFold 6 3 Green\nFold 7 3 Green fixed\n");
		// Clicking the fixed green does nothing.
		s.Block(7, 3).OnClick();
		// The red chain would carry the blue onto the fixed white at (3,4), so it stops after one
		// step, with red at (2,3) and (3,3) and blue at (2,4).
		s.Tap(1, 3);
		Assert.Equal("FRed(2,3) FRed(3,3) FBlue(2,4) FWhite(3,4) FGreen(6,3) FGreen(7,3)", s.Blocks());
		Assert.Contains("Collision", AudioSource.played);
		// Tapping the movable green removes it, while the fixed green at (7,3) stays.
		s.Tap(6, 3);
		Assert.Equal("FRed(2,3) FRed(3,3) FBlue(2,4) FWhite(3,4) FGreen(7,3)", s.Blocks());
	}

	[Fact]
	public void AnExpandBlockLeavesATrailAndIsJoinedToWhatItHits() {
		// Expanding right from (2,3) fills (3,3), (4,3) and (5,3) up to the blue at (6,3). The new
		// blocks are listed after the blue, and a connector joins (5,3) to (6,3).
		Session s = Play("Expand 2 3 Red Right\nFold 6 3 Blue\n").Tap(2, 3);
		Assert.Equal("FBlue(6,3) FRed(2,3) FRed(3,3) FRed(4,3) FRed(5,3)", s.Blocks());
		Connector connector = s.Level().connectors.Single();
		Assert.Equal(new Vector2(5, 3), connector.block1.gridPoint);
		Assert.Equal(new Vector2(6, 3), connector.block2.gridPoint);
		Assert.Contains("Collision", AudioSource.played);
	}

	[Fact]
	public void ANoColourBlockTakesTheColourOfItsOnlyNeighbour() {
		Session s = new Session("Game", world: 3).Do("wait 1.5");
		Assert.IsType<NoColorBlock>(s.Block(6, 4));
		// Once the red at (5,4) folds into (4,4), the blue at (7,4) is the only neighbour left, so
		// the block at (6,4) turns into a blue fold block.
		s.Tap(5, 4);
		Assert.Equal("FRed(4,4) FBlue(7,4) FBlue(8,4) FBlue(6,4)", s.Blocks());
	}

	[Fact]
	public void WindPushesTheNearestBlockAndThoseInFrontUntilTheyHitSomething() {
		// Each pushed block moves three cells, until the blue at (7,3) meets the fixed white at
		// (8,3).
		Session s = Play("Wind 1 3 Right\nFold 3 3 Red\nFold 4 3 Blue\nFold 4 4 Blue\nFold 8 3 White fixed\n").Do("wait 2");
		Assert.Equal("WNoColor(1,3) FRed(6,3) FBlue(7,3) FBlue(7,4) FWhite(8,3)", s.Blocks());
	}

	[Fact]
	public void ARotateBlockTurnsWhatIsInItsRadiusAndSwingsBackOnACollision() {
		Session s = new Session("Game", world: 5).Do("wait 1.5").Tap(6, -1);
		Assert.Equal("RNoColor(6,-1) FRed(6,0) FRed(6,1) FRed(5,0)", s.Blocks());
		// The rotation here would cause a collision, so the blocks end where they started and the
		// level stays Normal.
		s = Play("Rotate 5 5 1 cw\nFold 6 5 Red\nFold 6 6 Blue\nFold 9 9 Red\n").Tap(5, 5);
		Assert.Equal("RNoColor(5,5) FRed(6,5) FBlue(6,6) FRed(9,9)", s.Blocks());
		Assert.Contains("Collision", AudioSource.played);
		Assert.Equal(Level.State.Normal, s.Level().state);
	}

	[Fact]
	public void AnAreaColourBlockRecoloursItsAreaAndItsLevelsAreWonOnOneBlackBlock() {
		// The area colour block leaves the list, and the three blocks inside its area turn black;
		// folding them into one black block wins.
		Session s = new Session("Game", world: 666).Do("wait 1.5").Tap(5, 7, 3);
		Assert.Equal("FBlack(4,4) FBlack(5,4) FBlack(6,4)", s.Blocks());
		Assert.Contains("AreaColor", AudioSource.played);
		s.Tap(4, 4, 0.5f);
		Assert.Equal(Level.State.GameWon, s.Level().state);
		s = new Session("Game", world: 666, level: 1).Do("wait 1.5").Tap(2, 7, 3).Tap(7, 7, 3).Tap(4, 4);
		Assert.Equal(Level.State.GameLost, s.Level().state);
		Assert.Contains("More than one black block is left", s.Show());
		// Two reds turn black here, but with the rotate block at (12,8) still on the board the
		// level does not end.
		s = Play("AreaColor 5 7 Black 3 3 5 3\nFold 4 4 Red\nFold 6 4 Red\nRotate 12 8 1 cw\n").Tap(5, 7, 3);
		Assert.Equal(Level.State.Normal, s.Level().state);
		// The blue inside the area turns white and keeps its connector to the expand block.
		s = Play("AreaColor 5 7 White 3 3 4 3\nFold 6 4 Blue\nExpand 7 4 White Right\nConnector 7 4 6 4\n").Tap(5, 7, 3);
		Assert.Equal("FWhite(6,4)", s.Blocks().Split(' ')[0]);
		Assert.Single(s.Level().connectors);
	}

	[Fact]
	public void UndoPutsEveryKindOfMoveBack() {
		// The fold of (8,5) into (8,4) comes first, then the expand trail; two undos restore both,
		// and the expand block keeps its Right orientation.
		Session s = new Session("Game", world: 2, level: 1).Do("wait 1.5").Tap(8, 5).Tap(4, 4);
		Assert.Equal("FRed(8,4) FRed(4,4) FRed(5,4) FRed(6,4) FRed(7,4)", s.Blocks());
		s.Do("click Undo", "wait 1");
		Assert.Equal("ERed(4,4) FRed(8,4)", s.Blocks());
		s.Do("click Undo", "wait 1");
		Assert.Equal("ERed(4,4) FRed(8,4) FRed(8,5)", s.Blocks());
		Assert.Equal(Orientation.Right, ((ExpandBlock)s.Block(4, 4)).expandOrientation);
		// After three rotate-and-undo rounds the blocks are back as laid out, and the rotate block
		// still has exactly five RotateArea children.
		s = new Session("Game", world: 5).Do("wait 1.5").Tap(6, -1).Do("click Undo", "wait 1").Tap(6, -1).Do("click Undo", "wait 1").Tap(6, -1).Do("click Undo", "wait 1");
		Assert.Equal("RNoColor(6,-1) FRed(7,-1) FRed(8,-1) FRed(5,0)", s.Blocks());
		Assert.Equal(5, s.Block(6, -1).transform.Cast<Transform>().Count(t => t.name == "RotateArea"));
		s = new Session("Game", world: 666).Do("wait 1.5").Tap(5, 7, 3).Do("click Undo", "wait 1");
		Assert.Equal("ABlack(5,7) FRed(4,4) FRed(5,4) FBlue(6,4)", s.Blocks());
		// The layout of Level1-2 is played as the first level; after one move and its undo the
		// (5,0)-(6,0) connector exists once, and nothing is left to revert.
		s = new Session("Game", layout: File.ReadAllText(Path.Combine(Engine.resourcesPath, "Level1-2.txt"))).Do("wait 1.5").Tap(5, -1).Do("click Undo", "wait 1");
		Assert.Equal(1, s.Level().connectors.Count(c => c.block1 == s.Block(5, 0) && c.block2 == s.Block(6, 0)));
		Assert.False(s.Level().stateManager.CanRevert());
	}

	[Fact]
	public void FinishingAWorldGoesToTheNextThenTheEndThenTheRealEnd() {
		Session s = new Session("Game", level: 1);
		// Only level 0 of the first world is done before its last level is won, so play moves on
		// to the world selection.
		Complete(0, 0);
		s.Do("wait 1.5").Tap(5, -1).Tap(6, -2).Tap(2, 3, 8);
		Assert.Equal("WorldSelection", Engine.sceneName);
		s.Do("wait 4");
		Assert.Equal(-28, GameObject.Find("Worlds").transform.position.x, 0);
		// With every other level complete, winning the last level of world 5 opens the end level
		// in the Game scene.
		s = new Session("Game", world: 5, level: 1);
		for (int i = 0; i < 4; i++) {
			Complete(i, 0, 1);
		}
		Complete(4, 0);
		s.Do("wait 1.5").Tap(6, 0).Tap(6, 2, 8);
		Assert.Equal("Game", Engine.sceneName);
		Assert.True(LevelController.isEnd);
		Assert.Equal("FRed(9,4) FRed(8,4) FRed(9,5) FRed(8,5) FRed(10,4) FRed(9,6) FBlue(4,6) FBlue(4,7) FBlue(5,7)", s.Blocks());
		// With everything else done, winning world 666's last level leads to RealEnd.
		s = new Session("Game", world: 666, level: 1);
		for (int i = 0; i < 5; i++) {
			Complete(i, 0, 1);
		}
		Complete(5, 0);
		s.Do("wait 1.5").Tap(7, 7, 3).Tap(2, 7, 3).Tap(4, 4, 8);
		Assert.Equal("RealEnd", Engine.sceneName);
	}

	[Fact]
	public void ReplayingAFinishedLevelGoesOnToTheFirstUnfinishedOne() {
		Session s = new Session("Game", level: 1);
		// Level 1 is done but level 0 is not, so winning level 1 reopens level 0 with its 8
		// blocks.
		Complete(0, 1);
		s.Do("wait 1.5").Tap(5, -1).Tap(6, -2).Tap(2, 3, 8);
		Assert.Equal("Game", Engine.sceneName);
		Assert.Equal(0, LevelController.levelIndex);
		Assert.Equal(8, s.Level().blocks.Count);
	}

	[Fact]
	public void AnOldSaveGetsTheWorldsAddedSince() {
		Session s = new Session();
		FieldInfo worlds = typeof(PlayerData).GetField("worldsData", BindingFlags.NonPublic | BindingFlags.Instance);
		Complete(1, 0);
		// The private world list is cut to its first four entries and saved. On reload the
		// remaining worlds are added after them in id order, the progress at index 1 is kept, and
		// world 666 starts hidden with no levels done.
		worlds.SetValue(PlayerData.SharedInstance, ((PlayerWorldData[])worlds.GetValue(PlayerData.SharedInstance)).Take(4).ToArray());
		PlayerData.SharedInstance.Save();
		new Session(saveFolder: s.SaveFolder);
		PlayerWorldData[] loaded = (PlayerWorldData[])worlds.GetValue(PlayerData.SharedInstance);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 666 }, loaded.Select(w => w.id));
		Assert.True(loaded[1].GetLevelData(0).IsCompleted());
		Assert.False(PlayerData.SharedInstance.GetWorldDataById(666).visible);
		Assert.Equal(0, PlayerData.SharedInstance.GetWorldDataById(666).CompletedLevels());
	}
}
