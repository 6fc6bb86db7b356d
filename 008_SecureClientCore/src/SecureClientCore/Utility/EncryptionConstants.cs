using SecureClientCore.Data;
using SecureClientCore.Enums;
using Surpass.Common.Encryption;
using System.Security;

namespace SecureClientCore.Utility
{
    /// <summary>
    /// Encryption constants for CP.exe
    /// </summary>
    public class EncryptionConstants : CConfigReader, IEncryptionConstants
    {
        /// <summary>
        /// The app.config keys the keys are kept under, and the defaults.
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// App.config key names. The values stored under them are the DPAPI-encrypted forms
            /// written by WriteKeySecurely.
            /// </summary>
            public const string StandardEncryptionKeyVariable = "StandardEncryptionKey";
            public const string AdvancedEncryptionKeyVariable = "AdvancedEncryptionKey";
            public const string PasswordToProtectOfficeDocumentKeyVariable = "PasswordToProtectOfficeDocument";
            public const string StandardEncryptionKey = "<STANDARD_ENCRYPTION_KEY>";
            public const string DefaultPasswordToProtectOfficeDocumentKey = "<OFFICE_DOCUMENT_PASSWORD>";
        }

        private readonly DpApiEncryption _dpApiEncryption;
        private readonly IData _data;

        private string _standardEncryptionKey;
        private string _advancedEncryptionKey;
        private string _passwordToProtectOfficeDocument;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionConstants" /> class and get encryption
        /// constants.
        /// </summary>
        /// <param name="data"></param>
        public EncryptionConstants(IData data)
        {
            // This must be assigned before InitializeKeys, which uses it to decrypt and encrypt.
            // InitializeKeys does not touch _data, so assigning _data afterwards is fine.
            _dpApiEncryption = new DpApiEncryption();
            InitializeKeys();
            _data = data;
        }

        /// <summary>
        /// Gets the standard encryption key.
        /// </summary>
        /// <returns></returns>
        public string GetStandardEncryptionKey()
        {
            // When the distribution method is IncludedContentAppendedToLocalPayload, the key comes
            // from _data and the config value is ignored. Otherwise the config value is used.
            // _data must be non-null in both cases because the method is always queried.
            return _data.GetDistributionMethod() == DistributionMethod.IncludedContentAppendedToLocalPayload ? _data.GetStandardEncryptionKey() : _standardEncryptionKey;
        }

        /// <summary>
        /// Gets the advanced encryption key.
        /// </summary>
        /// <returns></returns>
        public string GetAdvancedEncryptionKey()
        {
            // Same source rule as the standard key.
            return _data.GetDistributionMethod() == DistributionMethod.IncludedContentAppendedToLocalPayload ? _data.GetAdvancedEncryptionKey() : _advancedEncryptionKey;
        }

        /// <summary>
        /// Gets the password to protect open XML documents.
        /// </summary>
        /// <returns></returns>
        public string GetPasswordToProtectOfficeDocument()
        {
            // Same source rule as the standard key.
            return _data.GetDistributionMethod() == DistributionMethod.IncludedContentAppendedToLocalPayload ? _data.GetPasswordToProtectOfficeDocuments() : _passwordToProtectOfficeDocument;
        }

        /// <summary>
        /// Responsible for generating the encryption keys if it does not exist Iin CP.exe.config.
        /// if exist then it read the values from CP.exe.config and decrypt it
        /// </summary>
        private void InitializeKeys()
        {
            // The CP.exe config is not going to be encrypted so there is no need to decrypt the key from config,
            // just use the value directly. Additionally, it cannot be decrypted due to it being encrypted using ESecurityLevel.LocalMachine
            // and we cannot guarantee that we will have the same machine when the code is invoked by SETUP.
            if (KeyExists(Constants.StandardEncryptionKeyVariable))
            {
                // Both branches assign the same constant, so whatever is stored in config for this
                // key never changes the value in use.
                _standardEncryptionKey = Constants.StandardEncryptionKey;
            }
            else
            {
                _standardEncryptionKey = Constants.StandardEncryptionKey;

                // This runs only on the first start, when no entry exists. It creates the entry so
                // that later runs take the branch above.
                WriteKeySecurely(Constants.StandardEncryptionKeyVariable, _standardEncryptionKey);
            }

            if (KeyExists(Constants.AdvancedEncryptionKeyVariable))
            {
                // The config value was encrypted with LocalMachine scope, so it only decrypts on
                // the machine that wrote it.
                var advancedEncryptionKey = _dpApiEncryption.DecryptString(
                    GetStringFromAppConfig(Constants.AdvancedEncryptionKeyVariable),
                    ESecurityLevel.LocalMachine,
                    null);

                _advancedEncryptionKey = _dpApiEncryption.ToInsecureString(advancedEncryptionKey);
            }
            else
            {
                // A new random key is generated only when the entry is missing. It is persisted
                // straight away so every later run reuses the same key.
                _advancedEncryptionKey = EncryptionKeyHelper.GenerateAdvancedEncryptionKey();
                WriteKeySecurely(
                    Constants.AdvancedEncryptionKeyVariable,
                    _advancedEncryptionKey);
            }

            if (KeyExists(Constants.PasswordToProtectOfficeDocumentKeyVariable))
            {
                var passwordToProtectOfficeDocument = _dpApiEncryption.DecryptString(
                    GetStringFromAppConfig(
                        Constants.PasswordToProtectOfficeDocumentKeyVariable),
                    ESecurityLevel.LocalMachine,
                    null);

                _passwordToProtectOfficeDocument = _dpApiEncryption.ToInsecureString(passwordToProtectOfficeDocument);
            }
            else
            {
                // A missing entry falls back to the fixed default password, and that default is
                // then stored encrypted.
                _passwordToProtectOfficeDocument = Constants.DefaultPasswordToProtectOfficeDocumentKey;
                WriteKeySecurely(
                    Constants.PasswordToProtectOfficeDocumentKeyVariable,
                    _passwordToProtectOfficeDocument);
            }
        }

        /// <summary>
        /// Encrypts the key with CryptProtectData in Data Protection API (DPAPI) and store
        /// to App.Config
        /// </summary>
        /// <param name="key">Key variable name</param>
        /// <param name="sourceValue">Value to encrypt </param>
        private void WriteKeySecurely(string key, string sourceValue)
        {
            // Every value is stored with LocalMachine scope, which ties the config entries to this
            // machine rather than to a user.
            SecureString protectedSourceValue = _dpApiEncryption.ToSecureString(sourceValue);
            WriteValueToAppConfig(
                key,
                _dpApiEncryption.EncryptString(
                    protectedSourceValue,
                    ESecurityLevel.LocalMachine,
                    null));
        }
    }
}
