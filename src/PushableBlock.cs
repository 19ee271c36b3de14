/*
 * A block that a push moves one step in the given direction, but only when its current grid allows
 * the move; the pushing object is not used.
 */
using UnityEngine;

public class PushableBlock : MonoBehaviour, IGridObject 
{

	public int _size;
	public int size { get{return _size;} }

	public Grid currentGrid{ get; set; }
	public Transform mTransform{ get{ return transform; } }

	public void MoveTo( Vector2 pos )
	{
		transform.localPosition = pos;
	}

	public bool Push( IGridObject obj, Direction dir )
	{
		// currentGrid must be assigned before any push, or this dereference throws.
		if( currentGrid.CanMove( this, dir ) ){
			currentGrid.MoveObject( this, dir );
			return true;
		}
		return false;
	}

	public bool CanPush( IGridObject obj, Direction dir )
	{
		return currentGrid.CanMove( this, dir );
	}

	public void GridUpdate()
	{
	}
}
