/*
 * Declares PatchInfo, a record of file name, checksum and size, and an UpdateService singleton
 * whose error coroutine logs the failed URL, then yields each frame while promptUser holds.
 */
using UnityEngine;
using System.Collections;



public sealed class PatchInfo
{
    public PatchInfo(string name, string check_sum, long size)
    {
        filename = name;
        checksum = check_sum;
        filesize = size;
    }

    public PatchInfo()
    {

    }

    public string filename;
    public string checksum;
    public long filesize;
}

public class UpdateService : ObriTro.CSingleton
{
    void OnApplicationPause( bool paused )
    {
 
    }
    
    void OnApplicationQuit() 
    {
     
    } 
    
    void Awake() 
    {
    }

    IEnumerator HandleError(string url)
    {
        bool promptUser = true;
        D.Error("Download asset from " + url + " failed!");

        while (promptUser)
            yield return null;
    }
}
