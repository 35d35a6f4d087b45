/*
 * A UIScreen with no extra behaviour: each override only calls the base method.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenSimple : UIScreen 
{
	protected override void FindComponents()
	{
		base.FindComponents ();
		return;
	}

	protected override void ActionsOnActivation()
	{
		base.ActionsOnActivation ();
		return;
	}

	protected override void ActionsOnDeactivation()
	{
		base.ActionsOnDeactivation ();
		return;
	}
}
