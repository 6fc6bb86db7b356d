/*
 * A command-line tool whose exit code reports on one of two jobs, chosen by the "mode" argument.
 * One job checks whether a TCP port is bound by a started site listed in a text file, and the
 * other encrypts a password. Main parses the key=value arguments through CParameters, and then
 * Execute picks the job. In a port check, ParseData reads the file and LogResult then overwrites
 * that same file with the found site name or the error text. The static m_result carries the
 * port-check code from ParseData back through CheckTCPPort. Exit codes are 0 (no match, or
 * success), 1 (port in use) and 3 (any failure).
 */
using System;
using System.Linq;
using System.IO;
using LanteZo.classes;
using ZALNOLIA.Utilities.Encryption;

namespace LanteZo
{
    class Program
    {
        /// <summary>
        /// Shared outcome of a port check. ParseData sets it to 0, 1 or 3, LogResult sets it to 3
        /// if writing fails, and CheckTCPPort returns it once the write has worked.
        /// </summary>
        private static int m_result = 0;
        static int Main(string[] args)
        {
            try
            {
                // Returns false when no argument was given or when the first argument lacks '='.
                // Main then exits with 3 without running a mode.
                if (CParameters.InitialiseParameters(args))
                {
                    // The exit code comes from Execute; for a port check it is the code ParseData set.
                    m_result = Execute();
                }
                else
                {
                    throw new Exception("Incorrect Arguments!");
                }
            }
            catch (Exception ex)
            {
                // Any exception reaching this point, including the argument error thrown just
                // above, becomes exit code 3.
                m_result = 3;
                return m_result;
            }

            return m_result;
        }

        private static int Execute()
        {
            int result;
            try 
            { 
                // Mode names are compared case-sensitively. A missing "mode" argument makes the
                // property throw, and the catch below turns that into 3.
                if(CParameters.Mode == "tcpPortCheck")
                {
                    result = CheckTCPPort();
                }
                else if (CParameters.Mode == "encryption")
                {
                    result = EncryptPassword();
                }
                else
                {
                    throw new Exception("Mode parameter is not valid");
                }
                
            }
            catch (Exception ex) 
            {
                result = 3;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Writes whatever ParseData returned into the file, then returns the code ParseData left
        /// in m_result if the write worked. For example, a parse exception writes its message,
        /// LogResult returns 0, and 3 is returned from m_result.
        /// </summary>
        private static int CheckTCPPort()
        {
            int result= 3;
            try 
            {
                result = LogResult(ParseData());
                if (result == 0)
                {
                    result = m_result;
                }
            }
            catch (Exception ex)
            {
                result =  3;
            }
            return result;
        }

        /// <summary>
        /// Reads the file line by line and returns the name of the last site whose started binding
        /// uses the requested port, or an empty string when none does. An iisType other than "7" or
        /// "6" matches no line and leaves code 0.
        /// </summary>
        private static string ParseData()
        {
            string siteName = "";
            try
            {
               
                // Stays true until some line matches the port.
                bool _result = true;

                string filename = CParameters.FilePath;
                using (StreamReader reader = new StreamReader(filename))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string originalText = line;
                        if (CParameters.IISType == "7")
                        {
                            // IIS 7 lines are expected to hold a quoted name and a parenthesised
                            // list of the id, one item per binding and a "state:" item; a line
                            // without the state throws and ends the whole parse with code 3.
                            if (line.IndexOf("SITE") > -1)
                            {
                                // Takes the first quoted text of the line and the text of its
                                // first parenthesised group, both without their delimiters.
                                string name = CUtility.GetStringBetweenDelimiters(originalText, '"', '"', true);
                                originalText = CUtility.GetStringBetweenDelimiters(originalText, '(', ')', true);
                                string[] items = originalText.Split(',');
                                string state = items.First(item => item.StartsWith("state:"));
                                string[] valueManipulator = state.Split(':');
                                // The comparison is exact, so any state other than "Started" skips
                                // all the bindings of that site.
                                bool started = (valueManipulator[1].ToString() == "Started");
                                // Every binding (the items between the id and the state) is
                                // checked; the port is the middle part of an "ip:port:host", so
                                // "*:8080:" gives "8080" (bindings of other shapes, such as
                                // "net.pipe/*", have none).
                                for (int i = 1; started && i < items.Length - 1; i++)
                                {
                                    string[] addressValue = items[i].Split(':');
                                    if (addressValue.Length > 2 && CParameters.TCPPort == addressValue[addressValue.Length - 2])
                                    {
                                        _result = false;
                                        siteName = name;
                                    }
                                }
                            }
                        }
                        else if (CParameters.IISType == "6")
                        {
                            // The port must match a whole whitespace-separated field of the line.
                            if (originalText.Contains("STARTED") & originalText.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Contains(CParameters.TCPPort))
                            {
                                // The site name is the text before the first '(' with spaces
                                // trimmed. "STARTED" is matched case-sensitively anywhere on the
                                // line.
                                string[] items = line.Split('(');
                                siteName = items[0].ToString();
                                siteName = siteName.Trim(' ');
                                _result = false;
                            }
                        }

                    }
                }
                // No matching line gives 0 (port free), and any match gives 1.
                if (_result == true)
                {
                    m_result = 0;
                }
                else
                {
                    m_result = 1;
                }
            }
            catch (Exception ex)
            {
                m_result = 3;
                // This message becomes the text that CheckTCPPort writes into the file, while
                // m_result keeps 3.
                return ex.Message;
            }
            return siteName;
        }

        /// <summary>
        /// Encrypts the "password" argument and writes the result to the "file" path. Returns 0 on
        /// success, and 3 if an argument is missing, encryption throws or the write fails.
        /// </summary>
        private static int EncryptPassword()
        {
            int result = 3;
            try
            {
                CEncryption enc = new CEncryption();
                string encPassword = enc.Encrypt(CParameters.Password,"ENCRYPTION_KEY_PLACEHOLDER");
                result = LogResult(encPassword);
            }
            catch (Exception ex)
            {
                result = 3;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Replaces the whole content of the "file" path, which in a port check is the file just
        /// read. Returns 0 on success; otherwise returns 3 and also sets m_result to 3.
        /// </summary>
        private static int LogResult(string text)
        {
            int result = 3;
            try
            {
                File.WriteAllText(CParameters.FilePath, text);
                result= 0;
            }
            catch (Exception ex)
            {
                m_result = 3;
            }
            return result;

        }
    }
}
