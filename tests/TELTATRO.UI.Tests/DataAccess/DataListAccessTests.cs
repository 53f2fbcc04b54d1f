/*
 * Integration tests that resolve IDataListQuery and IDataListWrite from the blicks' registration
 * and run them against the shared CRUD server and its seed data in the Demo catalog. They cover
 * reads by field value, by id, by SQL query, as a scalar and by filter; column definitions; and
 * upsert, update, delete and delete by query. They also cover how failures reach the caller: a
 * wrong key or a server error becomes a SimpleFriendlyException carrying the server's message, an
 * empty scalar becomes NotFoundServiceException, and a refused connection becomes
 * CouldNotConnectException. Each test builds its own provider, but the server and its data are
 * shared, so the writes use a new id, a new list type or a separate list.
 */
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.Data.Core.QueryParameters;
using TELTATRO.ServiceInfrastructure.ErrorHandling.Exceptions;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.Core.Exceptions;
using TELTATRO.UI.DataAccess;

namespace TELTATRO.UI.Tests.DataAccess;

/// <summary>
/// DataListQuery and DataListWrite through the registration, against the CRUD stand-in.
/// </summary>
[Collection(CrudServiceCollection.Name)]
public class DataListAccessTests(CrudServiceFixture crud)
{
    private const string Catalog = CrudServiceFixture.Catalog;

    [Fact]
    public async Task Reads_rows_by_field_value_by_id_by_query_and_scalar()
    {
        using var services = crud.BuildServices();
        var query = services.GetRequiredService<IDataListQuery>();

        // The seed Country rows come back in the order US, CA, DE.
        var countries = await query.GetByFieldValue(Catalog, "DefinedList", "DefinedListType", "Country");
        Assert.Equal(["US", "CA", "DE"], countries.Select(r => r["DefinedListValue"]));
        // The list type contains "/", "?" and "#", so reading it back checks that these characters
        // survive the round trip.
        await services.GetRequiredService<IDataListWrite>().Upsert("DefinedList", "dl-fit", Catalog,
            new Dictionary<string, object> { ["DefinedListType"] = "Fit/Size?#1", ["DefinedListValue"] = "M" });
        Assert.Equal("M", Assert.Single(await query.GetByFieldValue(Catalog, "DefinedList", "DefinedListType", "Fit/Size?#1"))["DefinedListValue"]);

        var ada = await query.GetDataList(Catalog, "Contact", "c-1");
        Assert.Equal("Ada Lovelace", ada["FriendlyName"]);

        // ORDER BY Age fixes the row order the assertion expects.
        var older = await query.GetDataListByQuery(Catalog, "SELECT FirstName FROM Contact WHERE Age > 40 ORDER BY Age");
        Assert.Equal(["Alan", "Grace"], older.Select(r => r["FirstName"]));

        // GetScalarAsync<int> returns the single value as an int: 3 seed contacts have a
        // FriendlyID starting with C.
        Assert.Equal(3, await query.GetScalarAsync<int>(Catalog, "SELECT COUNT(*) FROM Contact WHERE FriendlyID LIKE 'C%'"));

        // A row must match every field value in the filter; here that is type Color with the
        // default flag set, which gives one row.
        var filter = new DataListItemsFilter { FieldValues = { ["DefinedListType"] = "Color", ["DefinedListDefault"] = true } };
        // The filter overload is called on the concrete DataListQuery.
        var defaultColor = await ((DataListQuery)query).GetDataList(Catalog, "DefinedList", filter);
        Assert.Equal("G", Assert.Single(defaultColor)["DefinedListValue"]);

        // Unlike the reads above, which take the catalog first, this call takes the list name,
        // then the field name, then the catalog.
        var referrers = await query.GetQuickViewReferencedItems("Contact", "ContactID", Catalog);
        Assert.Equal("C001", Assert.Single(referrers)["FriendlyID"]);
    }

    [Fact]
    public async Task Column_definitions_come_with_their_display_names()
    {
        using var services = crud.BuildServices();
        var columns = await services.GetRequiredService<IDataListQuery>().GetColumnDefinitions(Catalog, "Contact");

        var firstName = columns.Single(c => c.Name == "FirstName");
        Assert.Equal("First Name", firstName.DisplayName);
        Assert.Equal(typeof(bool), columns.Single(c => c.Name == "IsActive").Type);
    }

