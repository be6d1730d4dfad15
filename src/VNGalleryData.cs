/*
 * XML model of the gallery: batches with an id, each listing items whose attributes are all kept
 * as strings, with ItemType parsing the item's type number into an enum.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Xml.Serialization.XmlRoot("VNGalleryData")]
public class VNGalleryData
{
    [System.Xml.Serialization.XmlElement("VNGalleryBatch")]
    public List<VNGalleryBatch> VNGalleryBatches;
}

public class VNGalleryBatch
{
    [System.Xml.Serialization.XmlAttribute("id")]
    public int id;

    [System.Xml.Serialization.XmlElement("VNGalleryItem")]
    public List<VNGalleryItem> VNGalleryItems;
}

[System.Xml.Serialization.XmlType("VNGalleryItem")]
public class VNGalleryItem
{
    public enum VNGalleryItemType
    {
        /// <summary>
        /// Numbered 0, 1 and 2 in order, matching the integers in ItemType.
        /// </summary>
        CGS = 0,
        FOCUSOBJECTS,
        BACKGROUNDS,
    };
    
    [System.Xml.Serialization.XmlAttribute("AssetName")]
    public string AssetName;
    [System.Xml.Serialization.XmlAttribute("ThumbnailName")]
    public string ThumbnailName;
    [System.Xml.Serialization.XmlAttribute("posX")]
    public string posX;
    [System.Xml.Serialization.XmlAttribute("posY")]
    public string posY;
    [System.Xml.Serialization.XmlAttribute("BGAction")]
    public string BGAction;
    [System.Xml.Serialization.XmlAttribute("ItemType")]
    public string itemType;

    public VNGalleryItemType ItemType
    {
        // A missing or empty itemType gives CGS; "2" gives BACKGROUNDS; non-numeric text makes
        // int.Parse throw.
        get { return (VNGalleryItemType)(!string.IsNullOrEmpty(itemType) ? int.Parse(itemType) : 0); }
    }
}
