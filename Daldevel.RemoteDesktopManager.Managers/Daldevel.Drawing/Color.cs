namespace Daldevel.Drawing;

/// <summary>
/// The palette colour an image effect is applied with.
/// </summary>
public struct Color
{
}
