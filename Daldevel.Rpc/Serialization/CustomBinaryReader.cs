namespace Daldevel.Rpc.Serialization
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// The reader that ISerializable types read their binary layout back with.
    /// </summary>
    public class CustomBinaryReader : BinaryReader
    {
        public CustomBinaryReader(Stream input)
            : base(input, Encoding.UTF8, true)
        {
        }
    }
}
