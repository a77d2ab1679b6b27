// Replacement for the program's REST server, which cannot be had here. It serves the API that
// the models in src/Models call (shared/API.md) on http://localhost:5000, base path /api, with
// all data held in memory: users and workshops come from seed.json beside this file, everything
// else is created through the API and is gone when the server stops.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), json)!;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://localhost:5000");
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
var app = builder.Build();

var tokens = new Dictionary<string, SeedUser>();
var entries = new List<Entry>();
var dayTexts = new List<DayText>();
var cars = new List<Car>();
var bookings = new List<Booking>();
var nextId = 1;

var entrySortKeys = new Dictionary<string, Func<Entry, object>>
{
    ["id"] = e => e.Id,
    ["created_at"] = e => e.CreatedAt,
    ["updated_at"] = e => e.UpdatedAt,
    ["status"] = e => e.Status,
    ["date_of_delivery"] = e => e.DateOfDelivery,
    ["date_of_pickup"] = e => e.DateOfPickup,
    ["customer"] = e => e.Customer ?? "",
    ["vehicle"] = e => e.Vehicle ?? "",
    ["repair_description"] = e => e.RepairDescription ?? "",
    ["inspection"] = e => e.Inspection,
};

// One request at a time, so the lists need no locks of their own.
var gate = new SemaphoreSlim(1);
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try { await next(context); }
    finally { gate.Release(); }
});

// Sign-in (unversioned base)
app.MapPost("/api/login", (Credentials credentials) =>
{
    var user = seed.Users.FirstOrDefault(u => string.Equals(u.Email, credentials.Email, StringComparison.OrdinalIgnoreCase) && u.Password == credentials.Password);
    if (user == null)
        return Error(401, "E-Mail-Adresse oder Passwort ist falsch.");
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20));
    tokens[token] = user;
    return Results.Ok(new { Token = token, User = UserJson(user) });
});

app.MapPost("/api/logout", (HttpContext http) =>
{
    var user = UserOf(http);
    if (user == null)
        return Error(401, "Nicht angemeldet.");
    tokens.Remove(TokenOf(http));
    return Results.Ok(new { Message = "Abgemeldet." });
});

app.MapGet("/api/user", (HttpContext http) => UserOf(http) is SeedUser user ? Results.Ok(UserJson(user)) : Error(401, "Nicht angemeldet."));

// Data (versioned base): a valid token, and under workshops/{workshop} one of the user's workshops
var data = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
{
    var user = UserOf(context.HttpContext);
    if (user == null)
        return Error(401, "Nicht angemeldet.");
    if (context.HttpContext.Request.RouteValues.TryGetValue("workshop", out var workshop) && !user.Workshops.Contains(workshop as string ?? ""))
        return Error(403, "Diese Werkstatt gehört nicht zum Benutzer.");
    return await next(context);
});

data.MapGet("/workshops", (HttpContext http) => seed.Workshops.Where(w => UserOf(http)!.Workshops.Contains(w.Id)));

var workshopData = data.MapGroup("/workshops/{workshop}");

// Entries
workshopData.MapGet("/entries", (string workshop, string? search, string? sort, string? order, string? date, int? page, [FromQuery(Name = "per-page")] int? perPage) =>
{
    IEnumerable<Entry> list = entries.Where(e => e.WorkshopId == workshop);
    if (!string.IsNullOrEmpty(search))
        list = list.Where(e => (e.Customer ?? "").Contains(search, StringComparison.OrdinalIgnoreCase) || (e.Vehicle ?? "").Contains(search, StringComparison.OrdinalIgnoreCase));
    if (date != null)
    {
        if (ParseDate(date) is not DateTime day)
            return Error(422, "Ungültiges Datum.");
        list = list.Where(e => e.DateOfDelivery.Date == day);
    }
    if (!entrySortKeys.TryGetValue(sort ?? "id", out var key))
        return Error(422, "Ungültige Sortierung.");
    list = order == "desc" ? list.OrderByDescending(key).ThenByDescending(e => e.Id) : list.OrderBy(key).ThenBy(e => e.Id);

    if (page == null)
        return Results.Ok(list.Select(WithCount));
    var pageSize = perPage ?? 20;
    if (page < 1 || pageSize < 1)
        return Error(422, "Ungültige Seite.");
    var total = list.Count();
    return Results.Ok(new
    {
        CurrentPage = page,
        LastPage = Math.Max(1, (total + pageSize - 1) / pageSize),
        PerPage = pageSize,
        Total = total,
        Data = list.Skip((page.Value - 1) * pageSize).Take(pageSize).Select(WithCount),
    });
});

workshopData.MapPost("/entries", (string workshop, Entry input) =>
    EntryInvalid(input) ?? Results.Json(WithCount(Add(entries, input, workshop)), statusCode: 201));

workshopData.MapGet("/entries/{id:int}", (string workshop, int id) =>
    Find(entries, workshop, id) is Entry entry ? Results.Ok(WithCount(entry)) : NotFound());

