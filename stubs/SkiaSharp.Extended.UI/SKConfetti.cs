// Stand-in for the confetti settings of SkiaSharp.Extended.UI.Maui (SKConfettiSystem, its collections and SKConfettiEmitter).
using System.Collections.ObjectModel;

namespace SkiaSharp.Extended.UI.Controls;

public class SKConfettiSystemCollection : ObservableCollection<SKConfettiSystem>
{
}

public class SKConfettiColorCollection : List<Color>
{
}

/// <summary>One kind of confetti: its colours, how it is thrown, and how many seconds a piece lives.</summary>
public class SKConfettiSystem
{
    public SKConfettiColorCollection Colors { get; set; }

    public SKConfettiEmitter Emitter { get; set; }

    public double Lifetime { get; set; }
}

/// <summary>How the pieces are thrown; without a screen none are drawn.</summary>
public class SKConfettiEmitter
{
    public static SKConfettiEmitter Burst(int particles) => new();
}
