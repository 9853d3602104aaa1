using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class PortKnockManager
{
    /// <summary>
    /// Milliseconds a TCP knock waits for its connection attempt.
    /// </summary>
    private const int TcpKnockTimeout = 1000;

    private static Task knocking = Task.CompletedTask;

    /// <summary>
    /// Starts the knock sequence in the background: a connection attempt (TCP) or one empty datagram
    /// (UDP) to each port in turn, Interval milliseconds apart.
    /// </summary>
    public static void Knock(PortKnockInfo info)
    {
        knocking = Task.Run(() =>
        {
            for (int i = 0; i < info.Knocks.Length; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(info.Interval);
                }

                int port = info.Knocks[i];

                if (info.VerboseLevel > 0)
                {
                    LogManager.LogDebug($"Port knock {i + 1} of {info.Knocks.Length}: {info.Protocol} {info.Host}:{port}");
                }

                try
                {
                    if (info.Protocol == PortKnockProtocol.Udp)
                    {
                        using var client = new UdpClient();
                        client.Send(Array.Empty<byte>(), 0, info.Host, port);
                    }
                    else
                    {
                        using var client = new TcpClient();
                        client.ConnectAsync(info.Host, port).Wait(TcpKnockTimeout);
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is AggregateException)
                {
                    // A refused or unanswered knock still counts as sent.
                    LogManager.LogDebug(ex, false, false);
                }
            }
        });
    }

    /// <summary>
    /// Returns once the running knock sequence has gone out.
    /// </summary>
    public static void WaitForKnocks()
    {
        knocking.Wait();
    }
}
