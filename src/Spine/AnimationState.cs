/*
 * Declares which pose an animation mix blends from, and whether it fades in or out.
 */
namespace Spine
{
	public enum MixPose
	{
		Setup,
		Current,
		CurrentLayered
	}

	public enum MixDirection
	{
		In,
		Out
	}
}
