/*
 * Creates question-picker adapters that all share one helper, built once over an unmanaged DLL
 * factory. It caches the most recent adapter: QuestionPickerAdapter reuses it while the requested
 * section id matches and replaces it otherwise.
 */
using Surpass.BusinessLogic.QuestionPicker.Framework;
using Surpass.BusinessLogic.QuestionPicker.Framework.Interfaces;
using Surpass.Common.Windows.UnmanagedDlls;
using SecureClientCore.Logging;

namespace SecureClientCore.Utility
{
  public class CQuestionPickerAdapterFactory : IQuestionPickerAdapterFactory
  {
    private IGetNextQuestion m_questionPickerAdapter;
    private readonly IHelperMethods m_helperMethods;
    public CQuestionPickerAdapterFactory()
    { 
      IUnmanagedDllFactory unmanagedDllFactory = new UnmanagedDllFactory();
      m_helperMethods = new CHelperMethods(unmanagedDllFactory);
    }
    public IGetNextQuestion CreateAdapter(IExamSection examSection)
    {
      return new CQuestionPickerAdapter(new QuestionPicker(),
                                         examSection, m_helperMethods, Logger.GetInstance());
    }



    public IGetNextQuestion QuestionPickerAdapter(IExamSection examSection)
    {
      var qpAdapter = m_questionPickerAdapter;

      // Only one adapter is cached, so requests for sections 1, 1, 2, 1 create three adapters, and
      // the first one is rebuilt on the return to section 1.
      if (qpAdapter == null || qpAdapter.SectionId != examSection.SectionId)
      {
        m_questionPickerAdapter = CreateAdapter(examSection);
      }

      return m_questionPickerAdapter;
    }
  }
}
