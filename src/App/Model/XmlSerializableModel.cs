using System.IO;
using System.Xml.Serialization;

namespace App.Model
{
  /// <summary>
  /// A model kept as XML text (the session in AppPrefs).
  /// </summary>
  public abstract class XmlSerializableModel
  {
    public string Serialize()
    {
      using (StringWriter writer = new StringWriter())
      {
        new XmlSerializer(GetType()).Serialize(writer, this);
        return writer.ToString();
      }
    }

    public static T Deserialize<T>(string xml) where T : XmlSerializableModel
    {
      using (StringReader reader = new StringReader(xml))
      {
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
      }
    }
  }
}
