/*
 * Base for C# wrappers over JavaScript modules: LoadJsModule imports the script at the subclass's
 * ModulePath and keeps the reference in _module, which subclasses call into, and DisposeAsync
 * releases it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace TELTATRO.UI.Components.JsModules
{
    internal abstract class JsModule : IAsyncDisposable
    {
        protected IJSObjectReference _module;
        public abstract string ModulePath { get; }

        private readonly IJSRuntime _jsRuntime;

        public JsModule(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        /// <summary>
        /// Loades the JS module
        /// </summary>
        public async Task LoadJsModule()
        {
            _module = await _jsRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
        }

        /// <summary>
        /// Disposes the JS module
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Skips the release when the module was never loaded.
            if (_module != null) await _module.DisposeAsync();
        }
    }
}
