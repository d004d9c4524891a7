using System.Threading.Tasks;

namespace Gardezo.UnifyShared.Interfaces
{
    /// <summary>
    /// Platform permission prompts for location and Bluetooth.
    /// </summary>
    public interface IPermitter
    {
        Task<bool> CheckAndRequestLocationPermission();

        Task<bool> CheckAndRequestBluetoothDiscoveryPermission();

        Task<bool> CheckAndRequestBluetoothConnectionPermission();

        Task RequestBluetoothPermissionChange();
    }
}
