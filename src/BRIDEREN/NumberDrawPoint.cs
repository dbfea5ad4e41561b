namespace BRIDEREN {

	/// <summary>
	/// Offset at which a number is drawn (Const's amusement number positions).
	/// </summary>
	public class NumberDrawPoint {
		public readonly int offset;

		public NumberDrawPoint(int offset) {
			this.offset = offset;
		}
	}
}
