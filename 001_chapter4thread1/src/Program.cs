/*
 * Shows that a value stored with CallContext.LogicalSetData reaches a thread-pool work item queued
 * normally, but not one queued after ExecutionContext.SuppressFlow, where the lookup yields null
 * and prints an empty name.
 */
using System;
using System.Threading;
using System.Runtime.Remoting.Messaging;

namespace chapter4_thread_1
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("主线程");
            Console.WriteLine("Thread ID: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine();
            Thread.Sleep(10);

            // Logical call-context data rides in the execution context captured when work is
            // queued.
            CallContext.LogicalSetData("Name", "Alice");

            ThreadPool.QueueUserWorkItem(state => {
                Console.WriteLine("默认允许线程上下文流动。");
                Console.WriteLine("Name: {0}", CallContext.LogicalGetData("Name"));
            });
            Console.WriteLine("IsFlowSuppressed: {0}", ExecutionContext.IsFlowSuppressed());
            // Suppression is never undone here, so it stays in effect for any later queuing on
            // this thread.
            ExecutionContext.SuppressFlow();
            ThreadPool.QueueUserWorkItem(state =>
            {
                Console.WriteLine("抑制线程上下文流动之后");
                Console.WriteLine("Name: {0}", CallContext.LogicalGetData("Name"));
            });

            Console.Write("Hit <Enter> to End.");
            Console.WriteLine();
            // Pool threads are background threads, so waiting here keeps the process alive until
            // both work items print, in either order.
            Console.ReadLine();

        }

        private static void ComputeBoundOp(Object state)
        {
            Console.WriteLine("In ComputeBoundOp, state: {0}", state);
            Console.WriteLine("Thread ID: {0}", Thread.CurrentThread.ManagedThreadId);
            Console.WriteLine("In ComputeBoundOp End.");
            Thread.Sleep(8);
        }

    }


}
