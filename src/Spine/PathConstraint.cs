/*
 * Three enums choosing how path spacing, rotation and position are measured.
 */
namespace Spine
{
	public enum SpacingMode
	{
		Length,
		Fixed,
		Percent
	}

	public enum RotateMode
	{
		Tangent,
		Chain,
		ChainScale
	}

	public enum PositionMode
	{
		Fixed,
		Percent
	}
}
