/*
 * String helpers that split a URI into a directory part ending in '/' and a file name, join an
 * absolute base with a relative name, test whether a URI is absolute, and percent-encode. Path and
 * Filename clean the string the same way: they decode it, drop the fragment, drop the query and
 * append '/' when it has no dot. Filename can then cut Path's length off the front of the cleaned
 * string.
 */
using System;

namespace Dranetec.Runtime
{
    public static class UriUtils
    {
        public static bool IsAbsolute(string uri)
        {
            bool isAbsolute = false;
            
            // Basic absolute URI format check
            if (uri != null)
            {
                if (uri.StartsWith("http://") || uri.StartsWith("file://"))
                {
                    // Absolute URI format check
                    isAbsolute = new Uri(uri).IsAbsoluteUri;
                }
            }
            
            return isAbsolute;
        }

        public static bool IsAbsolute(Uri uri)
        {
            return uri.IsAbsoluteUri;
        }

        public static bool IsRelative(string uri)
        {
            // Make sure signatures are absolute
            bool isRelative = false;
            try
            {
                // A null or unparseable string falls into the catch and is reported as not
                // relative.
                isRelative = !new Uri(uri, UriKind.RelativeOrAbsolute).IsAbsoluteUri;
            }
            catch (Exception)
            {
                // Ignore any kind of exception occurring with an invalid uri
            }

            return isRelative;
        }

        public static bool IsRelative(Uri uri)
        {
            return !uri.IsAbsoluteUri;
        }

        public static Uri Combine(string uri1, string uri2)
        {
            if (IsRelative(uri1) || IsAbsolute(uri2))
                throw new ArgumentException("First URI must be absolute and the second one must be relative");

            if (uri1.EndsWith("/"))
                return new Uri(uri1 + uri2);
            return new Uri(uri1 + "/" + uri2);
        }

        public static Uri Combine(Uri uri1, string uri2)
        {
            return Combine(uri1.ToString(), uri2);
        }

        public static string Filename(string uri)
        {
            // Remove fragments
            string requestString = UrlDecode(uri);
            int fragmentIndex = requestString.LastIndexOf('#');
            if (fragmentIndex > -1)
                requestString = requestString.Substring(0, fragmentIndex);
            
            // Remove query-strings
            int querystringIndex = requestString.LastIndexOf('?');
            if (querystringIndex > -1)
                requestString = requestString.Substring(0, querystringIndex);

            // Make sure terminating with a separator
            if (requestString.LastIndexOf('.') < 0 && !requestString.EndsWith("/"))
                requestString += '/';
            
            string filepath = Path(uri);
            requestString = requestString.Substring(filepath.Length);

            return requestString;
        }

        public static string Filename(Uri uri)
        {
            return Filename(uri.ToString());
        }

        public static string Path(string uri)
        {
            // Remove fragments
            string uriString = UrlDecode(uri);
            int fragmentIndex = uriString.LastIndexOf('#');
            if (fragmentIndex > -1)
                uriString = uriString.Substring(0, fragmentIndex);

            // Remove queries-tring
            int queryStringIndex = uriString.LastIndexOf('?');
            if (queryStringIndex > -1)
                uriString = uriString.Substring(0, queryStringIndex);

            // Make sure terminating with a separator
            if (uriString.LastIndexOf('.') < 0 && !uriString.EndsWith("/"))
                uriString += '/';

            // Expect request with a relative path ...
            if ((uriString.LastIndexOf('.') > -1) && (uriString.IndexOf("/") < 0))
                uriString = "";

            // Extract path
            int filePathIndex = uriString.LastIndexOf('/');
            // A bare name with a dot and no '/', such as "view.xml", was emptied above and gives
            // an empty path. Otherwise everything after the last '/' is cut, so a non-empty result
            // always ends with '/'.
            if (filePathIndex > -1)
                uriString = uriString.Substring(0, filePathIndex) + '/';

            return uriString;
        }

        public static string Path(Uri uri)
        {
            return Path(uri.ToString());
        }

        public static string PathAndFilename(Uri uri)
        {
            string path = Path(uri.ToString());
            string filename = Filename(uri.ToString());

            // A non-empty Path always ends in '/', so the two pieces join directly; neither piece
            // keeps the query or the fragment.
            if (path != string.Empty && filename == string.Empty)
                return path;

            if (path == string.Empty && filename != string.Empty)
                return filename;

            if (path == string.Empty && filename == string.Empty)
                return string.Empty;

            if (path.EndsWith("/"))
                return path + filename;
            return path + "/" + filename;
        }

        public static string UrlEncode(string uri)
        {
            return Uri.EscapeDataString(uri);
        }

        public static string UrlEncode(Uri uri)
        {
            return Uri.EscapeDataString(uri.ToString());
        }

        public static string UrlDecode(string uri)
        {
            return Uri.UnescapeDataString(uri);
        }

        public static string UrlDecode(Uri uri)
        {
            // A null Uri yields an empty string here, while the string overload passes null on to
            // Uri.UnescapeDataString, which throws ArgumentNullException.
            if (uri == null)
                return "";
            return Uri.UnescapeDataString(uri.ToString());
        }
    }
}
