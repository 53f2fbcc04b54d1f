/*
 * Wraps a browser cookie script, loaded as a JavaScript module, with write, read and delete calls
 * that forward to its CookieHelper functions.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace TELTATRO.UI.Components.JsModules
{
    internal class CookieHelperJsModule : JsModule
    {
        public override string ModulePath => "./_content/TELTATRO.UI.Components/cookieHelper.js";

        public CookieHelperJsModule(IJSRuntime jsRuntime) : base(jsRuntime)
        {
        }

        public async ValueTask WriteCookie(string cookieName, string cookieValue, int days)
        {
            try
            {
                // Errors here, including a null _module before LoadJsModule has run, are
                // swallowed, while read and delete let them propagate.
                await _module.InvokeVoidAsync("CookieHelper.writeCookie", cookieName, cookieValue, days);
            }
            catch (Exception)
            {
                // Eat up errors sind we cannot see results in client apps anyway
            }
        }

        public async ValueTask<string> GetCookieValue(string cookieName)
        {
            // Only LoadJsModule sets _module, so it must be awaited before this call.
            return await _module.InvokeAsync<string>("CookieHelper.getCookieValue", cookieName);
        }

        public async ValueTask DeleteCookie(string cookieName)
        {
            await _module.InvokeVoidAsync("CookieHelper.deleteCookie", cookieName);
        }
    }
}
