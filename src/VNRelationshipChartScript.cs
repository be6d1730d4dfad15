/*
 * XML schema for relationship chart data: a root holds an array of entries, each with main, name
 * and variable strings and initial and maximum integer values stored as attributes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

[XmlRoot("VNRelationshipChartData")]
public class VNRelationshipChartData
{
    [XmlArray("VNRelItem")]
    public VNRelationshipStatus[] relationshipstatus;
}

[XmlType("VNRelationshipStatus")]
public class VNRelationshipStatus
{
    [XmlAttribute("main")]
    public string main;

    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("variable")]
    public string variable;

    [XmlAttribute("initialvalue")]
    public int initialvalue;

    [XmlAttribute("maxvalue")]
    public int maxvalue;
    
}
