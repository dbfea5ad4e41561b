/*
 * Adds to IPath the collision outcome, a nullable fence-clearing time, and spin sampled at a time.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
	/// <summary>打球、投球の経路を示すインターフェイス</summary>
	public interface IBallPath : IPath
	{
		BallCollision Collision { get; }

		float? OverFenceTime { get; }

		BallSpin GetBallSpinAtTime( float t );
	}

	public enum BallCollision
	{
		None,
		Ground,
		Fence
	}
}
