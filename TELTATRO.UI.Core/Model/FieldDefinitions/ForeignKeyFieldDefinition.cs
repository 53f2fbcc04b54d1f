/*
 * A string-typed field definition offered as a list of SelectListItem choices. It keeps the passed
 * list itself, so later changes to that list show through Items.
 */
using System.Collections.Generic;

namespace TELTATRO.UI.Core.Model.FieldDefinitions
{
    public class ForeignKeyFieldDefinition : FieldDefinition
    {
        public readonly IList<SelectListItem> Items;

        public ForeignKeyFieldDefinition(string name, DataInputType dataInputType,
            IList<SelectListItem> items, bool isRequired = false) : base(name, dataInputType, typeof(string), isRequired)
        {
            Items = items;
        }
    }
}
