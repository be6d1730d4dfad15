using System;

public static class FlagsHelper
{
    /// <summary>
    /// True when every bit of flag is set in flags.
    /// </summary>
    public static bool IsSet<T>(T flags, T flag) where T : struct
    {
        long flagsValue = Convert.ToInt64(flags);
        long flagValue = Convert.ToInt64(flag);
        return (flagsValue & flagValue) == flagValue;
    }
}
