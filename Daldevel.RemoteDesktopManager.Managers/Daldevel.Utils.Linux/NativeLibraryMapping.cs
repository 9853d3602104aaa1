using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Daldevel.Utils.Linux;

/// <summary>
/// GtkSharp names the Windows builds of its native libraries, such as "libgtk-3-0.dll". On Linux
/// each "lib…-N.dll" is loaded as "lib….so.N", the soname Debian installs.
/// </summary>
internal static class NativeLibraryMapping
{
    // A library must map the names before GtkSharp loads its first native library, whoever calls it.
#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Register()
    {
        Assembly[] assemblies =
        [
            typeof(GLib.Object).Assembly, typeof(GLib.Settings).Assembly, typeof(Gtk.Widget).Assembly, typeof(Gdk.Window).Assembly,
            typeof(Atk.Object).Assembly, typeof(Pango.Layout).Assembly, typeof(Cairo.Context).Assembly,
        ];

        foreach (Assembly assembly in assemblies)
        {
            NativeLibrary.SetDllImportResolver(assembly, Resolve);
        }
    }

    private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        Match match = Regex.Match(libraryName, @"^(lib.+)-(\d+)\.dll$");

        return match.Success && NativeLibrary.TryLoad($"{match.Groups[1].Value}.so.{match.Groups[2].Value}", out IntPtr handle) ? handle : IntPtr.Zero;
    }
}
