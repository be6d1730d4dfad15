/*
 * XML model of the branch tree: an array of nodes, each carrying chapter, id, grid column and row,
 * an image id, a connected string and its element text.
 */
using UnityEngine;

[System.Xml.Serialization.XmlRoot("VNBranchTreeData")]
public class VNBranchTreeData
{
    [System.Xml.Serialization.XmlArray("VNBranchTreeNodes")]
    public VNBranchTreeNode[] nodes;
}

[System.Xml.Serialization.XmlType("VNBranchTreeNode")]
public class VNBranchTreeNode
{
    [System.Xml.Serialization.XmlAttribute("chapter")]
    public int chapter;
    [System.Xml.Serialization.XmlAttribute("id")]
    public int id;
    [System.Xml.Serialization.XmlAttribute("column")]
    public int column;
    [System.Xml.Serialization.XmlAttribute("row")]
    public int row;
    [System.Xml.Serialization.XmlAttribute("imageId")]
    public int imageId;
    /// <summary>
    /// Kept as the raw attribute text; nothing here parses it.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("connected")]
    public string connected;
    [System.Xml.Serialization.XmlText]
    public string TextValue;
}
