// Stand-in for Android: the Java types (Java.Lang exceptions, Java.IO.IOException, Java.Util.UUID)
// that 001's BluetoothHelper calls. As in Xamarin.Android, Java exceptions are not
// System.IO exceptions.
using System;

namespace Java.Lang
{
    /// <summary>Stand-in for Java.Lang.Throwable.</summary>
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>Stand-in for Java.Lang.Exception.</summary>
    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    /// <summary>Stand-in for Java.Lang.IllegalArgumentException.</summary>
    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    /// <summary>Stand-in for Java.IO.IOException.</summary>
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }
}

namespace Java.Util
{
    /// <summary>Stand-in for Java.Util.UUID.</summary>
    public sealed class UUID
    {
        private readonly Guid _value;

        private UUID(Guid value) => _value = value;

        public static UUID FromString(string name)
        {
            if (!Guid.TryParse(name, out var g))
                throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);
            return new UUID(g);
        }

        public override string ToString() => _value.ToString();
    }
}
