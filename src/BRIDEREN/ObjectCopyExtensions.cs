namespace BRIDEREN {
	public static class ObjectCopyExtensions {
		/// <summary>
		/// ObjectCopy.DeepClone as an extension method.
		/// </summary>
		public static T DeepClone<T>(this T obj) {
			return ObjectCopy.DeepClone(obj);
		}
	}
}
