/*
 * cinePanel pairs a panel object with a z offset and a time, with the time defaulting to half a
 * second. cinePanelXml holds the name, offset and time read as XML attributes.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class cinePanel 
{
	public GameObject panel;
	public float zOffset;
	public float time;
	
	/// <summary>
	/// These are hidden from the inspector and hold runtime values rather than setup data.
	/// </summary>
	[HideInInspector]
	public GameObject newPanel;
	[HideInInspector]
	public float lastPos;
	[HideInInspector]
	public float nextPos;
	
	public cinePanel () 
	{
		time = 0.5F;
	}
}

[System.Serializable]
public class cinePanelXml
{
    [XmlAttribute("name")]
	public string name;
	[XmlAttribute("offset")]
	public int offset;
	[XmlAttribute("time")]
	public float time;
}
