/*
 * Decides which Android runtime permission backs location and Bluetooth use, based on the OS
 * level, and asks the user for it. Each request checks the current status first. When the platform
 * says a rationale is due and AppResources.Popupper is set, it awaits an explanatory alert before
 * requesting. It returns whether the final status is Granted. Two private helpers share this
 * check, rationale and request sequence, and the public methods pick between them by SDK level.
 * After a denial, a separate method can send the user to the app's settings page.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Gardezo.Platform;
using Gardezo.UnifyShared;
using Gardezo.UnifyShared.Interfaces;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace Gardezo.UnifyAndroid
{
    public class Permitter : IPermitter
    {
        public Task<bool> CheckAndRequestLocationPermission()
        {
            // Passing false selects the plain location rationale message instead of the
            // Bluetooth-specific one.
            return CheckAndRequestLocationPermission(false);
        }

        public Task<bool> CheckAndRequestBluetoothDiscoveryPermission()
        {
            //From Android 12 onwards, BLE scans has two different permissions and
            //Dec. 2022, when request BLUETOOTH permission call, the permission is not granted but always denied
            //and we end up with, as the Android doc has advised, only using one permission for each scan.
            //Therefore, to use location permission for Android 11 and earlier, and to use bluetooth permission for Android 12 and later:
            //https://developer.android.com/guide/topics/connectivity/bluetooth/permissions
            if (Build.VERSION.SdkInt < BuildVersionCodes.S)
            {
                // Below Android 12, BLE scanning is gated by location permission, so true makes
                // the rationale explain that location is needed for Bluetooth.
                return CheckAndRequestLocationPermission(true);
            }
            else
            {
                return CheckAndRequestBluetoothPermission();
            }
        }

        public Task<bool> CheckAndRequestBluetoothConnectionPermission()
        {
            // Below S, connection permission needs no runtime prompt, so a completed true is
            // returned without showing anything.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                return CheckAndRequestBluetoothPermission();
            }
            else
            {
                //Granted in AndroidManifest
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Does nothing when Popupper is null, and opens settings only when the user confirms. The
        /// message key uses the same SDK split as the discovery method.
        /// </summary>
        public async Task RequestBluetoothPermissionChange()
        {
            if (AppResources.Popupper != null)
            {
                var messageKey = Build.VERSION.SdkInt >= BuildVersionCodes.S ? "BluetoothPermissionDenied_Message" : "LocationForBluetoothPermissionDenied_Message";
                bool isOk = await AppResources.Popupper.Prompt("PermissionDenied_Title", messageKey, "OpenAppSettings", "Cancel");
                if (isOk)
                {
                    var currentActivity = ActivityUtilities.GetCurrentActivity(true);
                    // The package URI built from the current activity opens this app's details
                    // screen, where the user can change denied permissions.
                    Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings,
                        Android.Net.Uri.FromParts("package", currentActivity.PackageName, null));
                    currentActivity.StartActivity(intent);
                }
            }
        }

        private async Task<bool> CheckAndRequestLocationPermission(bool toUseBluetooth)
        {
            var status = await Permissions.CheckStatusAsync<LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // The alert is awaited before RequestAsync, so the explanation is dismissed before the
            // system dialog appears.
            if (Permissions.ShouldShowRationale<LocationWhenInUse>() && AppResources.Popupper != null)
            {
                var messageKey = toUseBluetooth ? "LocationForBluetoothPermission_Message" : "LocationPermission_Message";
                await AppResources.Popupper.Alert("LocationPermission_Title", messageKey, "Ok");
            }

            status = await Permissions.RequestAsync<LocationWhenInUse>();
            // Any status other than Granted yields false.
            return status == PermissionStatus.Granted;
        }

        private async Task<bool> CheckAndRequestBluetoothPermission()
        {
            var status = await Permissions.CheckStatusAsync<BluetoothPermission>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (Permissions.ShouldShowRationale<BluetoothPermission>() && AppResources.Popupper != null)
            {
                await AppResources.Popupper.Alert("BluetoothPermission_Title", "BluetoothPermission_Message", "Ok");
            }

            status = await Permissions.RequestAsync<BluetoothPermission>();
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Scan and connect are listed together, so one check or request covers both and they are
        /// reported as a single status.
        /// </summary>
        class BluetoothPermission : BasePlatformPermission
        {
            //Implement the BluetoothPermission class, following the instructions here
            //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/platform/permissions
            //https://stackoverflow.com/questions/71172602/how-to-request-multiple-permissions-in-xamarin-essentials
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[] { (Android.Manifest.Permission.BluetoothScan, true), 
                        (Android.Manifest.Permission.BluetoothConnect, true) };
        }
    }
}
