// Stand-in for the CRUD query and write services that DataListQuery and DataListWrite call: a
// minimal API bound to 127.0.0.1 that keeps each catalog's data lists in a SQLite file.
using System.Text.Json;
using Microsoft.Data.Sqlite;
using TELTATRO.Data.Core.QueryParameters;
using TELTATRO.ServiceInfrastructure.ErrorHandling;

namespace CrudService;

public static class CrudServiceApp
{
    public record QueryBody(string Query);

    /// <summary>
    /// Settings: Port (0 picks a free one), AccessKey (the accessKey header must match it),
    /// DataDirectory (one SQLite file per catalog) and SeedFile (lists created on start when
    /// missing).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var settings = builder.Configuration;
        builder.WebHost.UseUrls($"http://127.0.0.1:{settings.GetValue("Port", 5180)}");
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var store = new DataListStore(Path.Combine(builder.Environment.ContentRootPath, settings["DataDirectory"] ?? "data"));
        var seedFile = settings["SeedFile"];
        if (!string.IsNullOrEmpty(seedFile)) store.Seed(Path.Combine(builder.Environment.ContentRootPath, seedFile));

        var app = builder.Build();
        app.Use(async (context, next) =>
        {
            try
            {
                if (context.Request.Headers["accessKey"] != settings["AccessKey"])
                    throw new DataListException(StatusCodes.Status401Unauthorized, "The access key is missing or wrong.");
                await next(context);
            }
            catch (Exception ex) when (ex is DataListException or SqliteException or JsonException or BadHttpRequestException)
            {
                context.Response.StatusCode = (ex as DataListException)?.StatusCode ?? StatusCodes.Status400BadRequest;
                await context.Response.WriteAsJsonAsync(new ServiceErrorResponse
                {
                    FriendlyMessage = ex.Message, DebugMessage = ex.GetType().Name, Timestamp = DateTime.UtcNow
                });
            }
        });

        var lists = app.MapGroup("catalogs/{catalog}/datalists");
        lists.MapGet("{list}", (string catalog, string list) => store.Select(catalog, list, null, null));
        lists.MapGet("{list}/{id}", (string catalog, string list, string id) =>
            Results.Json(store.Select(catalog, list, "_id", id).FirstOrDefault()));
        lists.MapGet("{list}/columnDefinitions", (string catalog, string list) => store.Columns(catalog, list));
        // The server decodes every escape of the path but an escaped "/", which is decoded here.
        lists.MapGet("{list}/find/{field}/{value}", (string catalog, string list, string field, string value) =>
            store.Select(catalog, list, field, value.Replace("%2F", "/", StringComparison.OrdinalIgnoreCase)));
        lists.MapPost("{list}/find/byfilter", (string catalog, string list, DataListItemsFilter filter) =>
            store.Filter(catalog, list, filter.FieldValues));
        lists.MapPost("find/ByQuery", (string catalog, QueryBody body) => store.Query(catalog, body.Query));
        lists.MapGet("{list}/foreignkey/{column}", (string catalog, string list, string column) =>
            store.ReferencedItems(catalog, list, column));
        lists.MapPost("{list}/{id}", (string catalog, string list, string id, Dictionary<string, JsonElement> record) =>
            store.Upsert(catalog, list, id, record));
        lists.MapPut("{list}/{id}", (string catalog, string list, string id, Dictionary<string, JsonElement> record) =>
            store.Update(catalog, list, id, record));
        lists.MapDelete("{list}/{id}", (string catalog, string list, string id) => store.Delete(catalog, list, id));
        lists.MapPost("{list}/delete/ByQuery", (string catalog, string list, QueryBody body) =>
            store.DeleteWhere(catalog, list, body.Query));
        app.MapPost("scalar/{catalog}", (string catalog, QueryBody body) =>
            new Dictionary<string, object> { ["result"] = store.Scalar(catalog, body.Query) });
        return app;
    }
}

public class DataListException(int statusCode, string message) : Exception(message)
{
    public int StatusCode { get; } = statusCode;
}
