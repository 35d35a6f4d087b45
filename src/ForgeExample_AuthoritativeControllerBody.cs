/*
 * Every frame, moves the object in the XY plane using the horizontal and vertical values of a
 * separate input component, whose fields are NetSync.
 */
using BeardedManStudios.Network;
using UnityEngine;

public class ForgeExample_AuthoritativeControllerBody : NetworkedMonoBehavior {
	public float horizontal = 0.0f;
	public float vertical = 0.0f;

	public ForgeExample_AuthoritativeControllerFloats inputController;

	public float speed = 5f;

	void Update () {
		// Scaling by deltaTime gives units per second: input 1 at speed 5 over a 0.02 s frame
		// moves 0.1 units.
		horizontal = inputController.horizontal * speed * Time.deltaTime;
		vertical = inputController.vertical * speed * Time.deltaTime;

		transform.position += new Vector3(horizontal, vertical, 0);
	}
}
