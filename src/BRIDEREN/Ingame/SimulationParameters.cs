/*
 * Serializable snapshot of the game situation, with outs, runners, bunt and walk-off score, plus
 * batted-ball direction, angle and speed.
 */
using System;
using UnityEngine;

namespace BRIDEREN.Ingame
{
    [Serializable]
	public struct SimulationParameters
	{
		public bool bunt;
		public int outCount;
		public bool runner1B;
		public bool runner2B;
		public bool runner3B;
		public int walkOffScore;

		public float hitDirection;
		public float hitAngle;
		public float hitSpeed;
	}
}
