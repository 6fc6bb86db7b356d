/*
 * Base for strategies applied to a CustomEditorForm subtype through SetBehaviour and released
 * through UnInitialize; the two helpers show or hide ribbon pages and groups by name.
 */
using DevExpress.XtraBars.Ribbon;

namespace Surpass.Common.CustomEditors.CustomEditorForm.Behaviour
{
    public abstract class BehaviourContext<T> where T : CustomEditorForm
    {
        public abstract void SetBehaviour(T editorForm);
        public abstract void UnInitialize();

        protected void SetPageVisibility(RibbonControl ribbonControl, string pageName, bool isVisible)
        {
            // A name with no matching page or group is ignored, and the ribbon is left unchanged.
            var page = ribbonControl.Pages.GetPageByName(pageName);
            if(page!=null)
                page.Visible = isVisible;
        }

        protected void SetPageGroupVisibility(RibbonControl ribbonControl, string pageGroupName, bool isVisible)
        {
            var group = ribbonControl.GetGroupByName(pageGroupName);

            if (@group != null)
                @group.Visible = isVisible;
        }
    }
}
