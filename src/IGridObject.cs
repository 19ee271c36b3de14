/*
 * Declares the four push directions and the members a Grid needs from any object it holds, moves
 * and pushes.
 */
using UnityEngine;

public enum Direction 
{
	UP,
	RIGHT,
	DOWN,
	LEFT
}

public interface IGridObject 
{
	int size{ get; }
	Transform mTransform{ get; }	
	Grid currentGrid{ get; set; }
	void MoveTo( Vector2 pos );
	bool Push( IGridObject obj, Direction dir );
	bool CanPush( IGridObject obj, Direction dir );
	void GridUpdate();
}
