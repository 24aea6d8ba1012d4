// Stand-in for the Java runtime types that the app calls: Java.Lang, Java.IO and Android.Runtime's CharSequence.
using System;

namespace Java.Lang
{
    public interface ICharSequence { }

    public class Object : IDisposable
    {
        object _value;

        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => _value?.ToString() ?? base.ToString();

        public static implicit operator Object(int value) => new Object { _value = value };
        public static explicit operator int(Object value) => (int)value._value;
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _s;
        public String(string s) { _s = s; }
        public override string ToString() => _s;
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => Android.StandIn.Device.Now.ToUnixTimeMilliseconds();
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// GetFullPath resolves "." and ".." segments, while Java's getAbsolutePath keeps them and
        /// only prefixes the working directory.
        /// </summary>
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    public static class CharSequence
    {
        public static Java.Lang.ICharSequence[] ArrayFromStringArray(string[] values) =>
            Array.ConvertAll(values, v => (Java.Lang.ICharSequence)new Java.Lang.String(v));
    }
}
