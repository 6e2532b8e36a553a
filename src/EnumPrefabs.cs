/// <summary>
/// Five named prefab values, numbered 0 through 4.
/// </summary>
public enum EnumPrefabs
{
    Alpha = 0,
    Beta = 1,
    Gamma = 2,
    Delta = 3,
    Epsilon = 4
}