workshopData.MapPut("/entries/{id:int}", (string workshop, int id, Entry input) =>
    Find(entries, workshop, id) is Entry entry ? EntryInvalid(input) ?? Results.Ok(WithCount(Replace(entries, entry, input))) : NotFound());

workshopData.MapDelete("/entries/{id:int}", (string workshop, int id) =>
{
    if (Find(entries, workshop, id) is not Entry entry)
        return NotFound();
    entries.Remove(entry);
    bookings.RemoveAll(b => b.EntryId == entry.Id);
    return Results.NoContent();
});

// Day texts, addressed by their day
workshopData.MapGet("/day-texts", (string workshop) => dayTexts.Where(d => d.WorkshopId == workshop).OrderBy(d => d.Date));

workshopData.MapPost("/day-texts", (string workshop, DayTextInput input) =>
{
    if (ParseDate(input.Date) is not DateTime day)
        return Error(422, "Ungültiges Datum.");
    if (FindDayText(workshop, input.Date) != null)
        return Error(422, "Für diesen Tag gibt es schon einen Tagestext.");
    var dayText = Add(dayTexts, new DayText { Date = day, Text = input.Text ?? "", Color = input.Color ?? "" }, workshop);
    return Results.Json(dayText, statusCode: 201);
});

workshopData.MapGet("/day-texts/{date}", (string workshop, string date) =>
    FindDayText(workshop, date) is DayText dayText ? Results.Ok(dayText) : NotFound());

workshopData.MapPut("/day-texts/{date}", (string workshop, string date, DayTextInput input) =>
    FindDayText(workshop, date) is DayText dayText
        ? Results.Ok(Replace(dayTexts, dayText, new DayText { Date = dayText.Date, Text = input.Text ?? "", Color = input.Color ?? "" }))
        : NotFound());

workshopData.MapDelete("/day-texts/{date}", (string workshop, string date) =>
    FindDayText(workshop, date) is DayText dayText && dayTexts.Remove(dayText) ? Results.NoContent() : NotFound());

// Replacement cars; a deleted car is only marked, so the bookings keep it
workshopData.MapGet("/replacement-cars", (string workshop, string? inactive) =>
    cars.Where(c => c.WorkshopId == workshop && !c.Deleted && (inactive != "0" || !c.Inactive)));

workshopData.MapPost("/replacement-cars", (string workshop, Car input) =>
    CarInvalid(input) ?? Results.Json(Add(cars, input, workshop), statusCode: 201));

workshopData.MapGet("/replacement-cars/{id:int}", (string workshop, int id) =>
    FindCar(workshop, id) is Car car ? Results.Ok(car) : NotFound());

workshopData.MapPut("/replacement-cars/{id:int}", (string workshop, int id, Car input) =>
    FindCar(workshop, id) is Car car ? CarInvalid(input) ?? Results.Ok(Replace(cars, car, input)) : NotFound());

workshopData.MapDelete("/replacement-cars/{id:int}", (string workshop, int id) =>
{
    if (FindCar(workshop, id) is not Car car)
        return NotFound();
    car.Deleted = true;
    return Results.NoContent();
});

// Replacement car entries (bookings), each answered with its entry and car
workshopData.MapGet("/replacement-car-entries", (string workshop, [FromQuery(Name = "entry-id")] int? entryId, [FromQuery(Name = "replacement-car-id")] int? carId,
    [FromQuery(Name = "datetime-start")] string? start, [FromQuery(Name = "datetime-end")] string? end) =>
{
    DateTime? startTime = null, endTime = null;
    if (start != null && (startTime = ParseDateTime(start)) == null || end != null && (endTime = ParseDateTime(end)) == null)
        return Error(422, "Ungültiger Zeitpunkt.");
    return Results.Ok(bookings
        .Where(b => b.WorkshopId == workshop && (entryId == null || b.EntryId == entryId) && (carId == null || b.ReplacementCarId == carId)
            && (startTime == null || b.To > startTime) && (endTime == null || b.From < endTime))
        .OrderBy(b => b.From).ThenBy(b => b.Id)
        .Select(WithEntryAndCar));
});

workshopData.MapPost("/replacement-car-entries", (string workshop, Booking input) =>
    BookingInvalid(workshop, input, null) ?? Results.Json(WithEntryAndCar(Add(bookings, input, workshop)), statusCode: 201));

workshopData.MapPut("/replacement-car-entries/{id:int}", (string workshop, int id, Booking input) =>
    Find(bookings, workshop, id) is Booking booking
        ? BookingInvalid(workshop, input, booking) ?? Results.Ok(WithEntryAndCar(Replace(bookings, booking, input)))
        : NotFound());

workshopData.MapDelete("/replacement-car-entries/{id:int}", (string workshop, int id) =>
    Find(bookings, workshop, id) is Booking booking && bookings.Remove(booking) ? Results.NoContent() : NotFound());

