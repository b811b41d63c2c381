using System;
using System.Collections;
using System.Xml;

namespace TALLENEX.AppLauncher 
{
	/*! \brief
	 * Holds the settings of one application: its path, setup parameters and command line 
	 * parameters. The settings can be loaded from and saved to an XML file.
	 */
	public class AppSettings 
	{
		// this is the name of the application to be retrieved by this setting
		// each application should have own AppSettings
		public string AppName;

		// path to the application that will be executed
		public string AppPath;

		// this is storage for all command line parameters of the application
		public Hashtable CmdParameters;

		// this is storage for all parameters needed for the program before start execution
		// beginning with setup, initialization, etc.
		public Hashtable SetUpParameters;

		/// <summary>
		/// Both tables must hold Parameter objects, because loading, saving and Run cast each value
		/// to Parameter.
		/// </summary>
		public AppSettings() 
		{
			CmdParameters = new Hashtable();
			SetUpParameters = new Hashtable();
		}

		//! when no path is specified we assume that the file is 
		//! in the same directory as application
		public AppSettings(string fileNameAndPath, string appName) 
		{
			AppName = appName;
			CmdParameters = new Hashtable();
			SetUpParameters = new Hashtable();
			LoadFromFile(fileNameAndPath);
		}

		public AppSettings(XmlDocument doc, string appName) 
		{
			AppName = appName;
			CmdParameters = new Hashtable();
			SetUpParameters = new Hashtable();
			LoadFromDoc(doc);
		}

		// parameter section node - SetUpParameters or CmdParameters, hash - hash to store the result in
		protected virtual void LoadParamsFromXmlToHash(XmlNodeList nodeList, Hashtable hash) 
		{
			foreach (XmlNode node in nodeList) 
			{
				XmlNode cmdNode = node.SelectSingleNode("cmd");
				XmlNode typeNode = node.SelectSingleNode("type");
				XmlNode valueNode = node.SelectSingleNode("value");
				XmlNode descriptionNode = node.SelectSingleNode("description");
				
				// only if we found cmd we can add the parameter,
				// type, value and description are optional
				if (cmdNode != null ) 
				{
					Parameter param = new Parameter(cmdNode.InnerText);
										
					// A missing editable attribute leaves the default false. Any value other than
					// "yes" also gives false.
					if (node.Attributes["editable"] != null) 
					{
						if (node.Attributes["editable"].Value == "yes") 
						{
							param.Editable = true;
						} 
						else 
						{ 
							param.Editable = false;
						}
					}

					if (valueNode != null)
					{
						param.Value = valueNode.InnerText;
					}

					if (typeNode != null) 
					{
						param.Type = typeNode.InnerText;

						// if the type is list of parametrs, we need to get support for it
						// value is then index of the list
						if (param.Type == "list") 
						{
							// Options are read in document order. Their index is the list index
							// that Value refers to.
							XmlNodeList optionList = node.SelectNodes("option");
							
							foreach (XmlNode optionNode in optionList) 
							{
								param.AddOption(optionNode.InnerText);
							}
						}
					}
					
					if (descriptionNode != null) 
					{
						param.Description = descriptionNode.InnerText;
					}
					
					// A duplicate cmd within one section throws ArgumentException from
					// Hashtable.Add.
					hash.Add(cmdNode.InnerText, param);
				}
			}
		}

		public virtual void LoadFromDoc(XmlDocument doc) 
		{
			// empty default parameter values
			AppPath = "";
			// Cleared before the lookup, so an unmatched name leaves empty settings rather than
			// the previous ones.
			CmdParameters.Clear();
			SetUpParameters.Clear();
			
			// AppName is placed inside single quotes in the XPath expression, so it must not
			// contain a single quote. The // means the element is matched at any depth.
			XmlNode appSettings = doc.SelectSingleNode("//AppSettings[@name='" + AppName + "']");
			if (appSettings == null) 
			{
				return;
			}

			// The AppPath element is required. If it is absent, xAppPath is null and reading
			// InnerText throws.
			AppName = appSettings.Attributes["name"].Value;

			XmlNode xAppPath = appSettings.SelectSingleNode("AppPath");

			// get Application path
			AppPath = xAppPath.InnerText;
			
			// setup parameters
			XmlNodeList setUpNodeList = appSettings.SelectNodes("SetUpParameters/param");
			if (setUpNodeList.Count != 0) 
			{
				LoadParamsFromXmlToHash(setUpNodeList, SetUpParameters);
			}
			
			// command line parameters
			XmlNodeList cmdNodeList = appSettings.SelectNodes("CmdParameters/param");
			if (cmdNodeList.Count != 0) 
			{
				LoadParamsFromXmlToHash(cmdNodeList, CmdParameters);
			}
		}
		
