/// <summary>
/// Kind of a sound table entry (SoundTableProperty.type). No caller names a member.
/// </summary>
public enum SoundType {
}
