// Stand-in for Android.Content: Context with the app's folders and package name.
using System;
using System.IO;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        private static string s_packageName;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => s_packageName ??= ReadPackageName();

        public Java.IO.File FilesDir => Folder(StandIn.DataDir);

        public Java.IO.File CacheDir => Folder(Path.Combine(StandIn.DataDir, ".cache"));

        private static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        private static string ReadPackageName()
        {
            var manifest = StandIn.AppSourceDir == null ? null : Path.Combine(StandIn.AppSourceDir, "AndroidManifest.xml");
            if (manifest != null && File.Exists(manifest))
            {
                return System.Xml.Linq.XDocument.Load(manifest).Root?.Attribute("package")?.Value;
            }
            return "com.gardezo.IVAApp";
        }
    }
}

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        private static Application s_context;

        public static Android.Content.Context Context => s_context ??= new Application();

        public override Android.Content.Context ApplicationContext => this;
    }
}
