/*
 * Selects the SDK environment; Sandbox is 0 and so the default value.
 */
namespace com.adjust.sdk
{
	public enum AdjustEnvironment {
		Sandbox,
		Production
	};
}
