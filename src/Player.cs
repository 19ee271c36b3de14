/*
 * Moves a player piece through nested grids using the keyboard. Update polls WASD and arrow keys
 * each frame and asks the current grid to move the player one cell. EnterGrid, ExitGrid and
 * SwitchGrid move it into a block's inner grid, back out to the previous grid, or across to an
 * adjacent one. Each computes a target cell, removes the player from the old grid, updates
 * gridManager's levels, adds the player to the new grid and refocuses the camera. currentGrid must
 * be set before Update runs, since every path reads it.
 */
using UnityEngine;

public class Player : MonoBehaviour, IGridObject {

    GridManager gridManager;

	// Use this for initialization
	void Start () {
        gridManager = FindObjectOfType<GridManager>();
	}

    public void MoveTo(Vector2 pos) {
        transform.localPosition = pos;
    }

    public Grid currentGrid {
        get;
        set;
    }

    public void Update() {
        CheckInput();
    }

    void CheckInput() {
        // The else-if chain allows one move per frame; if several keys go down together, right
        // wins, then left, up and down.
        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) {
            currentGrid.MoveObject(this, Direction.RIGHT);
        }else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) {
            currentGrid.MoveObject(this, Direction.LEFT);
        } else if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) {
            currentGrid.MoveObject(this, Direction.UP);
        } else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)) {
            currentGrid.MoveObject(this, Direction.DOWN);
        }
    }

    public void EnterGrid(Grid grid, Direction dir) {

        // Figure out entry position
        Vector2 playerPos = currentGrid.GetLocation(this);
        // b is the block whose inner grid is entered. Both cells are read from currentGrid before
        // RemoveObject, because the player is taken out of that grid below.
        GridBlock b = grid.transform.parent.GetComponent<GridBlock>();
        Vector2 blockPos = currentGrid.GetLocation(b);
        Vector2 entryPos = EntryBlock.GetEntryPosition(playerPos, blockPos, dir);

        // Move player in new grid
        currentGrid.RemoveObject(this);
        gridManager.AddLevel(grid);
        grid.AddObject(this, (int)entryPos.x, (int)entryPos.y);
        FindObjectOfType<CameraController>().FocusOnGrid(grid, true);

        // (re)Create checkpoint
        if (b.checkpoint) {
            gridManager.CreateCheckpoint();
            // The entry cell is stored after CreateCheckpoint, so the new checkpoint uses the cell
            // where the player entered.
            gridManager.checkpointPos = entryPos;
        }
    }

    public void ExitGrid(Direction dir) {

        // Figure out exit position
        Grid prevGrid = gridManager.GetPreviousGrid();
        GridBlock b = currentGrid.transform.parent.GetComponent<GridBlock>();
        Vector2 blockPos = prevGrid.GetLocation(b);
        Vector2 playerPos = currentGrid.GetLocation(this);

        // The offsets treat the block as covering blockPos to blockPos+1 on both axes and put the
        // player on the side it left through. For example, exiting UP at x=4 in a 6-wide grid
        // gives 4 >= 3, so the cell is (block.x+1, block.y+2), above the block's right column.
        switch (dir) { // Process direction according to coordinate system
            case Direction.UP:
                if ((int)playerPos.x >= currentGrid.gridWidth / 2) {
                    blockPos.x += 1;
                    blockPos.y += 2;
                } else {
                    blockPos.y += 2;
                }
                break;
            case Direction.RIGHT:
                if ((int)playerPos.y >= currentGrid.gridHeight / 2) {
                    blockPos.x += 2;
                    blockPos.y += 1;
                } else {
                    blockPos.x += 2;
                }
                break;
            case Direction.DOWN:
                if ((int)playerPos.x >= currentGrid.gridWidth / 2) {
                    blockPos.x += 1;
                    blockPos.y -= 1;
                } else {
                    blockPos.y -= 1;
                }
                break;
            case Direction.LEFT:
                if ((int)playerPos.y >= currentGrid.gridHeight / 2) {
                    blockPos.x -= 1;
                    blockPos.y += 1;
                } else {
                    blockPos.x -= 1;
                }
                break;
        }
       
        // Move player in upper grid
        currentGrid.RemoveObject(this);
        // prevGrid was fetched before RemoveLevel, so it still refers to the grid being returned
        // to.
        gridManager.RemoveLevel();
        prevGrid.AddObject(this, (int)blockPos.x, (int)blockPos.y);
        FindObjectOfType<CameraController>().FocusOnGrid(prevGrid, false);
    }

    public void SwitchGrid(Grid grid, Direction dir) {

        // Figure our new entry position
        Vector2 playerPos = currentGrid.GetLocation(this);
        GridBlock b = grid.transform.parent.GetComponent<GridBlock>();
        // The target cell depends only on the player's cell and direction; b is used only for the
        // checkpoint check.
        Vector2 entryPos = EntryBlock.GetAdjacentPosition(playerPos, dir);

        // Move player in adjacent grid
        currentGrid.RemoveObject(this);
        // RemoveLevel followed by AddLevel replaces the current level, so the nesting depth stays
        // the same.
        gridManager.RemoveLevel();
        gridManager.AddLevel(grid);
        grid.AddObject(this, (int)entryPos.x, (int)entryPos.y);
        FindObjectOfType<CameraController>().FocusOnGrid(grid, true);

        // (re)Create checkpoint
        if (b.checkpoint) {
            gridManager.CreateCheckpoint();
            gridManager.checkpointPos = entryPos;
        }
    }

    public bool Push(IGridObject obj, Direction dir) {
        // obj is ignored; the player moves itself when its grid allows it.
        if (currentGrid.CanMove(this, dir)) {
            currentGrid.MoveObject(this, dir);
            return true;
        }
        return false;
    }

    public bool CanPush(IGridObject obj, Direction dir) {
        return currentGrid.CanMove(this, dir);
    }

    public void GridUpdate() {
        
    }

    public int size {
        get { return 1; }
    }


    public Transform mTransform {
        get { return transform; }
    }
}
