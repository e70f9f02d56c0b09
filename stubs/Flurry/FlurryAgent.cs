// Stand-in for the Flurry analytics agent: logged events are printed as "flurry: <event>".
using System;

public class FlurryAgent
{
    private static readonly FlurryAgent instance = new FlurryAgent();

    public static FlurryAgent Instance
    {
        get { return instance; }
    }

    public void logEvent(string eventId)
    {
        Console.WriteLine("flurry: " + eventId);
    }
}
