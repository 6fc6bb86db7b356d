using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using SecureClientCore.Logging;
using Surpass.Common.Windows.UnmanagedDlls;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// QuestionPickerAdapterFactory
    /// </summary>
    public class CQuestionPickerAdapterFactory : IQuestionPickerAdapterFactory
    {
        /// <summary>
        /// The question picker adapter.
        /// </summary>
        private IGetNextQuestion m_questionPickerAdapter;

        /// <summary>
        /// The helper methods.
        /// </summary>
        private readonly IHelperMethods m_helperMethods;

        /// <summary>
        /// Initializes a new instance of the <see cref="CQuestionPickerAdapterFactory"/> class.
        /// </summary>
        public CQuestionPickerAdapterFactory()
        {
            // One helper-methods instance is shared by every adapter this factory creates.
            IUnmanagedDllFactory dllFactory = new UnmanagedDllFactory();
            this.m_helperMethods = new CHelperMethods(dllFactory);
        }

        /// <summary>
        /// Create an Adapter
        /// </summary>
        /// <param name="examSection">
        /// The examSection.
        /// </param>
        /// <returns>
        /// An IGetNextQuestion adapter
        /// </returns>
        public IGetNextQuestion CreateAdapter(IExamSection examSection)
        {
            // Each call builds a new QuestionPicker and adapter. Caching happens only in
            // QuestionPickerAdapter.
            return new CQuestionPickerAdapter(new QuestionPicker(), examSection, m_helperMethods, Logger.GetInstance());
        }

        /// <summary>
        /// Gets the question picker adapter.
        /// </summary>
        /// <param name="examSection">the exam section</param>
        /// <returns>A QuestionPickerAdapter</returns>
        public IGetNextQuestion QuestionPickerAdapter(IExamSection examSection)
        {
            // Only one adapter is cached. Moving to another section and back creates a fresh one,
            // so the previous adapter's NextItems are lost.
            if (this.m_questionPickerAdapter == null || m_questionPickerAdapter.SectionId != examSection.SectionId)
            {
                this.m_questionPickerAdapter = this.CreateAdapter(examSection);
            }

            return this.m_questionPickerAdapter;
        }
    }
}
