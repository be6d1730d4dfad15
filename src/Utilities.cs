/*
 * Static helpers. They split a packed 0xRRGGBB int into channels, parse an ampersand-separated
 * key=value string into a dictionary, and turn a Unix timestamp into a relative English phrase.
 * IsFXSupported always returns false, and CenterUI does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Utilities
{
    public static int designedWidth = 640;
    public static int designedHeight = 960;

    public static RGB GetRGB(int colorInHex)
    {
        RGB c;
        // For example, 0x336699 gives R 0x33 = 51, G 0x66 = 102 and B 0x99 = 153.
        c.R = (colorInHex & 0xff0000) >> 0x10;
        c.G = (colorInHex & 0xff00) >> 8;
        c.B = colorInHex & 0xff;
        return c;
    }

    public static Dictionary<string, string> GetDictionaryFromQueryString(string sParams)
    {
        string[] pairs = sParams.Split(new char[] { '&' });
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (string pair in pairs)
        {
            string[] keyAndValue = pair.Split(new char[] { '=' });
            // Each pair must contain '=' and keys must be distinct. A pair without '=' (an empty
            // input included) makes keyAndValue[1] throw, and a repeated key makes Add throw. Text
            // after a second '=' is dropped, and values are not URL-decoded.
            dictionary.Add(keyAndValue[0], keyAndValue[1]);
        }
        return dictionary;
    }

    public static bool IsFXSupported()
    {
        return false;
    }

    public static string FormattedTimeSince(long timestamp, bool isExpiredTime)
    {
        DateTime time = ObriTro.ObriTroUtilities.ConvertFromUnixTimestamp(timestamp);
        DateTime now = DateTime.UtcNow;
        long interval = (long)(now - time).TotalSeconds;
        string stringInterval = !isExpiredTime ? " ago" : " later";
        if (isExpiredTime)
        {
            // For an expiry time the sign is flipped, so future times count up. For example, 90
            // seconds ahead becomes 90, which reads "1 minute later".
            interval *= -1;
        }
        long round = interval;
        string returnTime = string.Empty;
        if (round < 60L)
        {
            if (round == 0L)
            {
                returnTime = "Just now";
            }
            else
            {
                returnTime = round + " second" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
            }
        }
        else if (round < 3600L)
        {
            round /= 60L;
            returnTime = round + " minute" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
        }
        else if (round < 86400L)
        {
            // Integer division truncates, so 7199 seconds reads "1 hour".
            round /= 3600L;
            returnTime = round + " hour" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
        }
        else if (round < 604800L)
        {
            round /= 86400L;
            returnTime = round + " day" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
        }
        else if (round < 2592000L)
        {
            round /= 604800L;
            returnTime = round + " week" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
        }
        else if (round < 15552000L)
        {
            round /= 2592000L;
            returnTime = round + " month" + ((round > 1L) ? "s" : string.Empty) + stringInterval;
        }
        else
        {
            returnTime = time.ToString("dd/MM/yyyy");
        }
        return returnTime;
    }

    public static void CenterUI(GameObject background, GameObject label1Obj, GameObject spriteObj, GameObject label2Obj, float spacing = 5f, bool centerOnScreen = true)
    {
    }
}
