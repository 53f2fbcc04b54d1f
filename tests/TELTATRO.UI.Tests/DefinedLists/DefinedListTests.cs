/*
 * Renders each defined-list component with bUnit against the CRUD service fixture, whose catalog
 * data store holds seeded DefinedList rows of types such as Country, Region and Color. Lists load
 * asynchronously, so most checks sit inside WaitForAssertion with a ten-second limit. Callbacks
 * append their arguments to _picked and _values, which start empty for each test because xUnit
 * builds a new class instance per test. Parent and child lists are linked by an explicit Bind call
 * after rendering; after that, each parent pick makes the child reload that item's list.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TELTATRO.Common.ErrorHandling.Exceptions;
using TELTATRO.UI.Components;
using TELTATRO.UI.Core.DataAccess;
using TELTATRO.UI.Core.Model;

namespace TELTATRO.UI.Tests.DefinedLists;

/// <summary>
/// The defined-list components on the CRUD stand-in's seeded "DefinedList" rows.
/// </summary>
[Collection(CrudServiceCollection.Name)]
public class DefinedListTests(CrudServiceFixture crud) : BlickTestContext(crud.Settings())
{
    /// <summary>
    /// The fixture's catalog, used as the DataStoreName of every list.
    /// </summary>
    private const string Demo = CrudServiceFixture.Catalog;
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly List<DefinedListItem> _picked = [];
    private readonly List<string> _values = [];

    /// <summary>
    /// Trims each option's text, so whitespace in the markup does not affect the comparisons.
    /// </summary>
    private static List<string> Texts(IEnumerable<IElement> options) => options.Select(o => o.TextContent.Trim()).ToList();

    /// <summary>
    /// Each row holds a plain list type, its child type, a delegate that binds child to parent, and
    /// a delegate that rebuilds the parent's options. The delegates take object because the
    /// instances are only found by their runtime type.
    /// </summary>
    public static TheoryData<Type, Type, Action<object, object>, Func<object, Task>> PlainLists => new()
    {
        { typeof(DefinedListDropDown), typeof(ChildDefinedListDropDown), (c, p) => ((ChildDefinedListDropDown)c).BindParentDropDown((DefinedListDropDown)p),
            p => ((DefinedListDropDown)p).RebuildDropDownOptions() },
        { typeof(DefinedListComboBox), typeof(ChildDefinedListComboBox), (c, p) => ((ChildDefinedListComboBox)c).BindParentComboBox((DefinedListComboBox)p),
            p => ((DefinedListComboBox)p).RebuildComboBoxOptions() },
    };

    [Theory]
    [MemberData(nameof(PlainLists))]
    public void A_list_shows_its_type_in_sort_order_with_the_default_chosen_and_its_child_follows_each_choice(
        Type list, Type childList, Action<object, object> bind, Func<object, Task> rebuild)
    {
        var cut = Render(b =>
        {
            b.OpenComponent(0, list);
            b.AddAttribute(1, "DataStoreName", Demo);
            b.AddAttribute(2, "DefinedListType", "Country");
            // Loading starts only with the explicit rebuild below, after the child has been bound,
            // so the child sees the parent's first load.
            b.AddAttribute(3, "DoNotLoadDropDownItemsOnRender", true);
            b.AddAttribute(4, "SelectedItemChanged", Callback<DefinedListItem>(_picked.Add));
            b.CloseComponent();
            b.OpenComponent(5, childList);
            b.AddAttribute(6, "DataStoreName", Demo);
            b.CloseComponent();
        });
        var (parent, child) = (cut.FindAll("select")[0], cut.FindAll("select")[1]);
        bind(cut.FindComponents<IComponent>().Single(c => c.Instance.GetType() == childList).Instance,
            cut.FindComponents<IComponent>().Single(c => c.Instance.GetType() == list).Instance);
        // The child stays disabled while its parent has no choice.
        Assert.True(child.HasAttribute("disabled"));

        // The rebuild runs through InvokeAsync, so it executes on the renderer's dispatcher.
        cut.InvokeAsync(() => rebuild(cut.FindComponents<IComponent>().Single(c => c.Instance.GetType() == list).Instance));

        cut.WaitForAssertion(() =>
        {
            // The parent keeps the stored sort order (Germany, United States, Canada) rather than
            // alphabetical order. Its default, United States, has already made the child load
            // California, Texas and New York.
            Assert.Equal(["California", "Texas", "New York"], Texts(cut.FindAll("select")[1].Children));
            Assert.Equal(["Germany", "United States", "Canada"], Texts(cut.FindAll("select")[0].Children));
        }, Wait);
        Assert.Equal("United States", cut.FindAll("select")[0].QuerySelector("option[selected]")!.TextContent);
        Assert.Equal("US", Assert.Single(_picked).DefinedListValue);

        // These lists use the row ID as option value: choosing row "dl-02" selects Canada, reports
        // CA and loads Ontario and Quebec.
        cut.FindAll("select")[0].Change("dl-02");
        cut.WaitForAssertion(() => Assert.Equal(["Ontario", "Quebec"], Texts(cut.FindAll("select")[1].Children)), Wait);
        Assert.Equal("CA", _picked.Last().DefinedListValue);
        Assert.False(cut.FindAll("select")[1].HasAttribute("disabled"));

        // Choosing the empty option clears the child's items and disables it again.
        cut.FindAll("select")[0].Change("");
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("select")[1].Children), Wait);
        Assert.True(cut.FindAll("select")[1].HasAttribute("disabled"));
    }

    [Theory]
    [InlineData(typeof(DefinedListDropDown))]
    [InlineData(typeof(DefinedListComboBox))]
    public async Task A_list_without_a_choice_starts_blank_or_with_its_placeholder_and_the_bound_value_is_chosen(Type list)
    {
        // The list type name is part of the DefinedListType, so the two theory cases write and
        // read separate rows.
        var type = "Size_" + list.Name;
        await using (var services = crud.BuildServices())
        {
            var write = services.GetRequiredService<IDataListWrite>();
            // L is written first but with sort 2 and S with sort 1, so the expected order S, L
            // proves that sort wins over insertion order.
            foreach (var (value, sort) in new[] { ("L", 2), ("S", 1) })
                await write.Upsert("DefinedList", $"{type}-{value}", Demo, new Dictionary<string, object>
                    { ["DefinedListType"] = type, ["DefinedListValue"] = value, ["DefinedListDescription"] = value, ["DefinedListSort"] = sort });
        }

        var blank = RenderComponent(list, ("DataStoreName", Demo), ("DefinedListType", type));
        // With neither a placeholder nor a default, a blank option comes first.
        blank.WaitForAssertion(() => Assert.Equal(["", "S", "L"], Texts(blank.FindAll("option"))), Wait);

        var placeholder = RenderComponent(list, ("DataStoreName", Demo), ("DefinedListType", type), ("PlaceHolderText", "Pick a size"));
        placeholder.WaitForAssertion(() => Assert.Equal(["Pick a size", "S", "L"], Texts(placeholder.FindAll("option"))), Wait);
        Assert.True(placeholder.Find("option").HasAttribute("selected"));

        var bound = RenderComponent(list, ("DataStoreName", Demo), ("DefinedListType", type), ("Value", "L"));
        bound.WaitForAssertion(() => Assert.Equal("L", bound.Find("option[selected]").TextContent), Wait);

        // Country has a default of US, but the bound CA wins, so Canada is the only selected
        // option.
        var overDefault = RenderComponent(list, ("DataStoreName", Demo), ("DefinedListType", "Country"), ("Value", "CA"));
        overDefault.WaitForAssertion(() => Assert.Equal(["Canada"], Texts(overDefault.FindAll("option[selected]"))), Wait);
    }

    public static TheoryData<Type> AllLists =>
    [
        typeof(DefinedListDropDown), typeof(DefinedListComboBox), typeof(DefinedListDropDownSF), typeof(DefinedListComboBoxSF),
        typeof(DefinedListMultiSelectSF), typeof(DualDefinedListDropDownSF), typeof(DualDefinedListComboBoxSF),
    ];

    [Theory]
    [MemberData(nameof(AllLists))]
    public void A_list_needs_its_data_store_and_type_and_reports_a_failing_query(Type list)
    {
        (string, object)[] group = list.Name.StartsWith("Dual") ? [("GroupByFieldName", "DefinedListValue")] : [];
        // A missing type or a missing data store throws ArgumentNullException during rendering.
        Assert.Throws<ArgumentNullException>(() => RenderComponent(list, [("DefinedListType", "Country"), .. group]));
        Assert.Throws<ArgumentNullException>(() => RenderComponent(list, [("DataStoreName", Demo), .. group]));

        Exception reported = null;
        // An unknown data store makes the query fail. The failure is handed to OnException as a
        // SimpleFriendlyException and also recorded in the logger's errors.
        var cut = RenderComponent(list, [("DataStoreName", "NoSuchCatalog"), ("DefinedListType", "Country"), .. group,
            ("OnException", Callback<Exception>(e => reported = e))]);

        cut.WaitForAssertion(() => Assert.IsType<SimpleFriendlyException>(reported), Wait);
        Assert.Contains(reported, Logger.Errors);
    }

    [Fact]
    public void DropDownSF_groups_its_items_and_shows_a_bound_value_that_is_no_longer_offered()
    {
        // Grouping by DefinedListValue yields the group headers North and South among the six
        // Region options.
        var grouped = Render<DefinedListDropDownSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Region")
            .Add(l => l.AllowGrouping, true).Add(l => l.GroupByFieldName, "DefinedListValue"));
        grouped.WaitForAssertion(() => Assert.Equal(["North", "North East", "North West", "South", "South East", "South West"],
            Texts(grouped.FindAll("option"))), Wait);
        Assert.Equal(["North", "South"], Texts(grouped.FindAll("option .b3-definedlist-group")));

        // XX is not among the Country rows, yet it is still shown, marked as no longer offered,
        // and the select keeps XX as its value.
        var retired = Render<DefinedListDropDownSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Country").Add(l => l.Value, "XX"));
        retired.WaitForAssertion(() => Assert.Equal("XX (no longer offered)", retired.Find("option").TextContent.Trim()), Wait);
        Assert.Equal("XX", retired.Find("select").GetAttribute("value"));
    }

    [Fact]
    public async Task DropDownSF_reports_a_pick_and_its_child_loads_the_picked_countrys_list()
    {
        var cut = Render(b =>
        {
            b.OpenComponent<DefinedListDropDownSF>(0);
            b.AddAttribute(1, "DataStoreName", Demo);
            b.AddAttribute(2, "DefinedListType", "Country");
            b.AddAttribute(3, "ValueChanged", Callback<string>(_values.Add));
            b.AddAttribute(4, "SelectedItemChanged", Callback<DefinedListItem>(_picked.Add));
            b.CloseComponent();
            b.OpenComponent<ChildDefinedListDropDownSF>(5);
            b.AddAttribute(6, "DataStoreName", Demo);
            b.CloseComponent();
        });
        cut.FindComponent<ChildDefinedListDropDownSF>().Instance.BindParentDropDown(cut.FindComponent<DefinedListDropDownSF>().Instance);
        cut.WaitForAssertion(() => Assert.Equal(["Germany", "United States", "Canada"], Texts(cut.FindAll("select")[0].Children)), Wait);
        // Unlike the plain lists, the SF drop-down uses DefinedListValue as option value, so the
        // default shows up as "US".
        Assert.Equal("US", cut.FindAll("select")[0].GetAttribute("value"));

        cut.FindAll("select")[0].Change("CA");

        cut.WaitForAssertion(() => Assert.Equal(["Ontario", "Quebec"], Texts(cut.FindAll("select")[1].Children)), Wait);
        // _values holds only CA: the initial default is reported through SelectedItemChanged (see
        // US below) but not through ValueChanged.
        cut.WaitForAssertion(() => Assert.Equal(["CA"], _values), Wait);
        Assert.Equal("CA", _picked.Last().DefinedListValue);
        Assert.False(cut.FindAll("select")[1].HasAttribute("disabled"));

        // The parent binds the picked value back: no reload reports the pick a second time.
        cut.FindComponent<DefinedListDropDownSF>().Render(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Country").Add(l => l.Value, "CA"));
        // The wait gives any reload time to report before the check that _picked still holds just
        // the two picks.
        await Task.Delay(500);
        Assert.Equal(["US", "CA"], _picked.Select(i => i.DefinedListValue));
    }

    [Fact]
    public void A_bound_value_wins_over_the_default_and_the_default_can_be_turned_off()
    {
        // The bound CA is reported once through SelectedItemChanged even though United States is
        // the default.
        var cut = Render<DefinedListDropDownSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Country")
            .Add(l => l.Value, "CA").Add(l => l.SelectedItemChanged, _picked.Add));
        // The pick is reported before the rebuild re-renders, so both are awaited.
        cut.WaitForAssertion(() =>
        {
            Assert.Equal(["CA"], _picked.Select(i => i.DefinedListValue));
            Assert.Equal("CA", cut.Find("select").GetAttribute("value"));
        }, Wait);

        // With the value cleared and defaults turned off, a blank option comes first and nothing
        // is selected, so no further pick is reported.
        cut.Render(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Country").Add(l => l.Value, null)
            .Add(l => l.AllowDefaultValueSelection, false));
        cut.WaitForAssertion(() => Assert.Equal(["", "Germany", "United States", "Canada"], Texts(cut.FindAll("option"))), Wait);
        Assert.Equal("", cut.Find("select").GetAttribute("value") ?? "");
        Assert.Single(_picked);

        // The combo box shows the description in its input. Its own report of CA is the second
        // entry in the shared _picked list.
        var combo = Render<DefinedListComboBoxSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Country")
            .Add(l => l.Value, "CA").Add(l => l.SelectedItemChanged, _picked.Add));
        combo.WaitForAssertion(() => Assert.Equal("Canada", combo.Find("input").GetAttribute("value")), Wait);
        Assert.Equal(["CA", "CA"], _picked.Select(i => i.DefinedListValue));
    }

    [Fact]
    public void ComboBoxSF_reports_a_pick_and_its_child_loads_the_picked_countrys_list()
    {
        var cut = Render(b =>
        {
            b.OpenComponent<DefinedListComboBoxSF>(0);
            b.AddAttribute(1, "DataStoreName", Demo);
            b.AddAttribute(2, "DefinedListType", "Country");
            b.AddAttribute(3, "ValueChanged", Callback<string>(_values.Add));
            b.CloseComponent();
            b.OpenComponent<ChildDefinedListComboBoxSF>(4);
            b.AddAttribute(5, "DataStoreName", Demo);
            b.CloseComponent();
        });
        // The combo box offers its items through a datalist, and a pick is made by typing the
        // description into the input.
        cut.FindComponent<ChildDefinedListComboBoxSF>().Instance.BindParentComboBox(cut.FindComponent<DefinedListComboBoxSF>().Instance);
        cut.WaitForAssertion(() => Assert.Equal("United States", cut.FindAll("input")[0].GetAttribute("value")), Wait);
        Assert.Equal(["Germany", "United States", "Canada"], Texts(cut.FindAll("datalist")[0].Children));

        cut.FindAll("input")[0].Change("Canada");

        cut.WaitForAssertion(() => Assert.Equal(["Ontario", "Quebec"], Texts(cut.FindAll("datalist")[1].Children)), Wait);
        cut.WaitForAssertion(() => Assert.Equal(["CA"], _values), Wait);
        // After the parent picks Canada, the child's input shows Ontario, the first item of its
        // new list.
        Assert.Equal("Ontario", cut.FindAll("input")[1].GetAttribute("value"));
        Assert.False(cut.FindAll("input")[1].HasAttribute("disabled"));
    }

    [Fact]
    public void ComboBoxSF_groups_its_items()
    {
        var cut = Render<DefinedListComboBoxSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Region")
            .Add(l => l.AllowGrouping, true).Add(l => l.GroupByFieldName, "DefinedListValue"));

        cut.WaitForAssertion(() => Assert.Equal(["North", "South"], Texts(cut.FindAll("option .b3-definedlist-group"))), Wait);
        // The initial Region default shows as South East.
        Assert.Equal("South East", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void MultiSelect_keeps_the_stored_order_and_shows_values_no_longer_offered()
    {
        // Color rows are stored in the order Green, Red, Blue; the bound value "B,R" selects Red
        // and Blue.
        var cut = Render<DefinedListMultiSelectSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Color")
            .Add(l => l.Value, "B,R").Add(l => l.ValueChanged, v => _values.Add(v)));
        cut.WaitForAssertion(() => Assert.Equal(["Green", "Red", "Blue"], Texts(cut.FindAll("option"))), Wait);
        Assert.Equal(["Red", "Blue"], Texts(cut.FindAll("option[selected]")));

        // Selecting G, R and B reports "B,R,G": values already held keep their order and the new
        // one is appended.
        cut.Find("select").Change(new[] { "G", "R", "B" });
        cut.WaitForAssertion(() => Assert.Equal(["B,R,G"], _values), Wait);

        // The retired XX comes first, ahead of the offered items, and stays selected together with
        // Green.
        var retired = Render<DefinedListMultiSelectSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Color").Add(l => l.Value, "XX,G"));
        retired.WaitForAssertion(() => Assert.Equal(["XX (no longer offered)", "Green", "Red", "Blue"], Texts(retired.FindAll("option"))), Wait);
        Assert.Equal(["XX (no longer offered)", "Green"], Texts(retired.FindAll("option[selected]")));

        // With no value, a blank option leads the list.
        var empty = Render<DefinedListMultiSelectSF>(p => p.Add(l => l.DataStoreName, Demo).Add(l => l.DefinedListType, "Color"));
        empty.WaitForAssertion(() => Assert.Equal(["", "Green", "Red", "Blue"], Texts(empty.FindAll("option"))), Wait);
    }

    [Theory]
    [InlineData(typeof(DualDefinedListDropDownSF))]
    [InlineData(typeof(DualDefinedListComboBoxSF))]
    public void A_dual_list_splits_group_and_option_and_joins_them_into_its_value(Type dual)
    {
        // A dual list splits a Region value such as "South_East" into a group and an option. The
        // initial default is reported joined with an underscore.
        var cut = RenderComponent(dual, ("DataStoreName", Demo), ("DefinedListType", "Region"), ("GroupByFieldName", "DefinedListValue"),
            ("ValueChanged", Callback<string>(_values.Add)));
        cut.WaitForAssertion(() =>
        {
            Assert.Equal(["South_East"], _values);
            Assert.Equal(["North", "South"], Texts(cut.FindAll("option").Take(2)));
        }, Wait);

        var bound = RenderComponent(dual, ("DataStoreName", Demo), ("DefinedListType", "Region"), ("GroupByFieldName", "DefinedListValue"),
            ("Value", "North_West"), ("ValueChanged", Callback<string>(_values.Add)));
        // The bound North_West selects North and West. No change is reported for it, so _values
        // still holds only the first render's South_East.
        bound.WaitForAssertion(() => Assert.Equal(["North", "West"], bound.FindAll("select, input").Select(e => e.GetAttribute("value"))), Wait);
        // Options list the groups North and South first, then the options of the chosen group,
        // East and West.
        Assert.Equal(["North", "South", "East", "West"], Texts(bound.FindAll("option")));
        Assert.Single(_values);

        var overDefault = RenderComponent(dual, ("DataStoreName", Demo), ("DefinedListType", "Region"), ("GroupByFieldName", "DefinedListValue"),
            ("Value", "South_West"));
        overDefault.WaitForAssertion(() => Assert.Equal(["South", "West"], overDefault.FindAll("select, input").Select(e => e.GetAttribute("value"))), Wait);

        // Changing the group clears the option and reports an empty value.
        bound.FindAll("select, input")[0].Change("South");
        bound.WaitForAssertion(() => Assert.Equal("", _values.Last()), Wait);
        Assert.Equal("", bound.FindAll("select, input")[1].GetAttribute("value") ?? "");

        bound.FindAll("select, input")[1].Change("West");
        bound.WaitForAssertion(() => Assert.Equal("South_West", _values.Last()), Wait);
    }

    [Fact]
    public void Dual_combo_box_clears_its_value_for_a_cleared_item_and_for_text_that_names_nothing()
    {
        var cut = Render<DualDefinedListComboBoxSF>(p => p.Add(d => d.DataStoreName, Demo).Add(d => d.DefinedListType, "Region")
            .Add(d => d.GroupByFieldName, "DefinedListValue").Add(d => d.ValueChanged, v => _values.Add(v)));
        cut.WaitForAssertion(() => Assert.Equal(["South_East"], _values), Wait);

        // West reports South_West. Clearing the option reports "", and so does "Middle", which
        // names no option.
        cut.FindAll("input")[1].Change("West");
        cut.FindAll("input")[1].Change("");
        cut.FindAll("input")[1].Change("Middle");
        Assert.Equal(["South_East", "South_West", "", ""], _values);

        // A group name that matches nothing reports no change (the count stays at five) and
        // disables the option input.
        cut.FindAll("input")[0].Change("Nowhere");
        Assert.Equal(5, _values.Count);
        Assert.True(cut.FindAll("input")[1].HasAttribute("disabled"));
    }

    [Fact]
    public void Entry_resolves_typed_descriptions_keeps_new_values_and_can_bind_the_external_id()
    {
        var cut = Render<DefinedListEntrySF>(p => p.Add(e => e.DataStoreName, Demo).Add(e => e.DefinedListType, "Country")
            .Add(e => e.ValueChanged, v => _values.Add(v)));
        cut.WaitForAssertion(() => Assert.Equal(["Germany", "United States", "Canada"], Texts(cut.FindAll("option"))), Wait);

        // " germany " is trimmed and matched without regard to case to the Germany description,
        // reporting DE. "Atlantis" matches nothing and is reported as typed, then offered as an
        // option.
        cut.Find("input").Change(" germany ");
        cut.Find("input").Change("Atlantis");

        cut.WaitForAssertion(() => Assert.Equal(["DE", "Atlantis"], _values), Wait);
        cut.WaitForAssertion(() => Assert.Equal("Atlantis", cut.Find("option").GetAttribute("value")), Wait);

        // With BindExternalSystemID the row's external system ID is reported instead of
        // DefinedListValue; for Germany the test expects "276".
        var external = Render<DefinedListEntrySF>(p => p.Add(e => e.DataStoreName, Demo).Add(e => e.DefinedListType, "Country")
            .Add(e => e.BindExternalSystemID, true).Add(e => e.ValueChanged, v => _values.Add(v)));
        external.WaitForAssertion(() => Assert.Equal(3, external.FindAll("option").Count), Wait);
        external.Find("input").Change("Germany");
        external.WaitForAssertion(() => Assert.Equal("276", _values.Last()), Wait);
    }
}
