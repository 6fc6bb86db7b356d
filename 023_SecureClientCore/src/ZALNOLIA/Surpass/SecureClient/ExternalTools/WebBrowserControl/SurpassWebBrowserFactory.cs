/*
 * Builds SurpassWebBrowser controls from ToolSettings in two variants. Both start from
 * GetBrowserControl, which creates the docked browser at the initial address, sets the tool name
 * for stand-alone media, installs a resource request handler factory and registers any supplied
 * JavaScript objects. The plain variant then chooses a context-menu handler from the menu type.
 * The restricted variant adds a whitelist-based request handler, a restricted or developer menu, a
 * restricted life-span handler and an access-control origin. Both finish by installing the
 * Chromium keyboard handler and enabling the tab stop.
 */
using System.Collections.Generic;
using ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl.CustomHandlers;
using ZALNOLIA.Surpass.SecureClient.Extensions;
using CefSharp;
using SecureClient.Common;
using SecureClientCore.Data.Services.Documents;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools;
using SecureClientCore.Utility;

namespace ZALNOLIA.Surpass.SecureClient.ExternalTools.WebBrowserControl
{
    public class SurpassWebBrowserFactory
    {
        public static SurpassWebBrowser InitializeBrowserControl(
            ToolSettings settings, 
            Dictionary<string, object> javascriptCallbackProxies = null)
        {
            var browser = GetBrowserControl(settings, javascriptCallbackProxies);

            // BrowserDefault leaves MenuHandler unset. Disabled and every other value, Developer
            // included, go through GetContextMenuHandler.
            switch (settings.ToolContextMenuType)
            {
                case ToolContextMenuType.BrowserDefault:
                    break;
                case ToolContextMenuType.Disabled:
                    browser.MenuHandler = GetContextMenuHandler(settings.ToolContextMenuType);
                    break;
                default:
                   browser.MenuHandler = GetContextMenuHandler(settings.ToolContextMenuType);
                    break;
            }

            browser.KeyboardHandler = new ChromiumKeyboardHandler();
            browser.TabStop = true;

            return browser;
        }

        public static SurpassWebBrowser InitializeRestrictedBrowserControl(
            ToolSettings settings, 
            ILogger logger, 
            Dictionary<string, object> javascriptCallbackProxies = null)
        {
            var browser = GetBrowserControl(settings, javascriptCallbackProxies);

            // The Developer menu type also adds the devtools scheme to the request handler's list
            // through enableDevTools.
            var devToolsEnabled = settings.ToolContextMenuType == ToolContextMenuType.Developer;

            // This depends on GetBrowserControl having already set ResourceRequestHandlerFactory,
            // so the handler receives that instance rather than null.
            browser.RequestHandler =
                new RestrictedBrowserRequestHandler(settings.InitialAddress.Address, settings.WhitelistUrls, logger,
                    browser.ResourceRequestHandlerFactory,devToolsEnabled);
            browser.MenuHandler = settings.ToolContextMenuType != ToolContextMenuType.Developer
                ? (IContextMenuHandler) new RestrictedBrowserContextMenuHandler()
                : new DeveloperContextMenuHandler();
            browser.LifeSpanHandler = new RestrictedBrowserLifeSpanHandler();
            browser.KeyboardHandler = new ChromiumKeyboardHandler();
            browser.TabStop = true;
            browser.AddAccessControlOrigin(settings.InitialAddress);

            return browser;
        }

        private static SurpassWebBrowser GetBrowserControl(
            ToolSettings settings, 
            Dictionary<string, object> javascriptCallbackProxies = null)
        {
            var mediaType = settings.MediaType;

            var browser = new SurpassWebBrowser(settings.InitialAddress)
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                BrowserSettings = new SurpassBrowserSettings()
            };

            // The tool name is set only for stand-alone media: directly from the address for
            // HTML-resilience tools, and otherwise through SetCurrentToolNameWriter.
            if (mediaType == ExternalToolMediaType.StandAlone)
            {
                if (settings.IsHtmlResilience)
                {
                    browser.CurrentToolName = settings.InitialAddress.ToolName;
                }
                else
                {
                    browser.SetCurrentToolNameWriter(settings.InitialAddress);
                }
            }

            browser.ResourceRequestHandlerFactory = new ResourceRequestHandlerFactory(null);

            // A null dictionary registers nothing. Otherwise each value is registered under its
            // key before the browser is returned to the caller.
            if (javascriptCallbackProxies != null)
            {
                foreach (var keyValue in javascriptCallbackProxies)
                {
                    browser.RegisterJsObjectInRepository(keyValue.Key, keyValue.Value);
                }
            }

            return browser;
        }

        private static IContextMenuHandler GetContextMenuHandler(
            ToolContextMenuType toolContextMenuType)
        {
            // BrowserDefault and any unrecognised value return null, which leaves the browser's
            // own context menu in place.
            switch (toolContextMenuType)
            {
                case ToolContextMenuType.Developer:
                    return new DeveloperContextMenuHandler();
                case ToolContextMenuType.Disabled:
                    return new DisabledContextMenuHandler();
                case ToolContextMenuType.BrowserDefault:
                default:
                    return null;
            }
        }
    }
}
