/*
 * An immutable position fix: the constructor sets all four values once, and ToString gives a short
 * text of the coordinates.
 */
namespace Gardezo.Platform
{
    /// <summary>
    /// A platform-neutral position fix.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude, double accuracy, double ageMilliseconds)
        {
            Latitude = latitude;
            Longitude = longitude;
            Accuracy = accuracy;
            AgeMilliseconds = ageMilliseconds;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double Accuracy { get; }
        public double AgeMilliseconds { get; }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal sign, e.g. 51.5 and -0.12 give "51.50000,
            // -0.12000"; accuracy and age are left out.
            return System.FormattableString.Invariant($"{Latitude:0.00000}, {Longitude:0.00000}");
        }
    }
}
