using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviour {
	
	public int gridWidth;
	public int gridHeight;

	// Grid 
	private IGridObject[,] grid;
	private RectTransform mTransform;
	private List<IGridObject> allObjects;

	// Not found vector
	private readonly Vector2 NOT_FOUND_VECTOR = new Vector2(-1,-1);

	void Awake () {
		allObjects = new List<IGridObject> ();
		// Cells are indexed [x, y] from bottom-left; an object of size n fills n x n cells from
		// its stored origin.
		grid = new IGridObject[gridWidth, gridHeight];
	}

	public void SpawnInnerGrids () {
		GridBlock[] gridBlocks = GetComponentsInChildren<GridBlock> ();
		foreach (GridBlock gb in gridBlocks) {
			gb.LoadGridObjects();
		}
	}

	void UpdateAllObjects () {
		foreach (IGridObject obj in allObjects) {
			obj.GridUpdate ();
		}
	}

	/// <summary>
	/// Rebuilds the cells from child transforms, e.g. after cloning; children are copied to a list
	/// first because AddObject re-parents while the loop runs.
	/// </summary>
	public void Reset () {
		allObjects = new List<IGridObject> ();
		grid = new IGridObject[gridWidth, gridHeight];

		// Add loaded objects
		List<Transform> objects = new List<Transform> ();
		foreach (Transform t in transform) {
			objects.Add(t);
		}
		foreach (Transform t in objects) {
			IGridObject obj = t.GetComponent (typeof(IGridObject)) as IGridObject;
			if (obj != null) {
				// Children hold centred local positions here, so they are mapped back to cells and
				// rounded.
				AddObject (obj, Mathf.RoundToInt (LocalToGridPos(obj.mTransform.localPosition).x), Mathf.RoundToInt (LocalToGridPos (obj.mTransform.localPosition).y));
			}
		}

		UpdateAllObjects ();
	}

	public void AddObjectGroup (Transform t) {
		// Get all the children 
		List<Transform> trs = new List<Transform> ();
		foreach (Transform tr in t) {
			trs.Add (tr);
		}

		// Drop that object into the grid
		foreach (Transform tr in trs) {
			IGridObject obj = tr.GetComponent (typeof(IGridObject)) as IGridObject;
			if (obj != null) {
				// Group children already use cell coordinates as local positions, unlike Reset.
				AddObject (obj, Mathf.RoundToInt (obj.mTransform.localPosition.x), Mathf.RoundToInt (obj.mTransform.localPosition.y));
			}
		}

		// Destroy the group after it's no longer needed
		Destroy (t.gameObject, 2f);
		UpdateAllObjects ();
	}

	public void AddObject (IGridObject obj, int x, int y) {
		// Check if there is space for that grid object
		// Foreach x and y of that object's total x and y
		// Check if there is something else already there
		for (int i = x; i < x + obj.size; i++) {
			for (int j = y; j < y + obj.size; j++) {
				if (grid[i,j] != null) {
					return;
				}
			}
		}

		// Add all objects to list and grid
		obj.mTransform.parent = transform;
		obj.mTransform.localScale = Vector3.one;
		obj.currentGrid = this;
		allObjects.Add (obj);
		for (int i = x; i < x + obj.size; i++) {
			for (int j = y; j < y + obj.size; j++) {
				grid[i,j] = obj;
			}
		}

		obj.MoveTo(GridToLocalPos(new Vector2(x,y)));

		UpdateAllObjects ();
	}

	/// <summary>
	/// Assumes the object is present; if not found the origin is (-1,-1) and the clear indexes out
	/// of range.
	/// </summary>
	public void RemoveObject (IGridObject obj) {
		// Just remove any instance of it in the grid
		Vector2 pos = GetLocation (obj);
		int x = (int)pos.x;
		int y = (int)pos.y;
		for (int i = x; i < x + obj.size; i++) {
			for (int j = y; j < y + obj.size; j++) {
				grid[i,j] = null;
			}
		}
		allObjects.Remove (obj);
		obj.currentGrid = null;
	}

	public Vector2 GetLocation (IGridObject obj) {
		return FindObject (obj);
	}

	public IGridObject GetAtLocation (int x, int y) {
		return grid [x, y];
	}

	// Check whether an object can move in that direction or push other objects
	public bool CanMove (IGridObject obj, Direction direction) {
		// Find an object, break if doesn't exist
		// Also check if there's anything in the way 
		if (obj == null) {
			return false;
		}
		Vector2 objPosition = FindObject (obj);
		if (objPosition == NOT_FOUND_VECTOR) {
			return false;
		}

		// Also checks the vectors of everything surrounding an object
		for (int j = 0; j < obj.size; j++) {
			// Check for object in the way recursively 
			Vector2 shortPos = objPosition + GetDirectionVector (direction);
			switch (direction) {
				case Direction.RIGHT:
					shortPos.x += obj.size - 1; // Length
					shortPos.y += j; // Width
					break;
				case Direction.UP:
					shortPos.y += obj.size - 1; // Length
					shortPos.x += j; // Width
					break;
				case Direction.LEFT:
					shortPos.y += j; // Width
					break;
				case Direction.DOWN:
					shortPos.x += j; // Width
					break;
			}

			// Boundary checks
			if (shortPos.x >= gridWidth) {
				return false;
			}
			if (shortPos.x < 0) {
				return false;
			}
			if (shortPos.y >= gridHeight) {
				return false;
			}
			if (shortPos.y < 0) {
				return false;
			}

			// If there's nothing there, then move in that direction (no need to check recursively)
			IGridObject nextObject = grid[(int)shortPos.x, (int)shortPos.y];
			if (nextObject != null) {
				// Blockers decide for themselves, so a push chains through a row of blocks.
				if (!nextObject.CanPush (obj, direction)) {
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Pushes run first and can move blockers; the mover is re-added only if every push succeeded.
	/// </summary>
	public void MoveObject (IGridObject obj, Direction direction) {
		if (!CanMove (obj, direction)) {
			return;
		}

		// Get position
		Vector2 objPosition = FindObject (obj);

		// Boundary checks
		if (objPosition == NOT_FOUND_VECTOR) {
			return;
		}

		// Push all items
		bool push = true;

		// Move in direction requested
		Vector2 newPos = objPosition + GetDirectionVector (direction);
		// Also checks the vectors of everything surrounding an object
		for (int j = 0; j < obj.size; j++) {
			// Check for object in the way recursively 
			Vector2 shortPos = newPos;
			switch (direction) {
				case Direction.RIGHT:
					shortPos.x += obj.size - 1; // Length
					shortPos.y += j; // Width
					break;
				case Direction.UP:
					shortPos.y += obj.size - 1; // Length
					shortPos.x += j; // Width
					break;
				case Direction.LEFT:
					shortPos.y += j; // Width
					break;
				case Direction.DOWN:
					shortPos.x += j; // Width
					break;
			}
			IGridObject nextObject = grid[(int)shortPos.x, (int)shortPos.y];
			if (nextObject != null) {
				push = push && nextObject.Push (obj, direction);
			}
		}

		// If needed, move things
		if (push) {
			RemoveObject (obj);
			AddObject (obj, (int)newPos.x, (int)newPos.y);
			UpdateAllObjects ();
		}
	}

	public static Vector2 GetDirectionVector (Direction direction) {
		switch (direction) {
			case Direction.DOWN:
				return -Vector2.up;
			case Direction.LEFT:
				return -Vector2.right;
			case Direction.RIGHT:
				return Vector2.right;
			case Direction.UP:
				return Vector2.up;
			default:
				return Vector2.zero;
		}	
	}

	// Utility functions
	public Vector2 GridToLocalPos (Vector2 pos) {
		// Move local grid pos into local coord
		pos.x -= ((gridWidth / 2) - 0.5f);
		pos.y -= ((gridHeight / 2) - 0.5f);
		return pos;
	}

	public Vector2 LocalToGridPos (Vector2 pos) {
		// Move local coord into local grid pos
		pos.x += ((gridWidth / 2) - 0.5f);
		pos.y += ((gridHeight / 2) - 0.5f);
		return pos;
	}
	
	/// <summary>
	/// Linear scan returning the first cell found, which is the bottom-left origin for multi-cell
	/// objects.
	/// </summary>
	private Vector2 FindObject (IGridObject obj) {
		for (int i = 0; i < gridWidth; i++) {
			for (int j = 0; j < gridHeight; j++) {
				if (grid[i,j] == obj) {
					return new Vector2 (i, j);
				}
			}
		}
		return NOT_FOUND_VECTOR;
	}

}
