/*
 * Callee and Caller are separate bits, so a value of 3 holds both roles.
 */
namespace Daldevel.Rpc.Enums
{
    using System;

    [Flags]
    public enum RoleFlags : ushort
    {
        Callee = (1 << 0),
        Caller = (1 << 1),
    }
}
