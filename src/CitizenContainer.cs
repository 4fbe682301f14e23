/*
 * Reads a list of citizen entries from an XML text asset into a CitizenContainer. Each entry is a
 * speachName attribute plus French and English text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
[XmlRoot("CitizensCollection")]
public class CitizenContainer
{
    [XmlArray("Citizens")]
	public List<citizenXml> citizens;

    public static CitizenContainer Load(TextAsset _file)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(CitizenContainer));
		// The asset's raw bytes are wrapped in a memory stream so the XmlSerializer can read them
		// without touching the file system.
		var stream = new MemoryStream(_file.bytes);
		CitizenContainer container = serializer.Deserialize(stream) as CitizenContainer;
        stream.Close();
        return container;
    }
}

[System.Serializable]
public class citizenXml
{
    /// <summary>
    /// The name is read as an XML attribute, while fr and eng are read as child elements named
    /// after the fields.
    /// </summary>
    [XmlAttribute("speachName")]
	public string speachName;
	public string fr;
	public string eng;
}
