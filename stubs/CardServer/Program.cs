// A replacement for the game's card web service, not the service itself: starts CardServer on
// 127.0.0.1 (port from the first argument, default 5123) and runs until the process is killed.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 && int.TryParse(args[0], out int p) ? p : 5123;
        using CardServer server = CardServer.Start(port);
        Console.WriteLine("Card server listening on " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
