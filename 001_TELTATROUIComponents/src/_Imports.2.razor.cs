using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace TELTATRO.UI.Components;

public class _Imports : ComponentBase
{
    /// <summary>
    /// Renders nothing. This class only carries the shared using directives.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }
}
