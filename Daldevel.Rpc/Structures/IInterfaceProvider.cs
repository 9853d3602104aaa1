/*
 * Internal contract for any type that can return an Interface value.
 */
namespace Daldevel.Rpc.Structures
{
	internal interface IInterfaceProvider 
	{
		Interface GetInterface();
	}
}
