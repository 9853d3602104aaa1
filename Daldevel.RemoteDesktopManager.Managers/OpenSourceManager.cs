/*
 * Builds, once per process, a fixed catalog of the third-party components shipped with the
 * application, where each record holds a display name, a license name, a license file, web pages
 * and the features that use the component. The static constructor fills the list in declaration
 * order, and for most entries it asks GetVersionFromFileName for the file version of the matching
 * library found in the application folder. Callers read the finished array through
 * OpenSourceLicenses, and nothing here changes it after initialization. If a library file is
 * missing or has no readable version, its entry still appears, with an empty version, and the rest
 * of the catalog is unaffected.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Diagnostics;
using System.IO;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Because the class has an explicit static constructor, the catalog is built and every library
/// file is probed right before the first access to OpenSourceLicenses, not when the application
/// starts. The cost of those file reads therefore falls on whichever code touches the property
/// first.
/// </summary>
public static class OpenSourceManager
{
    /// <summary>
    /// The constants come in two kinds: names without a LICENSE suffix are the license titles shown
    /// to the user and go into LicenseName, while names ending in LICENSE are license file names
    /// and go into LicenseFileName. Each entry pairs one of each, so a library gets a title and a
    /// document to open.
    /// </summary>
    private const string LGPLV2 = "LGPLv2";
    private const string LGPLV2_LICENSE = "LGPLv2.0.html";
    private const string APACHE_20 = "Apache License v2.0";
    private const string APACHE_20_LICENSE = "Apache-2.0.txt";
    /// <summary>
    /// Has the same text as APACHE_20_LICENSE, so the AWS entry and the Apache-licensed entries all
    /// point to one file. Changing this constant moves only the entries that use it, not the
    /// others.
    /// </summary>
    private const string AWS_LICENSE = "Apache-2.0.txt";
    private const string BOUNCY_CASTLE_LICENSE = "Bouncy Castle.htm";
    private const string BSD_3_CLAUSE = "BSD 3-Clause License";
    private const string CPOL = "Code Project Open License 1.02 (CPOL)";
    private const string DIFFPLEX_LICENSE = "DiffPlex - License.txt";
    /// <summary>
    /// Has the same text as MIT_LICENSE. Entries that use either constant therefore resolve to the
    /// same MIT file.
    /// </summary>
    private const string DROPBOX_API_LICENSE = "MIT.txt";
    private const string ECLIPSE_10 = "Eclipse Public License v1.0";
    private const string FREERDP_LICENSE = "FreeRDP - License.txt";
    private const string GOOGLE_PROTOBUF = "Google Protocol Buffers License";
    private const string GOOGLE_PROTOBUF_LICENSE = "Google Protocol Buffers - License.txt";
    private const string HWACI = "Hwaci";
    /// <summary>
    /// Pairs with the CPOL title for the RTF parser entry. The constant's name follows the library,
    /// but its value follows the license.
    /// </summary>
    private const string ITENSO_LICENSE = "CPOL.htm";
    private const string JSON_NET_LICENSE = "Json.NET - License.txt";
    private const string KONSCIOUS_SECURITY_CRYPTOGRAPHY_LICENSE = "KonsciousSecurityCryptography - License.txt";
    private const string MIT = "MIT License";
    private const string MIT_LGPLV2_GPLV2 = "MIT, LGPLv2 and GPLv2 License";
    private const string MIT_LICENSE = "MIT.txt";
    private const string MIT_X11 = "MIT/X11 License";
    private const string MPL_20 = "Mozilla Public License 2.0 (MPL 2.0)";
    private const string MPL_20_LICENSE = "MPL-2.0.txt";
    private const string ONEDRIVE_API_LICENSE = "OneDriveAPI - License.txt";
    private const string OTP_SHARP_LICENSE = "OTPSharp - License.txt";
    private const string PASSWORD_MANAGER_ACCESS_LICENSE = "PasswordManagerAccess - License.txt";
    private const string HANDLEBARS_NET_LICENSE = "HandlebarsNet - License.txt";
    /// <summary>
    /// Unlike the other LICENSE constants, this value is a web address rather than a file name. It
    /// is still stored in LicenseFileName for the SQLite entry, so code that reads LicenseFileName
    /// receives it unchanged.
    /// </summary>
    private const string SQLITE_LICENSE = "https://www.hwaci.com/sw/sqlite/copyright.html";
    private const string SSH_CONFIG_PARSER_LICENSE = "SshConfigParser - License.txt";
    
    static OpenSourceManager()
    {
        // Each target-typed new() creates an OpenSourceLicense through an object initializer, so
        // any property left out keeps its default. Usages is missing on the first four entries,
        // DownloadLink is set only on a few, and Website is absent on the last one. The array
        // order matches the order of the entries written here.
        OpenSourceLicenses = [
            new()
            {
                // Most versions come from the library file at run time, so they follow whatever
                // build was shipped. FreeRDP and OTP Sharp are given an empty version and never
                // touch the disk. The TOAST UI Editor entry carries a fixed literal that does not
                // change when files change. The AWS entry passes true so that only major.minor is
                // shown.
                Name = "GtkSharp", Version = GetVersionFromFileName("GtkSharp.dll"), LicenseName = LGPLV2, Website = "https://www.mono-project.com/docs/gui/gtksharp/", SourceLink = "https://github.com/GtkSharp/GtkSharp", LicenseFileName = LGPLV2_LICENSE
            },
            new()
            {
                Name = "SkiaSharp", Version = GetVersionFromFileName("SkiaSharp.dll"), LicenseName = MIT, Website = "https://skia.org/", SourceLink = "https://github.com/mono/SkiaSharp", LicenseFileName = MIT_LICENSE
            },
            new()
            {
                Name = "Mono.Unix", Version = GetVersionFromFileName("Mono.Unix.dll"), LicenseName = MIT, Website = "https://www.mono-project.com/", SourceLink = "https://github.com/mono/mono.posix", LicenseFileName = MIT_LICENSE
            },
            new()
            {
                Name = "FreeRDP", Version = string.Empty, LicenseName = APACHE_20, Website = "https://www.freerdp.com/", SourceLink = "https://github.com/FreeRDP/FreeRDP", LicenseFileName = FREERDP_LICENSE
            },
            new()
            {
                Name = "OpenMCDF", Version = GetVersionFromFileName("OpenMcdf.dll"), LicenseName = MPL_20, Website = "https://openmcdf.sourceforge.net/", DownloadLink = "https://www.nuget.org/packages/OpenMcdf/", SourceLink = "https://sourceforge.net/projects/openmcdf/", LicenseFileName = MPL_20_LICENSE, Usages = "Offline / Cache"
            },
            new()
            {
                Name = "Amazon Web Services SDK", Version = GetVersionFromFileName("AWSSDK.Core.dll", true), LicenseName = APACHE_20, Website = "https://aws.amazon.com/sdkfornet", SourceLink = "https://github.com/aws/aws-sdk-net", LicenseFileName = AWS_LICENSE, Usages = "AWS Explorer / data source / Sticky Password"
            },
            new()
            {
                Name = "Bouncy Castle Crypto", Version = GetVersionFromFileName("BouncyCastle.Crypto.dll"), LicenseName = MIT_X11, Website = "https://www.bouncycastle.org/", SourceLink = "https://github.com/bcgit/bc-csharp", LicenseFileName = BOUNCY_CASTLE_LICENSE, Usages = "Bitcoin / Box.Net / Native messaging"
            },
            new()
            {
                Name = "Diffplex", Version = GetVersionFromFileName("DiffPlex.dll"), LicenseName = APACHE_20, Website = "https://github.com/mmanela/diffplex", SourceLink = "https://github.com/mmanela/diffplex", LicenseFileName = DIFFPLEX_LICENSE, Usages = "Compare Xml"
            }, 
            new() 
            { 
                Name = "Itenso", Version = GetVersionFromFileName("Itenso.Rtf.Parser.dll"), LicenseName = CPOL, Website = "https://www.codeproject.com/Articles/27431/Writing-Your-Own-RTF-Converter", SourceLink = "https://github.com/Shereef/RTF-to-HTML-Converter-Class-Library-DLL", LicenseFileName = ITENSO_LICENSE, Usages = "Rtf converter"
            }, 
            new()
            {
                Name = "JSON.Net", Version = GetVersionFromFileName("Newtonsoft.Json.dll"), LicenseName = MIT, Website = "https://www.newtonsoft.com/json", SourceLink = "https://github.com/JamesNK/Newtonsoft.Json", LicenseFileName = JSON_NET_LICENSE, Usages = "Chrome Remote Desktop / 1Password / TeamPass / TrueKey / Native messaging"
            },
            new ()
            {
                Name = "SQLite .NET", LicenseName = HWACI, Version = GetVersionFromFileName("System.Data.SQLite.dll"), Website = "https://www.sqlite.org/", SourceLink = "https://system.data.sqlite.org/index.html/dir?ci=trunk", LicenseFileName = SQLITE_LICENSE, Usages = "Data source"
            },
            new()
            {
                Name = "OneDrive API", Version = GetVersionFromFileName("KoenZomers.OneDrive.Api.dll"), LicenseName = ECLIPSE_10, Website = "https://github.com/KoenZomers/OneDriveAPI", SourceLink = "https://downloads.example/opensource/onedriveapi.zip", LicenseFileName = ONEDRIVE_API_LICENSE, Usages = "One Drive explorer / data source"
            },
            new()
            {
                Name = "OTP Sharp", Version = string.Empty, LicenseName = MIT, Website = "https://bitbucket.org/devinmartin/otp-sharp/wiki/Home", SourceLink = "https://bitbucket.org/devinmartin/otp-sharp/src", LicenseFileName = OTP_SHARP_LICENSE, Usages = "2FA"
            },
            new()
            {
                Name = "Dropbox.NET", Version = GetVersionFromFileName("Dropbox.Api.dll"), LicenseName = MIT, Website = "https://www.dropbox.com/developers/documentation/dotnet", SourceLink = "https://github.com/dropbox/dropbox-sdk-dotnet", LicenseFileName = MIT_LICENSE, Usages = "DropBox explorer / data source"
            },
            new()
            {
                Name = "Html Agility Pack", Version = GetVersionFromFileName("HtmlAgilityPack.dll"), LicenseName = MIT, Website = "https://html-agility-pack.net/", SourceLink = "https://github.com/zzzprojects/html-agility-pack", LicenseFileName = MIT_LICENSE, Usages = "Favicon / Password Manager"
            },
            new()
            {
                Name = "IdentityModel extensions for .Net", Version = GetVersionFromFileName("Microsoft.IdentityModel.Tokens.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/Microsoft.IdentityModel.Tokens/", SourceLink = "https://github.com/AzureAD/azure-activedirectory-identitymodel-extensions-for-dotnet", LicenseFileName = MIT_LICENSE, Usages = "Lucid"
            },
            new()
            {
                Name = "ADAL.NET", Version = GetVersionFromFileName("Microsoft.IdentityModel.Clients.ActiveDirectory.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/Microsoft.IdentityModel.Clients.ActiveDirectory/", SourceLink = "https://github.com/AzureAD/azure-activedirectory-library-for-dotnet", LicenseFileName = MIT_LICENSE, Usages = "Lucid (?), SQL Server (?)"
            },
            new()
            {
                Name = "QRCoder", Version = GetVersionFromFileName("QRCoder.dll"), LicenseName = MIT, Website = "https://github.com/codebude/QRCoder", SourceLink = "https://github.com/codebude/QRCoder", LicenseFileName = MIT_LICENSE, Usages = "OTP"
            },
            new()
            {
                Name = "websocket-sharp", Version = GetVersionFromFileName("websocket-sharp.dll"), LicenseName = MIT, Website = "https://sta.github.io/websocket-sharp/", SourceLink = "https://github.com/sta/websocket-sharp", LicenseFileName = MIT_LICENSE, Usages = "vmware"
            },
            new()
            {
                Name = "OidcClient2", Version = GetVersionFromFileName("IdentityModel.OidcClient.dll"), LicenseName = APACHE_20, Website = "https://github.com/IdentityModel/IdentityModel.OidcClient2", SourceLink = "https://github.com/IdentityModel/IdentityModel.OidcClient2", LicenseFileName = APACHE_20_LICENSE, Usages = "Lucid"
            },
            new()
            {
                Name = "CsvHelper", Version = GetVersionFromFileName("CsvHelper.dll"), LicenseName = APACHE_20, Website = "https://joshclose.github.io/CsvHelper/", SourceLink = "https://github.com/JoshClose/CsvHelper", LicenseFileName = APACHE_20_LICENSE, Usages = "RDM Csv Import"
            },
            new()
            {
                Name = "Google Protocol Buffers", Version = GetVersionFromFileName("Google.Protobuf.dll"), LicenseName = GOOGLE_PROTOBUF, Website = "https://github.com/protocolbuffers/protobuf", SourceLink = "https://github.com/protocolbuffers/protobuf", LicenseFileName = GOOGLE_PROTOBUF_LICENSE, Usages= "Keeper"
            },
            new()
            {
                Name = "Konscious.Security.Cryptography.Argon2", Version = GetVersionFromFileName("Konscious.Security.Cryptography.Argon2.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/Konscious.Security.Cryptography.Argon2/", SourceLink = "https://github.com/kmaragon/Konscious.Security.Cryptography", LicenseFileName = KONSCIOUS_SECURITY_CRYPTOGRAPHY_LICENSE, Usages = "PasswordManagerAccess"
            },
            new()
            {
                Name = "Konscious.Security.Cryptography.Blake2", Version = GetVersionFromFileName("Konscious.Security.Cryptography.Blake2.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/Konscious.Security.Cryptography.Blake2/", SourceLink = "https://github.com/kmaragon/Konscious.Security.Cryptography", LicenseFileName = KONSCIOUS_SECURITY_CRYPTOGRAPHY_LICENSE, Usages = "PasswordManagerAccess"
            },
            new()
            {
                Name = "PasswordManagerAccess", Version = GetVersionFromFileName("PasswordManagerAccess.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/PasswordManagerAccess/6.0.0", SourceLink = "https://github.com/detunized/password-manager-access", LicenseFileName = PASSWORD_MANAGER_ACCESS_LICENSE, Usages = "Dashlane, Bitwarden, 1Password, Roboform"
            },
            new()
            {
                Name = "VaultSharp", Version = GetVersionFromFileName("VaultSharp.dll"), LicenseName = APACHE_20, Website = "https://www.vaultproject.io/", SourceLink = "https://github.com/rajanadar/VaultSharp", LicenseFileName = APACHE_20_LICENSE, Usages = "HashiCorp Vault Credential"
            },
            new()
            {
                Name = "Handlebars.Net", Version = GetVersionFromFileName("Handlebars.dll"), LicenseName = MIT, Website = "https://github.com/Handlebars-Net/Handlebars.Net", DownloadLink = "https://github.com/Handlebars-Net/Handlebars.Net/releases", SourceLink = "https://github.com/Handlebars-Net/Handlebars.Net", LicenseFileName = HANDLEBARS_NET_LICENSE, Usages = "HTML templating"
            },
            new()
            {
                Name = "Azure Security Key Vault Secrets", Version = GetVersionFromFileName("Azure.Security.KeyVault.Secrets.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/Azure.Security.KeyVault.Secrets/", SourceLink = "https://github.com/Azure/azure-sdk-for-net/blob/2d11c6664e68c145a988729e6598449bba130694/sdk/keyvault/Azure.Security.KeyVault.Secrets/README.md", LicenseFileName = MIT_LICENSE, Usages = "Azure Key Vault Credential"
            },
            new()
            {
                Name = "TOAST UI Editor", Version = "3.1.10", LicenseName = MIT, Website = "https://ui.toast.com/tui-editor", DownloadLink = "https://www.npmjs.com/package/@toast-ui/editor", SourceLink = "https://github.com/nhn/tui.editor", LicenseFileName = MIT_LICENSE, Usages = "Documentation (Markdown)"
            },
            new()
            {
                Name = "Google Apis", Version = GetVersionFromFileName("Google.Apis.dll"), LicenseName = APACHE_20, Website = "https://www.nuget.org/packages/Google.Apis", SourceLink = "https://github.com/googleapis/google-api-dotnet-client", LicenseFileName = APACHE_20_LICENSE, Usages = "Google Drive datasource, Google Drive entry"
            },
            new()
            {
                Name = "SharpZipLib", Version = GetVersionFromFileName("ICSharpCode.SharpZipLib.dll"), LicenseName = MIT, Website = "https://www.nuget.org/packages/SharpZipLib/", SourceLink = "https://github.com/icsharpcode/SharpZipLib", LicenseFileName = MIT_LICENSE, Usages = "File compression"
            },
            new()
            {
                Name = "OpenSearch.Client", Version = GetVersionFromFileName("OpenSearch.Client.dll"), LicenseName = APACHE_20, LicenseFileName = APACHE_20_LICENSE, Website = "https://www.nuget.org/packages/OpenSearch.Client", SourceLink = "https://github.com/opensearch-project/opensearch-net", Usages = "Telemetry"
            },
            new()
            {
                Name = "SSH Config File Parser", Version = GetVersionFromFileName("SshConfigParser.dll"), LicenseName = MIT, LicenseFileName = SSH_CONFIG_PARSER_LICENSE, SourceLink = "https://github.com/JeremySkinner/Ssh-Config-Parser", Usages = "Importing SSH connections from an SSH configuration file"
            },
        ];
    }

    /// <summary>
    /// A get-only auto-property that is assigned only in the static constructor. Every read returns
    /// the same array instance, in declaration order.
    /// </summary>
    public static OpenSourceLicense[] OpenSourceLicenses { get; }

    /// <summary>
    /// Turns a library file name into a version string for display, with string.Empty as the single
    /// "unknown" value. A null or empty fileName leaves path null, so the method returns empty
    /// without touching the disk. The optional flag defaults to false, which returns the full file
    /// version text.
    /// </summary>
    private static string GetVersionFromFileName(string fileName, bool onlyShowMajorAndMinorNumbers = false)
    {
        // The name is resolved against the application folder, not the process's current working
        // directory, so the versions show wherever the application is started from.
        string path = string.IsNullOrEmpty(fileName) ? null : Path.Combine(AppContext.BaseDirectory, fileName);
        // A missing file produces an empty version instead of an exception, so a component that is
        // not deployed still shows up in the list.
        if (path == null || !File.Exists(path))
        {
            // Empty rather than null, so the Version property of a catalog entry receives a string
            // even when no file was found.
            return string.Empty;
        }

        // The whole version read is wrapped because it runs inside the type initializer. An
        // exception escaping from here would surface as a TypeInitializationException and leave
        // the class unusable for the rest of the process.
        try
        {
            // Reads the version resource embedded in the file. Everything that follows depends on
            // what that resource contains, not on the file name.
            var versionInfo = FileVersionInfo.GetVersionInfo(path);
            
            // A file can exist without a version resource, or with an empty one. In that case
            // FileVersion is null or empty and the entry gets no version.
            if (string.IsNullOrEmpty(versionInfo.FileVersion))
            {
                // Matches the missing-file case, so callers only need to check for one empty
                // value.
                return string.Empty;
            }

            // Only the AWS SDK entry sets this flag.
            if (onlyShowMajorAndMinorNumbers)
            {
                return string.Join(".",versionInfo.FileMajorPart, versionInfo.FileMinorPart);
            }

            return versionInfo.FileVersion;
        }
        catch (Exception)
        {
            // Any failure while reading the version resource becomes an empty version for that one
            // entry. The other entries and the static constructor continue normally.
            return string.Empty;
        }
    }
}
