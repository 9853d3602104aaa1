namespace Daldevel.Rpc.Structures
{
    /// <summary>
    /// The description of a remote interface that an IInterfaceProvider supplies.
    /// </summary>
    public class Interface
    {
    }
}
