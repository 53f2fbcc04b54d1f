/*
 * Checks that FormABTester picks one of three content versions on a first visit, stores it in a
 * cookie named after the experiment, shows a stored version on later visits, shows a version
 * forced by the query string without reading or writing cookies, and refuses an empty experiment
 * id. The constructor makes JS interop strict, so any module call not set up here fails the test.
 * writeCookie and deleteCookie accept any arguments, while each test sets up getCookieValue for
 * the exact cookie name with its own result. _assigned holds the version the component reports
 * through OnVersionAssigned.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.UI.Components;

namespace TELTATRO.UI.Tests.Components;

/// <summary>
/// The tester keeps its version in the "ex_&lt;ExperimentID&gt;" cookie through cookieHelper.js,
/// which bunit's JS interop plays here.
/// </summary>
public class FormABTesterTests : BlickTestContext
{
    private static readonly Guid Experiment = new("11111111-2222-3333-4444-555555555555");
    /// <summary>
    /// getCookieValue is set up only for this exact argument, so this must be "ex_" followed by
    /// Experiment in its default string form.
    /// </summary>
    private const string Cookie = "ex_11111111-2222-3333-4444-555555555555";
    private readonly BunitJSModuleInterop _cookies;
    private string _assigned;

    public FormABTesterTests()
    {
        // Strict mode overrides the Loose mode set by the base constructor, so an unplanned JS
        // call throws instead of returning a default value.
        JSInterop.Mode = JSRuntimeMode.Strict;
        _cookies = JSInterop.SetupModule("./_content/TELTATRO.UI.Components/cookieHelper.js");
        _cookies.SetupVoid("CookieHelper.writeCookie", _ => true).SetVoidResult();
        _cookies.SetupVoid("CookieHelper.deleteCookie", _ => true).SetVoidResult();
    }

    private IRenderedComponent<FormABTester> RenderTester(Guid experiment) =>
        Render<FormABTester>(p => p
            .Add(t => t.ExperimentID, experiment)
            .Add(t => t.AContent, "<i>A</i>")
            .Add(t => t.BContent, "<i>B</i>")
            .Add(t => t.CContent, "<i>C</i>")
            .Add(t => t.OnVersionAssigned, v => _assigned = v));

    [Fact]
    public void A_first_visit_picks_a_version_and_saves_it()
    {
        // A null cookie value is a first visit with no saved version.
        _cookies.Setup<string>("CookieHelper.getCookieValue", Cookie).SetResult(null);

        var cut = RenderTester(Experiment);

        Assert.Contains(_assigned, new[] { "A", "B", "C" });
        Assert.Equal(_assigned, cut.Find("i").TextContent);
        // The write gets the cookie name, the chosen version and 365, in that order.
        Assert.Equal([Cookie, _assigned, 365], _cookies.VerifyInvoke("CookieHelper.writeCookie").Arguments);
    }

    [Fact]
    public void A_later_visit_shows_the_saved_version_and_reset_deletes_it()
    {
        _cookies.Setup<string>("CookieHelper.getCookieValue", Cookie).SetResult("B");

        var cut = RenderTester(Experiment);
        Assert.Equal("B", cut.Find("i").TextContent);
        _cookies.VerifyNotInvoke("CookieHelper.writeCookie");

        // ResetExperiment runs on the renderer's dispatcher through InvokeAsync.
        cut.InvokeAsync(cut.Instance.ResetExperiment);
        Assert.Equal([Cookie], _cookies.VerifyInvoke("CookieHelper.deleteCookie").Arguments);
    }

    [Fact]
    public void A_forced_version_is_shown_and_not_saved()
    {
        // Navigating before rendering puts forceFormVersion in the URI the component sees when it
        // starts.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/page?forceFormVersion=C");

        var cut = RenderTester(Experiment);

        Assert.Equal("C", cut.Find("i").TextContent);
        Assert.Equal("C", _assigned);
        _cookies.VerifyNotInvoke("CookieHelper.getCookieValue");
        _cookies.VerifyNotInvoke("CookieHelper.writeCookie");
    }

    /// <summary>
    /// Guid.Empty fails during rendering with ArgumentNullException.
    /// </summary>
    [Fact]
    public void An_experiment_needs_an_id() =>
        Assert.Throws<ArgumentNullException>(() => RenderTester(Guid.Empty));
}
