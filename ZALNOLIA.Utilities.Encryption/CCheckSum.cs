/*
 * Computes a SHA-1 digest of a byte array and returns it as uppercase hexadecimal text, or an
 * empty string when the array is null or has no bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;

namespace ZALNOLIA.Utilities.Encryption
{
    public class CCheckSum
    {
        SHA1CryptoServiceProvider m_SHA1Provider = new SHA1CryptoServiceProvider();
        public string GetSHA1CheckSumFromByteArray(ref byte[] myBytes)
        {
            StringBuilder sb = new StringBuilder();
            if (null != myBytes)
            {
                if (myBytes.Length > 0)
                {
                    m_SHA1Provider.ComputeHash(myBytes);

                    // The digest is read back from the provider's Hash property after ComputeHash;
                    // each of its 20 bytes becomes two hex digits, giving 40 characters.
                    foreach (byte b in m_SHA1Provider.Hash)
                    {
                        sb.Append(String.Format("{0:X2}", b));
                    }
                }
            }
            return sb.ToString();
        }
    }
}
