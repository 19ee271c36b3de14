using UnityEngine;
using UnityEngine.UI;

public class EntryBlock : MonoBehaviour, IGridObject {
	
	// Override variables
	public int size {
		get { return 1; }
	}
	public Grid currentGrid { get; set; }
	public Transform mTransform {
		get { return transform; }
	}

	public Direction entryDirection;
	public SpriteRenderer funnel;

	private GridManager gridManager;

	// Use this for initialization
	void Awake () {
		gridManager = FindObjectOfType<GridManager> ();
	}

	public void MoveTo (Vector2 pos) {
		transform.localPosition = pos;
	}

	/// <summary>
	/// Player entry is only checked when pushing along entryDirection, in order inner, outer,
	/// adjacent; each returns false so the pusher does not step into this cell.
	/// </summary>
	public bool Push (IGridObject obj, Direction dir) {
		Player p = obj as Player;
		if (p != null && dir == entryDirection) {
			// Check for inner grid
			Grid nextGrid = NextToInnerGrid(dir);
			if (nextGrid != null) {
				p.EnterGrid (nextGrid, dir);
				return false;
			}

			// Exit parent
			nextGrid = NextToOuterGrid(dir);
			if (nextGrid != null) {
				p.ExitGrid (dir);
				return false;
			}

			// Move to adjacent grid
			nextGrid = NextToAdjacentGrid(dir);
			if (nextGrid != null) {
				p.SwitchGrid (nextGrid, dir);
				return false;
			}
		}

		// Any other push slides the funnel like a plain block.
		if (currentGrid.CanMove(this, dir)) {
			currentGrid.MoveObject (this, dir);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Must mirror Push, or CanMove would allow moves that Push then refuses.
	/// </summary>
	public bool CanPush (IGridObject obj, Direction dir) {
		Player p = obj as Player;
		if (p != null && dir == entryDirection) {
			Grid nextGrid = NextToInnerGrid(dir);
			if (nextGrid != null) {
				return true;
			} 

			nextGrid = NextToOuterGrid(dir);
			if (nextGrid != null) {
				return true;
			}

			nextGrid = NextToAdjacentGrid(dir);
			if (nextGrid != null) {
				return true;
			}
		}
		return currentGrid.CanMove (this, dir);
	}

	/// <summary>
	/// Returns the grid inside the block directly ahead only when its entry tile is empty; null
	/// when the step leaves this grid or hits no GridBlock.
	/// </summary>
	private Grid NextToInnerGrid (Direction dir) {
		Vector2 p = currentGrid.GetLocation (this);
		p += Grid.GetDirectionVector (dir);
		if (p.x >= currentGrid.gridWidth || p.x < 0 || p.y >= currentGrid.gridHeight || p.y < 0) {
			return null;
		}
		GridBlock block = currentGrid.GetAtLocation ((int)p.x, (int)p.y) as GridBlock;
		if (block != null) {
			Grid g = block.GetComponentInChildren<Grid> ();
			if (CheckInnerGrid (g, dir)) {
				return g;
			}
		}
		return null;
	}

	/// <summary>
	/// Entry tiles assume an 8x8 inner grid entered from a 2x2 block: the half the player faces
	/// picks column or row 5 or 2, and the far edge is 7 or 0.
	/// </summary>
	public static Vector2 GetEntryPosition (Vector2 playerLoc, Vector2 gridLoc, Direction dir) {
		Vector2 entryPos = Vector2.zero;
		
		// Based on direction, select correct entry position
		switch (dir) {
			// Moving down enters at the top row (y 7); a player in the right column of the block,
			// e.g. player x 4 against block x 3, lands at x 5.
			case Direction.DOWN:
				if ((int)playerLoc.x > gridLoc.x) {
					entryPos.x = 5;
					entryPos.y = 7;
				} else {
					entryPos.x = 2;
					entryPos.y = 7;
				}
				break;
			case Direction.UP:
				if ((int)playerLoc.x > gridLoc.x) {
					entryPos.x = 5;
					entryPos.y = 0;
				} else {
					entryPos.x = 2;
					entryPos.y = 0;
				}
				break;	
			case Direction.RIGHT:
				if ((int)playerLoc.y > gridLoc.y) {
					entryPos.y = 5;
					entryPos.x = 0;
				} else {
					entryPos.y = 2;
					entryPos.x = 0;
				}
				break;
			case Direction.LEFT:
				if ((int)playerLoc.y > gridLoc.y) {
					entryPos.y = 5;
					entryPos.x = 7;
				} else {
					entryPos.y = 2;
					entryPos.x = 7;
				}
				break;
		}
		return entryPos;
	}

	private bool CheckInnerGrid (Grid grid, Direction dir) {
		GridBlock gb = grid.transform.parent.GetComponent<GridBlock> ();
		Vector2 gridLoc = currentGrid.GetLocation (gb);
		Vector2 playerLoc = currentGrid.GetLocation (this);

		// Check position 
		Vector2 entryPos = GetEntryPosition (playerLoc, gridLoc, dir);

		return grid.GetAtLocation ((int)entryPos.x, (int)entryPos.y) == null;
	}

	/// <summary>
	/// Leaving is allowed only when a step would leave this grid, a previous grid exists and the
	/// cell beyond the parent block is empty.
	/// </summary>
	private Grid NextToOuterGrid (Direction dir) {
		// Get grid position 
		Vector2 p = currentGrid.GetLocation (this);
		p += Grid.GetDirectionVector (dir);

		// Check if it's out of bounds of the grid
		if (p.x >= currentGrid.gridWidth || p.x < 0 || p.y >= currentGrid.gridHeight || p.y < 0) {
			Grid prev = gridManager.GetPreviousGrid ();
			if (prev != null) {
				if (CheckOuterGrid (dir) == null) {
					return prev;
				}
			}
		}
		return null;
	}

	private Grid NextToAdjacentGrid (Direction dir) {
		// Get grid position 
		Vector2 p = currentGrid.GetLocation (this);
		p += Grid.GetDirectionVector (dir);

		// Check if it's out of bounds of the grid
		if (p.x >= currentGrid.gridWidth || p.x < 0 || p.y >= currentGrid.gridHeight || p.y < 0) {
			Grid prev = gridManager.GetPreviousGrid ();
			if (prev != null) {
				GridBlock outer = CheckOuterGrid (dir) as GridBlock;
				if (outer != null) {
					Grid adj = outer.GetComponentInChildren<Grid> ();
					if (CheckAdjacentGrid (adj, dir)) {
						return adj;
					}
				}
			}
		}
		return null;
	}

	private bool CheckAdjacentGrid (Grid adj, Direction dir) {
		Vector2 playerLoc = currentGrid.GetLocation (this);

		// Check position 
		Vector2 entryPos = GetAdjacentPosition (playerLoc, dir);

		return adj.GetAtLocation ((int)entryPos.x, (int)entryPos.y) == null;
	}

	/// <summary>
	/// Returns what sits in the outer grid next to the parent block on the side being left; null
	/// when this grid has no parent, and this funnel when that cell is off the outer grid, so
	/// nothing leaves there.
	/// </summary>
	private IGridObject CheckOuterGrid (Direction dir) {
		Grid prev = gridManager.GetPreviousGrid ();
		
		// Is parent
		if (currentGrid.transform.parent == null) {
			return null;
		}
		GridBlock gb = currentGrid.transform.parent.GetComponent<GridBlock> ();
		Vector2 gridLoc = prev.GetLocation (gb);
		Vector2 playerLoc = currentGrid.GetLocation (this);

		// Check for adjacent spaces, edge case for 8x8 wide grids
		switch (dir) {
			case Direction.UP:
				if (playerLoc.x >= (currentGrid.gridWidth / 2)) {
					gridLoc.x += 1;
					gridLoc.y += 2;
				} else {
					gridLoc.y += 2;
				}
				break;
			case Direction.RIGHT:
				if (playerLoc.y >= (currentGrid.gridHeight / 2)) {
					gridLoc.x += 2;
					gridLoc.y += 1;
				} else {
					gridLoc.x += 2;
				}
				break;
			case Direction.DOWN:
				if (playerLoc.x >= (currentGrid.gridWidth / 2)) {
					gridLoc.x += 1;
					gridLoc.y -= 1;
				} else {
					gridLoc.y -= 1;
				}
				break;
			case Direction.LEFT:
				if (playerLoc.y >= (currentGrid.gridHeight / 2)) {
					gridLoc.x -= 1;
					gridLoc.y += 1;
				} else {
					gridLoc.x -= 1;
				}
				break;
		}

		// Check if it's out of bounds of the grid
		if (gridLoc.x >= prev.gridWidth || gridLoc.x < 0 || gridLoc.y >= prev.gridHeight || gridLoc.y < 0) {
			return this;
		}
		return prev.GetAtLocation ((int)gridLoc.x, (int)gridLoc.y);
	}

	/// <summary>
	/// Keeps the player's row or column and jumps to the opposite edge, so it assumes both grids
	/// are 8 wide and high.
	/// </summary>
	public static Vector2 GetAdjacentPosition (Vector2 playerLoc, Direction dir) {
		Vector2 entryPos = Vector2.zero;
		
		// Based on direction, select correct entry position
		switch (dir) {
			case Direction.DOWN:
				entryPos.x = playerLoc.x;
				entryPos.y = 7;
				break;
			case Direction.UP:
				entryPos.x = playerLoc.x;
				entryPos.y = 0;
				break;
			case Direction.RIGHT:
				entryPos.x = 0;
				entryPos.y = playerLoc.y;
				break;
			case Direction.LEFT:
				entryPos.x = 7;
				entryPos.y = playerLoc.y;
				break;
		}
		return entryPos;
	}

	/// <summary>
	/// Green when the funnel would lead somewhere, red otherwise; re-run after every change in the
	/// grid.
	/// </summary>
	public void GridUpdate() {
		// Check nearby grids
		if (NextToInnerGrid (entryDirection) != null || NextToOuterGrid (entryDirection) != null || NextToAdjacentGrid (entryDirection) != null) {
			funnel.color = Color.green;
		} else {
			funnel.color = Color.red;
		}
	}

}
