namespace MinoNix.AntiHook.RulesEditor
{
    using MinoNix.General.Utils;

    #region "Class CanBeTerminatedByAnyMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.CanBeTerminatedByAnyMarshaller.
    /// </summary>
    internal class CanBeTerminatedByAnyMarshaller : GlobalActionProcessMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CanBeTerminatedByAnyMarshaller()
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
            CanBeTerminatedByAny obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Reads one CanBeTerminatedByAny element. remainingXml receives what follows it, so
            // the caller can loop over the section.
            if (XmlUtil.ExtractValueBetweenTags(xml, "CanBeTerminatedByAny", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                string strFlagAllowed = string.Empty;

                // ProcessName and Allow feed the constructor. Their tags are not checked for
                // presence.
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                XmlUtil.ExtractValueBetweenTags(strXml, "Allow", out strFlagAllowed);
                bool bAllowed = ConvertUtil.ParseBool(strFlagAllowed);

                obj = new CanBeTerminatedByAny(PathHelper.Instance.FromFormatted(strData), bAllowed);
                // The optional EntryEnabled and CheckSum tags replace defaults only when found.
                if (XmlUtil.ExtractValueBetweenTags(strXml, "EntryEnabled", out strData))
                {
                    obj.EntryEnabled = ConvertUtil.ParseBool(strData);
                }
                if (XmlUtil.ExtractValueBetweenTags(strXml, "CheckSum", out strData))
                {
                    obj.Checksum = strData;
                }
            }

            // Null marks the end of the section for LoadFromDatabase.
            return obj;
        }

        #endregion

    }
    #endregion

}
