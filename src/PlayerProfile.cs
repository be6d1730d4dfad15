/*
 * Tracks installed DLC packages by package id and holds the DLC manifest, kept as a raw JSON
 * string and parsed into DLCManifest on demand. NeedsDLCToProceedChapter checks a chapter's
 * manifest packages against the installed ones. The data is saved nested inside GameData's payload
 * through ToDict and FromDict, and DLCVersionPackageData is the per-package record.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using ObriTro;

public class DLCVersionsData
{
    public string version;
    public Dictionary<string, DLCVersionPackageData> dlcPackageData;

    /// <summary>
    /// Serialised, unlike manifestData, so after loading the manifest is re-parsed from this string
    /// on first use.
    /// </summary>
    string metadataString;
    public DLCManifest manifestData;

    public DLCVersionsData()
    {
        version = "0";
        dlcPackageData = new Dictionary<string, DLCVersionPackageData>();
    }

    /// <summary>
    /// Overwrites any earlier entry for the same package id and persists immediately.
    /// </summary>
    public void AddDLCPackage(DLCItem item)
    {
        DLCVersionPackageData data = new DLCVersionPackageData();
        data.id = item.package_id;
        data.name = item.name;
        data.version = item.version;
        dlcPackageData[item.package_id] = data;
        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    public DLCVersionPackageData getDLCPackageData(string package_id)
    {
        if (!dlcPackageData.ContainsKey(package_id))
            return null;

        return dlcPackageData[package_id];
    }

    /// <summary>
    /// Chapter 1 never needs DLC. A manifest that can't be obtained counts as needing DLC.
    /// Otherwise it is needed when any package listed for that chapter is not installed: with
    /// packages A and B for chapter 3 and only A installed, the result is true.
    /// </summary>
    public bool NeedsDLCToProceedChapter(int chapter)
    {
        if (chapter == 1)
            return false;

        if (manifestData == null)
        {
            parseManifestString(metadataString);
        }

        if (manifestData == null)
        {
            return true;
        }

        foreach (DLCItem tt in manifestData.packages)
        {
            if (tt.chapter == chapter)
            {
                if (getDLCPackageData(tt.package_id) == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void parseManifestString(string stringdata)
    {
        // The string is stored even when empty, but manifestData then keeps its earlier value.
        metadataString = stringdata;
        if(string.IsNullOrEmpty(stringdata))
            return;
        manifestData = JsonReader.Deserialize<DLCManifest>(stringdata);
        GameUtility.GetGameStateManager().persistReadAndGameData();
    }

    /// <summary>
    /// Package entries are keyed by the outer dictionary key. manifestData is not restored here; it
    /// is parsed lazily from metadataString.
    /// </summary>
    public void FromDict(DictionaryExtended info)
    {
        version = info.Get<string>("version");
        dlcPackageData = new Dictionary<string, DLCVersionPackageData>();
        Dictionary<string, object> datafromdict = info.Get<Dictionary<string, object>>("dlcPackageData");

        if (datafromdict != null)
        {
            foreach (KeyValuePair<string, object> data in datafromdict)
            {
                DLCVersionPackageData d = new DLCVersionPackageData();
                d.FromDict(new DictionaryExtended(data.Value as Dictionary<string, object>));
                dlcPackageData[data.Key] = d;
            }
        }

        metadataString = info.Get<string>("metadataString");
    }

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("version", version);


        if (dlcPackageData != null)
        {
            Dictionary<string, object> zz = new Dictionary<string, object>();
            foreach (KeyValuePair<string, DLCVersionPackageData> data in dlcPackageData)
            {
                zz.Add(data.Key, data.Value.ToDict());
            }
            dict.Add("dlcPackageData", zz);
        }

        // Written even when null, unlike the package data.
        dict.Add("metadataString",metadataString);
        
        return dict;
    }
}

/// <summary>
/// A plain record whose ToDict and FromDict use the same three keys.
/// </summary>
public class DLCVersionPackageData
{
    public string version;
    public string id;
    public string name;

    public DLCVersionPackageData()
    {

    }

    public void FromDict(DictionaryExtended info)
    {
        version = info.Get<string>("version");
        id = info.Get<string>("id");
        name = info.Get<string>("name");
    }

    public Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("version", version);
        dict.Add("id", id);
        dict.Add("name", name);
        return dict;
    }
}
