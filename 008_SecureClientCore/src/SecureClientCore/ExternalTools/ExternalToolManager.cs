/*
 * Keeps at most one tool controller per pair of tool type and view type, so adding a controller
 * for a pair already in use silently closes and replaces the old one. Callers look controllers up
 * by settings to bring a window to the front, to check whether an open web browser tool can be
 * reused, and to hide minimized media list tools. They can also remove controllers, with or
 * without closing their tools. Removal by controller recomputes the key from that controller's
 * current settings.
 */
using System.Collections.Generic;
using System.Linq;
using SecureClientCore.Enums;
using SecureClientCore.ExternalTools.ApplicationTool;

namespace SecureClientCore.ExternalTools
{
    /// <summary>
    /// Maintains a set of external tool controllers.
    /// </summary>
    public class ExternalToolManager
    {
        /// <summary>
        /// Keyed by value. Two settings with equal tool type and view type map to the same entry.
        /// </summary>
        private readonly Dictionary<ToolAndViewType, IExternalTool> _activeToolControllers = new Dictionary<ToolAndViewType, IExternalTool>();
        public ExternalToolMediaType? _lastOpenedToolMediaType = ExternalToolMediaType.None;


        /// <summary>
        /// Gets the controllers for all active external tools.
        /// </summary>
        public IEnumerable<IExternalTool> Controllers
        {
            // Returns the dictionary's live value collection rather than a copy, so adding or
            // removing controllers while a caller enumerates it throws.
            get { return _activeToolControllers.Values; }
        }

        /// <summary>
        /// Adds or replaces controllers. If a controller already exists for the action its tool is closed silently and it is replaced by the new one. 
        /// </summary>
        /// <param name="controller">The controller.</param>
        public void AddOrReplaceController(IExternalTool controller)
        {
            ToolAndViewType key = GetKey(controller.Settings);

            // The old entry has to go before Add, because Dictionary.Add throws on a duplicate
            // key. The replaced tool is closed silently first.
            if (_activeToolControllers.ContainsKey(key))
            {
                _activeToolControllers[key].CloseSilently();
                _activeToolControllers.Remove(key);
            }

            _activeToolControllers.Add(key, controller);
        } 

        /// <summary>
        /// Only forgets the controllers. Their tools are not closed here.
        /// </summary>
        public void ClearControllers()
        {
            _activeToolControllers.Clear();
        }

	    public void RemoveWebBrowserBasedControllersAndCloseTools()
	    {
	        // Each of these calls removes and closes at most one controller of its tool type.
	        RemoveControllerAndCloseToolByToolType(ToolType.ExternalTool);
	        RemoveControllerAndCloseToolByToolType(ToolType.Glossary);
	        RemoveControllerAndCloseToolByToolType(ToolType.LongEssay);
	    }

        public void RemoveController(IExternalTool controller)
        {
            if (controller == null)
            {
                return;
            }

            // The entry removed is the one stored under the key rebuilt from this controller's
            // settings.
            if (_activeToolControllers.ContainsValue(controller))
            {
                _activeToolControllers.Remove(GetKey(controller.Settings));
            }
        }

        public void RemoveControllerAndCloseToolByToolType(ToolType toolType)
        {
            // With no match, FirstOrDefault yields a default KeyValuePair whose Value is null. If
            // several controllers share the tool type under different view types, only the first
            // in dictionary order is taken, and that order is not defined.
            var foundController = _activeToolControllers.FirstOrDefault(value => value.Value.Settings.ToolType == toolType).Value;
            
            if (foundController == null)
            {
                return;
            }

            // Taken out of the set before CloseSilently runs, so the closing tool is no longer
            // listed.
            _activeToolControllers.Remove(GetKey(foundController.Settings));
            foundController.CloseSilently();
        }

        public void HideMinimizedExternalTool()
        {
            foreach (var externalTool in _activeToolControllers.Values)
            {
                // Only media list controllers that also implement IApplicationTool are asked to
                // hide.
                if (externalTool.Settings.ToolType != ToolType.MediaList)
                {
                    continue;
                }

                var applicationTool = externalTool as IApplicationTool;

                if (applicationTool == null)
                {
                    continue;
                }

                applicationTool.HideMinimizedExternalTool();
            }
        }

        public void BringToFront(ToolSettings settings)
        {
            ToolAndViewType key = GetKey(settings);

            if (!_activeToolControllers.ContainsKey(key))
            {
                return;
            }

            // A controller that is not an application tool is skipped without error.
            var applicationTool = _activeToolControllers[key] as IApplicationTool;

            if (applicationTool == null)
            {
                return;
            }

            applicationTool.BringToFront();
        }

        public bool ControllerIsExistAndShouldBeReused(ToolSettings settings)
        {
            return GetActiveControllerForReuse(settings) != null;
        }

        public IExternalTool GetActiveControllerForReuse(ToolSettings settings)
        {
            IExternalTool controller;
            ToolAndViewType key = GetKey(settings);

            if (!_activeToolControllers.ContainsKey(key))
            {
                return null;
            }

            controller = _activeToolControllers[key];

            // Only plain external tools qualify. For example, a Glossary controller stored under
            // the same key still yields null.
            if (settings.ToolType != ToolType.ExternalTool)
            {
                return null;
            }

            if (!(controller is IWebBrowserExternalTool))
            {
                return null;
            }

            // The browser tool decides from the new settings whether it can serve them.
            if (((IWebBrowserExternalTool)controller).ShouldBeReused(settings))
            {
                return controller;
            }

            return null;
        }

        private struct ToolAndViewType
        {
            private readonly ToolType toolType;
            private readonly ExternalToolViewType? viewType;

            /// <summary>
            /// mediaType is accepted but not stored, so settings that differ only in media type
            /// share a key.
            /// </summary>
            public ToolAndViewType(ToolType toolType, ExternalToolViewType? viewType, ExternalToolMediaType? mediaType)
                : this()
            {
                this.toolType = toolType;
                this.viewType = viewType;
            }
        }

        private static ToolAndViewType GetKey(ToolSettings settings)
        {
            return new ToolAndViewType(settings.ToolType, settings.ViewType, settings.MediaType);
        }
    }
}
