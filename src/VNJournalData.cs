/*
 * XML model of the journal: the root lists tabs, and each tab has an id, a name and its own list
 * of packages read from VNJournalPackage elements.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Xml.Serialization.XmlRoot("VNJournalData")]
public class VNJournalData 
{
    [System.Xml.Serialization.XmlElement("VNJournalTab")]
    public List<VNJournalTab> VNJournalTabs;	
}

public class VNJournalTab
{
    [System.Xml.Serialization.XmlAttribute("id")]
    public int id;

    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;

    [System.Xml.Serialization.XmlElement("VNJournalPackage")]
    public List<VNJournalPackage> VNJournalPackages;	
}
