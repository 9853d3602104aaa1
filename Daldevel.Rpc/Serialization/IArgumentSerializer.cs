namespace Daldevel.Rpc.Serialization
{
    using System;
    using System.IO;

    /// <summary>
    /// The type argument selects the format, since obj alone may be ambiguous.
    /// </summary>
    public interface IArgumentSerializer
    {
        // Serialize an object to a stream
        void Serialize(object obj, Type type, MemoryStream stream);

        // Deserialize an object from a stream
        object Deserialize(Type type, MemoryStream stream);
    }
}
