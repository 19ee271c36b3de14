using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GridManager : MonoBehaviour {
	
	public Player player;
	public Grid startingGrid;
	private Vector3 targetScale;
	public LinkedList<Transform> gridList;
	public LinkedList<Transform> cloneList;
	public string checkpoint = "Level1";
	public Vector2 checkpointPos = Vector2.zero;
	public Vector3 checkpointScale;
	public static GridManager instance;
	private GameObject clone;

	[Header("UI Stuff" )]
	public Text checkpointText;
	private float checkpointTextTimer;
	private readonly Color TEXT_COLOUR = new Color(0.9f,0.5f,0,1);
	private readonly Color TEXT_COLOUR_OFF = new Color(0.9f,0.5f,0,0);


	private const int MAX_DEPTH = 3;
	private const float TEXT_TIME = 2f;

	/// <summary>
	/// Keeps a single manager across scene loads; duplicates destroy themselves.
	/// </summary>
	void Awake () {
		// Set instance 
		if (instance != null) {
			Destroy (gameObject);
			return;
		} else {
			instance = this;
			DontDestroyOnLoad (gameObject);

			// Revert to save 
			checkpoint = "Level1";
			checkpointPos = Vector2.zero;
		}
	}

	// Use this for initialization
	void Start () {
		Init ();
	}

	void Init () {
		// Create necessary starting object
		startingGrid = FindObjectOfType<Grid> ();
		player = FindObjectOfType<Player> ();
		// Player is added before the checkpoint objects so its cell is taken first and objects
		// landing there are dropped.
		GameObject check = Instantiate (Resources.Load<GameObject> (checkpoint));
		startingGrid.AddObject (player, (int)checkpointPos.x, (int)checkpointPos.y);
		startingGrid.AddObjectGroup (check.transform);

		// Create LinkedList for grid management
		gridList = new LinkedList<Transform> ();
		gridList.AddFirst (startingGrid.transform);

		// Set scale
		targetScale = startingGrid.transform.localScale;

		// Load all grids inside initial ones
		startingGrid.SpawnInnerGrids ();

		// Camera starts on initial grid
		FindObjectOfType<CameraController> ().FocusOnGrid (startingGrid, true);
		CreateCheckpoint ();
	}

	public void CreateCheckpoint () {

		if (clone != null) {
			Destroy (clone);
		}

		// Clone top-most grid into a clone list with all relevant grids
		clone = Instantiate (gridList.First.Value.gameObject, gridList.First.Value.position + new Vector3 (9999,9999,0), Quaternion.identity);
		clone.name = "Grid";

		// Destroy player in the clone
		Player p = clone.GetComponentInChildren<Player> ();
		cloneList = new LinkedList<Transform> ();
		cloneList.AddFirst (p.transform.parent);

		// Go back up, create a list of grids to save
		while (cloneList.First.Value.parent != null) {
			cloneList.AddFirst (cloneList.First.Value.parent.parent);		// Hack because of group
		}

		// Reset all grids 
		DestroyImmediate (p.gameObject);
		foreach (Grid g in cloneList.First.Value.GetComponentsInChildren<Grid>()) {
			g.Reset ();
		}

		// Set checkpoint
		checkpointScale = targetScale;

		// Display text in UI
		ShowCheckpointText();
	}

	public void ResetToCheckpoint () {
		// Save position of current grid
		Vector3 pos = gridList.First.Value.position;
		player.transform.parent = null;

		// Reset linked list
		Destroy (gridList.First.Value.gameObject);
		gridList = cloneList;
		gridList.First.Value.position = pos;
		targetScale = checkpointScale;

		gridList.First.Value.localScale = targetScale;

		// Add the player back
		Debug.Log ("Adding player at " + (int)checkpointPos.x + "," + (int)checkpointPos.y);
		// The player returns to the deepest saved grid at the saved cell.
		gridList.Last.Value.GetComponent<Grid>().AddObject(player, (int)checkpointPos.x, (int)checkpointPos.y);

		// Focus back to correct grid 
		FindObjectOfType<CameraController> ().FocusOnGrid (gridList.Last.Value.GetComponent<Grid> (), true);

		// Set a new checkpoint (clone is now obsolete)
		clone = null;
		// A fresh copy is made at once, since the old one is now live.
		CreateCheckpoint ();
	}

	public void AddLevel (Grid grid) {
		gridList.AddLast (grid.transform);

		// Update scale based on number of grids
		if (gridList.Count > MAX_DEPTH) {
			// Delete oldest grid
			Transform tr = gridList.First.Value;
			gridList.RemoveFirst ();
			gridList.First.Value.parent = null;
			Destroy (tr.gameObject);
		} else {
			targetScale *= 4;
		}

		// Ensure correct order of layers 
		int count = 0;
		// Outer grids draw first, inner ones on top.
		foreach (Transform tr in gridList) {
			SpriteRenderer sprite = tr.GetComponent<SpriteRenderer>();
			sprite.sortingOrder = count;
			count++;
		}

		grid.SpawnInnerGrids ();
	}

	public void RemoveLevel () {
		// Just remove grid
		targetScale /= 4;
		gridList.RemoveLast ();
	}

	public Grid GetPreviousGrid () {
		LinkedListNode<Transform> previous = gridList.Last.Previous;
		if (previous == null) {
			return null;
		}
		return previous.Value.GetComponent<Grid>();
	}

	// Update is called once per frame
	void Update () {
		if (gridList.Count == 0) {
			return;
		}

		Transform t = gridList.First.Value;
		if (targetScale != t.localScale) {
			t.localScale = Vector3.Lerp (t.localScale, targetScale, Time.deltaTime * 3f);
		}

		if (Input.GetKeyDown(KeyCode.R)) {
			ResetToCheckpoint();
		}

		// UI
		if (checkpointTextTimer > 0) {
			checkpointTextTimer -= Time.deltaTime;
			// The fade uses the remaining seconds as the blend factor, so the note stays fully
			// shown until 1 second is left.
			checkpointText.color = Color.Lerp(TEXT_COLOUR_OFF,TEXT_COLOUR,checkpointTextTimer);
		}
	}

	private void ShowCheckpointText () {
		checkpointTextTimer = TEXT_TIME;
	}
}
