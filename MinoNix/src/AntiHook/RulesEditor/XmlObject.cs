namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Base of every stored object. The marshallers wrap an object's data in a tag named after its
	/// class, so the class name is the element name in the store.
	/// </summary>
	public class XmlObject
	{
		public string Get_ClassName()
		{
			return(this.GetType().Name);
		}
	}
}
