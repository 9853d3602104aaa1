/*
 * Declared order gives Connecting 0 through Disconnected 4, stored in one byte.
 */
namespace Daldevel.Rpc.Misc
{
    public enum ClientState : byte
    {
        Connecting,
        Handshake,
        Connected,
        Disconnecting,
        Disconnected,
    }
}