    [Fact]
    public async Task Upsert_update_and_delete_change_what_is_read()
    {
        using var services = crud.BuildServices();
        var query = services.GetRequiredService<IDataListQuery>();
        var write = services.GetRequiredService<IDataListWrite>();
        var id = Guid.NewGuid().ToString();

        // A fresh GUID id makes the upsert insert a new row.
        await write.Upsert("Contact", id, Catalog, new Dictionary<string, object> { ["FirstName"] = "Edsger", ["Age"] = 72 });
        Assert.Equal("Edsger", (await query.GetDataList(Catalog, "Contact", id))["FirstName"]);

        await write.Update(id, Catalog, "Contact", new Dictionary<string, object> { ["Age"] = 73 });
        var row = await query.GetDataList(Catalog, "Contact", id);
        // The Age sent as int 73 comes back as a long, and the FirstName check shows that the
        // fields Update did not send are kept.
        Assert.Equal(73L, row["Age"]);
        Assert.Equal("Edsger", row["FirstName"]);

        await write.Delete("Contact", id, Catalog);
        // A read by a deleted id gives an empty row rather than throwing.
        Assert.Empty(await query.GetDataList(Catalog, "Contact", id));
        Assert.DoesNotContain((await query.GetDataList(Catalog, "Contact")), r => (string)r["_id"] == id);
    }

    [Fact]
    public async Task Delete_by_query_removes_the_rows_it_selects()
    {
        using var services = crud.BuildServices();
        var write = services.GetRequiredService<IDataListWrite>();
        await write.Upsert("Scratch", "s-1", Catalog, new Dictionary<string, object> { ["Size"] = 1 });
        await write.Upsert("Scratch", "s-2", Catalog, new Dictionary<string, object> { ["Size"] = 5 });

        // The condition is given without WHERE; only s-2, with Size 5, matches it.
        await write.DeleteByQuery("Scratch", Catalog, "Size > 2");

        var left = await services.GetRequiredService<IDataListQuery>().GetDataList(Catalog, "Scratch");
        Assert.Equal("s-1", Assert.Single(left)["_id"]);
    }

    [Fact]
    public async Task A_wrong_access_key_reaches_the_caller_as_the_servers_friendly_message()
    {
        // Only the key is wrong and the URL is right, so the server answers and its message
        // becomes the exception's message.
        using var services = crud.BuildServices(accessKey: "wrong");

        var error = await Assert.ThrowsAsync<SimpleFriendlyException>(() =>
            services.GetRequiredService<IDataListQuery>().GetDataList(Catalog, "Contact"));
        Assert.Equal("The access key is missing or wrong.", error.Message);
    }

    [Fact]
    public async Task A_server_error_with_a_friendly_message_reaches_the_caller()
    {
        using var services = crud.BuildServices();
        var query = services.GetRequiredService<IDataListQuery>();

        // For an unknown list, the server's message names both the list and the catalog.
        var missing = await Assert.ThrowsAsync<SimpleFriendlyException>(() =>
            query.GetByFieldValue(Catalog, "NoSuchList", "DefinedListType", "Country"));
        Assert.Equal("The data list 'NoSuchList' was not found in catalog 'Demo'.", missing.Message);

        // Deleting an id that does not exist also fails as SimpleFriendlyException.
        await Assert.ThrowsAsync<SimpleFriendlyException>(() =>
            services.GetRequiredService<IDataListWrite>().Delete("Contact", "no-such-row", Catalog));
    }

    [Fact]
    public async Task A_scalar_that_finds_nothing_is_not_found()
    {
        using var services = crud.BuildServices();

        // WHERE 0 selects no rows, so there is no scalar value to return.
        await Assert.ThrowsAsync<NotFoundServiceException>(() =>
            services.GetRequiredService<IDataListQuery>().GetScalarAsync<int>(Catalog, "SELECT Age FROM Contact WHERE 0"));
    }

    [Fact]
    public async Task A_refused_connection_is_a_could_not_connect_exception()
    {
        // Binding to port 0 and then stopping leaves a port that was just free and now has no
        // listener, so the client's connection is refused.
        using var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var services = crud.BuildServices(baseUrl: $"http://127.0.0.1:{closedPort}");

        await Assert.ThrowsAsync<CouldNotConnectException>(() =>
            services.GetRequiredService<IDataListQuery>().GetDataList(Catalog, "Contact"));
    }
}
