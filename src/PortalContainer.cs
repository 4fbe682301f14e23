/*
 * Reads a list of portal entries from an XML text asset into a PortalContainer. Each entry is a
 * name attribute plus French and English text held as child elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
[XmlRoot("PortalsCollection")]
public class PortalContainer
{
    [XmlArray("Portals")]
	public List<portalXml> portals;

    public static PortalContainer Load(TextAsset _file)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PortalContainer));
		var stream = new MemoryStream(_file.bytes);
		// Using "as" means the result is null, not an exception, if the deserialized object is not
		// a PortalContainer.
		PortalContainer container = serializer.Deserialize(stream) as PortalContainer;
        stream.Close();
        return container;
    }
}

[System.Serializable]
public class portalXml
{
    [XmlAttribute("name")]
	public string name;
	public string fr;
	public string eng;
}
