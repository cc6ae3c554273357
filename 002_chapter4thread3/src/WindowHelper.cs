/*
 * Timer callback that writes the current time at the console's top-left corner and then puts the
 * cursor back.
 */
using System;

namespace chapter4_thread_3
{
    public class WindowHelper
    {
        public static void ShowTime(Object userData)
        {
            int oldLeft = Console.CursorLeft;
            int oldTop = Console.CursorTop;
            Console.SetCursorPosition(0, 0);
            Console.Write(DateTime.Now.ToLongTimeString());
            // Restoring the saved position lets other threads' output continue where it left off.
            Console.CursorLeft = oldLeft;
            Console.CursorTop = oldTop;
        }
    }
}
