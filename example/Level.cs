// The start: does the engine's part. Builds the scene and the level prefabs in code, runs a frame
// for each key typed on standard input and prints the grid the player is in.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Level {

	static void Main () {
		Build ();
		Engine.Frame ();
		Print ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Play (line);
			Print ();
		}
	}

	/// <summary>
	/// The scene, in this order: starting grid, player, GridManager with its text, camera; then
	/// the prefabs "Level1", "Level2" and "Level3".
	/// </summary>
	public static void Build () {
		NewGrid ();
		new GameObject ("Player").AddComponent<Player> ();
		GridManager manager = new GameObject ("GridManager").AddComponent<GridManager> ();
		manager.checkpointText = new GameObject ("Text").AddComponent<Text> ();
		manager.checkpointText.color = new Color (0, 0, 0, 0);
		new GameObject ("Camera").AddComponent<CameraController> ();

		Transform level = new GameObject ("Level1").transform;
		Put<PushableBlock> (level, 1, 0)._size = 1;
		Put<PushableBlock> (level, 2, 0)._size = 1;
		Put<StaticBlock> (level, 5, 0)._size = 1;
		Block (level, 3, 3, "Level2", true);
		Block (level, 5, 3, "Level3", false);
		Funnel (level, 3, 2, Direction.UP);
		Resources.Add ("Level1", level.gameObject);

		level = new GameObject ("Level2").transform;
		Funnel (level, 2, 7, Direction.UP);
		Funnel (level, 7, 2, Direction.RIGHT);
		Put<PushableBlock> (level, 1, 2)._size = 1;
		Block (level, 4, 4, "Level2", false);
		Funnel (level, 4, 3, Direction.UP);
		Resources.Add ("Level2", level.gameObject);

		level = new GameObject ("Level3").transform;
		Funnel (level, 0, 7, Direction.UP);
		Funnel (level, 0, 1, Direction.LEFT);
		Put<PushableBlock> (level, 3, 3)._size = 1;
		Resources.Add ("Level3", level.gameObject);
	}

	static Grid NewGrid () {
		GameObject g = new GameObject ("Grid");
		g.AddComponent<SpriteRenderer> ();
		Grid grid = g.AddComponent<Grid> ();
		grid.gridWidth = 8;
		grid.gridHeight = 8;
		return grid;
	}

	static T Put<T> (Transform parent, float x, float y) where T : Component, new() {
		T c = new GameObject (typeof(T).Name).AddComponent<T> ();
		c.transform.parent = parent;
		c.transform.localPosition = new Vector3 (x, y, 0);
		return c;
	}

	/// <summary>
	/// A 2x2 GridBlock at its lower-left cell, holding an 8x8 grid at a quarter of its scale.
	/// </summary>
	public static GridBlock Block (Transform group, int x, int y, string gridObjects, bool checkpoint) {
		GridBlock block = Put<GridBlock> (group, x, y);
		block._size = 2;
		block.gridObjects = gridObjects;
		block.checkpoint = checkpoint;
		Grid inner = NewGrid ();
		inner.transform.parent = block.transform;
		inner.transform.localPosition = new Vector3 (0, 0, 0);
		inner.transform.localScale = Vector3.one * 0.25f;
		return block;
	}

	static void Funnel (Transform group, int x, int y, Direction dir) {
		EntryBlock funnel = Put<EntryBlock> (group, x, y);
		funnel.entryDirection = dir;
		funnel.funnel = Put<SpriteRenderer> (funnel.transform, 0, 0);
	}

	/// <summary>
	/// A frame for each of w a s d r in the line, with that key down, then a second of frames.
	/// </summary>
	public static void Play (string keys) {
		foreach (char c in keys) {
			if ("wasdr".IndexOf (c) >= 0) {
				Engine.Frame (Enum.Parse<KeyCode> (c.ToString ().ToUpper ()));
			}
		}
		for (int i = 0; i < 60; i++) {
			Engine.Frame ();
		}
	}

	/// <summary>
	/// The player's grid, top row first, then the depth, the player's cell and the checkpoint note.
	/// </summary>
	static void Print () {
		GridManager manager = GridManager.instance;
		Grid grid = manager.player.currentGrid;
		for (int y = grid.gridHeight - 1; y >= 0; y--) {
			string row = "";
			for (int x = 0; x < grid.gridWidth; x++) {
				IGridObject obj = grid.GetAtLocation (x, y);
				EntryBlock funnel = obj as EntryBlock;
				if (funnel != null) {
					row += "^>v<"[(int)funnel.entryDirection] + (funnel.funnel.color == Color.green ? "+" : "-");
				} else {
					row += (obj == null ? "." : obj is Player ? "P" : obj is PushableBlock ? "o" : obj is StaticBlock ? "#" : "G") + " ";
				}
			}
			Console.WriteLine (row);
		}
		Vector2 cell = grid.GetLocation (manager.player);
		Console.WriteLine ("depth " + manager.gridList.Count + "  player (" + cell.x + "," + cell.y + ")" + (manager.checkpointText.color.a > 0 ? "  checkpoint" : ""));
	}
}
