/*
 * Puts the player at cell (0,0) and the starting level's objects onto the starting grid.
 */
using UnityEngine;

public class Setup : MonoBehaviour 
{
	public Player player;
	public Grid startingGrid;
	public GameObject startingLevel;

	void Start( )
	{
		startingGrid.AddObject( player, 0, 0 );
		startingGrid.AddObjectGroup( startingLevel.transform );

		// Invoke finds SpawnFirstLevel by its name, so renaming that method breaks this delayed
		// call.
		Invoke( "SpawnFirstLevel", 0.1f );
	}

	void SpawnFirstLevel( )
	{
		startingGrid.SpawnInnerGrids( );
	}


	void Update( )
	{
	
	}
}
