// Stand-in for the host runtime's NationalInstruments.Core.NineGridData, which can't be had here: it loads the
// icon resource that a URI of ResourceHelpers.MakeResourceUri names, and keeps the URI for the host to read.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace NationalInstruments.Core
{
    /// <summary>
    /// An icon loaded from an embedded XML resource.
    /// </summary>
    public class NineGridData
    {
        private NineGridData(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// The URI the icon was loaded from.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// Loads the resource that the URI names from the assembly that it names; throws when it is missing.
        /// </summary>
        public static NineGridData FromUri(Uri uri)
        {
            string path = uri.AbsolutePath;
            int slash = path.IndexOf('/');
            Assembly assembly = Assembly.Load(new AssemblyName(path.Substring(0, slash)));
            string resourceName = path.Substring(slash + 1);
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No resource " + resourceName + " in " + assembly.GetName().Name, uri.ToString());
                }
                // The host draws the icon from this XML; the stand-in only checks that it reads.
                XDocument.Load(stream);
                return new NineGridData(uri);
            }
        }
    }
}
