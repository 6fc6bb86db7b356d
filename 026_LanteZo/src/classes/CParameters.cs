/*
 * Holds the command-line arguments in a static key=value table that InitialiseParameters fills and
 * the static properties read. Each property returns the value of one fixed, case-sensitive key and
 * throws KeyNotFoundException when that key was not given.
 */
using System;
using System.Collections.Generic;

namespace LanteZo.classes
{
    class CParameters
    {
        /// <summary>
        /// Null until InitialiseParameters runs with at least one argument, so a property read
        /// before then throws.
        /// </summary>
        static private Dictionary<string, Object> m_arguments;

        /// <summary>
        /// Returns true once at least one argument is stored. An argument without '=', or a
        /// repeated key, throws and stops the loop, keeping the earlier entries. For example,
        /// "mode=encryption port" returns true with only mode stored.
        /// </summary>
        static public bool InitialiseParameters(string[] args)
        {
            bool Result = false;
            try
            {
                if (args.Length == 0)
                {
                    throw new Exception("Incorrect Arguments");
                }

                m_arguments = new Dictionary<string, object>();
                foreach (string arg in args)
                {
                    string[] split = arg.Split('=');
                    string key = split[0].ToString();
                    // Only the text between the first and second '=' is kept, so "password=a=b"
                    // stores "a".
                    string value = split[1].ToString();
                    m_arguments.Add(key, value);
                    Result = true;
                }
            }
            catch (Exception ex) 
            {
                return Result;
            }
            return Result;
        }


        static public string Mode
        {
            get
            {
                return m_arguments["mode"].ToString();
            }
        }

        static public string Password
        {
            get
            {
                return m_arguments["password"].ToString();
            }
        }

        static public string FilePath
        {
            get
            {
                return m_arguments["file"].ToString();
            }
        }

        static public string IISType
        {
            get
            {
                return m_arguments["iisType"].ToString();
            }
        }

        static public string TCPPort
        {
            //get tcp port argument from the parameters collection
            get
            {
                return m_arguments["port"].ToString();
            }
        }
    }
}
