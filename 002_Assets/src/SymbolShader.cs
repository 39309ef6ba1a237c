/// <summary>
/// Shading modes for a symbol: default, dim or flash.
/// </summary>
public enum SymbolShader
{
    Default,
    Dim,
    Flash
}
