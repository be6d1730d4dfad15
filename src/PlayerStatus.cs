/*
 * Static holder for the current session identifier and a flag marking that session invalid.
 */
using UnityEngine;

public static class PlayerStatus
{
    public static string SessionId  { get; set; }
    public static bool SessionInvalid { get; set; }
}
