namespace MinoNix.AntiHook.RulesEditor
{
    using MinoNix.General.Utils;

    #region "Class CanStartAnyMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanStartAnyMarshaller.
    /// </summary>
    internal class CanStartAnyMarshaller : GlobalActionProcessMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CanStartAnyMarshaller()
        {
        }

        #endregion


        #region "Methods"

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
            CanStartAny obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Reads one CanStartAny element. remainingXml receives the text after it, so the
            // caller can keep calling until null comes back.
            if (XmlUtil.ExtractValueBetweenTags(xml, "CanStartAny", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                string strFlagAllowed = string.Empty;

                // ProcessName and Allow feed the constructor and are read without checking whether
                // the tags were found.
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                XmlUtil.ExtractValueBetweenTags(strXml, "Allow", out strFlagAllowed);
                bool bAllowed = ConvertUtil.ParseBool(strFlagAllowed);

                obj = new CanStartAny(PathHelper.Instance.FromFormatted(strData), bAllowed);
                // EntryEnabled and CheckSum only replace the defaults when present.
                if (XmlUtil.ExtractValueBetweenTags(strXml, "EntryEnabled", out strData))
                {
                    obj.EntryEnabled = ConvertUtil.ParseBool(strData);
                }
                if (XmlUtil.ExtractValueBetweenTags(strXml, "CheckSum", out strData))
                {
                    obj.Checksum = strData;
                }
            }

            return obj;
        }

        #endregion

    }
    #endregion

}
