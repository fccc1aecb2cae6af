using CommunityToolkit.Mvvm.Input;

namespace PelriTia.Views.FareCalculator;

public partial class FareCalculatorPage : ContentPage
{
}
