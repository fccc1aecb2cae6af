// Stands in for Java.Lang (Object, Throwable) of Mono.Android.
namespace Java.Lang;

/// <summary>Base of the app's listener classes; a string, int or bool converts to one that holds that value.</summary>
public class Object
{
    readonly object? value;

    public Object() { }

    Object(object value) => this.value = value;

    public override string? ToString() => value is null ? base.ToString() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

    public static implicit operator Object?(string? value) => value is null ? null : new Object(value);
    public static implicit operator Object(int value) => new(value);
    public static implicit operator Object(bool value) => new(value);
}

public class Throwable : Exception
{
    Throwable(string message, Exception inner) : base(message, inner) { }

    /// <summary>Wraps a .NET exception, keeping its message and the exception itself as the cause.</summary>
    public static Throwable FromException(Exception e) => new(e.Message, e);
}
