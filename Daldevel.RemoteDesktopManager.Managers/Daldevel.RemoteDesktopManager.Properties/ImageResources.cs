using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Properties;

/// <summary>
/// The application's art. The art is missing, so each image is a blank placeholder.
/// </summary>
public static class ImageResources
{
    public static Image RibbonExecuteMacroLarge { get; } = new();

    /// <summary>
    /// The image of a section, by its SvgNames name.
    /// </summary>
    public static Image GetSectionImage(string name)
    {
        return new Image();
    }
}
