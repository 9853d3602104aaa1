using System.IO;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class SerializationManager
{
    /// <summary>
    /// The object's XML text.
    /// </summary>
    public static string SaveObjectToString(object value)
    {
        using var writer = new StringWriter();
        // value.GetType() serializes the runtime type, not the declared one; a null value throws
        // before any serializer is built.
        new XmlSerializer(value.GetType()).Serialize(writer, value);
        return writer.ToString();
    }
}
