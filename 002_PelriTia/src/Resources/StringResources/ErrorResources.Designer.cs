namespace PelriTia.Resources.StringResources {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PelriTia.Resources.StringResources.ErrorResources", typeof(ErrorResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AreYouSureCancelBooking {
            get {
                return ResourceManager.GetString("AreYouSureCancelBooking", resourceCulture);
            }
        }
        
        internal static string BookingCancelled {
            get {
                return ResourceManager.GetString("BookingCancelled", resourceCulture);
            }
        }

        internal static string BookingNotCancelled {
            get {
                return ResourceManager.GetString("BookingNotCancelled", resourceCulture);
            }
        }
        
        internal static string BookingNotConfirmed {
            get {
                return ResourceManager.GetString("BookingNotConfirmed", resourceCulture);
            }
        }
        
        internal static string BookingNotConfirmedTitle {
            get {
                return ResourceManager.GetString("BookingNotConfirmedTitle", resourceCulture);
            }
        }
        
        internal static string BookingNotFound {
            get {
                return ResourceManager.GetString("BookingNotFound", resourceCulture);
            }
        }
        
        internal static string BookingNotFoundTitle {
            get {
                return ResourceManager.GetString("BookingNotFoundTitle", resourceCulture);
            }
        }
        
        internal static string BookingSessionExpired {
            get {
                return ResourceManager.GetString("BookingSessionExpired", resourceCulture);
            }
        }
        
        internal static string BookingSessionExpiredTitle {
            get {
                return ResourceManager.GetString("BookingSessionExpiredTitle", resourceCulture);
            }
        }
        
        internal static string BusStopChange {
            get {
                return ResourceManager.GetString("BusStopChange", resourceCulture);
            }
        }

        internal static string CannotAccessPhotoDueToSettings {
            get {
                return ResourceManager.GetString("CannotAccessPhotoDueToSettings", resourceCulture);
            }
        }
        
        internal static string CannotAddToCart {
            get {
                return ResourceManager.GetString("CannotAddToCart", resourceCulture);
            }
        }
        
        internal static string CannotAddToCartTitle {
            get {
                return ResourceManager.GetString("CannotAddToCartTitle", resourceCulture);
            }
        }
        
        internal static string CannotCancelBooking {
            get {
                return ResourceManager.GetString("CannotCancelBooking", resourceCulture);
            }
        }
        
        internal static string CannotFindPhotos {
            get {
                return ResourceManager.GetString("CannotFindPhotos", resourceCulture);
            }
        }
        
        internal static string CannotFindPhotosTitle {
            get {
                return ResourceManager.GetString("CannotFindPhotosTitle", resourceCulture);
            }
        }
        
        internal static string CannotFindRegion {
            get {
                return ResourceManager.GetString("CannotFindRegion", resourceCulture);
            }
        }
        
        internal static string CannotFindReturnJourney {
            get {
                return ResourceManager.GetString("CannotFindReturnJourney", resourceCulture);
            }
        }
        
        internal static string CannotGetDepartures {
            get {
                return ResourceManager.GetString("CannotGetDepartures", resourceCulture);
            }
        }
        
        internal static string CannotGetJourneys {
            get {
                return ResourceManager.GetString("CannotGetJourneys", resourceCulture);
            }
        }
        
        internal static string CannotGetPreferencesLogIn {
            get {
                return ResourceManager.GetString("CannotGetPreferencesLogIn", resourceCulture);
            }
        }
        
        internal static string CannotGetRailDepartures {
            get {
                return ResourceManager.GetString("CannotGetRailDepartures", resourceCulture);
            }
        }
        
        internal static string CannotGetRegion {
            get {
                return ResourceManager.GetString("CannotGetRegion", resourceCulture);
            }
        }
        
        internal static string CannotGetServices {
            get {
                return ResourceManager.GetString("CannotGetServices", resourceCulture);
            }
        }
        
        internal static string CannotGetSubscriiptions {
            get {
                return ResourceManager.GetString("CannotGetSubscriiptions", resourceCulture);
            }
        }
        
        internal static string CannotGetTicket {
            get {
                return ResourceManager.GetString("CannotGetTicket", resourceCulture);
            }
        }
        
        internal static string CannotGetTicketTitle {
            get {
                return ResourceManager.GetString("CannotGetTicketTitle", resourceCulture);
            }
        }
        
        internal static string CannotGetVehicles {
            get {
                return ResourceManager.GetString("CannotGetVehicles", resourceCulture);
            }
        }
        
        internal static string CannotGetVehiclesTitle {
            get {
                return ResourceManager.GetString("CannotGetVehiclesTitle", resourceCulture);
            }
        }
        
        internal static string CannotLogSupportRequest {
            get {
                return ResourceManager.GetString("CannotLogSupportRequest", resourceCulture);
            }
        }
        
        internal static string CannotManagePaymentMethods {
            get {
                return ResourceManager.GetString("CannotManagePaymentMethods", resourceCulture);
            }
        }
        
        internal static string CannotManagePaymentMethodsTitle {
            get {
                return ResourceManager.GetString("CannotManagePaymentMethodsTitle", resourceCulture);
            }
        }
        
        internal static string CannotResumeTicket {
            get {
                return ResourceManager.GetString("CannotResumeTicket", resourceCulture);
            }
        }
        
        internal static string CannotSentForm {
            get {
                return ResourceManager.GetString("CannotSentForm", resourceCulture);
            }
        }
        
        internal static string CannotSentSubscriptions {
            get {
                return ResourceManager.GetString("CannotSentSubscriptions", resourceCulture);
            }
        }
        
        internal static string CannotSubscribeToService {
            get {
                return ResourceManager.GetString("CannotSubscribeToService", resourceCulture);
            }
        }
        
        internal static string CannotTakePhoto {
            get {
                return ResourceManager.GetString("CannotTakePhoto", resourceCulture);
            }
        }
        
        internal static string CannotUpdateCart {
            get {
                return ResourceManager.GetString("CannotUpdateCart", resourceCulture);
            }
        }
        
        internal static string CannotUpdateCartTitle {
            get {
                return ResourceManager.GetString("CannotUpdateCartTitle", resourceCulture);
            }
        }
        
        internal static string CannotUpdateDetailsLogIn {
            get {
                return ResourceManager.GetString("CannotUpdateDetailsLogIn", resourceCulture);
            }
        }
        
        internal static string CannotUpdatePhotoLogIn {
            get {
                return ResourceManager.GetString("CannotUpdatePhotoLogIn", resourceCulture);
            }
        }
        
        internal static string CannotViewTicketTitle {
            get {
                return ResourceManager.GetString("CannotViewTicketTitle", resourceCulture);
            }
        }
        
        internal static string CanontUpdateDetails {
            get {
                return ResourceManager.GetString("CanontUpdateDetails", resourceCulture);
            }
        }
        
        internal static string CompleteProfile {
            get {
                return ResourceManager.GetString("CompleteProfile", resourceCulture);
            }
        }
        
        internal static string CompleteProfileTitle {
            get {
                return ResourceManager.GetString("CompleteProfileTitle", resourceCulture);
            }
        }
        
        internal static string EmailsAddressMissing {
            get {
                return ResourceManager.GetString("EmailsAddressMissing", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string ErrorGettingSettings {
            get {
                return ResourceManager.GetString("ErrorGettingSettings", resourceCulture);
            }
        }
        
        internal static string ErrorGettingSettingsTitle {
            get {
                return ResourceManager.GetString("ErrorGettingSettingsTitle", resourceCulture);
            }
        }
        
        internal static string FirstNameMissing {
            get {
                return ResourceManager.GetString("FirstNameMissing", resourceCulture);
            }
        }
        
        internal static string FormIncomplete {
            get {
                return ResourceManager.GetString("FormIncomplete", resourceCulture);
            }
        }
        
        internal static string GenericIssueWithRequest {
            get {
                return ResourceManager.GetString("GenericIssueWithRequest", resourceCulture);
            }
        }
        
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        internal static string InvalidDetails {
            get {
                return ResourceManager.GetString("InvalidDetails", resourceCulture);
            }
        }
        
        internal static string InvalidEmailAddress {
            get {
                return ResourceManager.GetString("InvalidEmailAddress", resourceCulture);
            }
        }
        
        internal static string LastNameMissing {
            get {
                return ResourceManager.GetString("LastNameMissing", resourceCulture);
            }
        }
        
        internal static string LocationCannotBeShared {
            get {
                return ResourceManager.GetString("LocationCannotBeShared", resourceCulture);
            }
        }
        
        internal static string LocationDenied {
            get {
                return ResourceManager.GetString("LocationDenied", resourceCulture);
            }
        }
        
        internal static string LocationDeniedTitle {
            get {
                return ResourceManager.GetString("LocationDeniedTitle", resourceCulture);
            }
        }
        
        internal static string LocationNeedAccess {
            get {
                return ResourceManager.GetString("LocationNeedAccess", resourceCulture);
            }
        }
        
        internal static string LocationNeedAccessForNextStop {
            get {
                return ResourceManager.GetString("LocationNeedAccessForNextStop", resourceCulture);
            }
        }
        
        internal static string LocationNeedAccessTitle {
            get {
                return ResourceManager.GetString("LocationNeedAccessTitle", resourceCulture);
            }
        }
        
        internal static string LocationNeeded {
            get {
                return ResourceManager.GetString("LocationNeeded", resourceCulture);
            }
        }
        
        internal static string LocationNeededTitle {
            get {
                return ResourceManager.GetString("LocationNeededTitle", resourceCulture);
            }
        }
        
        internal static string LoginCodeInvalid {
            get {
                return ResourceManager.GetString("LoginCodeInvalid", resourceCulture);
            }
        }
        
        internal static string LoginErrorTitle {
            get {
                return ResourceManager.GetString("LoginErrorTitle", resourceCulture);
            }
        }
        
        internal static string LoginGeneralMessage {
            get {
                return ResourceManager.GetString("LoginGeneralMessage", resourceCulture);
            }
        }
        
        internal static string LoginPhoneNumberInvalid {
            get {
                return ResourceManager.GetString("LoginPhoneNumberInvalid", resourceCulture);
            }
        }
        
        internal static string MissingTravelDate {
            get {
                return ResourceManager.GetString("MissingTravelDate", resourceCulture);
            }
        }
        
        internal static string MissingTravelDateTitle {
            get {
                return ResourceManager.GetString("MissingTravelDateTitle", resourceCulture);
            }
        }
        
        internal static string MobileNumberMissing {
            get {
                return ResourceManager.GetString("MobileNumberMissing", resourceCulture);
            }
        }
        
        internal static string MTicketExpired {
            get {
                return ResourceManager.GetString("MTicketExpired", resourceCulture);
            }
        }
        
        internal static string MustPurchaseTicket {
            get {
                return ResourceManager.GetString("MustPurchaseTicket", resourceCulture);
            }
        }
        
        internal static string MustPurchaseTicketTitle {
            get {
                return ResourceManager.GetString("MustPurchaseTicketTitle", resourceCulture);
            }
        }
        
        internal static string NoCamera {
            get {
                return ResourceManager.GetString("NoCamera", resourceCulture);
            }
        }
        
        internal static string NoCameraTitle {
            get {
                return ResourceManager.GetString("NoCameraTitle", resourceCulture);
            }
        }
        
        internal static string NoJourneyPatternsFound {
            get {
                return ResourceManager.GetString("NoJourneyPatternsFound", resourceCulture);
            }
        }
        
        internal static string NoJourneysFound {
            get {
                return ResourceManager.GetString("NoJourneysFound", resourceCulture);
            }
        }
        
        internal static string NoJourneysFoundTitle {
            get {
                return ResourceManager.GetString("NoJourneysFoundTitle", resourceCulture);
            }
        }
        
        internal static string NoSocialFeed {
            get {
                return ResourceManager.GetString("NoSocialFeed", resourceCulture);
            }
        }
        
        internal static string NoSocialFeedTitle {
            get {
                return ResourceManager.GetString("NoSocialFeedTitle", resourceCulture);
            }
        }
        
        internal static string NotAuthenticated {
            get {
                return ResourceManager.GetString("NotAuthenticated", resourceCulture);
            }
        }
        
        internal static string NotAuthenticatedTitle {
            get {
                return ResourceManager.GetString("NotAuthenticatedTitle", resourceCulture);
            }
        }
        
        internal static string NotSignedInTitle {
            get {
                return ResourceManager.GetString("NotSignedInTitle", resourceCulture);
            }
        }
        
        internal static string NotSignedInToUseFeature {
            get {
                return ResourceManager.GetString("NotSignedInToUseFeature", resourceCulture);
            }
        }
        
        internal static string OutboundDateInPast {
            get {
                return ResourceManager.GetString("OutboundDateInPast", resourceCulture);
            }
        }
        
        internal static string PasswordChangeSuccessMessage {
            get {
                return ResourceManager.GetString("PasswordChangeSuccessMessage", resourceCulture);
            }
        }
        
        internal static string PasswordMissing {
            get {
                return ResourceManager.GetString("PasswordMissing", resourceCulture);
            }
        }
        
        internal static string PasswordNotChangedMessage {
            get {
                return ResourceManager.GetString("PasswordNotChangedMessage", resourceCulture);
            }
        }
        
        internal static string PasswordSentTitle {
            get {
                return ResourceManager.GetString("PasswordSentTitle", resourceCulture);
            }
        }
        
        internal static string PasswordSentToEmail {
            get {
                return ResourceManager.GetString("PasswordSentToEmail", resourceCulture);
            }
        }
        
        internal static string PasswordTitle {
            get {
                return ResourceManager.GetString("PasswordTitle", resourceCulture);
            }
        }
        
        internal static string PaymentNotComplete {
            get {
                return ResourceManager.GetString("PaymentNotComplete", resourceCulture);
            }
        }
        
        internal static string PaymentNotCompleteTitle {
            get {
                return ResourceManager.GetString("PaymentNotCompleteTitle", resourceCulture);
            }
        }
        
        internal static string PermissionsNotGranted {
            get {
                return ResourceManager.GetString("PermissionsNotGranted", resourceCulture);
            }
        }
        
        internal static string PhoneNumberEmpty {
            get {
                return ResourceManager.GetString("PhoneNumberEmpty", resourceCulture);
            }
        }
        
        internal static string PhoneNumberInvalidFormat {
            get {
                return ResourceManager.GetString("PhoneNumberInvalidFormat", resourceCulture);
            }
        }
        
        internal static string PhoneNumberNotComplete {
            get {
                return ResourceManager.GetString("PhoneNumberNotComplete", resourceCulture);
            }
        }
        
        internal static string PhoneNumberTitle {
            get {
                return ResourceManager.GetString("PhoneNumberTitle", resourceCulture);
            }
        }
        
        internal static string PhotoNotTakenTitle {
            get {
                return ResourceManager.GetString("PhotoNotTakenTitle", resourceCulture);
            }
        }
        
        internal static string PhotoUploadTitle {
            get {
                return ResourceManager.GetString("PhotoUploadTitle", resourceCulture);
            }
        }
        
        internal static string PleaseCompleteForm {
            get {
                return ResourceManager.GetString("PleaseCompleteForm", resourceCulture);
            }
        }
        
        internal static string PleaseEnablePermissions {
            get {
                return ResourceManager.GetString("PleaseEnablePermissions", resourceCulture);
            }
        }
        
        internal static string PleaseFillOutForm {
            get {
                return ResourceManager.GetString("PleaseFillOutForm", resourceCulture);
            }
        }
        
        internal static string PleaseTry {
            get {
                return ResourceManager.GetString("PleaseTry", resourceCulture);
            }
        }
        
        internal static string ProfileNotComplete {
            get {
                return ResourceManager.GetString("ProfileNotComplete", resourceCulture);
            }
        }
        
        internal static string ProfileNotCompleteTitle {
            get {
                return ResourceManager.GetString("ProfileNotCompleteTitle", resourceCulture);
            }
        }
        
        internal static string PromocodeMessage {
            get {
                return ResourceManager.GetString("PromocodeMessage", resourceCulture);
            }
        }
        
        internal static string PromocodeTitle {
            get {
                return ResourceManager.GetString("PromocodeTitle", resourceCulture);
            }
        }
        
        internal static string PurchaseIncomplete {
            get {
                return ResourceManager.GetString("PurchaseIncomplete", resourceCulture);
            }
        }
        
        internal static string RailStationNotFound {
            get {
                return ResourceManager.GetString("RailStationNotFound", resourceCulture);
            }
        }
        
        internal static string RailStationNotFoundTitle {
            get {
                return ResourceManager.GetString("RailStationNotFoundTitle", resourceCulture);
            }
        }
        
        internal static string RegionTitle {
            get {
                return ResourceManager.GetString("RegionTitle", resourceCulture);
            }
        }
        
        internal static string RegisterErrorTitle {
            get {
                return ResourceManager.GetString("RegisterErrorTitle", resourceCulture);
            }
        }
        
        internal static string RegisterGeneralMessage {
            get {
                return ResourceManager.GetString("RegisterGeneralMessage", resourceCulture);
            }
        }
        
        internal static string ReturnDateAfterOutboundDate {
            get {
                return ResourceManager.GetString("ReturnDateAfterOutboundDate", resourceCulture);
            }
        }
        
        internal static string ReturnJourney {
            get {
                return ResourceManager.GetString("ReturnJourney", resourceCulture);
            }
        }
        
        internal static string Saved {
            get {
                return ResourceManager.GetString("Saved", resourceCulture);
            }
        }
        
        internal static string SelectDestination {
            get {
                return ResourceManager.GetString("SelectDestination", resourceCulture);
            }
        }
        
        internal static string SelectOrigin {
            get {
                return ResourceManager.GetString("SelectOrigin", resourceCulture);
            }
        }
        
        internal static string SelectOutboundDate {
            get {
                return ResourceManager.GetString("SelectOutboundDate", resourceCulture);
            }
        }
        
        internal static string SelectPassengers {
            get {
                return ResourceManager.GetString("SelectPassengers", resourceCulture);
            }
        }
        
        internal static string SelectReturnDate {
            get {
                return ResourceManager.GetString("SelectReturnDate", resourceCulture);
            }
        }
        
        internal static string SelectService {
            get {
                return ResourceManager.GetString("SelectService", resourceCulture);
            }
        }
        
        internal static string SendingError {
            get {
                return ResourceManager.GetString("SendingError", resourceCulture);
            }
        }
        
        internal static string SignInToPurchaseTicket {
            get {
                return ResourceManager.GetString("SignInToPurchaseTicket", resourceCulture);
            }
        }
        
        internal static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        internal static string TermsAgreeToTheTerms {
            get {
                return ResourceManager.GetString("TermsAgreeToTheTerms", resourceCulture);
            }
        }
        
        internal static string TermsMustAgreeToTheTerms {
            get {
                return ResourceManager.GetString("TermsMustAgreeToTheTerms", resourceCulture);
            }
        }
        
        internal static string TicketExpired {
            get {
                return ResourceManager.GetString("TicketExpired", resourceCulture);
            }
        }
        
        internal static string TicketExpiredTitle {
            get {
                return ResourceManager.GetString("TicketExpiredTitle", resourceCulture);
            }
        }
        
        internal static string TicketNotAvailable {
            get {
                return ResourceManager.GetString("TicketNotAvailable", resourceCulture);
            }
        }
        
        internal static string TicketNotAvailableTitle {
            get {
                return ResourceManager.GetString("TicketNotAvailableTitle", resourceCulture);
            }
        }
        
        internal static string TicketTripExpired {
            get {
                return ResourceManager.GetString("TicketTripExpired", resourceCulture);
            }
        }
        
        internal static string TwitterFeed {
            get {
                return ResourceManager.GetString("TwitterFeed", resourceCulture);
            }
        }
        
        internal static string TwitterFeedTitle {
            get {
                return ResourceManager.GetString("TwitterFeedTitle", resourceCulture);
            }
        }
        
        internal static string UpdateDetailsTitle {
            get {
                return ResourceManager.GetString("UpdateDetailsTitle", resourceCulture);
            }
        }
        
        internal static string UsernameMissing {
            get {
                return ResourceManager.GetString("UsernameMissing", resourceCulture);
            }
        }
        
        internal static string ValidationCodeInvalidMessage {
            get {
                return ResourceManager.GetString("ValidationCodeInvalidMessage", resourceCulture);
            }
        }
        
        internal static string ValidationEnterCodeMessage {
            get {
                return ResourceManager.GetString("ValidationEnterCodeMessage", resourceCulture);
            }
        }
        
        internal static string ValidationTitle {
            get {
                return ResourceManager.GetString("ValidationTitle", resourceCulture);
            }
        }
        
        internal static string YourDetailsSaved {
            get {
                return ResourceManager.GetString("YourDetailsSaved", resourceCulture);
            }
        }
        
        internal static string YourSubscriptions {
            get {
                return ResourceManager.GetString("YourSubscriptions", resourceCulture);
            }
        }
    }
}
