using System;

namespace Galmetec.ServerEngine.Client.Threading
{
    /// <summary>A server call and the callback that takes its result (null when it failed).</summary>
    public class AsyncTask
    {
        public Func<object> TaskMethod;

        public Action<object, AsyncTask> Callback;

        public object Result;

        public Exception Error;

        public object State;
    }
}
