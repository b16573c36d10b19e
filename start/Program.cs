using System;
using System.Threading;

// Runs the player loop in real time until standard input ends.
public static class Program
{
    public static void Main(string[] args)
    {
        Console.WriteLine("Footpath: the engine stand-in is not written yet.");
    }
}
