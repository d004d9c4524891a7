using System;
using System.Threading.Tasks;

namespace Gardezo.Platform
{
    /// <summary>
    /// Runs code on the UI thread; the returned task completes when the code has run.
    /// </summary>
    public interface IDispatcher
    {
        int MainThreadId { get; }

        bool IsOnMainThread { get; }

        Task Invoke(Action action);

        Task<T> Invoke<T>(Func<T> func);
    }
}
