using System;
using System.IO;
using System.Xml;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Program settings kept in a plain XML file: an element for each section, an attribute for
	/// each key.
	/// </summary>
	public class Settings
	{
		private string fileName;
		private XmlDocument doc = new XmlDocument();

		public Settings(string file)
		{
			fileName = file;

			//Start empty when the file is missing or damaged
			try
			{
				doc.Load(fileName);
			}//end try
			catch(Exception)
			{
				doc.LoadXml("<Settings/>");
			}//end catch
		}//end constructor

		//Returns null when the section or key is absent
		public string GetValue(string section, string key)
		{
			XmlElement sec = doc.DocumentElement[section];

			if(sec == null || !sec.HasAttribute(key))
				return null;

			return sec.GetAttribute(key);
		}//end GetValue

		public void SetValue(string section, string key, string value)
		{
			XmlElement sec = doc.DocumentElement[section];

			if(sec == null)
				sec = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(section));

			sec.SetAttribute(key, value);
		}//end SetValue

		public void Save()
		{
			doc.Save(fileName);
		}//end Save
	}//end class Settings
}//end namespace
