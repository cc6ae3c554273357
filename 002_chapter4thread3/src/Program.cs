/*
 * Starts a one-second timer that draws the clock, then two greeting threads, the second told to
 * print five times.
 */
using System;
using System.Threading;

namespace chapter4_thread_3
{
    class Program
    {
        static void Main(string[] args)
        {
            Timer t = new Timer(WindowHelper.ShowTime, null, 0, 1000);
           
            ThreadDemo td = new ThreadDemo();
            Thread th1 = new Thread(td.HelloWorld);
            th1.Start();

            Thread th2 = new Thread(td.RepeatHelloWorld);
            // The 5 is passed as an object, and RepeatHelloWorld casts it back to int.
            th2.Start(5);

            Console.ReadLine();
        }
    }
}
