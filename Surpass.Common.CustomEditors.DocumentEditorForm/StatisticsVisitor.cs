namespace Surpass.Common.CustomEditors.DocumentEditorForm
{
    using DevExpress.XtraRichEdit.API.Native;

    /// <summary>
    /// Counts words, characters and paragraphs of the text it visits. A word is a run of
    /// characters other than white space. includeTextboxes (the editor's IsTextboxesIncluded) asks
    /// for text boxes to count too; the document iterator here visits body text only, so it
    /// changes no count yet.
    /// </summary>
    public class StatisticsVisitor : DocumentVisitorBase
    {
        private readonly bool _includeTextboxes;

        public StatisticsVisitor(bool includeTextboxes)
        {
            _includeTextboxes = includeTextboxes;
        }

        public int WordCount { get; private set; }
        public int CharacterCount { get; private set; }
        public int CharacterWithSpacesCount { get; private set; }
        public int ParagraphCount { get; private set; }

        public override void Visit(DocumentText text)
        {
            var inWord = false;
            var hasText = false;
            foreach (var character in text.Text)
            {
                if (char.IsWhiteSpace(character))
                {
                    inWord = false;
                    CharacterWithSpacesCount++;
                    continue;
                }

                hasText = true;
                CharacterCount++;
                CharacterWithSpacesCount++;
                if (!inWord)
                    WordCount++;
                inWord = true;
            }

            if (hasText)
                ParagraphCount++;
        }
    }
}
