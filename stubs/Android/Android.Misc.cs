// Stand-in for Android.Graphics, Android.Net, Android.Provider, Android.Manifest and Android.Resource: the values and small types the app uses.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int m_argb;

        public Color(int argb)
        {
            m_argb = argb;
        }

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public int ToArgb() => m_argb;

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            // Only hex is read here, with or without the leading '#'. Android also accepts color
            // names such as red, and throws on other lengths. This stub takes a value whose length
            // is not 6 or 8 digits as it is.
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
        }

        public override string ToString() => "#" + m_argb.ToString("X8");
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public string FlattenToString() => $"{Left} {Top} {Right} {Bottom}";
    }

    /// <summary>Records the clip; drawing of drawables is kept as a list of filled rectangles.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas(int width = 1080, int height = 2160)
        {
            ClipBounds = new Rect(0, 0, width, height);
        }

        public Rect ClipBounds { get; private set; }

        public System.Collections.Generic.List<(Rect rect, Color color)> Filled { get; } = new System.Collections.Generic.List<(Rect, Color)>();

        public bool ClipRect(Rect rect)
        {
            ClipBounds = new Rect(Math.Max(ClipBounds.Left, rect.Left), Math.Max(ClipBounds.Top, rect.Top), Math.Min(ClipBounds.Right, rect.Right), Math.Min(ClipBounds.Bottom, rect.Bottom));
            return ClipBounds.Left < ClipBounds.Right && ClipBounds.Top < ClipBounds.Bottom;
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear,
            Src,
            Dst,
            SrcOver,
            DstOver,
            SrcIn,
            DstIn,
            SrcOut,
            DstOut,
            SrcAtop,
            DstAtop,
            Xor,
            Multiply,
            Screen,
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// Unlike Android, where Drawable is abstract, this class can be created directly, and its Draw
    /// draws nothing.
    /// </summary>
    public class Drawable : Java.Lang.Object
    {
        public int IntrinsicWidth { get; set; } = -1;
        public int IntrinsicHeight { get; set; } = -1;
        public Rect Bounds { get; private set; } = new Rect();
        public ColorFilter ColorFilter { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>
        /// The base class returns a state here, unlike Android, whose base Drawable returns null.
        /// </summary>
        public virtual ConstantState GetConstantState() => new State(this);

        protected virtual Drawable Copy() => new Drawable { IntrinsicWidth = IntrinsicWidth, IntrinsicHeight = IntrinsicHeight };

        public abstract class ConstantState : Java.Lang.Object
        {
            public abstract Drawable NewDrawable();
        }

        private sealed class State : ConstantState
        {
            private readonly Drawable m_drawable;

            public State(Drawable drawable)
            {
                m_drawable = drawable;
            }

            public override Drawable NewDrawable() => m_drawable.Copy();
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override void Draw(Canvas canvas) => canvas.Filled.Add((Bounds, Color));

        protected override Drawable Copy() => new ColorDrawable(Color) { IntrinsicWidth = IntrinsicWidth, IntrinsicHeight = IntrinsicHeight };
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string m_text;

        private Uri(string text)
        {
            m_text = text;
        }

        public string Scheme => m_text.Contains(':') ? m_text.Substring(0, m_text.IndexOf(':')) : null;

        public string SchemeSpecificPart => Scheme == null ? m_text : Unescape(m_text.Substring(Scheme.Length + 1).Split('#')[0]);

        /// <summary>The path of a hierarchical uri (scheme://authority/path).</summary>
        public string Path => SchemeSpecificPart.StartsWith("//") ? "/" + string.Join("/", SchemeSpecificPart.Substring(2).Split('/')[1..]) : SchemeSpecificPart;

        public string LastPathSegment => System.IO.Path.GetFileName(Path);

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + Escape(ssp) + (fragment == null ? "" : "#" + Escape(fragment)));

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        private static string Escape(string s) => System.Uri.EscapeDataString(s ?? "");

        private static string Unescape(string s) => System.Uri.UnescapeDataString(s);

        public override string ToString() => m_text;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public MulticastLock CreateMulticastLock(string tag) => new MulticastLock();

        public class MulticastLock : Java.Lang.Object
        {
            private bool m_counted = true;
            private int m_count;

            public void SetReferenceCounted(bool refCounted) => m_counted = refCounted;

            /// <summary>
            /// Acquire only keeps a count here, unlike Android, where it lets the device receive
            /// multicast packets.
            /// </summary>
            public void Acquire() => m_count = m_counted ? m_count + 1 : 1;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }

    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int ListDivider = 16843284;
        }
    }
}
