/*
 * Observable progress state, raising INotifyPropertyChanged, holding a loading counter, internet
 * availability, a service-data generation message, an environment string, and a celebration flag
 * with its confetti systems.
 */
using static PelriTia.Models.WeakReferenceMessages;
using SkiaSharp.Extended.UI.Controls;
using System.ComponentModel;

namespace PelriTia.Services;
public interface IVisualProgressService : INotifyPropertyChanged
{
    int LoadingCounter { get; set; }
    bool IsCelebrating { get; set; }
    bool HasInternet { get; set; }
    DMSDataUpdatingMessage IsGeneratingServiceData { get; set; }
    string Environment { get; set; }

    void AreWeCelebrating();
    SKConfettiSystemCollection GetConfettiSystems();
};

public enum OverrideEnvironmentUrl
{
    Firebase,
    Manual
}
