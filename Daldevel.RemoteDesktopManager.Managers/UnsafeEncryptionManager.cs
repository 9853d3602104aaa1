using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Hashes that only tell texts apart; they protect nothing.
/// </summary>
public static class UnsafeEncryptionManager
{
    public static string CreateHash(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
