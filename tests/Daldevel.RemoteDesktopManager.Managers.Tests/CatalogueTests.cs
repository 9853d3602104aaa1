using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Rpc.Enums;
using Daldevel.Rpc.Misc;
using Daldevel.Rpc.Utils;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class CatalogueTests
{
    [Fact]
    public void LicensesKeepTheirOrderAndReadVersionsFromTheApplicationFolder()
    {
        // Any assembly with a known file version serves; the copy puts it where the catalogue
        // reads AWSSDK.Core.dll.
        string library = typeof(FactAttribute).Assembly.Location;
        FileVersionInfo version = FileVersionInfo.GetVersionInfo(library);
        string json = FileVersionInfo.GetVersionInfo(Path.Combine(AppContext.BaseDirectory, "Newtonsoft.Json.dll")).FileVersion;
        // Overwrite is on so that a second run does not fail on the existing copy.
        File.Copy(library, Path.Combine(AppContext.BaseDirectory, "AWSSDK.Core.dll"), true);

        // Started from another folder, the versions still come from the application's files.
        string previous = Environment.CurrentDirectory;
        Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
        OpenSourceLicense[] licenses;
        try
        {
            licenses = OpenSourceManager.OpenSourceLicenses;
        }
        finally
        {
            // Restored in finally so that later tests keep the original folder even when the
            // property throws.
            Environment.CurrentDirectory = previous;
        }

        // Besides the count, the first four entries and the last are pinned, so reordering the
        // list fails here.
        Assert.Equal(33, licenses.Length);
        Assert.Equal(new[] { "GtkSharp", "SkiaSharp", "Mono.Unix", "FreeRDP" }, licenses.Take(4).Select(l => l.Name));
        Assert.Equal("SSH Config File Parser", licenses[^1].Name);
        Assert.Equal(json, licenses.Single(l => l.Name == "JSON.Net").Version);
        // Without this, a missing version on both sides would still pass the equality above.
        Assert.NotEmpty(json);
        // An entry with no version gives an empty string, not null.
        Assert.Equal(string.Empty, licenses[1].Version);

        OpenSourceLicense aws = licenses.Single(l => l.Name == "Amazon Web Services SDK");
        Assert.Equal($"{version.FileMajorPart}.{version.FileMinorPart}", aws.Version);
        // A fixed version that comes from no file.
        Assert.Equal("3.1.10", licenses.Single(l => l.Name == "TOAST UI Editor").Version);
    }

    [Fact]
    public void RefactoringActionsComeInRegistrationOrderAsACopy()
    {
        Type[] expected =
        {
            typeof(ExtractCredentialEntryRefactoring), typeof(ExtractVPNRefactoring), typeof(ExtractContactRefactoring),
            typeof(ConvertToCredentialEntryRefactoring), typeof(ConvertToDataEntryRefactoring), typeof(ConvertToWebRefactoring),
            typeof(ConvertWithTemplateRefactoring), typeof(ConvertWithTypeRefactoring),
            typeof(ParentConnectionRefactoring), typeof(UnParentConnectionRefactoring),
        };

        RefactoringAction[] actions = RefactoringManager.Actions;
        Assert.Equal(expected, actions.Select(a => a.GetType()));

        // Writing into the returned array must leave the manager's list untouched.
        actions[0] = null;
        Assert.IsType<ExtractCredentialEntryRefactoring>(RefactoringManager.Actions[0]);

        // Another application hosting the managers gets no convert-with actions; the list is made
        // once, so that host is a fresh copy of the library.
        var context = new LibraryContext();
        Assembly other = context.LoadFromAssemblyPath(typeof(RefactoringManager).Assembly.Location);
        // Set before Actions is first read in this context, because the list is built once.
        other.GetType("Daldevel.RemoteDesktopManager.Kernel.ApplicationService").GetProperty("IsRemoteDesktopManager").SetValue(null, false);
        // Types from the other context differ from the test's own, so the result is read by
        // reflection as a plain Array.
        var otherActions = (Array)other.GetType(typeof(RefactoringManager).FullName).GetProperty("Actions").GetValue(null);
        // Names are compared since the Type objects of the two contexts never match.
        Assert.Equal(expected.Where(t => !t.Name.StartsWith("ConvertWith")).Select(t => t.Name), otherActions.Cast<object>().Select(a => a.GetType().Name));
    }

    [Fact]
    public void LocalRoleListIsEmpty()
    {
        // Both overloads, whatever the flag, give an empty list.
        Assert.Empty(new RDMSLocalManager().GetAllRoles());
        Assert.Empty(new RDMSLocalManager().GetAllRoles(true));
    }

    [Fact]
    public void RpcAndSvgContractsHoldTheirDocumentedValues()
    {
        // Casts pin the numeric values, not just the names, so renumbering a member fails here.
        Assert.Equal(127, (int)LogType.All);
        Assert.Equal(3, (ushort)(RoleFlags.Callee | RoleFlags.Caller));
        // ClientState has exactly the members 0 to 4, in declaration order.
        Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, Enum.GetValues<ClientState>().Select(s => (byte)s));
        // default of an enum is 0, so None and Default must be the zero members.
        Assert.Equal(ImageEffect.None, default(ImageEffect));
        Assert.Equal(ImagePaletteType.Default, default(ImagePaletteType));
        Assert.NotEqual(ImagePaletteType.Default, ImagePaletteType.None);
    }

    /// <summary>
    /// Loads the library and its packages afresh from the test's folder.
    /// </summary>
    private class LibraryContext : AssemblyLoadContext
    {
        /// <summary>
        /// Collectible, so the context can be unloaded.
        /// </summary>
        public LibraryContext()
            : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // Returning null hands System assemblies and files not in the folder to the default
            // context; the rest load as fresh copies with empty statics.
            return name.Name.StartsWith("System") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
        }
    }
}
