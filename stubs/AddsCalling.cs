// Stand-in for the ad service calls, which can't be had here: each writes out the ad it would show
// and gives no reward of its own.
using System;

public static class AddsCalling
{
    public static void LevelCompleted()
    {
        Console.WriteLine("ad: level completed");
    }

    public static void Pause()
    {
        Console.WriteLine("ad: pause");
    }

    public static void RewardedVideo()
    {
        Console.WriteLine("ad: rewarded video");
    }
}
