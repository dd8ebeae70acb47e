namespace MinoNix.AntiHook.RulesEditor
{
    using System;
    using MinoNix.General.Utils;

    #region "Class ProcessCreatedTerminatedMarshaller"
    /// <summary>
    /// Class MinoNix.AntiHook.RulesEditor.ProcessCreatedTerminatedMarshaller.
    /// </summary>
    internal class ProcessCreatedTerminatedMarshaller : GlobalActionProcessMarshaller
    {

        #region "Constructors"

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ProcessCreatedTerminatedMarshaller()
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
            string strXml;
            string strData;
            string strNewLine = "\r\n";

            string strIndent = "";

            for (int nIndent = 0; nIndent < indent; nIndent++)
            {
                strIndent += "\t";
            }

            ProcessCreatedTerminated process = (ProcessCreatedTerminated)obj;

            // Operation is written by enum name, such as Created or Terminated, not by number.
            // Deserialize parses the name back, so renaming an enum member breaks stored rules.
            strData = XmlUtil.ScopeXmlValue("Operation", process.Operation.ToString());
            strXml = strIndent + strData + strNewLine;

            // The shared fields follow at the same indent, after Operation.
            strXml += base.ObjectDataToXml(obj, indent);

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
            ProcessCreatedTerminated obj = null;
            remainingXml = xml;

            string strXml = string.Empty;
            // Reads one ProcessCreatedTerminated element and hands the text after it back through
            // remainingXml. A missing or empty element returns null.
            if (XmlUtil.ExtractValueBetweenTags(xml, "ProcessCreatedTerminated", out strXml, out remainingXml) &&
                strXml != string.Empty)
            {
                string strData = string.Empty;
                string strOperation = string.Empty;
                ProcessCreatedTerminatedType operation;
                string strFlagAllowed = string.Empty;

                // ProcessName, Operation and Allow are needed by the constructor and are read
                // without checking whether their tags exist.
                XmlUtil.ExtractValueBetweenTags(strXml, "ProcessName", out strData);
                XmlUtil.ExtractValueBetweenTags(strXml, "Operation", out strOperation);
                // Enum.Parse throws on an empty or unknown name instead of choosing a default, so
                // a bad Operation value aborts the read.
                operation = (ProcessCreatedTerminatedType)Enum.Parse(typeof(ProcessCreatedTerminatedType), strOperation);
                XmlUtil.ExtractValueBetweenTags(strXml, "Allow", out strFlagAllowed);
                bool bAllowed = ConvertUtil.ParseBool(strFlagAllowed);

                obj = new ProcessCreatedTerminated(operation, PathHelper.Instance.FromFormatted(strData), bAllowed);
                // EntryEnabled and CheckSum are optional and keep the constructor defaults when
                // absent.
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
