// Stand-in for the share plug-in (ShareBunch): the share sheet prints what it would share.
using System;

public class ShareBunch
{
    static ShareBunch instance;

    public static ShareBunch GetInstance() { return instance ?? (instance = new ShareBunch()); }

    public void ShareText(string text) { Console.WriteLine("[share] " + text); }
}
