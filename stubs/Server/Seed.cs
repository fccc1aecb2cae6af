// Stands in for the company back-end's reference data: the shapes of seed.json and the timetable import built from it.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Server;

public class Seed
{
    public SeedSettings Settings { get; set; }
    public Dictionary<string, OperatorSeed> Operators { get; set; }
    public List<RegionSeed> Regions { get; set; }
    public List<PassengerTypeSeed> PassengerTypes { get; set; }
    public JsonObject BookingConfiguration { get; set; }
    public List<AddOnSeed> AddOns { get; set; }
    /// <summary>Add-ons offered on each leg of a booking (the trip add-ons page); AddOns are the booking's own.</summary>
    public List<AddOnSeed> LegAddOns { get; set; }
    public List<PrepaidSeed> Prepaid { get; set; }
    public List<TicketSeed> Tickets { get; set; }
    public List<TagSeed> Tags { get; set; }
    public List<GroupSeed> Groups { get; set; }
    public List<PromoSeed> PromoCodes { get; set; }
    public JsonArray Documents { get; set; }
    public JsonArray News { get; set; }
    public JsonObject MapThemes { get; set; }
    public List<PlaceSeed> Places { get; set; }
}

public class SeedSettings
{
    public int TokenLifetimeSeconds { get; set; }
    public int RefreshTokenDays { get; set; }
    public string Currency { get; set; }
    public string Symbol { get; set; }
    public int SessionMinutes { get; set; }
    public int BarcodeRefreshMinutes { get; set; }
    public int OrdersPageSize { get; set; }
}

public class OperatorSeed
{
    public string Name { get; set; }
    public string Url { get; set; }
    public string Phone { get; set; }
}

public class RegionSeed
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Country { get; set; }
    public string Type { get; set; }
    public string PrimaryColor { get; set; }
    public string Image { get; set; }
    public string ImageInverse { get; set; }
    public string ImageFeatured { get; set; }
    public string ImageMasthead { get; set; }
    public bool HasPin { get; set; }
    public string TwitterHandle { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public JsonArray RunBy { get; set; }
    public List<StopSeed> Stops { get; set; }
    /// <summary>Each item: {Service, Journeys, Headways}; the headways are expanded into the service's departures.</summary>
    public JsonArray Services { get; set; }
    public List<ZoneSeed> Zones { get; set; }
    public List<VehicleSeed> Vehicles { get; set; }
    public JsonArray ServiceUpdates { get; set; }

    /// <summary>The timetable import (MibeNo DataImportRegionModel) as served to the app.</summary>
    public JsonObject Import { get; private set; }

    public StopSeed Stop(string atco) => Stops.Find(s => s.Id == atco);
    public bool HasBookableService => Services.Any(s => s["Service"]?["BookingOptions"] != null);

    public void Build(Seed seed)
    {
        var objects = new JsonArray();
        foreach (var entry in Services)
        {
            var service = entry["Service"].DeepClone().AsObject();
            var journeys = entry["Journeys"].DeepClone().AsArray();
            var departures = new JsonArray();
            foreach (var h in entry["Headways"].AsArray())
            {
                int journey = (int)h["Journey"];
                var first = TimeSpan.Parse((string)h["First"], CultureInfo.InvariantCulture);
                var last = TimeSpan.Parse((string)h["Last"], CultureInfo.InvariantCulture);
                for (var t = first; t <= last; t += TimeSpan.FromMinutes((int)h["Every"]))
                    departures.Add(new JsonObject
                    {
                        ["Id"] = (journey * 10000 + t.Hours * 100 + t.Minutes).ToString(CultureInfo.InvariantCulture),
                        ["BookingCapacity"] = h["Capacity"]?.DeepClone(),
                        ["DepartureTime"] = new DateTime(2000, 1, 1).Add(t).ToString("s", CultureInfo.InvariantCulture),
                        ["Journey"] = journey,
                        ["Days"] = h["Days"].DeepClone(),
                        ["JourneyCode"] = $"{t.Hours:00}{t.Minutes:00}"
                    });
            }
            service["Departures"] = departures;
            var stopIds = journeys.SelectMany(j => j["Items"].AsArray()).SelectMany(i => new[] { (string)i["From"]["Id"], (string)i["To"]?["Id"] })
                .Where(id => id != null).Distinct().ToList();
            foreach (var j in journeys)
                j["Route"] ??= new JsonArray(j["Items"].AsArray().Select(i => (JsonNode)Stop((string)i["From"]["Id"]).LatLng)
                    .Append(Stop((string)j["Items"].AsArray().Last()["To"]["Id"]).LatLng).ToArray());
            objects.Add(new JsonObject
            {
                ["Service"] = service,
                ["Journeys"] = journeys,
                ["Events"] = new JsonArray(),
                ["Stops"] = new JsonArray(stopIds.Select(id => (JsonNode)Stop(id).ImportJson()).ToArray())
            });
        }
        Import = new JsonObject
        {
            ["Region"] = new JsonObject
            {
                ["Id"] = Id, ["Name"] = Name, ["DisplayName"] = DisplayName, ["Description"] = Description, ["Country"] = Country,
                ["ImageMasthead"] = ImageMasthead, ["Image"] = Image, ["ImageInverse"] = ImageInverse,
                ["RailStations"] = new JsonArray(), ["Destinations"] = new JsonArray(), ["HasPin"] = HasPin, ["Destination"] = null,
                ["Type"] = Type, ["Location"] = new JsonObject { ["Latitude"] = Latitude, ["Longitude"] = Longitude }
            },
            ["Objects"] = objects
        };
        Timetable = new Timetable(this);
    }

    public Timetable Timetable { get; private set; }
}

