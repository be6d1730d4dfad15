/*
 * XML-serializable journal data: a package with an id and a name holds pages, each page holds
 * items, and each item carries id, type and size as attributes and its content as element text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class VNJournalPackage
{
    [XmlAttribute("id")]
    public int id;

    [XmlAttribute("name")]
    public string name;

    [XmlElement("VNJournalPage")]
    public List<VNJournalPage> VNJournalPages;
}

public class VNJournalPage
{
    [XmlAttribute("id")]
    public int id;

    [XmlElement("VNJournalItem")]
    public List<VNJournalItem> VNJournalItems;
}

public class VNJournalItem
{
    [XmlAttribute("id")]
    public int id;

    [XmlAttribute("type")]
    public int type;

    [XmlAttribute("size")]
    public int size;

    [XmlText]
    public string Value;

}
