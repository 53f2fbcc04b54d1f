/*
 * Checks that registering both blicks from configuration alone supplies every service the listed
 * pages and components inject. Each one is rendered with the fewest parameters it needs, against
 * the shared CRUD server. A second test starts the registered hosted services: an empty configured
 * Syncfusion key leaves RegisteredKey null, and a non-empty key is registered as given. The class
 * derives from BunitContext directly rather than BlickTestContext, so each test adds its own
 * registrations with the fixture's settings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Syncfusion.Licensing;
using TELTATRO.UI.Components;
using TELTATRO.UI.Components.Pages;
using TELTATRO.UI.Core.Model;
using TELTATRO.UI.Core.Model.FieldDefinitions;
using Basic = TELTATRO.UI.Components.Basic;

namespace TELTATRO.UI.Tests.Components;

/// <summary>
/// Both blicks' ConfigureServices register all that their pages and components inject.
/// </summary>
[Collection(CrudServiceCollection.Name)]
public class RegistrationTests(CrudServiceFixture crud) : BunitContext
{
    private static readonly GenericEditFieldModel[][] EditFields = [[new(new TextFieldDefinition("Name", DataInputType.Text))]];
    private static readonly GenericViewFieldModel[][] ViewFields = [[new(new TextFieldDefinition("Name", DataInputType.Text))]];

    /// <summary>
    /// list points a control at the Demo catalog's Country list. Child controls get only the
    /// catalog. dual copies list, then switches the type to Region and groups by DefinedListValue.
    /// </summary>
    public static TheoryData<Type, Dictionary<string, object>> Components()
    {
        var list = new Dictionary<string, object> { ["DataStoreName"] = CrudServiceFixture.Catalog, ["DefinedListType"] = "Country" };
        var child = new Dictionary<string, object> { ["DataStoreName"] = CrudServiceFixture.Catalog };
        var dual = new Dictionary<string, object>(list) { ["DefinedListType"] = "Region", ["GroupByFieldName"] = "DefinedListValue" };
        return new()
        {
            { typeof(ComponentsShowcase), [] },
            { typeof(Basic.Pages.FormsDemo), [] },
            { typeof(GenericRecordForm), new() { ["Fields"] = EditFields } },
            { typeof(GenericRecordView), new() { ["Fields"] = ViewFields } },
            { typeof(Basic.GenericRecordForm), new() { ["Fields"] = EditFields } },
            { typeof(Basic.GenericRecordView), new() { ["Fields"] = ViewFields } },
            { typeof(FormABTester), new() { ["ExperimentID"] = Guid.NewGuid() } },
            { typeof(DefinedListDropDown), list },
            { typeof(ChildDefinedListDropDown), child },
            { typeof(DefinedListComboBox), list },
            { typeof(ChildDefinedListComboBox), child },
            { typeof(DefinedListDropDownSF), list },
            { typeof(ChildDefinedListDropDownSF), child },
            { typeof(DefinedListComboBoxSF), list },
            { typeof(ChildDefinedListComboBoxSF), child },
            { typeof(DefinedListMultiSelectSF), list },
            { typeof(DefinedListEntrySF), list },
            { typeof(DualDefinedListDropDownSF), dual },
            { typeof(DualDefinedListComboBoxSF), dual },
        };
    }

    [Theory]
    [MemberData(nameof(Components))]
    public void Every_component_that_injects_a_service_renders(Type component, Dictionary<string, object> parameters)
    {
        // Using crud.Settings() points the service URLs and the access key at the running fixture
        // server.
        CrudServiceFixture.AddBlicks(Services, crud.Settings());
        JSInterop.Mode = JSRuntimeMode.Loose;

        // The component type is chosen at run time, so it is opened through a render fragment, as
        // RenderComponent does in BlickTestContext.
        var cut = Render(builder =>
        {
            builder.OpenComponent(0, component);
            foreach (var (name, value) in parameters) builder.AddAttribute(1, name, value);
            builder.CloseComponent();
        });

        // The real check is that rendering finishes without throwing.
        Assert.NotNull(cut.Markup);
    }

    [Fact]
    public async Task The_licence_activation_runs_with_the_host_and_registers_only_a_set_key()
    {
        // The empty key runs first, so its null result is not hidden by the key the second run
        // registers; RegisteredKey is read as a static value.
        foreach (var key in new[] { "", "key-from-settings" })
        {
            var settings = crud.Settings();
            settings["UIComponentsBlick:SyncfusionLicenseKey"] = key;
            // await using disposes each provider when its iteration ends.
            await using var services = CrudServiceFixture.AddBlicks(new ServiceCollection(), settings).BuildServiceProvider();

            // Each registered hosted service is started, since the activation is expected to run
            // only when they start.
            foreach (var hostedService in services.GetServices<IHostedService>()) await hostedService.StartAsync(CancellationToken.None);

            Assert.Equal(key == "" ? null : key, SyncfusionLicenseProvider.RegisteredKey);
        }
    }
}
