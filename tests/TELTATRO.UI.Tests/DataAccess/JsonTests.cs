/*
 * Checks that ToJson writes decimal, double and float values with a dot and without trailing zeros
 * even under German culture, where the decimal separator is a comma, and that FromJson reads them
 * back.
 */
using System.Globalization;
using TELTATRO.UI.DataAccess.Extensions;

namespace TELTATRO.UI.Tests.DataAccess;

public class JsonTests
{
    [Fact]
    public void Numbers_are_written_without_trailing_zeros_and_with_a_dot_in_any_culture()
    {
        // The culture is saved and restored in finally, so the switch cannot leak into later tests
        // on the same thread.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var json = new Dictionary<string, object> { ["Price"] = 2.500m, ["Rate"] = 1.50d, ["Share"] = 0.25f, ["Count"] = 3, ["Name"] = "x" }.ToJson();

            Assert.Equal("""{"Price":2.5,"Rate":1.5,"Share":0.25,"Count":3,"Name":"x"}""", json);
            // Read back into object, Price must be a boxed double equal to 2.5; the decimal 2.500
            // written above has lost its zeros.
            Assert.Equal(2.5, json.FromJson<Dictionary<string, object>>()["Price"]);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
