// Stand-in for Syncfusion's uploader (the product is not available here): the framework's file
// input reads the chosen files, and UploaderEvents' ValueChange receives their contents.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs
{
    public class UploadFiles
    {
        public MemoryStream Stream { get; set; }
    }

    public class UploadChangeEventArgs
    {
        public List<UploadFiles> Files { get; set; } = [];
    }

    public class SfUploader : ComponentBase
    {
        /// <summary>
        /// A file over 10 MiB makes OpenReadStream throw, so the whole change fails; Syncfusion's
        /// uploader sets its limit through its own MaxFileSize parameter.
        /// </summary>
        private const long MaxFileSize = 10 * 1024 * 1024;

        /// <summary>
        /// AutoUpload and ShowFileList are ignored: nothing is sent to a server and no list of
        /// chosen files is drawn, unlike Syncfusion's uploader.
        /// </summary>
        [Parameter] public bool AutoUpload { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public bool Multiple { get; set; }
        [Parameter] public bool ShowFileList { get; set; }
        [Parameter] public string AllowedExtensions { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        internal EventCallback<UploadChangeEventArgs> ValueChange { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"e-upload {CssClass}".Trim());
            builder.OpenComponent<CascadingValue<SfUploader>>(2);
            builder.AddComponentParameter(3, "Value", this);
            builder.AddComponentParameter(4, "IsFixed", true);
            builder.AddComponentParameter(5, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.OpenComponent<InputFile>(6);
            builder.AddComponentParameter(7, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnChange));
            builder.AddComponentParameter(8, "accept", AllowedExtensions);
            builder.AddComponentParameter(9, "multiple", Multiple);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private async Task OnChange(InputFileChangeEventArgs e)
        {
            var args = new UploadChangeEventArgs();
            foreach (var file in Multiple ? e.GetMultipleFiles() : [e.File])
            {
                var stream = new MemoryStream();
                await using (var content = file.OpenReadStream(MaxFileSize)) await content.CopyToAsync(stream);
                args.Files.Add(new UploadFiles { Stream = stream });
            }
            await ValueChange.InvokeAsync(args);
        }
    }

    public class UploaderEvents : ComponentBase
    {
        [CascadingParameter] public SfUploader Uploader { get; set; }
        [Parameter] public EventCallback<UploadChangeEventArgs> ValueChange { get; set; }

        protected override void OnParametersSet() => Uploader.ValueChange = ValueChange;
    }
}
