/*
 * Maps a PanelsCollection XML document to and from this class: a general offset, an end call name
 * and a list of panel entries. Load reads from a text asset's bytes in memory, and Save writes to
 * a path on disk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
[XmlRoot("PanelsCollection")]
public class PanelContainer
{
	/// <summary>
	/// Both values are stored as attributes on the root element, not as child elements.
	/// </summary>
	[XmlAttribute("generalOffset")]
	public int generalOffset;
	[XmlAttribute("endCall")]
	public string endCall;
    [XmlArray("Panels")]
    public List<cinePanelXml> panels;

    public virtual void Save(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PanelContainer));
        // FileMode.Create overwrites any existing file at the path.
        FileStream stream = new FileStream(path, FileMode.Create);
        serializer.Serialize(stream, this);
        stream.Close();
    }

    public static PanelContainer Load(TextAsset _file)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PanelContainer));
        var stream = new MemoryStream(_file.bytes);
		PanelContainer container = serializer.Deserialize(stream) as PanelContainer;
        stream.Close();
        return container;
    }
}