		//! this function will read the xml file and parses everything needed to configure the application
		public virtual void LoadFromFile(string fileNameAndPath) 
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while the document
			// loads.
			doc.XmlResolver = null;
			doc.Load(fileNameAndPath);
			
			LoadFromDoc(doc);
		}

		public virtual void SaveToFile(string fileNameAndPath) 
		{
			XmlDocument doc = new XmlDocument();
			
			// append XML preamble
			XmlProcessingInstruction xmlNode = doc.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			doc.AppendChild(xmlNode);
			
			// create root node
			XmlElement root = doc.CreateElement("doc");
			doc.AppendChild(root);
			
			// save into
			SaveToDoc(doc, root);
			
			doc.Save(fileNameAndPath);
		}

		protected virtual void SaveParamsFromHashToXml(XmlDocument doc, XmlElement parent, Hashtable hash) 
		{
			// Every value is cast to Parameter. A plain string in the table throws
			// InvalidCastException.
			foreach (string key in hash.Keys)
			{
				Parameter param = (Parameter) hash[key];
				
				XmlElement paramElement = doc.CreateElement("param");

				XmlElement cmd = doc.CreateElement("cmd");
				cmd.InnerText = key;
				paramElement.AppendChild(cmd);

				XmlElement type = doc.CreateElement("type");
				type.InnerText = param.Type;
				paramElement.AppendChild(type);

				XmlElement description = doc.CreateElement("description");
				description.InnerText = param.Description;
				paramElement.AppendChild(description);

				XmlElement value = doc.CreateElement("value");
				value.InnerText = param.Value;
				paramElement.AppendChild(value);

				if (param.Type == "list") 
				{
					for (int i = 0; i < param.Options.Count; i++) 
					{
						XmlElement optionNode = doc.CreateElement("option");
						// set attribute, value of option will be placed in the following text node
						// and it will contain option name
						optionNode.SetAttribute("no", i.ToString());
						optionNode.InnerText = param.Options[i].ToString();
						paramElement.AppendChild(optionNode);
					}
				}

				parent.AppendChild(paramElement);						
			}
		}

		public virtual void SaveToDoc(XmlDocument doc, XmlElement parent) 
		{
			XmlElement appElement = doc.CreateElement("AppSettings");
			appElement.SetAttribute("name", AppName);
			
			XmlElement appPath = doc.CreateElement("AppPath");
			appPath.InnerText = AppPath;
			appElement.AppendChild(appPath);
			
			XmlElement setupParams = doc.CreateElement("SetUpParameters");
			appElement.AppendChild(setupParams);
			SaveParamsFromHashToXml(doc, setupParams, SetUpParameters);

			// parameters
			XmlElement cmdParams = doc.CreateElement("CmdParameters");
			appElement.AppendChild(cmdParams);
			SaveParamsFromHashToXml(doc, cmdParams, CmdParameters);

			// when the node already exists we need to remove it and replace it by the newly 
			// created, ugly, but works
			XmlNode oldNode = parent.SelectSingleNode("AppSettings[@name='" + AppName + "']");
			if (oldNode != null) 
			{
				parent.RemoveChild(oldNode);
				parent.AppendChild(appElement);
			} 
			else 
			{
				parent.AppendChild(appElement);
			}
		}
		public void UpdateSettingsToFile(string fileName) 
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// The file must already exist and have a root element. New settings go directly under
			// that root.
			doc.Load(fileName);
			
			XmlElement root = doc.DocumentElement;
			
			SaveToDoc(doc, root);
			doc.Save(fileName);
		}
	}
}
