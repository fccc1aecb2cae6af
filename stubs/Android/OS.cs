// Stands in for Android.OS (Bundle, Build), Android.Util.Log, Android.Manifest, Android.Graphics bitmaps, Android.Nfc and Android.Animation.
using System.Buffers.Binary;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public sealed class Bundle
    {
        internal readonly Dictionary<string, object?> Values;

        public Bundle() => Values = new();

        public Bundle(Bundle? bundle) => Values = bundle is null ? new() : new(bundle.Values);

        public void PutString(string key, string? value) => Values[key] = value;
        public void PutInt(string key, int value) => Values[key] = value;
        public void PutLong(string key, long value) => Values[key] = value;
        public void PutDouble(string key, double value) => Values[key] = value;
        public void PutFloat(string key, float value) => Values[key] = value;
        public void PutBoolean(string key, bool value) => Values[key] = value;

        public ICollection<string> KeySet() => Values.Keys.ToList();

        /// <summary>Null when the key is missing or holds no string.</summary>
        public string? GetString(string key) => Values.GetValueOrDefault(key) as string;

        /// <summary>0 when the key is missing or holds no int.</summary>
        public int GetInt(string key) => Values.GetValueOrDefault(key) is int value ? value : 0;
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 13.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: lines go to the trace listeners.</summary>
    public static class Log
    {
        public static void Debug(string tag, string msg) => System.Diagnostics.Trace.WriteLine($"D/{tag}: {msg}");

        public static void Debug(string tag, string format, params object?[] args) => Debug(tag, string.Format(format, args));
    }
}

namespace Android.Graphics
{
    public sealed class Bitmap
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public static class BitmapFactory
    {
        static readonly byte[] PngSignature = [0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A];

        /// <summary>Reads a PNG's size from its header; null for anything it can't decode.</summary>
        public static Bitmap? DecodeStream(Stream? stream)
        {
            var head = new byte[24];
            // Only a PNG is recognised here, unlike Android, which also decodes JPEG, WebP, GIF
            // and other formats; only the width and height in the header are read, so a PNG with
            // broken image data still gives a Bitmap.
            if (stream is null || stream.ReadAtLeast(head, head.Length, throwOnEndOfStream: false) < head.Length
                || !head.AsSpan(0, 8).SequenceEqual(PngSignature) || !head.AsSpan(12, 4).SequenceEqual("IHDR"u8))
                return null;
            return new Bitmap(BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20)));
        }
    }
}

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 1,
        SkipNdefCheck = 128,
    }

    public sealed class Tag { }

    /// <summary>The phone's NFC controller; no tag ever comes near it, so reader mode finds nothing.</summary>
    public sealed class NfcAdapter
    {
        static readonly NfcAdapter Adapter = new();

        /// <summary>
        /// The same adapter comes back every time here, unlike Android, which gives null on a
        /// device without NFC.
        /// </summary>
        public static NfcAdapter? GetDefaultAdapter(Context? context) => Adapter;

        public void EnableReaderMode(Activity? activity, IReaderCallback? callback, NfcReaderFlags flags, Android.OS.Bundle? extras)
            => ArgumentNullException.ThrowIfNull(activity);

        public void DisableReaderMode(Activity? activity) => ArgumentNullException.ThrowIfNull(activity);

        public interface IReaderCallback
        {
            void OnTagDiscovered(Tag tag);
        }
    }
}

namespace Android.Animation
{
    public class ValueAnimator
    {
        public object? AnimatedValue { get; protected set; }

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator? animation);
        }
    }
}
