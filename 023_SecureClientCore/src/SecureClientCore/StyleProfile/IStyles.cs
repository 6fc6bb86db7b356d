/*
 * Read-only delivery styles: background and text colours for header and footer, finish, primary
 * and secondary buttons, plus the original primary background and theme CSS.
 */
namespace SecureClientCore.StyleProfile
{
    public interface IStyles
    {
        string HeaderFooterColourBackground { get; }
        string HeaderFooterColourText { get; }
        string FinishButtonColourBackground { get; }
        string FinishButtonColourText { get; }
        string PrimaryButtonColourBackground { get; }
        string PrimaryButtonColourText { get; }
        string SecondaryButtonColourBackground { get; }
        string SecondaryButtonColourText { get; }
        string OriginalPrimaryButtonColourBackground { get; }
        string ThemeCss { get; }
    }
}
