namespace Surpass.BusinessLogic.QuestionPicker.Branching.Utility
{
  /// <summary>
  /// Component type codes of the response XML ("typ" attribute), read as int by
  /// ResponseComponentModel.Type.
  /// </summary>
  internal static class EScSchemaComponentType
  {
    // Same code as ResponseSceneModel.EComponentType.MultipleChoice, the only type the response
    // model reads.
    public const int Mcq = 10;
  }
}
