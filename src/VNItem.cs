/*
 * One script command read from XML: id picks the action, the attributes carry its parameters, and
 * the element text goes into Value.
 */
using UnityEngine;

[System.Xml.Serialization.XmlType("VNItem")]
public class VNItem 
{
    /// <summary>
    /// When an attribute is absent, XmlSerializer leaves the field at its default: 0 for numbers,
    /// false for fade, null for strings.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("id")]
    public int   id;             //What to do
    [System.Xml.Serialization.XmlAttribute("idx")]
    public int   vnidx;          //Left to Right position
    [System.Xml.Serialization.XmlAttribute("direction")]
    public int direction;            //moveto direcion, 1 forward, 2 left, 3 backward,4 right
    [System.Xml.Serialization.XmlAttribute("size")]
    public float size;               //what size to sca to
    [System.Xml.Serialization.XmlAttribute("speed")]
    public float speed;              //scale speed
    [System.Xml.Serialization.XmlAttribute("transition")]
    public string transition;  //transition effect
    [System.Xml.Serialization.XmlAttribute("variable1")]
    public string variable1;         //variable1 transition
    [System.Xml.Serialization.XmlAttribute("name")]
    public string name;           //caller name
    /// <summary>
    /// Parsed by XmlSerializer in invariant form, so a value such as "1.5" needs a dot, not a
    /// comma.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("autonext")]
    public float autonext;           //continue time
    [System.Xml.Serialization.XmlAttribute("posX")]
    public float posX;
    [System.Xml.Serialization.XmlAttribute("posY")]
    public float posY;
    /// <summary>
    /// Accepts only "true", "false", "1" or "0", as xs:boolean does.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("fade")]
    public bool fade;
    [System.Xml.Serialization.XmlAttribute("vntext")]
    public string vntext;          
    
    //spine animation
    [System.Xml.Serialization.XmlAttribute("animation")]
    public string animation;
    /// <summary>
    /// Emotion and armpose are free strings; nothing here checks them.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute("emotion")]
    public string emotion;
    [System.Xml.Serialization.XmlAttribute("armpose")]
    public string armpose;

    //Animated Effect
    [System.Xml.Serialization.XmlAttribute("eyeanim")]
    public int eyeanim;

    /// <summary>
    /// Receives the element's text content.
    /// </summary>
    [System.Xml.Serialization.XmlText]
    public string Value;
}
