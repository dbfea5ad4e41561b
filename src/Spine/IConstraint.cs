namespace Spine
{
	/// <summary>The interface for constraints.</summary>
	public interface IConstraint : IUpdatable {
		/// <summary>
		/// Adds an integer Order to IUpdatable for ranking constraints.
		/// </summary>
		int Order { get; }
	}
}
