/*
 * Wraps Xamarin.Essentials Geolocation behind ILocator and converts its results into the platform
 * Location type. Both methods return null when IsEnabled is false, when no position is available,
 * or when any exception occurs. Exceptions are logged and swallowed, so callers only need a null
 * check. The two methods differ only in where the position comes from: the cached last known
 * position or a fresh high-accuracy request.
 */
using LocationPlatform = Gardezo.Platform.Location;
using Gardezo.UnifyShared.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Gardezo.UnifyMobile
{
    public class Locator : ILocator
    {
        public Locator(bool isEnabled = true)
        {
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Checked at the start of each call, so it can be toggled at any time without building a
        /// new locator.
        /// </summary>
        public bool IsEnabled { get; set; }

        public async Task<LocationPlatform> GetLastKnownLocation()
        {
            if (IsEnabled)
            {
                try
                {
                    // The last known position comes from the device cache and can be old; the age
                    // passed below lets callers judge that.
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        // The last argument is the reading's age in milliseconds: a Timestamp 2.5
                        // seconds before DateTime.UtcNow gives 2500. A null Accuracy becomes 0.
                        return new LocationPlatform(
                            location.Latitude,
                            location.Longitude,
                            location.Accuracy.GetValueOrDefault(),
                            (DateTime.UtcNow - location.Timestamp).TotalMilliseconds);
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    Console.WriteLine("Locator.GetLastKnownLocation THREW: " + fnsEx.Message);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    Console.WriteLine("Locator.GetLastKnownLocation THREW: " + fneEx.Message);
                }
                catch (PermissionException pEx)
                {
                    Console.WriteLine("Locator.GetLastKnownLocation THREW: " + pEx.Message);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("Locator.GetLastKnownLocation THREW: " + ex.Message);
                }
            }

            return null;
        }

        public async Task<LocationPlatform> GetLocation(TimeSpan timeout)
        {
            if (IsEnabled)
            {
                try
                {
                    // The timeout bounds how long GetLocationAsync waits for a position.
                    var request = new GeolocationRequest(GeolocationAccuracy.High, timeout);
                    var location = await Geolocation.GetLocationAsync(request);

                    if (location != null)
                    {
                        return new LocationPlatform(
                            location.Latitude,
                            location.Longitude,
                            location.Accuracy.GetValueOrDefault(),
                            (DateTime.UtcNow - location.Timestamp).TotalMilliseconds);
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    Console.WriteLine("Locator.GetLocation THREW: " + fnsEx.Message);
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    Console.WriteLine("Locator.GetLocation THREW: " + fneEx.Message);
                }
                catch (PermissionException pEx)
                {
                    Console.WriteLine("Locator.GetLocation THREW: " + pEx.Message);
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("Locator.GetLocation THREW: " + ex.Message);
                }
            }

            return null;
        }
    }
}
