/*
 * Reads typed values from named arguments; GetAttributes returns them as one string and
 * GetFirstChildOfArgument exposes the raw XML node.
 */
using System.Xml;

namespace SecureClientCore.Utility
{
    public interface IFlashArguments
    {
        string GetAttributes();

        int GetIntArg(string attributeName);

        string GetStringArg(string attributeName);

        string GetInnerXmlArg(string attributeName);

        bool GetBoolArg(string attributeName);

        XmlNode GetFirstChildOfArgument(string attributeName);
    }
}
