/*
 * Declares a contract for turning SVG text into sized images and applying an ImageEffect value to
 * images.
 */
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers;

public interface ISvgConverterService
{
    Image ApplyEffect(Image image, Color palette, ImageEffect effect);
    Image Convert(string svgText, string name, int size);
}

public enum ImageEffect
{
    None,
    RoundGlow,
}
