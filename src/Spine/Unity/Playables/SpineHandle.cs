/*
 * Declares the callback type that receives a Spine Event.
 */
namespace Spine.Unity.Playables
{
	public delegate void SpineEventDelegate (Event e);
}
