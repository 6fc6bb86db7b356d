/*
 * Reads the command line and, when the first argument is an absolute URI, turns it into a target
 * followed by a "--customuri" flag. It also builds the registry values and subkeys that register
 * the application as a URL protocol handler and as a file handler. These come in the list shapes
 * that UpdateRegistry.Update takes, and the subkey commands embed the executable path the caller
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SecureClientInitialRun.SurpassViewer
{
    public class SurpassViewerArgumentHandler
    {

        /// <summary>
        /// Empty args, or a first argument that is not an absolute URI, are returned unchanged; an
        /// absolute URI that passes neither check yields an empty target with the flag.
        /// </summary>
        public string[] HandleCustomURIArgument(string[] args)
        {

            var href = string.Empty;

            Uri uri = null;

            if (args.Length > 0)
            {
                Uri.TryCreate(args[0], UriKind.Absolute, out uri);
            }

            if (uri != null)
            {
                if (IsValidSurpassUri(uri))
                {
                    href = args[0].Replace("surpassviewer:", "");
                }
                else if (IsValidSurpassFileUri(uri))
                {
                    href = "file://" + args[0];
                }
            }
            else
            {
                return args;
            }

            
            return new List<string> { href, "--customuri" }.ToArray();
        }

        public List<KeyValuePair<string, string>> GetKeysWeb()
        {

            // The empty name sets the key's default value, and an empty "URL Protocol" value is
            // the marker Windows uses to treat the key as a URL protocol.
            var result = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(string.Empty, "URL:Surpass Viewer"),
                new KeyValuePair<string, string>("URL Protocol", string.Empty)
            };

            return result;


        }

        public List<Tuple<string, string, string>> GetSubKeysWeb(string appLocation)
        {

            // Windows replaces %1 with the URI or file path when it runs the quoted command; ",1"
            // in DefaultIcon picks the icon at index 1 in the executable.
            var result = new List<Tuple<string, string, string>> { 
                    new Tuple<string, string, string>  ("shell\\open\\command" , string.Empty  , "\"" + appLocation + "\" \"%1\""),
                    new Tuple<string, string, string> ("DefaultIcon" , string.Empty , "\"" + appLocation  +  "\""+ ",1")
                };

            return result;
        }

        public List<KeyValuePair<string, string>> GetKeysFile()
        {

            var result = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(string.Empty, "Surpass Viewer File Handler")
            };



            return result;


        }

        /// <summary>
        /// Same command and icon entries as GetSubKeysWeb, used for the file-type registration.
        /// </summary>
        public List<Tuple<string, string, string>> GetSubKeysFile(string appLocation)
        {

            var result = new List<Tuple<string, string, string>> { 
                    new Tuple<string, string, string>  ("shell\\open\\command" , string.Empty  , "\"" + appLocation + "\" \"%1\""),
                    new Tuple<string, string, string> ("DefaultIcon" , string.Empty , "\"" + appLocation  +  "\""+ ",1")
                };

            return result;
        }

        private static bool IsValidSurpassUri(Uri uri)
        {
            if (string.Equals(uri.Scheme, "surpassviewer", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;    
            }
            
        }

        /// <summary>
        /// The extension check is ordinal and case-sensitive, so only an exact ".sae" on a file URI
        /// passes.
        /// </summary>
        private static bool IsValidSurpassFileUri(Uri uri)
        {
            var fileExtension = (new FileInfo(uri.AbsolutePath)).Extension;

            if (uri.IsFile)
            {
                 if (fileExtension.Equals(".sae"))
                {
                    return true;
                }
            }
           
            return false;
        }

 
    }
}
