/*
 * Crash-reporting contract: record exceptions, log messages, and attach keyed string, int or bool
 * values.
 */
namespace PelriTia.Services;

public interface IFirebaseCrashlyticsService
{
    void RecordException(Exception ex);
    void Log(params string[] messages);
    void RecordInfo(string key, string val);
    void RecordInfo(string key, int val);
    void RecordInfo(string key, bool val);
}
