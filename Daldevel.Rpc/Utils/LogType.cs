/*
 * Log categories as single-bit flags that can be combined with bitwise OR.
 */
namespace Daldevel.Rpc.Utils
{
    using System;

    [Flags]
    public enum LogType
    {
        None = 0x0,
        Message = (1 << 0),
        Debug = (1 << 1),
        Trace = (1 << 2),
        Warning = (1 << 3),
        Exception = (1 << 4),
        Error = (1 << 5),
        Fatal = (1 << 6),
        /// <summary>
        /// All is 127, setting the seven bits from Message through Fatal.
        /// </summary>
        All = (1 << 7) - 1,
    }
}
