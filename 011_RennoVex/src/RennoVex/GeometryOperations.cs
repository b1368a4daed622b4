namespace RennoVex;

/// <summary>
/// Holds no members.
/// </summary>
public class GeometryOperations
{

}
