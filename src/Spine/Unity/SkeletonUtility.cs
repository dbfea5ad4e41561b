/*
 * Declares the callback signature for bone updates on an ISkeletonAnimation.
 */
using UnityEngine;

namespace Spine.Unity
{
	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);
}
