namespace MinoNix.AntiHook.RulesEditor
{
    using MinoNix.General.Utils;

    #region "Class CanBeStartedByAnyMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanBeStartedByAnyMarshaller.
    /// </summary>
    internal class CanBeStartedByAnyMarshaller : GlobalActionProcessMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CanBeStartedByAnyMarshaller()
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
            CanBeStartedByAny obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Reads one CanBeStartedByAny element. The text after it is handed back through
            // remainingXml for the next call.
            if (XmlUtil.ExtractValueBetweenTags(xml, "CanBeStartedByAny", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                string strFlagAllowed = string.Empty;

                // ProcessName and Allow are required by the constructor and are read without
                // checking whether the tags exist.
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                XmlUtil.ExtractValueBetweenTags(strXml, "Allow", out strFlagAllowed);
                bool bAllowed = ConvertUtil.ParseBool(strFlagAllowed);

                obj = new CanBeStartedByAny(PathHelper.Instance.FromFormatted(strData), bAllowed);
                // The optional fields keep their defaults unless their tags are found.
                if (XmlUtil.ExtractValueBetweenTags(strXml, "EntryEnabled", out strData))
                {
                    obj.EntryEnabled = ConvertUtil.ParseBool(strData);
                }
                if (XmlUtil.ExtractValueBetweenTags(strXml, "CheckSum", out strData))
                {
                    obj.Checksum = strData;
                }
            }

            // Null tells LoadFromDatabase that this section has no more entries.
            return obj;
        }

        #endregion

    }
    #endregion

}
