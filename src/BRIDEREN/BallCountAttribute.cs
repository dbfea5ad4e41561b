/*
 * Field attribute carrying a ball count and a strike count.
 */
using System;

namespace BRIDEREN
{
	[AttributeUsage(AttributeTargets.Field)]
	public class BallCountAttribute : Attribute
	{
		public int Ball;
		public int Strike;
	}
}
