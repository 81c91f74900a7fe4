// Stand-in for the time server that DateTimeServerU asks: it answers this machine's clock, in UTC.
using System;

public static class TimeServer
{
    public static DateTime GetTime() { return DateTime.UtcNow; }
}
