/*
 * Write-side client for the data list service that sends deletes and record saves under
 * catalogs/{catalog}/datalists/{name} on the injected HttpClient. Failures surface through
 * EnsureSuccessAsync; nothing is returned on success.
 */
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.DataAccess.Extensions;

namespace TELTATRO.UI.DataAccess;

public class DataListWrite : IDataListWrite
{
    private readonly HttpClient _httpClient;

    public DataListWrite(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// Parameter order differs between the methods here (Update takes the ID first), so positional
    /// string arguments are easy to swap.
    /// </summary>
    public async Task Delete(string dataListName, string id, string dataListCatalogName)
    {
        var responseMessage = await _httpClient
            .DeleteAsync($"catalogs/{dataListCatalogName}/datalists/{dataListName}/{id}").ConfigureAwait(false);
        await responseMessage.EnsureSuccessAsync();
    }

    public async Task DeleteByQuery(string dataListName, string dataListCatalogName, string query)
    {
        var responseMessage = await _httpClient
            .PostAsJson($"catalogs/{dataListCatalogName}/datalists/{dataListName}/delete/ByQuery",
                new { query = query });
        await responseMessage.EnsureSuccessAsync();
    }

    /// <summary>
    /// Upsert POSTs and Update PUTs to the same {id} route with the same record body; the HTTP verb
    /// is the only difference between the two calls.
    /// </summary>
    public async Task Upsert(string dataListName, string id, string dataListCatalogName,
        IDictionary<string, object> record)
    {
        var responseMessage = await _httpClient
            .PostAsJson($"catalogs/{dataListCatalogName}/datalists/{dataListName}/{id}", record)
            .ConfigureAwait(false);

        await responseMessage.EnsureSuccessAsync();
    }

    public async Task Update(string id, string dataListCatalogName, string dataListName,
        IDictionary<string, object> record)
    {
        var responseMessage = await _httpClient
            .PutAsJson($"catalogs/{dataListCatalogName}/datalists/{dataListName}/{id}", record)
            .ConfigureAwait(false);

        await responseMessage.EnsureSuccessAsync();
    }
}
