/*
 * Drives the example's scene through the stub engine and checks the game's moves, pushes, grid
 * entries and exits, resets and zoom depth by the player's grid and cell. The scene, assets,
 * timers and GridManager.instance are static and outlive a test, so each test rebuilds from empty
 * with Build and the tests cannot run in parallel. Level.Play feeds each key as one frame and then
 * runs sixty more frames before the asserts. Cells are (x, y) with (0, 0) at the lower left, and a
 * GridBlock fills 2x2 cells from its lower-left cell.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests {

	GridManager manager;

	/// <summary>
	/// The example's scene from empty, after its first frame.
	/// </summary>
	void Begin () {
		Build ();
		Engine.Frame ();
		manager = GridManager.instance;
	}

	/// <summary>
	/// Clearing the engine alone would leave GridManager.instance pointing at the previous test's
	/// manager, so it is nulled before the new scene is built.
	/// </summary>
	static void Build () {
		Engine.Clear ();
		GridManager.instance = null;
		Level.Build ();
	}

	Grid PlayerGrid {
		get { return manager.player.currentGrid; }
	}

	Vector2 PlayerCell {
		get { return PlayerGrid.GetLocation (manager.player); }
	}

	/// <summary>
	/// Finds the 8x8 grid under the GridBlock at (x, y); an empty cell makes it throw a
	/// NullReferenceException, and any other object an InvalidCastException.
	/// </summary>
	static Grid Inner (Grid grid, int x, int y) {
		return ((GridBlock)grid.GetAtLocation (x, y)).GetComponentInChildren<Grid> ();
	}

	[Fact]
	public void StartLaysTheLevel () {
		Begin ();
		Grid start = manager.startingGrid;
		Assert.Same (start, PlayerGrid);
		Assert.Equal (new Vector2 (0, 0), PlayerCell);
		Assert.IsType<PushableBlock> (start.GetAtLocation (2, 0));
		Assert.IsType<StaticBlock> (start.GetAtLocation (5, 0));
		// (4, 4) is the upper-right cell of the 2x2 block placed at (3, 3), so a block also
		// answers for cells beyond its lower-left one.
		Assert.IsType<GridBlock> (start.GetAtLocation (4, 4));
		Assert.IsType<EntryBlock> (start.GetAtLocation (3, 2));
		Grid a = Inner (start, 3, 3);
		Assert.IsType<EntryBlock> (a.GetAtLocation (7, 2));
		Assert.IsType<PushableBlock> (a.GetAtLocation (1, 2));
		// Before any entry, the depth list holds only the starting grid.
		Assert.Equal (new[] { start.transform }, manager.gridList);
		Assert.Same (start.transform, Object.FindObjectOfType<CameraController> ().targetGrid);
	}

	[Fact]
	public void MoveStepsOneCellAndStopsAtTheEdge () {
		Begin ();
		// The player starts at (0, 0) on the left edge, so a leaves it in place; w then steps to
		// (0, 1).
		Level.Play ("a");
		Assert.Equal (new Vector2 (0, 0), PlayerCell);
		Level.Play ("w");
		Assert.Equal (new Vector2 (0, 1), PlayerCell);
	}

	[Fact]
	public void PushMovesTheChainUntilTheStaticBlock () {
		Begin ();
		// Trace: the blocks start at (1, 0) and (2, 0); the first d pushes both one cell, the
		// second leaves them at (3, 0) and (4, 0) with the player at (2, 0), and the third d finds
		// the chain against the static block at (5, 0), so nothing moves.
		Level.Play ("dd");
		Level.Play ("d");
		Grid start = manager.startingGrid;
		Assert.Equal (new Vector2 (2, 0), PlayerCell);
		Assert.IsType<PushableBlock> (start.GetAtLocation (3, 0));
		Assert.IsType<PushableBlock> (start.GetAtLocation (4, 0));
		Assert.IsType<StaticBlock> (start.GetAtLocation (5, 0));
	}

	[Fact]
	public void EnterZoomsIntoTheBlocksGrid () {
		Begin ();
		Grid start = manager.startingGrid;
		Grid a = Inner (start, 3, 3);
		// Trace: dd leaves the player at (2, 0) as in the push test, w and d reach (3, 1), and w
		// steps onto the upward funnel at (3, 2) below block A, entering at (2, 0), as
		// GetEntryPosition gives in the last test. A was built as a checkpoint, so that cell
		// becomes the checkpoint.
		Level.Play ("ddwdw");
		Assert.Same (a, PlayerGrid);
		Assert.Equal (new Vector2 (2, 0), PlayerCell);
		Assert.Equal (2, manager.gridList.Count);
		Assert.Equal (new Vector2 (2, 0), manager.checkpointPos);
		// The starting grid is scaled up towards 4, the inverse of the quarter scale that
		// Level.Block gives an inner grid, with a margin below it.
		Assert.InRange (start.transform.localScale.x, 3.8f, 4f);
		Transform camera = Object.FindObjectOfType<CameraController> ().transform;
		Assert.Equal (a.transform.position + new Vector3 (0, 0, -10), camera.position);
		// The inner grid's own funnels and block are filled on entering.
		Assert.IsType<EntryBlock> (Inner (a, 4, 4).GetAtLocation (2, 7));
	}

	[Fact]
	public void LeaveLandsBesideTheBlock () {
		Begin ();
		Level.Play ("ddwdw");
		// From (2, 0), six w reach (2, 6) and the seventh takes A's upward funnel at (2, 7),
		// landing at (3, 5) just above block A and shortening the depth list to the start alone.
		Level.Play ("wwwwwww");
		Assert.Same (manager.startingGrid, PlayerGrid);
		Assert.Equal (new Vector2 (3, 5), PlayerCell);
		Assert.Single (manager.gridList);
		// With the block pushed to the top edge, the funnel up leads nowhere and stops the player.
		Begin ();
		Grid a = Inner (manager.startingGrid, 3, 3);
		Level.Play ("wddddwwwwssssawwww");
		Level.Play ("wwwwwww");
		Assert.Same (a, PlayerGrid);
		Assert.Equal (new Vector2 (2, 6), PlayerCell);
	}

	[Fact]
	public void CrossToTheNeighbouringBlock () {
		Begin ();
		Grid b = Inner (manager.startingGrid, 5, 3);
		Level.Play ("ddwdw");
		// From A's (2, 0), four d reach (6, 0), two w reach (6, 2), and d takes the right funnel
		// at (7, 2) out of A's right side into B, the block at (5, 3) next to A, entering on B's
		// left edge.
		Level.Play ("ddddwwd");
		Assert.Same (b, PlayerGrid);
		Assert.Equal (new Vector2 (0, 2), PlayerCell);
		Assert.Same (b.transform, manager.gridList.Last.Value);
		Assert.Equal (2, manager.gridList.Count);
	}

	[Fact]
	public void ResetRestoresTheCheckpoint () {
		Begin ();
		Level.Play ("ddwdw");
		// ww reaches (2, 2) and a pushes A's block from (1, 2) to (0, 2); r must put it back and
		// return the player to the checkpoint cell (2, 0).
		Level.Play ("wwa");
		Assert.IsType<PushableBlock> (PlayerGrid.GetAtLocation (0, 2));
		Level.Play ("r");
		Assert.Equal (new Vector2 (2, 0), PlayerCell);
		Assert.IsType<PushableBlock> (PlayerGrid.GetAtLocation (1, 2));
		Assert.Null (PlayerGrid.GetAtLocation (0, 2));
		Assert.Same (PlayerGrid.transform, manager.gridList.Last.Value);
	}

	[Fact]
	public void ResetBeforeAnyCheckpointRestoresTheStart () {
		Begin ();
		// d pushes the start's blocks to (2, 0) and (3, 0); with no checkpoint yet, r restores the
		// start, so the next d pushes them there again.
		Level.Play ("d");
		Level.Play ("r");
		Assert.Equal (new Vector2 (0, 0), PlayerCell);
		Assert.IsType<PushableBlock> (PlayerGrid.GetAtLocation (1, 0));
		Level.Play ("d");
		Assert.Equal (new Vector2 (1, 0), PlayerCell);
		Assert.IsType<PushableBlock> (PlayerGrid.GetAtLocation (3, 0));
	}

	[Fact]
	public void DepthStaysAtThreeAndDropsTheOldestGrid () {
		Begin ();
		// C is the Level2 block nested at (4, 4) inside A. Each ddwww from a grid's entry cell (2,
		// 0) walks to the upward funnel at (4, 3) under that grid's own nested block, so four
		// entries go four grids deep while the list keeps three.
		Grid c = Inner (Inner (manager.startingGrid, 3, 3), 4, 4);
		Level.Play ("ddwdw");
		Level.Play ("ddwww");
		Level.Play ("ddwww");
		Level.Play ("ddwww");
		Assert.Equal (3, manager.gridList.Count);
		Assert.Same (c.transform, manager.gridList.First.Value);
		Assert.Null (manager.gridList.First.Value.parent);
		Assert.Same (PlayerGrid.transform, manager.gridList.Last.Value);
	}

	[Fact]
	public void FunnelColourShowsWhereItLeads () {
		Begin ();
		Grid a = Inner (manager.startingGrid, 3, 3);
		EntryBlock exit = (EntryBlock)a.GetAtLocation (2, 7);
		Assert.Equal (Color.red, exit.funnel.color);
		Assert.Equal (Color.green, ((EntryBlock)manager.startingGrid.GetAtLocation (3, 2)).funnel.color);
		Level.Play ("ddwd");
		// A single frame without Play's sixty further frames, so the colour must already have
		// changed on the frame the player enters A.
		Engine.Frame (KeyCode.W);
		Assert.Same (a, PlayerGrid);
		Assert.Equal (Color.green, exit.funnel.color);
	}

	[Fact]
	public void RestoredGridIsNotFilledTwice () {
		Begin ();
		// Enter A, enter C and push its block left, leave C and A, enter A again (a checkpoint).
		Level.Play ("ddwdw");
		Level.Play ("ddwwwwwa");
		Level.Play ("dwwwwwaawassssdw");
		Level.Play ("r");
		// Leave the restored A and enter it again.
		Level.Play ("wwwwwwwassssdw");
		Grid c = Inner (PlayerGrid, 4, 4);
		Assert.IsType<PushableBlock> (c.GetAtLocation (0, 2));
		Assert.Null (c.GetAtLocation (1, 2));
	}

	[Fact]
	public void SetupFillsItsGridBlockLater () {
		Build ();
		Grid grid = new GameObject ("Grid").AddComponent<Grid> ();
		grid.gridWidth = 8;
		grid.gridHeight = 8;
		Transform group = new GameObject ("Group").transform;
		Grid inner = Level.Block (group, 2, 2, "Level2", false).GetComponentInChildren<Grid> ();
		Setup setup = new GameObject ("Setup").AddComponent<Setup> ();
		setup.player = new GameObject ("Player").AddComponent<Player> ();
		setup.startingGrid = grid;
		setup.startingLevel = group.gameObject;
		// After one frame the player and the group's block, laid at (2, 2) in the group and found
		// at (3, 3), are in place, but the inner grid stays empty until the sixty frames of
		// Play("") have run.
		Engine.Frame ();
		Assert.Same (setup.player, grid.GetAtLocation (0, 0));
		Assert.IsType<GridBlock> (grid.GetAtLocation (3, 3));
		Assert.Null (inner.GetAtLocation (2, 7));
		Level.Play ("");
		Assert.IsType<EntryBlock> (inner.GetAtLocation (2, 7));
	}

	[Fact]
	public void SecondGridManagerDestroysItself () {
		Build ();
		GridManager first = Object.FindObjectOfType<GridManager> ();
		GridManager second = new GameObject ("GridManager").AddComponent<GridManager> ();
		// Both managers wake in this frame; only the one from Build may set up a grid list and
		// place the player.
		Engine.Frame ();
		Assert.Same (first, GridManager.instance);
		Assert.Null (second.gridList);
		Assert.Single (first.gridList);
		Assert.Same (first.player, first.startingGrid.GetAtLocation (0, 0));
	}

	[Fact]
	public void GridBlockMovesWholeOrNotAtAll () {
		Begin ();
		Grid start = manager.startingGrid;
		GridBlock a = (GridBlock)start.GetAtLocation (3, 3);
		StaticBlock wall = new GameObject ("Wall").AddComponent<StaticBlock> ();
		wall._size = 1;
		start.AddObject (wall, 4, 5);
		// A covers x 3 to 4 and y 3 to 4; moving up needs (3, 5) and (4, 5), and the wall at (4,
		// 5) stops the whole block, so (3, 5) stays empty.
		start.MoveObject (a, Direction.UP);
		Assert.Equal (new Vector2 (3, 3), start.GetLocation (a));
		Assert.Null (start.GetAtLocation (3, 5));
		// Pushed right, A pushes B along with it.
		start.MoveObject (a, Direction.RIGHT);
		// A moves to (4, 3) and so covers (5, 4); B, which covered x 5 to 6, is pushed one cell
		// and now covers (7, 4), and A's old column leaves (3, 4) empty.
		Assert.Equal (new Vector2 (4, 3), start.GetLocation (a));
		Assert.Same (a, start.GetAtLocation (5, 4));
		Assert.IsType<GridBlock> (start.GetAtLocation (7, 4));
		Assert.Null (start.GetAtLocation (3, 4));
	}

	[Fact]
	public void FunnelPushedOffItsDirectionSlides () {
		Begin ();
		EntryBlock funnel = (EntryBlock)manager.startingGrid.GetAtLocation (3, 2);
		// ww reaches (0, 2) and two d reach (2, 2); the third d pushes the upward funnel at (3, 2)
		// from the side, so it slides to (4, 2) and the player takes (3, 2).
		Level.Play ("wwddd");
		Assert.Same (funnel, manager.startingGrid.GetAtLocation (4, 2));
		Assert.Equal (new Vector2 (3, 2), PlayerCell);
	}

	[Fact]
	public void EntryAndAdjacentPositionsPickTheHalfAndTheEdge () {
		// The arguments are the funnel's cell, the block's lower-left cell and the direction. The
		// funnel's offset along the block's side picks the inner column or row, 0 giving 2 and 1
		// giving 5, on the edge facing the entry: DOWN from (4, 5) over a block at (3, 3) has
		// offset 1 and lands on the top edge at (5, 7).
		Assert.Equal (new Vector2 (5, 7), EntryBlock.GetEntryPosition (new Vector2 (4, 5), new Vector2 (3, 3), Direction.DOWN));
		Assert.Equal (new Vector2 (2, 0), EntryBlock.GetEntryPosition (new Vector2 (3, 2), new Vector2 (3, 3), Direction.UP));
		Assert.Equal (new Vector2 (0, 5), EntryBlock.GetEntryPosition (new Vector2 (2, 4), new Vector2 (3, 3), Direction.RIGHT));
		Assert.Equal (new Vector2 (7, 2), EntryBlock.GetEntryPosition (new Vector2 (5, 3), new Vector2 (3, 3), Direction.LEFT));
		// An edge cell wraps to the opposite edge: (3, 0) going down gives (3, 7), and (0, 2)
		// going left gives (7, 2).
		Assert.Equal (new Vector2 (3, 7), EntryBlock.GetAdjacentPosition (new Vector2 (3, 0), Direction.DOWN));
		Assert.Equal (new Vector2 (7, 2), EntryBlock.GetAdjacentPosition (new Vector2 (0, 2), Direction.LEFT));
	}
}
