namespace Surpass.Common.CustomEditors.DocumentEditorForm
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraRichEdit.API.Native;

    /// <summary>
    /// Shows the document's word, character and paragraph counts. Ticking "Include textboxes"
    /// changes the editor's IsTextboxesIncluded, and the counts here and in the status bar are taken
    /// again.
    /// </summary>
    public class DocumentStatisticsForm : XtraForm
    {
        private readonly DocumentEditorForm _editorForm;
        private readonly Document _document;
        private readonly Label _statisticsLabel;
        private readonly CheckBox _includeTextboxesCheckBox;

        public DocumentStatisticsForm(DocumentEditorForm editorForm, Document document)
        {
            _editorForm = editorForm;
            _document = document;

            Text = "Word Count";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(280, 150);

            _statisticsLabel = new Label { Location = new Point(12, 12), Size = new Size(256, 72) };
            _includeTextboxesCheckBox = new CheckBox { Location = new Point(12, 88), AutoSize = true, Text = "Include textboxes", Checked = editorForm.IsTextboxesIncluded };
            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(193, 115) };
            AcceptButton = closeButton;
            CancelButton = closeButton;
            Controls.Add(_statisticsLabel);
            Controls.Add(_includeTextboxesCheckBox);
            Controls.Add(closeButton);

            _includeTextboxesCheckBox.CheckedChanged += OnIncludeTextboxesChanged;
            ShowStatistics();
        }

        private void OnIncludeTextboxesChanged(object sender, EventArgs e)
        {
            _editorForm.IsTextboxesIncluded = _includeTextboxesCheckBox.Checked;
            _editorForm.CalculateDocumentStatistics();
            ShowStatistics();
        }

        private void ShowStatistics()
        {
            var iterator = new DocumentIterator(_document, true);
            var visitor = new StatisticsVisitor(_editorForm.IsTextboxesIncluded);
            while (iterator.MoveNext())
            {
                if (iterator.Current != null)
                    iterator.Current.Accept(visitor);
            }

            _statisticsLabel.Text = $"Words: {visitor.WordCount}{Environment.NewLine}" +
                                    $"Characters (no spaces): {visitor.CharacterCount}{Environment.NewLine}" +
                                    $"Characters (with spaces): {visitor.CharacterWithSpacesCount}{Environment.NewLine}" +
                                    $"Paragraphs: {visitor.ParagraphCount}";
        }
    }
}
