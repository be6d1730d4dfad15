/*
 * Describes the XML music list read by XmlSerializer. A VNMusicData root holds MusicBatch elements
 * with a category attribute, and each batch holds Song elements with songName, assetName and image
 * attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("VNMusicData")]
public class VNMusicData {

	[XmlElement("MusicBatch")]
	public List<MusicBatch> musicBatches;

}

public class MusicBatch
{
	[XmlAttribute("category")]
	public string category;

	[XmlElement("Song")]
	public List<Song> songs;
}

[XmlType("Song")]
public class Song
{
	[XmlAttribute("songName")]
	public string songName;

	[XmlAttribute("assetName")]
	public string assetName;

	[XmlAttribute("image")]
	public string image;
}
