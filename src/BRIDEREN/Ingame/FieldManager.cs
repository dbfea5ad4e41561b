/*
 * Fielder that resets to face the point at z = -18.44 at its own height, and talks in the manager
 * state.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
public class FieldManager : FielderPlayer
{
	protected override void ResetRotation()
	{
		Debug.Log("RRRR");
		transform.LookAt(new Vector3(0, transform.position.y, -18.44f));
	}
	public override void Talk()
	{
		State = States.ManagerTalking;
	}
}
}
