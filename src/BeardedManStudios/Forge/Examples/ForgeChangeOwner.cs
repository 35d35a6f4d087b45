/*
 * On the server, pressing 0, 1 or 2 passes that number to ChangeOwner. In OwnerUpdate, each press
 * of the up or down arrow moves the object one unit along world Y.
 */
using UnityEngine;
using BeardedManStudios.Network;

namespace BeardedManStudios.Forge.Examples
{
	public class ForgeChangeOwner : NetworkedMonoBehavior
	{
		void Update()
		{
			if (OwningNetWorker.IsServer)
			{
				if (Input.GetKeyDown(KeyCode.Alpha0))
					ChangeOwner(0);
				else if (Input.GetKeyDown(KeyCode.Alpha1))
					ChangeOwner(1);
				else if (Input.GetKeyDown(KeyCode.Alpha2))
					ChangeOwner(2);
			}
		}

		protected override void OwnerUpdate()
		{
			base.OwnerUpdate();

			if (Input.GetKeyDown(KeyCode.UpArrow))
				transform.position += Vector3.up;
			if (Input.GetKeyDown(KeyCode.DownArrow))
				transform.position += Vector3.down;
		}
	}
}
