/*
 * Calls a diagram tool makes into its host to load, save, discard or autosave string data, with
 * events relaying quit and autosave data.
 */
using System;

namespace SecureClientCore.ExternalTools.DiagramCreator
{
    public interface IDiagramCreatorToolManager
    {
        event Action<string> ToolCallback_Quit;
        event Action<string> ToolCallback_AutoSave;

        string getLoadData();
        void saveAndQuit(string data);
        void discardAndQuit();
        void autoSave(string data);
        bool getPromptForSave();
        bool getReadOnly();
    }
}
