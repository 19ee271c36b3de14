/*
 * An immovable grid object: Push and CanPush both return false, so pushes into it fail, and only
 * direct MoveTo calls reposition it.
 */
using UnityEngine;

public class StaticBlock : MonoBehaviour, IGridObject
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
		return false;
	}

	public bool CanPush( IGridObject obj, Direction dir )
	{
		return false;
	}

	public void GridUpdate()
	{
	}
}
