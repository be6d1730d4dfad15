/*
 * Fetches text for a key from the SqlText service and passes the GameObject through.
 */
using UnityEngine;

public class LocalizationService : ObriTro.CSingleton
{
    public string GetLocalizedText(string enumKey, GameObject gameObjRef = null)
    {
        return ObriTro.Service.Get<SqlText>().LoadSqlText(enumKey, gameObjRef);
    }
}
