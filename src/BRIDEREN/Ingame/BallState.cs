/*
 * Snapshot of the ball at one moment: position, velocity, home and fence distances, and state
 * flags.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
	public class BallState
	{
		public float Time;
		public bool IsOverFence;
		public Vector3 Position;
		public Vector3 Velocity;

		public bool IsBounded;
		public bool IsFenceCollided;
		public bool IsCatchableHeight;
		public float HomeDistance;
		public float FenceDistance;
	}
}
