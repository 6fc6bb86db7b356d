// A stand-in for the DevExpress RichEdit document API (DevExpress.XtraRichEdit.API.Native, its
// document visitor, DevExpress.Office.History and the control's model), written from the callers:
// the document is the control's text, walked paragraph by paragraph, plus the character styles the
// loaded .docx brought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Office.History
{
    /// <summary>
    /// The control's undo history. While disabled, changes are kept out of undo: when it is enabled
    /// again after changes, the undo buffer is cleared so they cannot be undone.
    /// </summary>
    public class DocumentHistory
    {
        private int _disabledCount;
        private bool _changedWhileDisabled;
        private readonly Action _clearUndo;

        internal DocumentHistory(Action clearUndo)
        {
            _clearUndo = clearUndo;
        }

        public bool IsEnabled => _disabledCount == 0;

        public void DisableHistory()
        {
            _disabledCount++;
        }

        public void EnableHistory()
        {
            if (_disabledCount == 0)
                return;
            _disabledCount--;
            if (_disabledCount == 0 && _changedWhileDisabled)
            {
                _changedWhileDisabled = false;
                _clearUndo();
            }
        }

        internal void OnChanged()
        {
            if (!IsEnabled)
                _changedWhileDisabled = true;
        }
    }
}

namespace DevExpress.XtraRichEdit.Model
{
    public class DocumentModel
    {
        internal DocumentModel(DevExpress.Office.History.DocumentHistory history)
        {
            History = history;
        }

        public DevExpress.Office.History.DocumentHistory History { get; }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public class CharacterStyle
    {
        internal CharacterStyle(string name, string styleId)
        {
            Name = name;
            StyleId = styleId;
        }

        public string Name { get; }
        internal string StyleId { get; }
    }

    public class CharacterStyleCollection
    {
        private readonly List<CharacterStyle> _styles = new List<CharacterStyle>();
        private readonly List<CharacterStyle> _deleted = new List<CharacterStyle>();

        public CharacterStyle this[string name] => _styles.FirstOrDefault(style => style.Name == name);

        public int Count => _styles.Count;

        public void Delete(CharacterStyle style)
        {
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            if (_styles.Remove(style))
                _deleted.Add(style);
        }

        internal IEnumerable<CharacterStyle> Deleted => _deleted;

        internal void Reset(IEnumerable<CharacterStyle> styles)
        {
            _styles.Clear();
            _deleted.Clear();
            _styles.AddRange(styles);
        }
    }

    /// <summary>The document shown in a RichEditControl.</summary>
    public class Document
    {
        private readonly Func<string> _text;

        internal Document(Func<string> text)
        {
            _text = text;
        }

        public CharacterStyleCollection CharacterStyles { get; } = new CharacterStyleCollection();

        /// <summary>The whole text; paragraphs are separated by "\n".</summary>
        public string Text => _text();

        internal IEnumerable<string> ParagraphTexts => Text.Split('\n');
    }

    public interface IDocumentVisitor
    {
        void Visit(DocumentText text);
    }

    public abstract class DocumentVisitorBase : IDocumentVisitor
    {
        public virtual void Visit(DocumentText text)
        {
        }
    }

    public abstract class DocumentElementBase
    {
        public abstract void Accept(IDocumentVisitor visitor);
    }

    /// <summary>The text of one paragraph.</summary>
    public class DocumentText : DocumentElementBase
    {
        internal DocumentText(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override void Accept(IDocumentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Walks the document's paragraphs in order. The stand-in's document holds no text boxes, so
    /// visitTextBoxes changes nothing.
    /// </summary>
    public class DocumentIterator
    {
        private readonly IEnumerator<string> _paragraphs;

        public DocumentIterator(Document document, bool visitTextBoxes)
        {
            _paragraphs = document.ParagraphTexts.ToList().GetEnumerator();
        }

        public DocumentElementBase Current { get; private set; }

        public bool MoveNext()
        {
            if (!_paragraphs.MoveNext())
            {
                Current = null;
                return false;
            }
            Current = new DocumentText(_paragraphs.Current);
            return true;
        }
    }
}