app.Run();

IResult Error(int status, string message) => Results.Json(new { Message = message }, statusCode: status);

IResult NotFound() => Error(404, "Nicht gefunden.");

string TokenOf(HttpContext http)
{
    var header = http.Request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") ? header["Bearer ".Length..] : "";
}

SeedUser? UserOf(HttpContext http) => tokens.GetValueOrDefault(TokenOf(http));

object UserJson(SeedUser user) => new { user.Id, user.Name, user.Email, user.Verified };

// Date-times are stored as sent, without an offset; the server's own stamps are to the second.
DateTime Now()
{
    var now = DateTime.Now;
    return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
}

DateTime? ParseDate(string? text) =>
    DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : null;

DateTime? ParseDateTime(string text) =>
    DateTime.TryParseExact(text, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time : null;

T? Find<T>(List<T> list, string workshop, int id) where T : Item => list.FirstOrDefault(x => x.WorkshopId == workshop && x.Id == id);

Car? FindCar(string workshop, int id) => Find(cars, workshop, id) is Car car && !car.Deleted ? car : null;

DayText? FindDayText(string workshop, string? date) =>
    ParseDate(date) is DateTime day
        ? dayTexts.FirstOrDefault(d => d.WorkshopId == workshop && d.Date == day)
        : null;

T Add<T>(List<T> list, T item, string workshop) where T : Item
{
    item.Id = nextId++;
    item.WorkshopId = workshop;
    item.CreatedAt = item.UpdatedAt = Now();
    list.Add(item);
    return item;
}

T Replace<T>(List<T> list, T old, T item) where T : Item
{
    item.Id = old.Id;
    item.WorkshopId = old.WorkshopId;
    item.CreatedAt = old.CreatedAt;
    item.UpdatedAt = Now();
    list[list.IndexOf(old)] = item;
    return item;
}

IResult? EntryInvalid(Entry input) =>
    string.IsNullOrWhiteSpace(input.Customer) || string.IsNullOrWhiteSpace(input.Vehicle) ? Error(422, "Kunde und Fahrzeug müssen gefüllt sein.") : null;

IResult? CarInvalid(Car input) => string.IsNullOrWhiteSpace(input.Name) ? Error(422, "Der Name muss gefüllt sein.") : null;

// A booking keeps its car after the car was deleted; a new booking needs a car that is not.
IResult? BookingInvalid(string workshop, Booking input, Booking? old)
{
    if (Find(entries, workshop, input.EntryId) == null)
        return Error(422, "Unbekannter Eintrag.");
    if (FindCar(workshop, input.ReplacementCarId) == null && (old == null || old.ReplacementCarId != input.ReplacementCarId))
        return Error(422, "Unbekannter Ersatzwagen.");
    if (input.From > input.To)
        return Error(422, "Der Beginn muss vor dem Ende liegen.");
    return null;
}

Entry WithCount(Entry entry)
{
    entry.ReplacementCarEntriesCount = bookings.Count(b => b.EntryId == entry.Id);
    return entry;
}

Booking WithEntryAndCar(Booking booking)
{
    booking.Entry = WithCount(entries.First(e => e.Id == booking.EntryId));
    booking.ReplacementCar = cars.First(c => c.Id == booking.ReplacementCarId);
    return booking;
}

record Seed(List<Workshop> Workshops, List<SeedUser> Users);

record Workshop(string Id, string Name);

record SeedUser(int Id, string Name, string Email, string Password, bool Verified, List<string> Workshops);

record Credentials(string? Email, string? Password);

record DayTextInput(string? Date, string? Text, string? Color);

abstract class Item
{
    public int Id { get; set; }
    public string WorkshopId { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
}

class Entry : Item
{
    public DateTime DateOfDelivery { get; set; }
    public DateTime DateOfPickup { get; set; }
    public bool Waiting { get; set; }
    public int Status { get; set; }
    public int CarStatus { get; set; }
    public string? Customer { get; set; }
    public string? Vehicle { get; set; }
    public string? RepairDescription { get; set; }
    public bool Inspection { get; set; }
    public bool Done { get; set; }
    public int ReplacementCarEntriesCount { get; set; }
}

class DayText : Item
{
    public DateTime Date { get; set; }
    public string Text { get; set; } = "";
    public string Color { get; set; } = "";
}

class Car : Item
{
    public string? Name { get; set; }
    public string? RegistrationNumber { get; set; }
    public string? CalendarColor { get; set; }
    public bool Inactive { get; set; }
    [JsonIgnore]
    public bool Deleted { get; set; }
}

class Booking : Item
{
    public int EntryId { get; set; }
    public int ReplacementCarId { get; set; }
    public DateTime From { get; set; }
    public DateTime To { get; set; }
    public Entry? Entry { get; set; }
    public Car? ReplacementCar { get; set; }
}
