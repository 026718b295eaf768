/*
 * Runs the game host on the console: commands in, reports out.
 */
using System;

public static class Program
{
    public static void Main()
    {
        GameHost host = new GameHost(Console.Out);
        host.Boot();
        host.Run(Console.In);
    }
}
