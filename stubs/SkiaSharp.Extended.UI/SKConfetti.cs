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

public class SKConfettiEmitter
{
    SKConfettiEmitter(int particleCount) => ParticleCount = particleCount;

    /// <summary>How many pieces are thrown.</summary>
    public int ParticleCount { get; }

    /// <summary>Throws all the pieces at once.</summary>
    public static SKConfettiEmitter Burst(int particles) => new(particles);
}
