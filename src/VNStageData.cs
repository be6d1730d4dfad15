/*
 * XML root for one chapter's stage: its number, titles, background and music names, item array and
 * next chapter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;



[XmlRoot("VNStageData")]
public class VNStageData
{
    public int Chapter;
    public string Title;
    public string ChapterName;
    public string Background;
    public string BGM;

    [XmlArray("items")]
    public VNItem[] items;

    public int NextChapter;
}
