namespace MinoNix.AntiHook.RulesEditor
{
    using MinoNix.General.Utils;

    #region "Class CanTerminateAnyMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanTerminateAnyMarshaller.
    /// </summary>
    internal class CanTerminateAnyMarshaller : GlobalActionProcessMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CanTerminateAnyMarshaller()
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
            CanTerminateAny obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Reads one CanTerminateAny element. The text after it is returned through
            // remainingXml, so repeated calls walk the section.
            if (XmlUtil.ExtractValueBetweenTags(xml, "CanTerminateAny", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                string strFlagAllowed = string.Empty;

                // ProcessName and Allow go straight into the constructor. Whether their tags exist
                // is not checked.
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                XmlUtil.ExtractValueBetweenTags(strXml, "Allow", out strFlagAllowed);
                bool bAllowed = ConvertUtil.ParseBool(strFlagAllowed);

                obj = new CanTerminateAny(PathHelper.Instance.FromFormatted(strData), bAllowed);
                // EntryEnabled and CheckSum overwrite the defaults only when the tags are found.
                if (XmlUtil.ExtractValueBetweenTags(strXml, "EntryEnabled", out strData))
                {
                    obj.EntryEnabled = ConvertUtil.ParseBool(strData);
                }
                if (XmlUtil.ExtractValueBetweenTags(strXml, "CheckSum", out strData))
                {
                    obj.Checksum = strData;
                }
            }

            // Null ends the caller's loop over this section.
            return obj;
        }

        #endregion

    }
    #endregion

}
