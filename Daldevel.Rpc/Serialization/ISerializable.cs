namespace Daldevel.Rpc.Serialization
{
    /// <summary>
    /// Implemented by types that write and read their own binary layout.
    /// </summary>
    internal interface ISerializable
	{
		// Serialize the object manually using a CustomBinaryWriter
		void Serialize(CustomBinaryWriter writer);

		// Deserialize the object manually using a CustomBinaryReader
		void Deserialize(CustomBinaryReader reader);
	}
}
