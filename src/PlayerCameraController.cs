/*
 * Follows the player each frame, placing the camera behind and above it and aiming at a point just
 * ahead and above, so the view turns with every quarter turn.
 */
using UnityEngine;

public class PlayerCameraController : MonoBehaviour
{
	private const float CAMERA_DISTANCE = 0.4f;
	private const float CAMERA_HEIGHT = 0.3125f;
	private const float LOOK_OFFSET_Y = 0.3125f;
	private const float LOOK_OFFSET_FORWARD = 0.25f;
	private LevelObject player;

	public void Awake()
	{
		// The player is found by name once; Update depends on an object named Player with a
		// LevelObject component being present by then.
		player = (LevelObject)(GameObject.Find("Player").GetComponent(typeof(LevelObject)));
	}

	public void Update()
	{
		//Determine camera position and look at position
		Vector3 cameraPosition = player.transform.position - (player.transform.forward * CAMERA_DISTANCE);
		cameraPosition.y += CAMERA_HEIGHT;

		// Facing +z from the origin, the camera sits at (0, 0.3125, -0.4) and looks at (0, 0.3125,
		// 0.25).
		Vector3 lookPosition = player.transform.position + (player.transform.forward * LOOK_OFFSET_FORWARD);
		lookPosition.y += LOOK_OFFSET_Y;

		//We move the camera to the newly found position
		camera.transform.position = cameraPosition;
		camera.transform.LookAt(lookPosition);
	}
}
