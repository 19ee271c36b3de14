/*
 * Each frame snaps the camera to the target grid's position, pulled back along z by a fixed
 * offset; FocusOnGrid only swaps the target.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	public Transform targetGrid;

	private const float speed = 3f;

	private readonly Vector3 CAM_OFFSET = new Vector3(0,0,-10);

	// Update is called once per frame
	void Update () {
		transform.position = targetGrid.position + CAM_OFFSET;
	}

	public void FocusOnGrid (Grid grid, bool zoomIn) {
		targetGrid = grid.transform;
	}

}
