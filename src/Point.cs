/*
 * Holds a pair of integer coordinates as plain public fields.
 */
using UnityEngine;

public class Point : MonoBehaviour {

	public int x;
	public int y;

}
