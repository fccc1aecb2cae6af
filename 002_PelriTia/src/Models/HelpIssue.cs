namespace PelriTia.Models;

/// <summary>
/// Type of help you require
/// </summary>
public enum HelpIssue
{
    /// <summary>
    /// Problems with the app
    /// </summary>
    App,
    
    /// <summary>
    /// Issues with the bus or driver
    /// </summary>
    Vehicle,
    
    /// <summary>
    /// Comments or issues about passengers
    /// </summary>
    Passenger,
    
    /// <summary>
    /// For lost items
    /// </summary>
    LostProperty,
    
    /// <summary>
    /// Help registering the app
    /// </summary>
    Registering,
    
    /// <summary>
    /// For new service requests
    /// </summary>
    RequestNewService,
    
    /// <summary>
    /// To remove your account
    /// </summary>
    DeleteAccount,
    
    /// <summary>
    /// Other issues
    /// </summary>
    Other,
    
    /// <summary>
    /// Complaint - categorizes help request as a complaint
    /// </summary>
    Complaint,
    
    /// <summary>
    /// Commendation - categorizes help request as a commendation
    /// </summary>
    Commendation,
    
    /// <summary>
    /// Suggestion - categorizes help request as a suggestion
    /// </summary>
    Suggestion,
    
    /// <summary>
    /// Driver contact issue
    /// </summary>
    DriverContact,
    
    /// <summary>
    /// Crash report
    /// </summary>
    Crash,
    
    /// <summary>
    /// Request to book a coach
    /// </summary>
    BookACoach,
    
    /// <summary>
    /// Booking related issues
    /// </summary>
    Booking,
    
    /// <summary>
    /// Request for a new ticket
    /// </summary>
    RequestNewTicket,
    
    /// <summary>
    /// Transfer of student accounts
    /// </summary>
    StudentTransfer,
    
    /// <summary>
    /// Problems with payment
    /// </summary>
    Payment,
    
    /// <summary>
    /// For testing purposes
    /// </summary>
    Test = 999
}
