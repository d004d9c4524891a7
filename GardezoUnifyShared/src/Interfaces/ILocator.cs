using System;
using System.Threading.Tasks;
using Gardezo.Platform;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Device location for the model; null when no fix can be had.
    /// </summary>
    public interface ILocator
    {
        bool IsEnabled { get; set; }

        Task<Location> GetLastKnownLocation();

        Task<Location> GetLocation(TimeSpan timeout);
    }
}
