// Stands in for Android.OS (Mono.Android): the main thread's message loop (Looper, Handler), Bundle,
// Build and the public storage folders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly SortedDictionary<(long due, long seq), Action> queue = new SortedDictionary<(long, long), Action>();
        readonly Thread thread = Thread.CurrentThread;
        long seq;
        bool quit;
        [ThreadStatic] static Looper current;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static long skipped;
        /// <summary>
        /// Adds the time that Skip has passed to the real elapsed time, so posted delays fall due
        /// early; Android's looper clock moves only with real uptime.
        /// </summary>
        static long Now => clock.ElapsedMilliseconds + Interlocked.Read(ref skipped);

        /// <summary>Time passes at once, a second at a time: the main thread runs what falls due in each second before the next.</summary>
        internal static void Skip(long millis)
        {
            var looper = MainLooper;
            for (long step; millis > 0 && !looper.quit; millis -= step)
            {
                step = Math.Min(millis, 1000);
                lock (looper.queue) { Interlocked.Add(ref skipped, step); Monitor.PulseAll(looper.queue); }
                while (!looper.quit) lock (looper.queue) { if (looper.queue.Count == 0 || looper.queue.Keys.First().due > Now) break; else Monitor.Wait(looper.queue, 1); }
            }
        }

        public static Looper MainLooper { get; private set; }
        public static Looper MyLooper() => current;
        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public static void Prepare()
        {
            // Replaces any looper this thread already had; Android throws when Prepare is called
            // twice on one thread.
            current = new Looper();
            SynchronizationContext.SetSynchronizationContext(new LooperContext(current));
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            // Overwrites an earlier main looper; Android throws if the main looper was already
            // prepared.
            MainLooper = current;
        }

        /// <summary>Runs the messages of this thread's looper until Quit; a message that throws ends the loop, as it ends the app on a phone.</summary>
        public static void Loop()
        {
            // Null on a thread that never called Prepare, so the loop throws
            // NullReferenceException; Android throws a RuntimeException instead.
            var looper = current;
            while (true)
            {
                Action action;
                lock (looper.queue)
                {
                    while (true)
                    {
                        if (looper.quit) return;
                        long wait = -1;
                        foreach (var first in looper.queue)
                        {
                            wait = Math.Max(0, first.Key.due - Now);
                            if (wait == 0) { action = first.Value; looper.queue.Remove(first.Key); goto run; }
                            break;
                        }
                        Monitor.Wait(looper.queue, wait == -1 ? Timeout.Infinite : (int)Math.Min(wait, int.MaxValue));
                    }
                }
            run:
                action();
            }
        }

        public void Quit()
        {
            lock (queue) { quit = true; Monitor.PulseAll(queue); }
        }

        internal bool Enqueue(Action action, long delayMillis)
        {
            lock (queue)
            {
                if (quit) return false;
                queue.Add((Now + delayMillis, seq++), action);
                Monitor.PulseAll(queue);
            }
            return true;
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperContext(Looper looper) { this.looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0);
            public override void Send(SendOrPostCallback d, object state)
            {
                if (looper.IsCurrentThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Enqueue(() => { try { d(state); } finally { done.Set(); } }, 0);
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler
    {
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }
        public bool Post(Action action) => Looper.Enqueue(action, 0);
        public bool PostDelayed(Action action, long delayMillis) => Looper.Enqueue(action, delayMillis);
    }

    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => values.Keys;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public void PutString(string key, string value) => values[key] = value;
        public bool IsEmpty => values.Count == 0;
    }

    public enum BuildVersionCodes { O = 26, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Manufacturer = "Google";
        public static string Model = "sdk_gphone64_x86_64";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.Tiramisu;
            public static string Release = "13";
        }
    }

    public static class Environment
    {
        public static string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(Android.Phone.StorageDir, "storage", type);
            // Creates the folder; Android only returns the path, which may not exist yet.
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Java.IO
{
    // Stands in for java.io.File: a path.
    public class File
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public string AbsolutePath => path;
        public override string ToString() => path;
    }
}
