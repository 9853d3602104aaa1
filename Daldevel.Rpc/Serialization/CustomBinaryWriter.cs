namespace Daldevel.Rpc.Serialization
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// The writer that ISerializable types write their binary layout with.
    /// </summary>
    public class CustomBinaryWriter : BinaryWriter
    {
        public CustomBinaryWriter(Stream output)
            : base(output, Encoding.UTF8, true)
        {
        }
    }
}
