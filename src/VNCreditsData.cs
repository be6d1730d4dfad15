/*
 * XML model of the credits: named main headers hold sub headers, each with a name, a format and
 * lists of roles, rows and text entries; roles and rows hold text entries of their own.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Xml.Serialization.XmlRoot("VNCreditsData")]
public class VNCreditsData 
{
    /// <summary>
    /// XmlElement on a list reads repeated sibling elements with no wrapping element.
    /// </summary>
    [System.Xml.Serialization.XmlElement("VNCreditsMainHeader")]
    public List<VNCreditsMainHeader> VNCreditsMainHeader;	
}


public class VNCreditsMainHeader
{
    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;

    [System.Xml.Serialization.XmlElement("VNCreditsSubHeader")]
    public List<VNCreditsSubHeader> VNCreditsSubHeader;
}

public class VNCreditsSubHeader
{
    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;

    [System.Xml.Serialization.XmlAttribute("format")]
    public string format;

    /// <summary>
    /// The three lists fill separately, so the order in which roles, rows and texts are interleaved
    /// in the XML is not kept.
    /// </summary>
    [System.Xml.Serialization.XmlElement("VNCreditsRole")]
    public List<VNCreditsRole> VNCreditsRole;

    [System.Xml.Serialization.XmlElement("VNCreditsRow")]
    public List<VNCreditsRow> VNCreditsRow;

    [System.Xml.Serialization.XmlElement("VNCreditsText")]
    public List<VNCreditsText> VNCreditsText;
}

public class VNCreditsRole
{
    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;

    [System.Xml.Serialization.XmlAttribute("alignment")]
    public string alignment;

    [System.Xml.Serialization.XmlElement("VNCreditsText")]
    public List<VNCreditsText> VNCreditsText;
}

public class VNCreditsRow
{
    [System.Xml.Serialization.XmlElement("VNCreditsText")]
    public List<VNCreditsText> VNCreditsText;
}

public class VNCreditsText
{
    [System.Xml.Serialization.XmlText]
    public string Value;
}
