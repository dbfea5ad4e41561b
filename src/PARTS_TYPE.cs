/// <summary>
/// The body parts of an avatar that can be swapped between naked and worn meshes.
/// </summary>
public enum PARTS_TYPE
{
    HEAD,
    BODY,
    ARM,
    LHAND,
    RHAND,
}
