namespace Daldevel.Drawing;

/// <summary>
/// An image handed to the UI and the SVG converter. The art itself is missing, so every image is a
/// blank placeholder.
/// </summary>
public class Image
{
}