public class StopSeed
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Locality { get; set; }
    public string Indicator { get; set; }
    public string Bearing { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string StopType { get; set; }
    public string BusStopType { get; set; }
    public string LatLng => string.Create(CultureInfo.InvariantCulture, $"{Latitude},{Longitude}");

    public JsonObject ImportJson() => new()
    {
        ["Id"] = Id, ["AtcoCode"] = Id, ["Name"] = Name, ["Languages"] = null,
        ["Location"] = new JsonObject { ["Latitude"] = Latitude, ["Longitude"] = Longitude },
        ["Bearing"] = Bearing, ["Indicator"] = Indicator, ["Locality"] = Locality,
        ["StopType"] = StopType, ["BusStopType"] = BusStopType, ["TimingStatus"] = "PTP"
    };

    /// <summary>The app's BusStopModel fields; Location as strings.</summary>
    public object Json(object timings = null) => new
    {
        Timings = timings,
        AtcoCode = Id, NaptanCode = Id, Name, Locality, Bearing, Indicator, BusStopType, StopType,
        Location = LocationJson,
        Languages = new object[0]
    };

    public object LocationJson => new { Latitude = Latitude.ToString(CultureInfo.InvariantCulture), Longitude = Longitude.ToString(CultureInfo.InvariantCulture) };

    public double MetresTo(double lat, double lng)
    {
        double r = 6371000, dLat = (lat - Latitude) * Math.PI / 180, dLng = (lng - Longitude) * Math.PI / 180;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Latitude * Math.PI / 180) * Math.Cos(lat * Math.PI / 180) * Math.Pow(Math.Sin(dLng / 2), 2);
        return 2 * r * Math.Asin(Math.Sqrt(a));
    }
}

public class ZoneSeed
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsPriority { get; set; }
    public int Order { get; set; }
    public List<string> Stops { get; set; }
    public List<string> Associated { get; set; }
}

public class VehicleSeed
{
    public int Id { get; set; }
    public string Ref { get; set; }
    public string Name { get; set; }
    public string Size { get; set; }
    public int SeatedCapacity { get; set; }
    public int WheelchairCapacity { get; set; }
    public bool WheelchairRamp { get; set; }
    public bool HasWifi { get; set; }
    public bool HasUSBChargingPort { get; set; }
    public bool HasAudioAnnouncements { get; set; }
    public bool Euro6Engine { get; set; }
    public bool ZeroEmissions { get; set; }
    public string Depot { get; set; }
    public string CleanedAt { get; set; }
}

public class PassengerTypeSeed
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public bool RequiresId { get; set; }
    public int Seats { get; set; }
    public int Passengers { get; set; }
    public int Order { get; set; }
    public JsonObject ExtraId { get; set; }
    public decimal Base { get; set; }
    public decimal PerZone { get; set; }
}

public class AddOnSeed
{
    public string Name { get; set; }
    public string Id { get; set; }
    public string Description { get; set; }
    public decimal Cost { get; set; }
}

public class PrepaidSeed
{
    public string Ref { get; set; }
    public DateTime PurchaseDate { get; set; }
    public Dictionary<string, int> Passengers { get; set; }
}

public class TicketSeed
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Content { get; set; }
    public string Terms { get; set; }
    public string Image { get; set; }
    /// <summary>The image itself (PNG, base64), as the back-end keeps an uploaded ticket image.</summary>
    public string ImageData { get; set; }
    public string Category { get; set; }
    public string Colour { get; set; }
    public string ColourSecondary { get; set; }
    public List<int> Regions { get; set; } = [];
    public List<int> Tags { get; set; } = [];
    public int? Group { get; set; }
    public bool Booking { get; set; }
    public int ValidMinutes { get; set; }
    public int ValidLength { get; set; }
    /// <summary>The validity window (StartDate, EndDate) in days from the server's today; none when null.</summary>
    public int? StartDays { get; set; }
    public int? EndDays { get; set; }
    public int Activations { get; set; }
    public int? MaximumAvailable { get; set; }
    public string ExternalTicketCode { get; set; }
    public string Theme { get; set; } = "None";
    public string Banner { get; set; } = "None";
    public List<string> ValidRoutes { get; set; } = [];
    public List<FareSeed> Fares { get; set; }
}

public class FareSeed
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; } = "Default";
    public decimal Price { get; set; }
    public int? MaximumPassengers { get; set; }
    public int? MaximumAvailable { get; set; }
    public int? ValidScans { get; set; }
}

public class TagSeed
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int Order { get; set; }
}

public class GroupSeed
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Image { get; set; }
    public int Region { get; set; }
    public bool Request { get; set; }
    public string Code { get; set; }
}

public class PromoSeed
{
    public string Code { get; set; }
    public int Percent { get; set; }
}

public class PlaceSeed
{
    public string PlaceId { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public List<string> Types { get; set; }
}
