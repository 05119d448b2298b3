/// <summary>
/// Point kinds with fixed int values; None is zero.
/// </summary>
public enum PPointType : int
{
  None = 0,
  Stage = 1,
  Center = 2,
  AABB = 3,
  Projector = 4,
}
