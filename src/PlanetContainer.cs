/*
 * Maps a level's planet layout to and from XML with XmlSerializer: Save writes this object to a
 * file, and both loaders read it back from text.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

[XmlRoot("PlanetCollection")]
public class PlanetContainer
{
	[XmlArray("Planets")]
	[XmlArrayItem("Planet")]
	public List<PlanetData> Planets;

	public int requiredPlayers;
	public float maxDist;

	public void Save(string path)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(PlanetContainer));
		// FileMode.Create replaces any existing file at the path.
		using (FileStream stream = new FileStream (path, FileMode.Create)) {
			serializer.Serialize (stream, this);
		}
	}

	public static PlanetContainer Load(TextAsset asset)
	{
		XmlSerializer serializer = new XmlSerializer (typeof(PlanetContainer));
		using (StringReader reader = new StringReader(asset.text)) {
			return serializer.Deserialize (XmlReader.Create(reader, CreateSafeSettings())) as PlanetContainer;

		}
	}


	public static PlanetContainer LoadFromText(string text) {
		XmlSerializer serializer = new XmlSerializer(typeof(PlanetContainer));
		return serializer.Deserialize(XmlReader.Create(new StringReader(text), CreateSafeSettings())) as PlanetContainer;
	}

	static XmlReaderSettings CreateSafeSettings() {
		XmlReaderSettings settings = new XmlReaderSettings();
		// A document with a DTD raises an error instead of loading, and no external resources are
		// resolved.
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		return settings;
	}
}

public class PlanetData
{
	/// <summary>
	/// One planet: its position, its team colour as an int, and its starting and maximum size.
	/// </summary>
	public float posX;
	public float posY;
	public int teamColor;
	public int startSize;
	public int maxSize;
}
