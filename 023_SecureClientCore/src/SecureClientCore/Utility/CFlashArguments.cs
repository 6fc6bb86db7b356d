/*
 * Parses a request argument string, decrypted when possible, into an XmlDocument whose root
 * children each carry a name attribute. It returns their values by that name as text, inner XML,
 * int, bool or first child node. Each successful lookup records the name and value in a
 * dictionary, replacing any earlier entry, and GetAttributes prints these. A constructor must load
 * the document before any getter runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using SecureClientCore.Logging;
using Surpass.Common.Encryption;

namespace SecureClientCore.Utility;

public partial class CFlashArguments : IFlashArguments
{
    /// <summary>
    /// Shared by all instances; Decrypt reads the ENCRYPT_FLEX_CALLS constant from it on every
    /// call.
    /// </summary>
    public static IConstantsFactory ConstantsFactory = new CConstantsFactory();

    private XmlDocument m_argumentsXml;

    /// <summary>
    /// Values already returned by the getters, keyed by argument name; only GetAttributes reads it.
    /// </summary>
    private readonly Dictionary<string, object> m_list;

    public CFlashArguments(string flashRequest = null)
    {
        // With no request, both the document and the dictionary stay unset.
        if (flashRequest == null)
        {
            return;
        }

        var flashArgument = "";
        m_list = new Dictionary<string, object>();
        try
        {
            // A FormatException falls back to parsing the raw request unchanged; any other
            // decryption failure is logged and rethrown as a CCoreException.
            flashArgument = Decrypt(flashRequest);
        }
        catch (FormatException formatException)
        {
            Logger.GetInstance().LogException(formatException, ClassNames.CFlashArguments, MiscHelper.GetMethodName(), LineNumbers.GetLineNumberString());
            flashArgument = flashRequest;
        }
        catch (Exception e)
        {
            Logger.GetInstance().LogCriticalError(e.Message, ClassNames.CFlashArguments, MiscHelper.GetMethodName(), LineNumbers.GetLineNumberInt());
            throw new CCoreException(e.InnerException, EErrorCodes.CFlashArguments_ALL);
        }

        LoadXmlDeclaration(flashArgument);
    }

    /// <summary>
    /// Parses aFlashRequest directly, without decrypting it.
    /// </summary>
    public CFlashArguments(string aFlashRequest, bool notEncrpted)
    {
        m_list = new Dictionary<string, object>();
        LoadXmlDeclaration(aFlashRequest);
    }

    public string GetAttributes()
    {
        var value = "";
        var stringBuilder = new StringBuilder();
        try
        {
            foreach (var keyValuePair in m_list)
            {
                value = keyValuePair.Value.ToString();
                // A 120-character value prints as its first 50 characters followed by "...".
                if (value.Length > 50)
                {
                    value = value.Substring(0, 50) + "...";
                }

                stringBuilder.AppendLine("  " + keyValuePair.Key + "  :  [ " + value);
            }
        }
        catch (Exception exception)
        {
            Logger.GetInstance().LogException(exception, ClassNames.CFlashArguments, MiscHelper.GetMethodName(), LineNumbers.GetLineNumberString());
        }

        return stringBuilder.ToString();
    }

    public int GetIntArg(string attributeName)
    {
        int num;
        // A name with no match gives an empty string, which fails parsing and throws; "42" returns
        // 42, "4.2" throws. The parsed int then replaces the string entry that GetStringArg
        // recorded.
        if (!int.TryParse(GetStringArg(attributeName), out num))
        {
            throw new CCoreException(EErrorCodes.CFlashArguments_INT_ARG_PARSE_ERROR);
        }

        AddUniqueKey(attributeName, num);
        return num;
    }

    public string GetXmlArg(string attributeName)
    {
        var result = string.Empty;
        // No early exit, so when several children share a name the last one wins; with no match
        // the empty string is returned.
        foreach (XmlNode xmlNode in m_argumentsXml.DocumentElement.ChildNodes)
        {
            if (xmlNode.Attributes["name"].Value == attributeName)
            {
                result = xmlNode.InnerXml;
            }
        }

        if (result == null)
        {
            throw new Exception();
        }

        AddUniqueKey(attributeName, result);
        return result;
    }

    public string GetStringArg(string attributeName)
    {
        var result = string.Empty;
        foreach (XmlNode xmlNode in m_argumentsXml.DocumentElement.ChildNodes)
        {
            if (xmlNode.Attributes["name"].Value == attributeName)
            {
                result = xmlNode.InnerText;
            }
        }

        if (result == null)
        {
            throw new Exception();
        }

        AddUniqueKey(attributeName, result);
        return result;
    }

    public string GetInnerXmlArg(string attributeName)
    {
        var result = string.Empty;
        foreach (XmlNode xmlNode in m_argumentsXml.DocumentElement.ChildNodes)
        {
            if (xmlNode.Attributes["name"].Value == attributeName)
            {
                result = xmlNode.InnerXml;
            }
        }

        if (result == null)
        {
            throw new Exception();
        }

        AddUniqueKey(attributeName, result);
        return result;
    }

    /// <summary>
    /// Only the exact text "true" yields true; "True" or "1" yield false.
    /// </summary>
    public bool GetBoolArg(string attributeName) => GetStringArg(attributeName) == "true";

    public XmlNode GetFirstChildOfArgument(string attributeName)
    {
        XmlNode result = null;
        foreach (XmlNode xmlNode in m_argumentsXml.DocumentElement.ChildNodes)
        {
            // Stops at the first matching child; a match without children, or no match at all,
            // leaves result null and throws.
            if (xmlNode.Attributes["name"].Value == attributeName)
            {
                result = xmlNode.FirstChild;
                break;
            }
        }

        if (result == null)
        {
            throw new Exception();
        }

        AddUniqueKey(attributeName, result);
        return result;
    }

    private string Decrypt(string aEncryptedArg) => new StandardEncryption(ConstantsFactory.GetConstants().ENCRYPT_FLEX_CALLS).Decrypt(aEncryptedArg);

    /// <summary>
    /// Remove then Add lets a repeated lookup replace the stored value instead of throwing on a
    /// duplicate key.
    /// </summary>
    private void AddUniqueKey(string aUniqueKey, object aValue)
    {
        if (m_list.ContainsKey(aUniqueKey))
        {
            m_list.Remove(aUniqueKey);
        }

        m_list.Add(aUniqueKey, aValue);
    }

    private void LoadXmlDeclaration(string aFlashArgument)
    {
        m_argumentsXml = new XmlDocument();
        // Malformed input makes LoadXml throw an XmlException, which is not caught here, so the
        // constructors pass it on.
        m_argumentsXml.LoadXml(aFlashArgument);
    }
}
