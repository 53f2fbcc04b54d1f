/*
 * Read-side client for the data list service: each method sends one GET or POST under
 * catalogs/{catalog}/datalists, relative to the injected HttpClient's base address, and turns the
 * JSON reply into column definitions or into rows held as field-name dictionaries. Every call
 * checks the status before reading the body, so a failed request throws instead of yielding
 * partial data. Most methods report errors through EnsureSuccessAsync, which surfaces the server's
 * friendly message; GetScalarAsync uses the fuller service-exception mapping instead.
 */
using System.Net.Http;
using TELTATRO.Data.Core.QueryParameters;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.DataAccess.Extensions;
using Newtonsoft.Json;

namespace TELTATRO.UI.DataAccess;

public class DataListQuery : IDataListQuery
{
    private readonly HttpClient _httpClient;

    public DataListQuery(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Column metadata comes back as the Core.DataAccess type, not as the local ColumnDefinition
    /// class.
    /// </summary>
    public async Task<Core.DataAccess.ColumnDefinition[]> GetColumnDefinitions(string dataListCatalogName, string dataListName)
    {
        var responseMessage = await _httpClient.GetAsync(
            $"catalogs/{dataListCatalogName}/datalists/{dataListName}/columnDefinitions");

        await responseMessage.EnsureSuccessAsync();

        var body = await responseMessage.ReadContentAs<Core.DataAccess.ColumnDefinition[]>();

        return body;
    }

    public async Task<IDictionary<string, object>> GetDataList<TDataListIdentifierType>(
        string dataListCatalogName,
        string dataListName, TDataListIdentifierType id)
    {
        // The identifier type's default value is rejected as well as null, so an int ID of 0 or an
        // empty Guid never reaches the service.
        if (id == null || id.Equals(default(TDataListIdentifierType)))
        {
            throw new ArgumentException($"{dataListName} ID was null or empty");
        }

        // The ID goes into the path through its string form without escaping.
        var responseMessage =
            await _httpClient.GetAsync(
                $"catalogs/{dataListCatalogName}/datalists/{dataListName}/{id}");
        await responseMessage.EnsureSuccessAsync();
        var responseBody = await responseMessage.Content.ReadAsStringAsync();
        // Deserialized directly with Newtonsoft; a JSON null body yields an empty dictionary
        // rather than null.
        var body = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseBody);
        return body ?? new Dictionary<string, object>();
    }

    public async Task<IDictionary<string, object>[]> GetDataList(string dataListCatalogName, string dataListName)
    {
        var responseMessage =
            await _httpClient.GetAsync($"catalogs/{dataListCatalogName}/datalists/{dataListName}");
        await responseMessage.EnsureSuccessAsync();

        var body = await responseMessage.ReadContentAs<IDictionary<string, object>[]>();
        return body;
    }

    /// <summary>
    /// The query text travels in a POST body with a single query property rather than in the URL.
    /// </summary>
    public async Task<IDictionary<string, object>[]> GetDataListByQuery(string dataListCatalogName, string query)
    {
        var response = await _httpClient.PostAsJson($"catalogs/{dataListCatalogName}/datalists/find/ByQuery",
            new { query = query });

        await response.EnsureSuccessAsync();

        var result = await response.ReadContentAs<IDictionary<string, object>[]>();
        return result;
    }

    /// <summary>
    /// POSTs the query to scalar/{catalog} and expects an object whose 'result' entry holds the
    /// value, e.g. a reply of {"result": 42} gives 42 when TScalar is int.
    /// </summary>
    public async Task<TScalar> GetScalarAsync<TScalar>(string dataListCatalogName, string query)
    {
        const string url = "scalar/";

        var response = await _httpClient.PostAsJson(url + dataListCatalogName, new { query });
        // This endpoint maps failures to typed service exceptions, including
        // NotFoundServiceException on 404, unlike the other methods here.
        await response.EnsureSuccessStatusCodeOrThrowServiceException2();
        var result = await response.ReadContentAs<IDictionary<string, TScalar>>();

        return result["result"];
    }

    /// <summary>
    /// The filter object is serialized as the POST body of the find/byfilter route.
    /// </summary>
    public async Task<IDictionary<string, object>[]> GetDataList(string dataListCatalogName,
        string dataListName,
        DataListItemsFilter filter)
    {
        var responseMessage =
            await _httpClient.PostAsJson(
                $"catalogs/{dataListCatalogName}/datalists/{dataListName}/find/byfilter", filter);
        await responseMessage.EnsureSuccessAsync();

        var body = await responseMessage.ReadContentAs<IDictionary<string, object>[]>();

        return body;
    }

    public async Task<IDictionary<string, object>[]> GetByFieldValue(string dataListCatalogName, string dataListName,
        string fieldName, string value)
    {
        // Only the value is escaped, so characters such as '/' or spaces cannot split the path;
        // e.g. 'a/b' is sent as 'a%2Fb'. The field name goes in as given.
        var responseMessage = await _httpClient.GetAsync(
            $"catalogs/{dataListCatalogName}/datalists/{dataListName}/find/{fieldName}/{Uri.EscapeDataString(value)}");
        await responseMessage.EnsureSuccessAsync();

        var body = await responseMessage.ReadContentAs<IDictionary<string, object>[]>();
        return body;
    }

    /// <summary>
    /// Parameters come in a different order from the sibling methods, with the catalog last;
    /// positional string arguments must follow it.
    /// </summary>
    public async Task<IDictionary<string, object>[]> GetQuickViewReferencedItems(string dataListName,
        string foreignKeyColumnName, string dataListCatalogName)
    {
        var responseMessage = await _httpClient.GetAsync(
            $"catalogs/{dataListCatalogName}/datalists/{dataListName}/foreignkey/{foreignKeyColumnName}");

        await responseMessage.EnsureSuccessAsync();

        var body = await responseMessage.ReadContentAs<IDictionary<string, object>[]>();
        return body;
    }
}
