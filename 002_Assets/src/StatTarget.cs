/// <summary>
/// Targets for statistics reporting: All or NoFlurry.
/// </summary>
public enum StatTarget
{
   All,
   NoFlurry
}
