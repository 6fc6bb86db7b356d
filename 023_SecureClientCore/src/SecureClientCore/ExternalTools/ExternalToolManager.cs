/*
 * Keeps at most one active tool controller per key derived from a tool's settings, in one
 * dictionary that every method reads or changes. Callers add or replace controllers, look up a
 * reusable one, and remove controllers by instance or by tool type. Hide and bring-to-front calls
 * are passed on to application tools. Controllers that are replaced, or removed by tool type, are
 * closed silently.
 */
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools.ApplicationTool;
using System.Collections.Generic;
using System.Linq;

namespace SecureClientCore.ExternalTools
{
    public class ExternalToolManager
    {
        public IEnumerable<IExternalTool> Controllers => _activeToolControllers.Values;

        /// <summary>
        /// The controller already under the same key is closed silently and removed first, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public void AddOrReplaceController(IExternalTool controller)
        {
            var key = GetToolKeyBySettings(controller.Settings);

            if (_activeToolControllers.ContainsKey(key))
            {
                _activeToolControllers[key].CloseSilently();
                _activeToolControllers.Remove(key);
            }

            _activeToolControllers.Add(key, controller);
        }
        /// <summary>
        /// Drops every entry without closing its tool.
        /// </summary>
        public void ClearControllers()
        {
            _activeToolControllers.Clear();
        }

        /// <summary>
        /// Closes at most one controller of each of these three tool types.
        /// </summary>
        public void RemoveWebBrowserBasedControllersAndCloseTools()
        {
            RemoveControllerAndCloseToolByToolType(ToolType.ExternalItemTool);
            RemoveControllerAndCloseToolByToolType(ToolType.WritingTool);
            RemoveControllerAndCloseToolByToolType(ToolType.QuestionsAssetTool);
        }


        /// <summary>
        /// Removal uses the key computed from the controller's current settings, so it drops
        /// whichever entry holds that key.
        /// </summary>
        public void RemoveController(IExternalTool controller)
        {
            if (controller != null && _activeToolControllers.ContainsValue(controller))
            {
                _activeToolControllers.Remove(GetToolKeyBySettings(controller.Settings));
            }
        }

        public void RemoveControllerAndCloseToolByToolType(ToolType toolType)
        {
            // When nothing matches, FirstOrDefault returns a default pair whose Value is null, so
            // the branch is skipped. Only the first match is removed and closed.
            var pair = _activeToolControllers.FirstOrDefault(a => a.Value.Settings.ToolType == toolType);

            var current = pair.Value;
            if (current != null)
            {
                _activeToolControllers.Remove(GetToolKeyBySettings(current.Settings));
                current.CloseSilently();
            }
        }


        public void HideMinimizedExternalTool()
        {
            foreach (var controller in _activeToolControllers.Values)
            {
                // Only application-type controllers that also implement IApplicationTool are asked
                // to hide; all others are skipped.
                if (controller.Settings.ToolType != ToolType.ApplicationTool)
                    continue;

                var applicationTool = controller as IApplicationTool;
                applicationTool?.HideMinimizedExternalTool();
            }
        }

        public void BringToFront(ToolSettings settings)
        {
            var key = GetToolKeyBySettings(settings);

            // An unknown key does nothing, and a stored controller that is not an IApplicationTool
            // is ignored.
            if (!_activeToolControllers.ContainsKey(key))
                return;

            var applicationTool = _activeToolControllers[key] as IApplicationTool;

            applicationTool?.BringToFront();
        }

        public bool ControllerIsExistAndShouldBeReused(ToolSettings settings)
        {
            return GetActiveControllerForReuse(settings) != null;
        }

        /// <summary>
        /// Returns a controller only when all of these hold: its key is active, the requested tool
        /// type is ExternalItemTool, and the stored controller is a web-browser tool whose
        /// ShouldBeReused accepts these settings. Otherwise it returns null.
        /// </summary>
        public IExternalTool GetActiveControllerForReuse(ToolSettings settings)
        {
            var key = GetToolKeyBySettings(settings);

            if (!_activeToolControllers.ContainsKey(key))
                return null;

            var activeToolController = _activeToolControllers[key];

            if (settings.ToolType != ToolType.ExternalItemTool)
                return null;

            if (activeToolController is IWebBrowserExternalTool browser && browser.ShouldBeReused(settings))
                return activeToolController;

            return null;
        }

        private readonly Dictionary<ToolAndViewType, IExternalTool> _activeToolControllers = new Dictionary<ToolAndViewType, IExternalTool>();

        public ExternalToolMediaType? _lastOpenedToolMediaType = ExternalToolMediaType.None;
        private static ToolAndViewType GetToolKeyBySettings(ToolSettings settings)
        {
            return new ToolAndViewType(settings.ToolType, settings.ViewType, settings.MediaType);
        }
        /// <summary>
        /// Dictionary key; as a struct, its equality and hash code come from default value
        /// comparison of its stored fields.
        /// </summary>
        private struct ToolAndViewType
        {
            private readonly ToolType toolType;
            private readonly ExternalToolViewType? viewType;

            public ToolAndViewType(ToolType toolType, ExternalToolViewType? viewType, ExternalToolMediaType? mediaType)
            {
                this.toolType = toolType;
                this.viewType = viewType;
            }
        }
    }
}
