using System;

namespace HelloDemo
{
    class Program
    {
        static void Main(string[] args)
        {
            // Demo.Hello prints the greeting itself and returns its length.
            int length = Demo.Hello(args.Length > 0 ? args[0] : null);
            Console.WriteLine("Length: {0}", length);
        }
    }
}
