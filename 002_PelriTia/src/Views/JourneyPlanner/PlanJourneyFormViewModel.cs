/*
 * Holds the journey form's inputs, requires an origin and a destination prediction, and turns its
 * two switches into request parameter strings.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using PelriTia.Models;

namespace PelriTia.Views.JourneyPlanner;

public partial class PlanJourneyFormViewModel : FormValidation
{
    [ObservableProperty]
    [Required]
    private Prediction origin;

    [ObservableProperty]
    [Required]
    private Prediction destination;

    [ObservableProperty]
    private DateTime date;

    [ObservableProperty]
    private DateTime minDate;

    [ObservableProperty]
    private TimeSpan time;

    [ObservableProperty]
    private bool transitRoutingPreferenceValue;

    [ObservableProperty]
    private bool departArrivalValue;


    public PlanJourneyFormViewModel()
    {
        
        // Validates at construction, so the null origin and destination are flagged as errors
        // before the user edits anything.
        ValidateAllProperties();
    }

    /// <summary>
    /// True gives "less_walking" and false, the default, gives "fewer_transfers"; DepartArrival
    /// maps its flag the same way to "arrival_time" or "departure_time".
    /// </summary>
    public string TransitRoutingPreference
    {
        get
        {
            if (TransitRoutingPreferenceValue)
                return "less_walking";
            return "fewer_transfers";
        }
    }
    public string DepartArrival
    {
        get
        {
            if (DepartArrivalValue)
                return "arrival_time";
            return "departure_time";
        }
    }
}
