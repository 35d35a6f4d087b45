/*
 * In OwnerUpdate, copies the Horizontal and Vertical input axes into two NetSync fields that the
 * body component reads to move.
 */
using BeardedManStudios.Network;
using UnityEngine;

public class ForgeExample_AuthoritativeControllerFloats : NetworkedMonoBehavior {

	[NetSync]
	public float horizontal = 0.0f;

	[NetSync]
	public float vertical = 0.0f;

	protected override void OwnerUpdate () {
		horizontal = Input.GetAxis("Horizontal");
		vertical = Input.GetAxis("Vertical");
	}
}
