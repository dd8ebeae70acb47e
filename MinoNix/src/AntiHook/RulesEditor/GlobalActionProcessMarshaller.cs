namespace MinoNix.AntiHook.RulesEditor
{
    using System;
    using MinoNix.General.Utils;

    #region "Class GlobalActionProcessMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.GlobalActionProcessMarshaller.
    /// </summary>
    internal class GlobalActionProcessMarshaller : XmlObjectMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GlobalActionProcessMarshaller()
        {
        }

        #endregion


        #region "Methods"

        /// <summary>
        /// Serialize the data of the object to XML.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <param name="indent">The indent of the XML.</param>
        /// <returns>
        /// The XML data of the object.
        /// </returns>
        protected override string ObjectDataToXml(XmlObject obj, int indent)
        {
            // Writes the fields shared by every GlobalActionProcess. The four Can...Any
            // marshallers inherit this unchanged and supply only their own Deserialize.
            string strXml;
            string strData;
            string strNewLine = "\r\n";

            string strIndent = "";

            // One tab per indent level, matching the other marshallers.
            for (int nIndent = 0; nIndent < indent; nIndent++)
            {
                strIndent += "\t";
            }

            GlobalActionProcess process = (GlobalActionProcess)obj;

            strData = XmlUtil.ScopeXmlValue("EntryEnabled", ConvertUtil.BoolToStr(process.EntryEnabled));
            strXml = strIndent + strData + strNewLine;
            // The path is stored formatted and read back with FromFormatted in each derived
            // Deserialize.
            strData = XmlUtil.ScopeXmlValue("ProcessName", PathHelper.Instance.ToFormatted(process.PathAndName));
            strXml = strXml + strIndent + strData + strNewLine;
            strData = XmlUtil.ScopeXmlValue("CheckSum", process.Checksum);
            strXml = strXml + strIndent + strData + strNewLine;

            // Allow is written after the shared fields, and every derived Deserialize reads it
            // back with ParseBool.
            strData = XmlUtil.ScopeXmlValue("Allow", ConvertUtil.BoolToStr(process.Allow));
            strXml = strXml + strIndent + strData + strNewLine;

            return strXml;
        }

        /// <summary>
        /// Deserialize the XML data and load it into a new object.
        /// </summary>
        /// <param name="xml">The XML string containing the data of the object.</param>
        /// <param name="remainingXml">The remaining XML that is unaccountable.</param>
        /// <returns>
        /// The object extracted from the XML data.
        /// </returns>
        public override XmlObject Deserialize(string xml, ref string remainingXml)
        {
            // Derived marshallers override this with the element tag of their own type. Calling it
            // on this type throws.
            throw new NotImplementedException("GlobalActionProcessMarshaller::Deserialize() is not implemented!");
        }

        #endregion

    }
    #endregion

}
