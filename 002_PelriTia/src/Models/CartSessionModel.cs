/*
 * Models a cart session: its expiry, the booked outbound and inbound legs, nested pricing with
 * discounts, the payment options, the promo code and the requirement fields a booking must fill.
 * Option items appear in two forms. One is a single merged observable class whose OptionType is
 * inferred from which of its properties are set. The other is a family of typed subclasses of
 * BaseOptionItemModel. The values of OptionRequiredItemModel are checked by data-annotation
 * attributes, and ValidateByFieldType picks its format rule from the owning object's FieldType.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using PelriTia.Utils;

namespace PelriTia.Models
{
    public class CartSessionEntity
    {
        public DateTime? ExpiryDate { get; set; }
        public CartSessionBookingEntity Booking { get; set; }
        public List<RequirementItemSettingModel> Fields { get; set; }
        public CartPricingEntity Pricing { get; set; }
        public List<ManualPaymentOption> PaymentTypesAvailable { get; set; }
        public CartPromoCodeItemEntity PromoCode { get; set; }
    }

    public class CartPromoCodeItemEntity
    {
        public string Code { get; set; }
    }

    public class CartPricingItemEntity
    {
        public string Name { get; set; }
        public PriceModel Total { get; set; }
        public int Quantity { get; set; }
    }

    public class CartPricingEntity
    {
        public string Name { get; set; }
        public List<CartPricingItemEntity> Items { get; set; }
        /// <summary>
        /// Outbound and Inbound hold further pricing of the same shape, so a breakdown can nest one
        /// level per journey direction.
        /// </summary>
        public CartPricingEntity Outbound { get; set; }
        public CartPricingEntity Inbound { get; set; }
        public PriceModel SubTotal { get; set; }
        public CartDiscountItem Discount { get; set; }
        public PriceModel Total { get; set; }
    }

    public class CartDiscountItem
    {
        public string PromoCode { get; set; }
        public List<CartDiscount> Items { get; set; }
        public PriceModel Total { get; set; }
    }

    public class CartDiscount
    {
        public string CodeApplied { get; set; }
        public PriceModel Total { get; set; }
    }

    public class CartSessionBookingItemEntity
    {
        public List<CartSessionLegItemEntity> Legs { get; set; }
    }

    public class CartSessionLegItemEntity
    {
        public string Id { get; set; }
        public BookingResponseModel Details { get; set; }
        public List<RequirementItemSettingModel> Fields { get; set; }
    }

    public class CartSessionBookingEntity
    {
        public CartSessionBookingItemEntity Outbound { get; set; }
        public CartSessionBookingItemEntity Inbound { get; set; }
    }

    public class BookingSessionItemModel
    {
        public string BookingId { get; set; }
        public List<RequirementItemSettingModel> Fields { get; set; }
    }

    public class RequirementItemSettingModel
    {
        public RequirementEnum Name { get; set; }
        public string Id { get; set; }
        public bool Required { get; set; }
        public List<BaseOptionItemMergedSubClassModel> Options { get; set; }
    }

    public partial class BaseOptionItemMergedSubClassModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FieldType FieldType { get; set; }
        public bool? IdRequired { get; set; }
        public PriceModel Cost { get; set; }
        /// <summary>
        /// The toolkit's source generator turns this field into a Value property that raises change
        /// notifications; OptionType reads that generated property.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        public object? value;
        /// <summary>
        /// Checks run in a fixed order and the first hit wins. Any Fields list, even an empty one,
        /// gives MultipleFields. Next, a bool or a string Value gives Bool or String. Then MinMax
        /// applies only when both Min and Max are set. Example: Value true with Min 0 and Max 5
        /// gives Bool, while Value 3 with the same bounds gives MinMax. Everything else, including
        /// a null Value without both bounds, is Standard.
        /// </summary>
        public OptionType OptionType
        {
            get
            {
                if (Fields != null)
                {
                    return OptionType.MultipleFields;
                }
                if (Value is bool)
                {
                    return OptionType.Bool;
                }
                if (Value is string)
                {
                    return OptionType.String;
                }
                if (Min != null)
                {
                    if (Max != null)
                    {
                        return OptionType.MinMax;
                    }
                }
                return OptionType.Standard;
            }
        }

        public int? Min { get; set; }
        public int? Max { get; set; }
        public List<OptionRequiredItemModel> Fields { get; set; }

        /// <summary>
        /// Used to check if there is only a single option, and not multiple options. If is the case, then the header is not shown to keep the UI clean.
        /// </summary>
        public bool NameAndDescAreSame { get { return Name == Description; } }
    }

    public class BaseOptionItemModel : FormValidation, IBaseOptionItemModel
    {
        /// <summary>
        /// ValidateAllProperties runs in the constructor, before any initializer or caller assigns
        /// a property, so this first validation sees only default values.
        /// </summary>
        public BaseOptionItemModel() { 
            this.ValidateAllProperties();
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FieldType FieldType { get; set; }
        public bool? IdRequired { get; set; }
    }

    public class OptionItemWithMinMaxModel : BaseOptionItemModel
    {
        public PriceModel Cost { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int Value { get; set; }
    }

    public class OptionItemWithMultipleFieldsModel : BaseOptionItemModel
    {

        public List<OptionRequiredItemModel> Fields { get; set; }
    }

    public class OptionItemWithStringModel : BaseOptionItemModel
    {
        public PriceModel Cost { get; set; }
        public string Value { get; set; }
    }

    public class OptionItemModel : BaseOptionItemModel
    {
        public PriceModel Cost { get; set; }
        public object Value { get; set; }
    }

    public class OptionItemTrueValueModel : BaseOptionItemModel
    {
        public PriceModel Cost { get; set; }
        public bool Value { get; set; }
    }

    public class OptionRequiredItemModel : BaseOptionItemModel
    {
        public PriceModel Cost { get; set; }
        /// <summary>
        /// Two checks apply here: a format rule chosen by FieldType, and a RequiredIf rule keyed on
        /// Required being true. Because ValidateByFieldType lets blank values pass, a missing value
        /// is left to the second rule.
        /// </summary>
        [ValidateByFieldType]
        [RequiredIf(nameof(Required), true, nameof(Description))]
        public object Value { get; set; }
        public bool Required { get; set; }
    }


    /// <summary>
    /// Picks its format rule from the FieldType property of the object that owns the validated
    /// value, not from the value itself.
    /// </summary>
    public class ValidateByFieldType : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Get the 'FieldType' property from the type being validated
            var fieldTypeProperty = validationContext.ObjectType.GetProperty("FieldType");
            // The property is looked up by name through reflection on the owning type, so any
            // class using this attribute needs a public property called FieldType. Without one,
            // every value fails, blank or not.
            if (fieldTypeProperty == null)
            {
                return new ValidationResult("Property 'FieldType' not found.");
            }

            // Ensure 'FieldType' is of the expected type (e.g., FieldType enum)
            var fieldTypeValue = fieldTypeProperty.GetValue(validationContext.ObjectInstance);
            // A null FieldType, or one of another type, also fails before the value is looked at.
            if (fieldTypeValue == null || !(fieldTypeValue is FieldType))
            {
                return new ValidationResult("Property 'FieldType' is not of type FieldType.");
            }

            var fieldType = (FieldType)fieldTypeValue;

            // If the value is null or empty, return success (assuming Required is handled separately)
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return ValidationResult.Success;
            }

            // Perform validation based on FieldType
            bool isValid = true;
            // The default message uses the enum member's name, for example "Invalid email format."
            string errorMessage = $"Invalid {fieldType} format.";

            switch (fieldType)
            {
                case FieldType.email:
                    // Validate if the value is a valid email format
                    isValid = new EmailAddressAttribute().IsValid(value);
                    break;

                // Example: "+441234567890" passes. "07123456789" fails because it has no leading
                // plus, and "+44 1234" fails because spaces are not allowed.
                case FieldType.tel:
                    // Validate if it's an international phone number (E.164 format)
                    string phonePattern = @"^\+[1-9]\d{1,14}$";
                    isValid = value != null && System.Text.RegularExpressions.Regex.IsMatch(value.ToString(), phonePattern);
                    break;

                // double.TryParse uses the current culture, so "3.5" passes and "abc" fails, but
                // which decimal and group separators are accepted depends on the device locale.
                case FieldType.number:
                    // Validate if the value is numeric
                    isValid = value != null && double.TryParse(value.ToString(), out _);
                    break;

                // Blank values already returned success above, so any value that reaches this case
                // passes.
                case FieldType.text:
                    // Validate if the value is a string (it's assumed to be a string by default, so we check if it's not empty)
                    isValid = value != null && !string.IsNullOrWhiteSpace(value.ToString());
                    break;
                // Any other FieldType rejects every non-blank value with its own message, while
                // blank values still pass through the earlier return.
                default:
                    errorMessage = $"Validation not implemented for {fieldType}.";
                    isValid = false;
                    break;
            }

            if (!isValid)
            {
                return new ValidationResult(errorMessage);
            }

            return ValidationResult.Success;
        }
    }

}
