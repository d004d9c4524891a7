using System;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Tells the model that memory runs low, so it drops what it can rebuild.
    /// </summary>
    public interface IMemoryManager
    {
        event EventHandler LowMemory;

        void FireLowMemory();
    }
}
