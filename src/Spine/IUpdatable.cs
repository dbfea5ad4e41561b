/*
 * Single-method contract for anything that can be updated without arguments.
 */
namespace Spine
{
	public interface IUpdatable {
		void Update ();
	}
}
