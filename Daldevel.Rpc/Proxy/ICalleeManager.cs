/*
 * Contract for taking in an object to register as a callee.
 */
namespace Daldevel.Rpc.Proxy;

public interface ICalleeManager
{
    void RegisterCallee(object callee);
}
