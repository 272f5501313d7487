/*
 * Stand-in for the phone's share sheet: a share prints its text, link and image path.
 */
using System;

public static class SocialConnector
{
    public static void Share(string text, string url) => Share(text, url, null);

    public static void Share(string text, string url, string imagePath) =>
        Console.WriteLine("share: " + text + url + (imagePath == null ? string.Empty : "\nimage: " + imagePath));
}
