/*
 * Connects a hosted diagram-editing tool to its owner. The owner constructs it with the data to
 * load and a save-prompt flag, then subscribes to the quit and autosave events. The tool reports
 * back through the public methods: saveAndQuit and discardAndQuit both raise the quit event, while
 * autoSave raises the autosave event. The getters return the construction values and a fixed
 * read-only flag. Event subscription is lock-free, so handlers added or removed from several
 * threads at once are not lost.
 */
using System;

namespace SecureClientCore.ExternalTools.DiagramCreator
{
    public class DiagramCreatorToolManager : IDiagramCreatorToolManager
    {
        private readonly string _dataToLoad;
        private readonly bool _promptForSave;

        private Action<string> _toolCallback_Quit;
        private Action<string> _toolCallback_AutoSave;

        public DiagramCreatorToolManager(string dataToLoad, bool promptForSave)
        {

            // Both delegates start as no-op lambdas, so the invoke methods can call them without a
            // null check even when nobody has subscribed.
            _toolCallback_Quit = (a) => { };
            _toolCallback_AutoSave = (a) => { };

            _dataToLoad = dataToLoad;
            _promptForSave = promptForSave;
        }

        public event Action<string> ToolCallback_Quit
        {
            add
            {
                Action<string> tempDelegate, newDelegate;
                // Compare-and-swap loop: combine onto the value just read, and store the result
                // only if the field still holds that value. If another thread changed it,
                // CompareExchange returns the newer delegate and the loop retries on top of it.
                var comparand = _toolCallback_Quit;
                do
                {
                    tempDelegate = comparand;
                    newDelegate = (Action<string>)Delegate.Combine(tempDelegate, value);
                    comparand = System.Threading.Interlocked.CompareExchange(ref _toolCallback_Quit, newDelegate, tempDelegate);
                }
                while ((object)tempDelegate != (object)comparand);
            }
            remove
            {
                Action<string> tempDelegate, newDelegate;
                var comparand = _toolCallback_Quit;
                do
                {
                    tempDelegate = comparand;
                    // Removing a handler that is not in the list leaves the list unchanged, so the
                    // swap succeeds and nothing is removed.
                    newDelegate = (Action<string>)Delegate.Remove(tempDelegate, value);
                    comparand = System.Threading.Interlocked.CompareExchange(ref _toolCallback_Quit, newDelegate, tempDelegate);
                }
                while ((object)tempDelegate != (object)comparand);
            }
        }

        public event Action<string> ToolCallback_AutoSave
        {
            add
            {
                Action<string> tempDelegate, newDelegate;
                var comparand = _toolCallback_AutoSave;
                do
                {
                    tempDelegate = comparand;
                    newDelegate = (Action<string>)Delegate.Combine(tempDelegate, value);
                    comparand = System.Threading.Interlocked.CompareExchange(ref _toolCallback_AutoSave, newDelegate, tempDelegate);
                }
                while ((object)tempDelegate != (object)comparand);
            }
            remove
            {
                Action<string> tempDelegate, newDelegate;
                var comparand = _toolCallback_AutoSave;
                do
                {
                    tempDelegate = comparand;
                    newDelegate = (Action<string>)Delegate.Remove(tempDelegate, value);
                    comparand = System.Threading.Interlocked.CompareExchange(ref _toolCallback_AutoSave, newDelegate, tempDelegate);
                }
                while ((object)tempDelegate != (object)comparand);
            }
        }

        public void saveAndQuit(string data)
        {
            _toolCallback_Quit(data);
        }

        public void discardAndQuit()
        {
            // A null argument is how quit subscribers tell a discard from a save, since both come
            // through the same event.
            _toolCallback_Quit(null);
        }

        public void autoSave(string data)
        {
            _toolCallback_AutoSave(data);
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
            // The tool is always offered in editable mode.
            return false;
        }
    }
}
