/*
 * Runs a fixed four-stage sequence that writes console lines and raises start, pre-process,
 * post-process and end events between them. Handlers live in the Events list inherited from
 * Component rather than in delegate fields, each event keyed by its own static object, and Process
 * fires the protected raisers in that set order.
 */
using System;
using System.ComponentModel;

namespace charpter_2_2
{
    public class ProcessPipeline:Component
    {
        /// <summary>
        /// Only the reference identity of this key matters; because it is static, the same key
        /// finds the start handlers in each instance's own Events list.
        /// </summary>
        private static readonly object startEvent = new object();
        public event EventHandler StartProcess
        {
            add
            {
                // AddHandler combines the new delegate with any already stored under this key, so
                // several subscribers all run in the order they subscribed.
                Events.AddHandler(startEvent, value);
            }
            remove
            {
                Events.RemoveHandler(startEvent, value);
            }
        }

        private static readonly object preProcessEvent = new object();
        public event EventHandler PreProcess
        {
            add
            {
                Events.AddHandler(preProcessEvent, value);
            }
            remove
            {
                Events.RemoveHandler(preProcessEvent, value);
            }
        }

        private static readonly object postProcessEvent = new object();
        public event EventHandler PostProcess
        {
            add
            {
                Events.AddHandler(postProcessEvent, value);
            }
            remove
            {
                Events.RemoveHandler(postProcessEvent, value);
            }
        }

        private static readonly object endEvent = new object();
        public event EventHandler EndProcess
        {
            add
            {
                Events.AddHandler(endEvent, value);
            }
            remove
            {
                Events.RemoveHandler(endEvent, value);
            }
        }

        protected void OnStartProcess(EventArgs e)
        {
            // A null entry means nobody has subscribed, and invoking it without this check would
            // throw.
            if ( Events[startEvent] != null)
            {
                (Events[startEvent] as EventHandler)(this, e);
            }
        }
        protected void OnPreProcess(EventArgs e)
        {
            if (Events[preProcessEvent] != null)
            {
                (Events[preProcessEvent] as EventHandler)(this, e);
            }
        }

        protected void OnPostProcess(EventArgs e)
        {
            if (Events[postProcessEvent] != null)
            {
                (Events[postProcessEvent] as EventHandler)(this, e);
            }
        }
        protected void OnEndProcess(EventArgs e)
        {
            if (Events[endEvent] != null)
            {
                (Events[endEvent] as EventHandler)(this, e);
            }
        }

        /// <summary>
        /// Each event fires right after its console line, so handler output follows that line;
        /// handlers run synchronously, and an exception in one stops the remaining stages.
        /// </summary>
        public void Process()
        {
            Console.WriteLine("开始处理 ");
            OnStartProcess(EventArgs.Empty);
                Console.WriteLine("准备处理");
                OnPreProcess(EventArgs.Empty);
                    Console.WriteLine("正在处理中");
                Console.WriteLine("处理完成");
                OnPostProcess(EventArgs.Empty);
            Console.WriteLine("结束处理");
            OnEndProcess(EventArgs.Empty);
        }

    }
}
