// Stand-in for the Java.* bindings of Mono.Android: the base object, Throwable, Thread and File.
using System;
using System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// An empty body in this stub; the Mono.Android object releases its Java peer when
        /// disposed.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message = null, System.Exception inner = null) : base(message, inner)
        {
        }

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }

    public class Thread : Object
    {
        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public string Name { get; } = System.Threading.Thread.CurrentThread.Name;

        public static Thread CurrentThread() => new Thread();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name))
        {
        }

        public string AbsolutePath { get; }
        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath))
            {
                System.IO.File.Delete(AbsolutePath);
                return true;
            }
            if (Directory.Exists(AbsolutePath) && Directory.GetFileSystemEntries(AbsolutePath).Length == 0)
            {
                Directory.Delete(AbsolutePath);
                return true;
            }
            return false;
        }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var dir = directory?.AbsolutePath ?? System.IO.Path.GetTempPath();
            // This stub creates a missing directory, unlike Java's createTempFile, which throws an
            // IOException when the directory does not exist.
            Directory.CreateDirectory(dir);
            var path = System.IO.Path.Combine(dir, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return new File(path);
        }

        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Interop
{
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Java.Net
{
    public class URI : Java.Lang.Object
    {
    }
}
