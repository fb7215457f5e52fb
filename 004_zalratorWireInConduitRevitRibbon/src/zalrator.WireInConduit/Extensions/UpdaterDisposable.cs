using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Extensions
{
    /// <summary>
    /// Progress of a long job: counts the steps of a title; a caller stops when <see cref="Update"/> says the
    /// progress was closed (cancelled). The plainest form: no window, so it is never cancelled.
    /// </summary>
    public class UpdaterDisposable : IDisposable
    {
        private readonly bool caption;
        private bool closed;

        public UpdaterDisposable(string title, int count = 0, bool caption = true)
        {
            Title = title;
            Count = count;
            this.caption = caption;
        }

        public string Title { get; private set; }
        public int Count { get; }
        public int Index { get; private set; }

        /// <summary>
        /// Next step; true when the progress was closed and the job must stop
        /// </summary>
        public bool Update()
        {
            Index++;
            return IsClosed();
        }

        public bool IsClosed() => closed;

        public void Dispose()
        {
            closed = true;
        }

        /// <summary>
        /// Run the action for each item, one step each, until the progress is closed
        /// </summary>
        public static void Run<T>(string title, IEnumerable<T> items, Action<T> action)
        {
            var list = new List<T>(items);
            using (var updater = new UpdaterDisposable(title, list.Count))
            {
                foreach (var item in list)
                {
                    if (updater.Update())
                        break;
                    action(item);
                }
            }
        }
    }
}
