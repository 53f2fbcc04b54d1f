namespace TELTATRO.UI.Core.Compliance
{
    /// <summary>
    /// Column names that follow the naming convention; names with a leading underscore pass
    /// ColumnDefinition.IsValid without checks.
    /// </summary>
    public static class StandardColumns
    {
        /// <summary>
        /// This is the name of the ID column used by TELTATRO APIs
        /// </summary>
        public const string IDColumnName = "_id";

        /// <summary>
        /// Use this whenever you need a distinct reference for a row in a data list.
        /// Short for "External ID."
        /// Prefix with table name when defining a foreign key: CustomerID
        /// Auto-generated
        /// </summary>
        public const string FriendlyIDColumnName = "FriendlyID";

        /// <summary>
        /// Use this when you need to be able to reference a catalog item (or other record) by name, and also have the option to rename it.
        /// Prefix with table name when defining a foreign key: TestMethodName
        /// Required. Unique. Sortable.
        /// Auto-generated
        /// </summary>
        public const string FriendlyNameColumnName = "FriendlyName";

        /// <summary>
        /// Datetime when the row is created. Can be used for any standard attribute pattern convenience checking, reporting, etc.
        /// Must have Sortable enabled so reports can use this column.
        /// Auto-generated
        /// </summary> 
        public const string DateCreatedColumnName = "DateCreated";

        /// <summary>
        /// Always required, for good PT security diligence.
        /// Use this for row-level access control, and to disable deleting of catalog items by marking as non-deletable (see CatalogAPI constructor argument).
        /// </summary>
        public const string CreatedByColumnName = "CreatedBy";

        /// <summary>
        /// Datetime when the row is last updated. Can be used for any standard attribute pattern convenience checking, reporting, etc.
        /// Must have Sortable enabled so reports can use this column.
        /// If you override the automatic dates, then your override will not be replaced with a newer date when the API is queried.
        /// This is so that you can track when the last provisional versions were updated, for instance. If you are tracking provisional versions with the standard attributes pattern, however, then DateUpdated will still be updated whenever the provisional version is updated, and DateCreated will just track when it was first added.
        /// Auto-generated
        /// </summary>
        public const string DateUpdatedColumnName = "DateUpdated";

        /// <summary>
        /// Always required, for good PT security diligence.
        /// Use this for row-level access control, and to disable deleting of catalog items by marking as non-deletable (see CatalogAPI constructor argument).
        /// </summary>
        public const string UpdatedByColumnName = "UpdatedBy";

        /// <summary>
        /// Special column name to request row numbers from the backend 
        /// </summary>
        public const string RowNumberColumnName = "__rowNumber";
    }
}
