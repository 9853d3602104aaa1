/*
 * Contract for handling a call by interface and procedure name, where the parameter array may be
 * null.
 */
namespace Daldevel.Rpc.Proxy;

using System.Reflection;

public interface IProxyCallbackHandler
{
    object HandleProxyCallback(string interfaceName, string procedureName, object?[]? parameters, MethodBase methodBase);
}
