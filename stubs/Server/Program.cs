// Stands in for the company back-end, Google Places/Directions and the card-payment page: one loopback web server.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server;

public static class ServerHost
{
    public static async Task Main(string[] args) => await Build(args).RunAsync();

    /// <summary>
    /// Starts the server on http://127.0.0.1:{port}; port 0 takes a free one. The address is
    /// app.Urls.First(); extra args are configuration, e.g. "--TokenLifetimeSeconds=5".
    /// </summary>
    public static async Task<WebApplication> StartAsync(int port = 0, params string[] args)
    {
        var app = Build([.. args, $"--urls=http://127.0.0.1:{port}"]);
        await app.StartAsync();
        return app;
    }

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Converters.Add(new LocalTimeConverter());
        });
        builder.Services.AddSingleton(new State(builder.Configuration));
        var app = builder.Build();
        var state = app.Services.GetRequiredService<State>();

        // One request at a time keeps the in-memory state consistent; validation and business
        // errors become HTTP 400 with {message, error_description, modelState}.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try { await next(); }
            catch (ApiError e)
            {
                ctx.Response.StatusCode = 400;
                var modelState = new Dictionary<string, string>();
                if (e.Field != null) modelState[e.Field] = e.Message;
                await ctx.Response.WriteAsJsonAsync(new { message = e.Message, error_description = e.Message, modelState });
            }
            finally { gate.Release(); }
        });

        AuthEndpoints.Map(app, state);
        ContentEndpoints.Map(app, state);
        TicketEndpoints.Map(app, state);
        BookingEndpoints.Map(app, state);
        DmsEndpoints.Map(app, state);
        return app;
    }
}

/// <summary>Times go out as local ISO text without an offset, as the app reads them.</summary>
class LocalTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeLocal).ToLocalTime();

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        writer.WriteStringValue((value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value).ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture));
}
