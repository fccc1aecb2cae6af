/*
 * Form state and rules for searching times and editing bookings. Each form class keeps its fields
 * as generated observable properties, and the validation attributes on them are checked through
 * the FormValidation base. Dependent values, such as the minimum return date, passenger summary
 * and switch flag, are recomputed whenever their source property raises a change notification. The
 * two passenger attributes read a list of PassengerTypeEditViewModel items, and each item's Add
 * and Remove commands change its Count.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PelriTia.Views._Controls;

namespace PelriTia.Models
{
    public partial class QueryTimesFormViewModel : FormValidation
    {
        /// <summary>
        /// A change here also notifies MinReturnDate, so a return-date picker bound to it follows
        /// the chosen outbound date.
        /// </summary>
        [ObservableProperty, Required, NotifyPropertyChangedFor(nameof(MinReturnDate))] public DateTime? outboundDate;

        [ObservableProperty, Required, NotifyPropertyChangedFor(nameof(CanSwitch))] public PickerSearchModel? originZone;
        [ObservableProperty, Required, NotifyPropertyChangedFor(nameof(CanSwitch))] public PickerSearchModel? destinationZone;

        /// <summary>
        /// Passengers are only required when IsRedeem is false, because the attribute compares
        /// IsRedeem's current value with the false given here.
        /// </summary>
        [ObservableProperty, AnyPassengerRequiredIf(nameof(IsRedeem), false), NotifyPropertyChangedFor(nameof(PassengerDisplayValue))] public List<PassengerTypeEditViewModel>? passengers;

        /// <summary>
        /// Only required while IsReturn is true; the base class revalidates on every change, so
        /// toggling IsReturn updates this error.
        /// </summary>
        [ObservableProperty, RequiredIf(nameof(IsReturn), true, "Return date")] public DateTime? returnDate = null;

        [ObservableProperty] public DateTime minOutboundDate = DateTime.Now.Date;
        

        [ObservableProperty] public bool isReturn;

        [ObservableProperty] public bool chooseTripConfiguration = false;
        [ObservableProperty] public PickerSearchModel? tripConfiguration = null;

        [ObservableProperty] internal bool isRedeem;
        /// <summary>
        /// PurchaseDate and TransactionRef become required together only when IsRedeem is true.
        /// </summary>
        [ObservableProperty, RequiredIf(nameof(IsRedeem), true, "Date of purchase")] public DateTime? purchaseDate;
        [ObservableProperty, RequiredIf(nameof(IsRedeem), true, "Redeem code")] public string? transactionRef;

        public QueryTimesFormViewModel()
        {
            // Validating in the constructor means the empty Required fields report errors straight
            // away, so a new form starts out invalid.
            ValidateAllProperties();
        }

        // Minimum return date based on outbound date, defaulting to today
        public DateTime MinReturnDate => OutboundDate ?? DateTime.Now.Date;

        public string? PassengerDisplayValue
        {
            get
            {
                // find the passenger type with the highest count
                var max = Passengers?.OrderByDescending(x => x.Count).FirstOrDefault();
                // Sums every entry whose Id differs from the top entry. For Adult 2, Child 1 and
                // Senior 1 this gives 2, so the text reads "2 Adult and 2 others".
                var others = Passengers?.Where(x => x.Id != max?.Id).Sum(x => x.Count);
                // Returns null when the list is null or empty, or when even the largest count is
                // 0. Among tied counts, the stable sort keeps the earlier entry as the top one.
                return max?.Count > 0 ? $"{max.Count} {max.Name} and {others} others" : null;
            }
        }

        /// <summary>
        /// True only when both zones and AllZones are set and the destination's Id is among the
        /// origin zone's AssociatedZones, matched through AllZones by Id.
        /// </summary>
        public bool CanSwitch => AllZones is not null && DestinationZone is not null && OriginZone is not null && (AllZones?.First(x => x.Id == OriginZone.Id)?.AssociatedZones ?? []).Any(x => x.Id == DestinationZone.Id);
        public List<FareZone>? AllZones { get; internal set; }
    }

    public partial class EditBookingFormViewModel : FormValidation
    {
        // Properties whose values have default values
        [ObservableProperty] public DateTime? minOutboundDate = DateTime.Now;

        // Any other properties

        [ObservableProperty, Required] public DateTime? outboundDate;
        [ObservableProperty, Required] public string originAtcocode;
        [ObservableProperty, Required] public string destinationAtcocode;

        /// <summary>
        /// Starts as an empty list, so the attribute reports an error until some passenger count
        /// goes above 0.
        /// </summary>
        [ObservableProperty, AnyPassengerRequired] public List<PassengerTypeEditViewModel> passengers = [];

        public EditBookingFormViewModel()
        {
            ValidateAllProperties();
        }
    }


    // Custom validation attribute that succeeds if another property has a specific value and a particular condition is met
    public class AnyPassengerRequiredIfAttribute : ValidationAttribute
    {
        private readonly string _conditionalProperty;
        private readonly object _conditionalValue;

        public AnyPassengerRequiredIfAttribute(string conditionalProperty, object conditionalValue)
        {
            _conditionalProperty = conditionalProperty;
            _conditionalValue = conditionalValue;
        }

        /// <summary>
        /// The condition is read by reflection from the instance being validated. A misspelled
        /// property name therefore shows up as a validation error rather than an exception.
        /// </summary>
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // Get the conditional property value
            var conditionalPropertyInfo = validationContext.ObjectType.GetProperty(_conditionalProperty);
            if (conditionalPropertyInfo == null)
            {
                return new ValidationResult($"Property '{_conditionalProperty}' not found.");
            }

            var conditionalPropertyValue = conditionalPropertyInfo.GetValue(validationContext.ObjectInstance);

            // Check if the condition is met (e.g., if IsRedeem is true)
            if (conditionalPropertyValue != null && conditionalPropertyValue.Equals(_conditionalValue))
            {
                // Ensure there's at least one passenger with count > 0
                if (value is not List<PassengerTypeEditViewModel> passengers ||
                    !passengers.Any(p => p.Count > 0))
                {
                    return new ValidationResult("You must have at least one passenger.");
                }
            }

            return ValidationResult.Success;
        }
    }

    // Custom validation attribute to ensure at least one passenger with count > 0
    public class AnyPassengerRequiredAttribute : ValidationAttribute
    {
        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            if (value is not List<PassengerTypeEditViewModel> passengers || !passengers.Any(p => p.Count > 0))
            {
                return new ValidationResult("You must have at least one passenger.");
            }

            return ValidationResult.Success;
        }
    }

    public partial class PassengerTypeEditViewModel : ObservableObject, IPassengerTypeReponseEntity
    {
        public PassengerTypeEditViewModel()
        {
            AddCommand = new AsyncRelayCommand(AddCommandAsync);
            RemoveCommand = new AsyncRelayCommand(RemoveCommandAsync);
        }

        async Task AddCommandAsync()
        {
            Count = Count + 1;
        }

        async Task RemoveCommandAsync()
        {
            // Clamps at 0, so repeated removes never make a count negative.
            Count = Count > 0 ? Count - 1 : 0;
        }

        public IAsyncRelayCommand AddCommand { get; }
        public IAsyncRelayCommand RemoveCommand { get; }

        [ObservableProperty]
        public int count;

        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool RequiresId { get; set; }
        public int Seats { get; set; }
        public int Passengers { get; set; }
        public int Order { get; set; }
        public PassengerTypeIdEntity? ExtraId { get; set; }

        /// <summary>
        /// Copies the descriptive fields only; ExtraId stays null and Count starts at 0.
        /// </summary>
        public static PassengerTypeEditViewModel Convert(IPassengerTypeReponseEntity x)
        {
            return new PassengerTypeEditViewModel
            {
                Id = x.Id,
                Name = x.Name,
                Description = x.Description,
                RequiresId = x.RequiresId,
                Seats = x.Seats,
                Passengers = x.Passengers,
                Order = x.Order
            };
        }
    }
}
