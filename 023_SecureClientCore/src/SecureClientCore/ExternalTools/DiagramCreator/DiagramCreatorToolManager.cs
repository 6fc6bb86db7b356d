/*
 * Bridges the diagram creator tool and its host: it gives the tool its starting data and
 * prompt-for-save flag, and turns the tool's save, discard and autosave calls into events for
 * subscribers to handle.
 */
using System;

namespace SecureClientCore.ExternalTools.DiagramCreator
{
    public class DiagramCreatorToolManager : IDiagramCreatorToolManager
    {
        private readonly string _dataToLoad;
        private readonly bool _promptForSave;

        /// <summary>
        /// Both events start with an empty delegate, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<string> ToolCallback_Quit = delegate { };
        public event Action<string> ToolCallback_AutoSave = delegate { };

        public DiagramCreatorToolManager(string dataToLoad, bool promptForSave)
        {
            _dataToLoad = dataToLoad;
            _promptForSave = promptForSave;
        }

        public void saveAndQuit(string data)
        {
            ToolCallback_Quit(data);
        }
        public void discardAndQuit()
        {
            // Subscribers tell a discard from a save by the null data.
            ToolCallback_Quit(null);
        }

        public void autoSave(string data)
        {
            ToolCallback_AutoSave(data);
        }

        public string getLoadData()
        {
            return _dataToLoad;
        }

        public bool getPromptForSave()
        {
            return _promptForSave;
        }

        public bool getReadOnly()
        {
            return false;
        }
    }
}
