using System;
using demo;

namespace FolderNavigatorTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // The navigator starts at "1", and three Enter calls pass "2", "3" and "4" before Path
            // is printed.
            var Navigator = new FolderNavigator("1");
            Navigator.Enter("2");
            Navigator.Enter("3");
            Navigator.Enter("4");
            Console.WriteLine(Navigator.Path);
            // Three Prev calls step back and print each result; the two Next calls after the dots
            // step forward again.
            Console.WriteLine(Navigator.Prev());
            Console.WriteLine(Navigator.Prev());
            Console.WriteLine(Navigator.Prev());
            Console.WriteLine("....");
            Console.WriteLine(Navigator.Next());
            Console.WriteLine(Navigator.Next());
            Navigator.Enter("5");
            try
            {
                // If this Next throws InvalidOperationException, the catch prints its message
                // instead of ending the program.
                Console.WriteLine(Navigator.Next());
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
