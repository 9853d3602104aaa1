using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class PingManager
{
    private const int WakeOnLanPort = 9;

    /// <summary>
    /// Sends the wake-on-LAN magic packet for the entry's MAC address to UDP port 9 of its host:
    /// six bytes 0xFF, then the address sixteen times. False when the address is missing or
    /// malformed, or the host cannot be reached.
    /// </summary>
    public static bool WakeUp(Connection connection)
    {
        if (!PhysicalAddress.TryParse(connection.Events.BeforeConnectionWOLMacAddress, out PhysicalAddress address))
        {
            return false;
        }

        byte[] mac = address.GetAddressBytes();

        if (mac.Length != 6)
        {
            return false;
        }

        byte[] packet = new byte[6 + 16 * mac.Length];
        Array.Fill(packet, (byte)0xFF, 0, 6);

        for (int i = 0; i < 16; i++)
        {
            mac.CopyTo(packet, 6 + i * mac.Length);
        }

        try
        {
            using var client = new UdpClient { EnableBroadcast = true };
            client.Send(packet, packet.Length, connection.Host, WakeOnLanPort);
        }
        catch (SocketException ex)
        {
            LogManager.LogDebug(ex, false, false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when a TCP connection to the port opens within timeout milliseconds.
    /// </summary>
    public static bool ExecutePortScan(string host, int port, int timeout)
    {
        using var client = new TcpClient();

        try
        {
            return client.ConnectAsync(host, port).Wait(timeout) && client.Connected;
        }
        catch (AggregateException)
        {
            return false;
        }
    }
}
