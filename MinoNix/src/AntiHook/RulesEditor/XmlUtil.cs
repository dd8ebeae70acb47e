/*
 * Reads and writes tag-delimited values by plain string search, not with an XML parser. Extraction
 * takes the first exact start tag and the first end tag, and the builders wrap a value in those
 * tags.
 */
using System;

namespace MinoNix.AntiHook.RulesEditor
{
    public class XmlUtil
    {
        private XmlUtil()
        {
        }

        public static bool ExtractValueBetweenTags(string input, string tag, out string xmlvalue)
        {
            string remainingXml;
            return ExtractValueBetweenTags(input, tag, out xmlvalue, out remainingXml);
        }

        public static bool ExtractValueBetweenTags(string input, string tag, out string xmlvalue, out string remainingXml)
        {
            bool bResult = false;

            xmlvalue = string.Empty;
            remainingXml = input;

            string stag = string.Format("<{0}>", tag);
            string etag = string.Format("</{0}>", tag);

            // The start tag must match exactly, so a tag that carries attributes or extra spaces
            // is not found.
            int startTag = input.IndexOf(stag);
            if (startTag != -1)
            {
                // On failure xmlvalue stays empty and remainingXml stays the whole input. An end
                // tag found before the start tag fails, even if a later pair exists.
                int endTag = input.IndexOf(etag);

                if (endTag > startTag)
                {
                    // For example, with input "<a>x</a><b>y</b>" and tag "a", startTag is 0 and
                    // endTag is 4. The value length is 4 - 0 - 3 = 1, giving "x", and the
                    // remainder from index 8 is "<b>y</b>".
                    xmlvalue = input.Substring(startTag + stag.Length, endTag - startTag - stag.Length);

                    int startIndex = endTag + etag.Length;
                    if (startIndex < input.Length)
                        remainingXml = input.Substring(startIndex, input.Length - startIndex);
                    else
                        remainingXml = string.Empty;

                    bResult = true;
                }
            }

            return bResult;
        }

        public static string GetStartTag(string tagName)
        {
            return string.Format("<{0}>", tagName);
        }

        public static string GetEndTag(string tagName)
        {
            return string.Format("</{0}>", tagName);
        }

        /// <summary>
        /// No escaping is done, so the value is inserted as it stands.
        /// </summary>
        public static string ScopeXmlValue(string tagName, string xmlValue)
        {
            return string.Format("{0}{1}{2}", GetStartTag(tagName), xmlValue, GetEndTag(tagName));
        }
    }
}
