/*
 * Declares asynchronous writes to a named data list in a catalog: delete by id or by query,
 * update, and upsert of a record given as field-name-to-value pairs. Argument order differs
 * between the methods.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELTATRO.UI.Core.DataAccess
{
    public interface IDataListWrite
    {
        public Task Delete(string dataListName, string id, string dataListCatalogName);

        public Task Update(string id, string dataListCatalogName, string dataListName,
            IDictionary<string, object> record);

        public Task Upsert(string dataListName, string id,
            string dataListCatalogName, IDictionary<string, object> record);

        public Task DeleteByQuery(string dataListName, string dataListCatalogName, string query);
    }
}
