/*
 * Sets a Steam achievement by ID and returns whether StoreStats succeeded.
 */
using UnityEngine;
using Steamworks;

public class SteamService : ObriTro.CSingleton
{
    void Start()
    {
    }

    void Update()
    {
    }

    public bool setAchivement(string achivementID)
    {
        SteamUserStats.SetAchievement(achivementID);

        return SteamUserStats.StoreStats();

    }


}
