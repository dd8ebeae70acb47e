/*
 * Base for the XML marshallers: Serialize wraps the subclass's field lines in start and end tags
 * named by the object's Get_ClassName, and subclasses supply Deserialize.
 */
namespace MinoNix.AntiHook.RulesEditor
{
	public abstract class XmlObjectMarshaller
	{
		public abstract XmlObject Deserialize(string xml, ref string remainingXml);

		protected abstract string ObjectDataToXml(XmlObject obj, int indent);

		public XmlObjectMarshaller()
		{
		}

		public string Serialize(XmlObject obj, int indent)
		{
			const string newline = "\r\n";

			string tabs = string.Empty;
			for (int i = 0; i < indent; i++)
			{
				tabs += "\t";
			}

			// wrap the object's data in a tag named after its class
			string objAsXml = tabs + XmlUtil.GetStartTag(obj.Get_ClassName()) + newline +
				ObjectDataToXml(obj, indent + 1) +
				tabs + XmlUtil.GetEndTag(obj.Get_ClassName()) + newline;
			return (objAsXml);
		}
	}
}
