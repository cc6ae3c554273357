/*
 * Console entry point that subscribes one static handler to each of the pipeline's four events and
 * then runs it once, so every stage line is followed by its handler's line.
 */
using System;
using System.Diagnostics;

namespace charpter_2_2
{
    class Program
    {
        static void Main(string[] args)
        {

            ProcessPipeline process = new ProcessPipeline();
            // Subscribing must come before Process is called; a handler added afterwards would
            // miss this run.
            process.StartProcess += new EventHandler(process_StartProcess);
            process.PreProcess += new EventHandler(process_PreProcess);
            process.PostProcess += new EventHandler(process_PostProcess);
            process.EndProcess += new EventHandler(process_EndProcess);
            process.Process();
            
        }

        static void process_EndProcess(object sender, EventArgs e)
        {
            Console.WriteLine("处理完成的事件处理...");
        }

        static void process_PostProcess(object sender, EventArgs e)
        {
            Console.WriteLine("处理后的事件处理...");
        }

        static void process_PreProcess(object sender, EventArgs e)
        {
            Console.WriteLine("处理前的事件处理...");
        }

        static void process_StartProcess(object sender, EventArgs e)
        {
            Console.WriteLine("开始处理的事件处理...");
        }
    }
}
