/*
 * Fetches a notification token and schedules notifications carrying data for a time.
 */
namespace PelriTia.Services;

public interface INotificationService
{
    Task<string> GetToken();
    Task ScheduleNotification(string IdType, int id, string title, string body, IDictionary<string, string> data, DateTime notifyTime);
}
