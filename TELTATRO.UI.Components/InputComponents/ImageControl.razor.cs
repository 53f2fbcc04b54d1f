using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using TELTATRO.Common.OtherExtensions;

namespace TELTATRO.UI.Components.InputComponents
{
    /// <summary>
    /// An input control for entering images or base64 strings
    /// </summary>
    public class ImageControl : InputFieldBase<string>
    {

        /// <summary>
        /// Handles the uploaded image which includes reading the raw byte data and subsequent value change of the property
        /// </summary>
        /// <param name="eventArgs">The parameters hold information regarding the file details whether successful or errors</param>
        protected void HandleImageUpload(UploadChangeEventArgs eventArgs)
        {
            // Only the first file is used, because the uploader is rendered with Multiple set to
            // false; an event with no files leaves the value unchanged.
            if (eventArgs.Files.Count > 0)
            {
                UploadFiles fileInfo = eventArgs.Files.FirstOrDefault()!;
                // The raw bytes are stored as base64 without a data URI prefix;
                // ConvertToImageSource adds the prefix again when the image is shown.
                CurrentValueAsString = Convert.ToBase64String(fileInfo.Stream.ToArray());
            }
        }

        /// <summary>
        /// Handles the removal of the uploaded image
        /// </summary>
        protected void HandleRemoveImage() =>
            CurrentValueAsString = string.Empty;

        /// <summary>
        /// Gets the image content to be displayed on the browser
        /// </summary>
        /// <returns>The formatted string ready for display</returns>
        private string GetImageContent() =>
            ConvertToImageSource(CurrentValueAsString);

        /// <summary>
        /// A stored value may be either a URI or bare base64 content, and both must be turned into
        /// something an img src can use.
        /// </summary>
        private string ConvertToImageSource(string? imageContent)
        {
            // When the value parses as a URI it is used as it is, so an image held at a web
            // address is not wrapped as base64.
            if(imageContent.IsValidUri())
                return imageContent!;
            
            // Every non-URI value is labelled as PNG, whatever the uploaded format was, so a
            // base64 string of "abc" becomes "data:image/png;base64,abc".
            return $"data:image/png;base64,{imageContent}";
        }

        /// <summary>
        /// Checks whether the file holds any content whether empty or not
        /// </summary>
        /// <returns>True if an image is found, otherwise false</returns>
        private bool HasImage() =>
            !string.IsNullOrEmpty(CurrentValueAsString);

        /// <summary>
        /// Tries to parse the the file string and place it into the current class property
        /// </summary>
        /// <returns>True if the process is successful</returns>
        protected override bool TryParseValueFromString(string? value, out string? result)
        {
            // The value is already a base64 or URI string, so it is passed through unchanged and
            // parsing never fails.
            result = value;

            return true;
        }

        /// <summary>
        /// Render the image preview and the uploader that will be sent to the browser
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", ID);
            __builder.AddAttribute(2, "class", GetInputCssClass());
            __builder.AddAttribute(3, "style", "border:none !important");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "row uploader");
            // The thumbnail and the remove link are only rendered when a value exists; otherwise
            // the uploader takes the full row width.
            if (HasImage())
            {
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "col-2");
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "image-area");
                __builder.OpenElement(10, "img");
                __builder.AddAttribute(11, "src", GetImageContent());
                __builder.AddAttribute(12, "class", "thumbnail");
                __builder.CloseElement();
                __builder.AddMarkupContent(13, "\n                    ");
                __builder.OpenElement(14, "a");
                __builder.AddAttribute(15, "class", "remove-image");
                __builder.AddAttribute(16, "href", "#");
                // Clicking the remove link stores an empty string, which the base setter turns
                // into the default value and reports to the parent.
                __builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleRemoveImage));
                __builder.AddAttribute(18, "style", "display: inline;");
                __builder.AddContent(19, "×");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenComponent<SfUploader>(20);
            __builder.AddAttribute(21, "AutoUpload", true);
            // The uploader shrinks to col-10 whenever the col-2 preview is present, so the two
            // always fill the 12-column row together.
            __builder.AddAttribute(22, "CssClass", HasImage() ? "col-10 uploader" : "col-12 uploader");
            __builder.AddAttribute(23, "Multiple", false);
            __builder.AddAttribute(24, "ShowFileList", false);
            __builder.AddAttribute(25, "AllowedExtensions", ".jpg,.jpeg,.png,.gif,.tif,.tiff,.bmp");
            __builder.AddAttribute(26, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<UploaderEvents>(27);
                __builder2.AddAttribute(28, "ValueChange", EventCallback.Factory.Create<UploadChangeEventArgs>(this, HandleImageUpload));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(29, "\n\n");
            // These styles place the remove button over the top-right corner of the thumbnail and
            // keep the uploader at the row height.
            __builder.AddMarkupContent(30, "<style>\n    .thumbnail {\n        width: 100px !important;\n        height: 50px !important;\n    }\n\n    .uploader {\n        height: inherit\n    }\n\n    .e-file-select-wrap {\n        height: inherit;\n        padding: 6px 0 6px 12px !important;\n    }\n\n    .image-area {\n        position: relative;\n    }\n\n        .image-area img {\n            width: 100% !important;\n        }\n\n    .remove-image {\n        display: none;\n        position: absolute;\n        top: -10px;\n        right: -10px;\n        border-radius: 10em;\n        padding: 2px 6px 3px;\n        text-decoration: none;\n        font: 700 10px/11px sans-serif;\n        background: #555;\n        border: 3px solid #fff;\n        color: #FFF;\n        box-shadow: 0 2px 6px rgba(0,0,0,0.5), inset 0 2px 4px rgba(0,0,0,0.3);\n        text-shadow: 0 1px 2px rgba(0,0,0,0.5);\n        -webkit-transition: background 0.5s;\n        transition: background 0.5s;\n    }\n\n        .remove-image:hover {\n            background: #E54E4E;\n            padding: 3px 7px 5px;\n            top: -11px;\n            right: -11px;\n        }\n\n        .remove-image:active {\n            background: #E54E4E;\n            top: -10px;\n            right: -11px;\n        }\n</style>");
        }
    }
}
