using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.Common.OtherExtensions;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Components.Parts
{
    // COLUMN TYPES: https://learn.microsoft.com/en-us/dotnet/api/system.data.datacolumn.datatype?view=net-7.0
    /// <summary>
    /// Helper class that allows for preferred HTML input type "casting". Gets the DB type of the column and  maps it to a possible input field.
    /// </summary>
    public class HTMLInputTypeProvider
    {
        // Dictionary for mapping html input type to acceptable C# type to guarantee "valid" mapping
        private static readonly Dictionary<DataInputType, Type[]> _typesMap = new()
        {
            { DataInputType.Email, new[] { typeof(string) } },
            {
                DataInputType.Number,
                new[]
                {
                    typeof(string), typeof(short), typeof(short?), // Int16, Int16 nulable
                    typeof(int), typeof(int?), // Int32, Int32 nulable
                    typeof(long), typeof(long?), // Int64, Int64 nulable
                    typeof(float), typeof(float?), // Single, Single nulable
                    typeof(double), typeof(double?), // Double, Double nulable
                    typeof(decimal), typeof(decimal?) // Decimal, Decimal nulable
                }
            },
            { DataInputType.Password, new[] { typeof(string) } },
            { DataInputType.Text, new[] { typeof(string) } },
            { DataInputType.Url, new[] { typeof(string) } }
        };

        /// <summary>
        /// Determins if the preferredInputType given is valid for the specific field. If not then a valid input type is automatically selected!
        /// </summary>
        /// <param name="fieldName">The display name of the field.</param>
        /// <param name="preferredInputType">The preferred input type</param>
        /// <param name="columnType">The C# database column type</param>
        public DataInputType GetValidHTMLInputType(string fieldName, DataInputType preferredInputType, Type columnType)
        {
            // Check if combination of column type and given html type is valid - e.g. text db field as email html field :-)
            var validInputTypePair = _typesMap.FirstOrDefault(x => x.Key == preferredInputType && x.Value.Any(t =>
                t.GetDisplayName() == columnType.GetDisplayName()));

            // Text is the result whenever the preferred type fits the column type.
            var htmlInputType = DataInputType.Text;
            // FirstOrDefault returns a default pair on no match; comparing against an empty pair
            // detects that case.
            if (!validInputTypePair.Equals(new KeyValuePair<DataInputType, Type[]>()))
                htmlInputType = validInputTypePair.Key;
            else
            {
                // Autocadj the "best" field type: Number for a numeric column, else Text
                if (columnType.IsNumber())
                    htmlInputType = DataInputType.Number;
            }

            return htmlInputType;
        }
    }
}
