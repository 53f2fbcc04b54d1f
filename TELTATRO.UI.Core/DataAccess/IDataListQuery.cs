/*
 * Declares asynchronous reads against named data lists held in catalogs. Rows come back as arrays
 * of field-name-to-value dictionaries, and the interface also returns ColumnDefinition metadata
 * and single scalar results. Every method takes a catalog name, but its position varies, since
 * GetQuickViewReferencedItems takes it last. The generic GetDataList returns a single row for a
 * typed identifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELTATRO.UI.Core.DataAccess
{
    public interface IDataListQuery
    {
        public Task<IDictionary<string, object>[]> GetByFieldValue(string dataListCatalogName, string dataListName,
            string fieldName,
            string value);

        public Task<IDictionary<string, object>[]> GetDataList(string dataListCatalogName, string dataListName);

        public Task<IDictionary<string, object>> GetDataList<TDataListIdentifierType>(string dataListCatalogName, 
            string dataListName,
            TDataListIdentifierType id);

        public Task<IDictionary<string, object>[]> GetDataListByQuery(string dataListCatalogName, string query);

        public Task<IDictionary<string, object>[]> GetQuickViewReferencedItems(string dataListName,
            string foreignKeyColumnName, string dataListCatalogName);

        public Task<ColumnDefinition[]> GetColumnDefinitions(string dataListCatalogName, string dataListName);

        public Task<TScalar> GetScalarAsync<TScalar>(string dataListCatalogName, string query);
    }
}
