/*
 * Prints a greeting for a name and returns the greeting's length.
 */
using System;

public class Demo
{
    public static int Hello(string name)
    {
        string s = $"Hello, {name}";
        Console.WriteLine(s);
        // Seven prefix characters plus the name, so "Bob" gives 10.
        return s.Length;
    }
}
