/*
 * Reads up to 4096 bytes of a log file with the asynchronous BeginRead/EndRead pattern and prints
 * them as UTF-8 text. The four methods show different ways of waiting for the read, and print
 * managed thread Ids to show which thread runs each step. Main runs the callback variant. The
 * other methods are separate variants of the same read.
 */
namespace chapter4_thread_5
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Text;
    using System.Threading;
    internal class Program
    {
        /// <summary>
        /// Calls EndRead straight after BeginRead, so the main thread blocks inside EndRead until
        /// the read finishes; no callback or wait handle is used.
        /// </summary>
        private static void APM_4_3()
        {
            Console.WriteLine("主程序中！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            string path = "../../demo.log";
            // One read fills at most this 4096-byte buffer, so a longer file prints only its first
            // 4096 bytes.
            byte[] buffer = new byte[0x1000];
            FileStream fs = new FileStream(path, FileMode.Open, FileSystemRights.Read, FileShare.Read, 8, FileOptions.Asynchronous);
            IAsyncResult ar = fs.BeginRead(buffer, 0, buffer.Length, null, null);
            Console.WriteLine("第一步操作已经完成。现在主程序继续进行！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            int bytes = fs.EndRead(ar);
            // Decodes only the bytes actually read; a 100-byte file yields 100 decoded bytes, not
            // the zero-filled rest of the buffer.
            string chars = Encoding.UTF8.GetString(buffer, 0, bytes);
            Console.WriteLine(chars);
            Console.WriteLine();
            Console.WriteLine("注意，此时第三步操作已经完成，回车后结束程序。");
            Console.WriteLine();
            Console.ReadLine();
        }

        /// <summary>
        /// Blocks on the wait handle until the read signals completion, and only then calls EndRead
        /// to collect the byte count.
        /// </summary>
        private static void APM_4_2()
        {
            Console.WriteLine("主程序中！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            string path = "../../demo.log";
            byte[] buffer = new byte[0x1000];
            FileStream fs = new FileStream(path, FileMode.Open, FileSystemRights.Read, FileShare.Read, 8, FileOptions.Asynchronous);
            IAsyncResult ar = fs.BeginRead(buffer, 0, buffer.Length, null, null);
            Console.WriteLine("第一步操作已经完成。现在主程序继续进行！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            ar.AsyncWaitHandle.WaitOne();
            int bytes = fs.EndRead(ar);
            string chars = Encoding.UTF8.GetString(buffer, 0, bytes);
            Console.WriteLine(chars);
            Console.WriteLine();
            Console.WriteLine("注意，此时第三步操作已经完成，回车后结束程序。");
            Console.WriteLine();
            Console.ReadLine();
        }

        /// <summary>
        /// The stream is opened without FileOptions.Asynchronous, and the main thread polls
        /// IsCompleted every 10 ms instead of blocking.
        /// </summary>
        private static void APM_4_1()
        {
            Console.WriteLine("主程序中！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            string path = "../../demo.log";
            byte[] buffer = new byte[0x1000];
            FileStream fs = new FileStream(path, FileMode.Open);
            IAsyncResult ar = fs.BeginRead(buffer, 0, buffer.Length, delegate (IAsyncResult result)
            {
                Console.WriteLine("第三步操作中。");
                Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
                // EndRead must run before the stream is closed and before the buffer is decoded,
                // since it returns how many bytes are valid.
                int bytes = fs.EndRead(result);
                fs.Close();
                string chars = Encoding.UTF8.GetString(buffer, 0, bytes);
                Console.WriteLine(chars);
                Console.WriteLine();
            }, null);
            Console.WriteLine("第一步操作已经完成。现在主程序继续进行！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            while (!ar.IsCompleted)
            {
                Thread.Sleep(10);
            }
            Console.WriteLine("注意，此时第三步操作已经完成，回车后结束程序。");
            Console.WriteLine();
            Console.ReadLine();
        }

        /// <summary>
        /// Passes a callback that finishes the read on another thread while the main thread carries
        /// on without waiting.
        /// </summary>
        private static void Main(string[] args)
        {
            Console.WriteLine("主程序中！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            string path = "../../demo.log";
            byte[] buffer = new byte[0x1000];
            FileStream fs = new FileStream(path, FileMode.Open, FileSystemRights.Read, FileShare.Read, 8, FileOptions.Asynchronous);
            // The callback captures fs and buffer from the enclosing method, and it owns closing
            // the stream.
            IAsyncResult ar = fs.BeginRead(buffer, 0, buffer.Length, delegate (IAsyncResult result)
            {
                Console.WriteLine("第三步操作中。");
                Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
                int bytes = fs.EndRead(result);
                fs.Close();
                string chars = Encoding.UTF8.GetString(buffer, 0, bytes);
                Console.WriteLine(chars);
                Console.WriteLine();
            }, null);
            Console.WriteLine("第一步操作已经完成 。现在主程序继续进行！");
            Console.WriteLine("线程的 Id: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine("注意，线程池线程是背景线程，所以主线程不能结束，回车后结束程序。");
            Console.WriteLine();
            // Keeps the process alive; pool threads are background threads, so returning from Main
            // could end the program before the callback prints.
            Console.ReadLine();
        }
    }
}
