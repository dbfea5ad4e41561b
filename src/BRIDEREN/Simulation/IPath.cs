/*
 * Describes a ball trajectory as a precomputed path. It has a fixed start and end position and
 * velocity, a duration, sampling by time, and a translation that moves the whole path.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
	// 安易な実装を防ぐために、インターフェイスを利用するようにする.
	// その場でダイスを振るような実装にすると、リプレイ中は座標の参照が大量に行われるため、非常に処理負荷が高くなる.

	/// <summary>玉の経路を示すインターフェイス</summary>
	public interface IPath
	{
		float Duration { get; }

		Vector3 InitialVelocity { get; }
		Vector3 InitialPosition { get; }

		Vector3 FinalVelocity { get; }
		Vector3 FinalPosition { get; }

		Vector3 GetPositionAtTime( float t );

		Vector3 GetVelocityAtTime( float t );

		void Translate( Vector3 v );
	}
}
