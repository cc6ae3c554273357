/*
 * Thread bodies: one greets once, and the other repeats the greeting count times.
 */
using System;

namespace chapter4_thread_3
{
    public class ThreadDemo
    {
        public void HelloWorld()
        {
            Console.WriteLine("Hello, world.");
        }

        public void RepeatHelloWorld(object count)
        {
            // count must hold a boxed int, or the cast throws.
            for (int i = 0; i < (int)count; i++)
            {
                Console.WriteLine("Repeat Hello, world.");
            }
        }
    }
}
