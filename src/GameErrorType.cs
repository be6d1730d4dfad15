/*
 * Error categories that separate a coin shortfall from every other failure.
 */
using UnityEngine;

public enum GameErrorType
{
    NotEnoughCoins,
    OtherErrors
}
