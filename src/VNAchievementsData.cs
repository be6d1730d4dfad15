/*
 * XML model for achievements: the root holds an array of entries, each read from id, name and desc
 * attributes into id, name and description.
 */
using UnityEngine;

[System.Xml.Serialization.XmlRoot("VNAchievementsData")]
public class VNAchievementsData
{
    [System.Xml.Serialization.XmlArray("VNAchievementsItem")]
    public VNAchievements[] achievements;
}

[System.Xml.Serialization.XmlType("VNAchievements")]
public class VNAchievements
{
    [System.Xml.Serialization.XmlAttribute("id")]
    public string id;
    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;
    [System.Xml.Serialization.XmlAttribute("desc")]
    public string description;
}
