using System;
using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Threading
{
    /// <summary>
    /// Runs the queued server calls on the next frame and hands each result to its callback on
    /// the main loop.
    /// </summary>
    public class ServiceCallbackManager
    {
        private readonly Queue<AsyncTask> _tasks = new Queue<AsyncTask>();

        public void AddTask(AsyncTask task)
        {
            _tasks.Enqueue(task);
        }

        public void Update()
        {
            int count = _tasks.Count;
            for (int i = 0; i < count; i++)
            {
                AsyncTask task = _tasks.Dequeue();
                try
                {
                    task.Result = task.TaskMethod();
                }
                catch (Exception e)
                {
                    task.Error = e;
                    UnityEngine.Debug.LogError("Server call failed: " + e.Message);
                }
                if (task.Callback != null)
                {
                    task.Callback(task.Result, task);
                }
            }
        }
    }
}
