/*
 * A pushable square block, size cells on a side, that holds an inner grid. Pushes are passed to
 * its own grid's CanMove and MoveObject, and its contents load once from a resource named by
 * gridObjects.
 */
using UnityEngine;

public class GridBlock : MonoBehaviour, IGridObject {

	public int _size;
	public int size { 
		get {
			return _size;
		}
	}

	public Grid currentGrid { get; set; }
	public Transform mTransform {
		get { return transform; }
	}

	public string gridObjects;
	public bool checkpoint;

	[SerializeField] private bool objectsLoaded = false;
	private GameObject objects;

	public void MoveTo (Vector2 pos) {
		transform.localPosition = pos;
	}

	public bool Push (IGridObject obj, Direction dir) {
		if (currentGrid.CanMove(this, dir)) {
			currentGrid.MoveObject (this, dir);
			return true;
		}
		return false;
	}

	public bool CanPush (IGridObject obj, Direction dir) {
		return currentGrid.CanMove (this, dir);
	}

	public void LoadGridObjects () {
		// The flag is serialized, so copies made with Instantiate keep it and skip loading again.
		if (objectsLoaded) {
			return;
		}

		// Maintain gameobject for use in grid
		objects = Instantiate (Resources.Load<GameObject> (gridObjects));
		Grid newGrid = GetComponentInChildren<Grid>();
		newGrid.AddObjectGroup (objects.transform);
	
		SpriteRenderer sprite = newGrid.GetComponent<SpriteRenderer>();
		// Draws the inner grid above every grid now in the manager's list.
		sprite.sortingOrder = FindObjectOfType<GridManager>().gridList.Count;

		objectsLoaded = true;
	}

	public void GridUpdate() {

	}

}
