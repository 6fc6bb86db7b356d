/*
 * Declares lookups of aliased text by language code: error and permission messages by integer id,
 * alias terms and PDF styles by name, the whole term set as an XML string, and the available
 * languages as an XML string. The error, permission, term and PDF style lookups each pair a short
 * form (language code plus key) with overloads that add, in this order, a delivery flag with an
 * exam delivery style path, a package flag and an aliasing delta path. Client and shared locations
 * each come in plain, delivery and package variants.
 */
namespace Aliasing.LIB
{
    public interface IAliasingManager
    {
        bool CheckLanguageExists(string languageCode);
        string ClientDeliveryPath
        {
            set;
            get;
        }
        string ClientPath
        {
            set;
            get;
        }
        string ClientPathForPackage
        {
            set;
            get;
        }
        /// <summary>
        /// Read-only, unlike the path properties, so callers cannot choose the default language
        /// through this contract.
        /// </summary>
        string DefaultLanguageCode
        {
            get;
        }
        /// <summary>
        /// Error and permission ids are ints, the same form that CErrorCollection.GetErrorById and
        /// CPermissionCollection.GetPermissionById take and then look up as invariant-culture text.
        /// </summary>
        string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId);
        string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId, bool forPackage);
        string GetAliasError(string languageCode, bool delivery, string examDeliveryStylePath, int errorId, bool forPackage, string aliasingDeltaPath);
        string GetAliasError(string languageCode, int id);
        string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId);
        string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId, bool forPackage);
        string GetAliasPermission(string languageCode, bool delivery, string examDeliveryStylePath, int permissionId, bool forPackage, string aliasingDeltaPath);
        string GetAliasPermission(string languageCode, int id);
        string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName);
        string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage);
        string GetAliasTerm(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage, string aliasingDeltaPath);
        string GetAliasTerm(string languageCode, string aliasName);
        /// <summary>
        /// Unlike the other lookup families, this one has no form without the delivery flag.
        /// </summary>
        string GetAliasTermsAsXmlString(string languageCode, bool delivery);
        string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath);
        string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage);
        string GetAliasTermsAsXmlString(string languageCode, bool delivery, string examDeliveryStylePath, bool forPackage, string aliasingDeltaPath);
        string GetAvailableLanguagesInXmlString();
        string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName);
        string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage);
        string GetPdfStyle(string languageCode, bool delivery, string examDeliveryStylePath, string aliasName, bool forPackage, string aliasingDeltaPath);
        string GetPdfStyle(string languageCode, string aliasName);
        string LanguageXml
        {
            set;
            get;
        }
        string SharedDeliveryPath
        {
            set;
            get;
        }
        string SharedPath
        {
            set;
            get;
        }
        string SharedPathForPackage
        {
            set;
            get;
        }
    }
}
