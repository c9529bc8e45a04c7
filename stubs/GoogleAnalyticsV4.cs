// Stand-in for the Google Analytics plugin, which can't be had here: a screen logged is written out.
using System;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogScreen(string title)
    {
        Console.WriteLine("analytics screen: " + title);
    }
}
