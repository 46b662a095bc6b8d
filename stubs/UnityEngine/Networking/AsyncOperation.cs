// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// Only UnityEngine.Networking's operation uses it; it lives here with the networking stand-in.
using System;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        private readonly Task m_Task;

        // Raised on the first frame end (StandInHost.RunFrame) after the work finished, on the host's thread.
        public event Action<AsyncOperation> completed;

        internal AsyncOperation(Task task)
        {
            m_Task = task;
            StandInHost.frameEnded += Poll;
        }

        private void Poll()
        {
            if (!m_Task.IsCompleted)
                return;
            StandInHost.frameEnded -= Poll;
            completed?.Invoke(this);
        }
    }
}
