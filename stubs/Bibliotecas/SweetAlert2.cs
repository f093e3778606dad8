// Stand-in for CurrieTechnologies.Razor.SweetAlert2, which NuGet does not serve here: the members
// that the pages call. The dialog is the browser's confirm(), with the title and the text.
using Microsoft.JSInterop;

namespace CurrieTechnologies.Razor.SweetAlert2
{
    public enum SweetAlertIcon { Warning }

    public class SweetAlertOptions
    {
        public string? Title { get; set; }
        public string? Text { get; set; }
        public SweetAlertIcon Icon { get; set; }
        public bool ShowCancelButton { get; set; }
        public string? ConfirmButtonText { get; set; }
        public string? CancelButtonText { get; set; }
    }

    public class SweetAlertResult
    {
        /// <summary>Non-empty when the dialog was confirmed, empty when it was cancelled.</summary>
        public string Value { get; init; } = "";
    }

    public class SweetAlertService
    {
        private readonly IJSRuntime js;

        public SweetAlertService(IJSRuntime js)
        {
            this.js = js;
        }

        public async Task<SweetAlertResult> FireAsync(SweetAlertOptions options)
        {
            var confirmado = await js.InvokeAsync<bool>("confirm", $"{options.Title}\n{options.Text}");
            return new SweetAlertResult { Value = confirmado ? "true" : "" };
        }
    }
}
