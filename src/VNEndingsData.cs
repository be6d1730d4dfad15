/*
 * XML model of the endings list, grouped into named tabs of items, each with an id, a name, an
 * asset path and text entries. GetListOfAllEndings flattens the tabs, and GetAssetName derives a
 * short name from the asset path.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Xml.Serialization.XmlRoot("VNEndingsData")]
public class VNEndingsData
{
    [System.Xml.Serialization.XmlElement("VNEndingsTabs")]
    public List<VNEndingsTabs> VNEndingsTabs;

    /// <summary>
    /// Keeps tab order, then item order within a tab, and keeps duplicates.
    /// </summary>
    public List<VNEndingsItems> GetListOfAllEndings()
    {
        List<VNEndingsItems> l_VNEndingsListItems = new List<VNEndingsItems> ();
        foreach(VNEndingsTabs l_Items in VNEndingsTabs)
        {
            foreach(VNEndingsItems l_EndingItems in l_Items.VNEndingsItems)
            {
                l_VNEndingsListItems.Add(l_EndingItems);
            }
        }
        return l_VNEndingsListItems;
    }
}

public class VNEndingsTabs
{
    [System.Xml.Serialization.XmlAttribute("tabName")]
    public string tabName;

    [System.Xml.Serialization.XmlElement("VNEndingsItems")]
    public List<VNEndingsItems> VNEndingsItems;
}

[System.Xml.Serialization.XmlType("VNEndingsItems")]
public class VNEndingsItems
{
    [System.Xml.Serialization.XmlAttribute("id")]
    public int id;
    [System.Xml.Serialization.XmlAttribute("EndingName")]
    public string EndingName;
    [System.Xml.Serialization.XmlAttribute("AssetName")]
    public string AssetName;
    [System.Xml.Serialization.XmlElement("VNEndingsText")]
    public List<VNEndingsText> VNEndingsText;

    public string GetAssetName()
    {
        // Takes the second '/' segment and drops its first two characters, e.g. "Endings/E_Last"
        // gives "Last"; a path with no '/' or a segment under two characters throws.
        string[] l_Sep = AssetName.Split(new char[] { '/' });
        return l_Sep[1].Remove(0, 2);
    }
}

[System.Xml.Serialization.XmlType("VNEndingsText")]
public class VNEndingsText
{
    [System.Xml.Serialization.XmlAttribute("name")]
    public string Name;
    [System.Xml.Serialization.XmlAttribute("vntext")]
    public string VNText;
    [System.Xml.Serialization.XmlText]
    public string Value;
}
