// Stand-in for Xilium.CefGlue.CefRuntime, the entry to the Chromium (CEF) engine. No libcef is loaded and no child
// process is run; tasks posted to a CEF thread run in order on one managed thread per thread id.
namespace Xilium.CefGlue
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public static class CefRuntime
    {
        private static readonly Dictionary<CefThreadId, BlockingCollection<CefTask>> queues = new Dictionary<CefThreadId, BlockingCollection<CefTask>>();
        private static readonly Dictionary<string, CefSchemeHandlerFactory> schemeHandlerFactories = new Dictionary<string, CefSchemeHandlerFactory>();

        [ThreadStatic]
        private static CefThreadId? currentThread;

        public static void Load()
        {
        }

        /// <summary>
        /// Returns -1 for the browser process (no --type argument), as CEF does; a child role has no engine to run
        /// here, so it ends at once with 0.
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            var isChild = args.Args != null && args.Args.Any(arg => arg.StartsWith("--type=", StringComparison.Ordinal));
            return isChild ? 0 : -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
        }

        /// <summary>
        /// Ends the CEF threads after the tasks already posted.
        /// </summary>
        public static void Shutdown()
        {
            lock (queues)
            {
                foreach (var queue in queues.Values)
                {
                    queue.CompleteAdding();
                }

                queues.Clear();
            }
        }

        public static bool RegisterSchemeHandlerFactory(string schemeName, string domainName, CefSchemeHandlerFactory factory)
        {
            lock (schemeHandlerFactories)
            {
                schemeHandlerFactories[schemeName + "://" + domainName] = factory;
            }

            return true;
        }

        public static bool CurrentlyOn(CefThreadId threadId)
        {
            return currentThread == threadId;
        }

        public static bool PostTask(CefThreadId threadId, CefTask task)
        {
            BlockingCollection<CefTask> queue;
            lock (queues)
            {
                if (!queues.TryGetValue(threadId, out queue))
                {
                    queue = new BlockingCollection<CefTask>();
                    queues.Add(threadId, queue);
                    var thread = new Thread(() => RunTasks(threadId, queue)) { IsBackground = true, Name = "CEF " + threadId };
                    thread.Start();
                }
            }

            queue.Add(task);
            return true;
        }

        private static void RunTasks(CefThreadId threadId, BlockingCollection<CefTask> queue)
        {
            currentThread = threadId;
            foreach (var task in queue.GetConsumingEnumerable())
            {
                task.Run();
            }
        }
    }
}
