namespace MinoNix.AntiHook.RulesEditor
{
    using MinoNix.General.Utils;

    #region "Class InitiatingProcessMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.InitiatingProcessMarshaller.
    /// </summary>
    internal class InitiatingProcessMarshaller : XmlObjectMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public InitiatingProcessMarshaller()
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
            // Each indent level adds one tab before every element line, so an indent of 2 gives
            // two tabs.
            string strXml;
            string strData;
            string strNewLine = "\r\n";

            string strIndent = "";

            for (int nIndent = 0; nIndent < indent; nIndent++)
            {
                strIndent += "\t";
            }

            InitiatingProcess process = (InitiatingProcess)obj;

            strData = XmlUtil.ScopeXmlValue("EntryEnabled", ConvertUtil.BoolToStr(process.EntryEnabled));
            strXml = strIndent + strData + strNewLine;
            // The path is stored in formatted form; Deserialize turns it back with FromFormatted,
            // so the two calls must stay paired.
            strData = XmlUtil.ScopeXmlValue("ProcessName", PathHelper.Instance.ToFormatted(process.PathAndName));
            strXml = strXml + strIndent + strData + strNewLine;
            strData = XmlUtil.ScopeXmlValue("CheckSum", process.Checksum);
            strXml = strXml + strIndent + strData + strNewLine;

            // Handle the rest of EntryBase data.
            strXml += process.Save(indent);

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
            InitiatingProcess obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Only the first InitiatingProcess element is read. remainingXml receives the text
            // after it, so LoadFromDatabase can call again on what is left.
            if (XmlUtil.ExtractValueBetweenTags(xml, "InitiatingProcess", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                // ProcessName goes to the constructor unchecked. EntryEnabled and CheckSum below
                // overwrite the defaults only when their tags are found.
                obj = new InitiatingProcess(PathHelper.Instance.FromFormatted(strData));

                if (XmlUtil.ExtractValueBetweenTags(strXml, "EntryEnabled", out strData))
                {
                    obj.EntryEnabled = ConvertUtil.ParseBool(strData);
                }

                if (XmlUtil.ExtractValueBetweenTags(strXml, "CheckSum", out strData))
                {
                    obj.Checksum = strData;
                }

                // Handle the rest of EntryBase data.
                obj.Load(strXml);
            }

            // Null means no element was found or it was empty, and this ends the caller's read
            // loop.
            return obj;
        }

        #endregion

    }
    #endregion

}
