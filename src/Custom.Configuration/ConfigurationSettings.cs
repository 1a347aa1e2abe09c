/*
 * Reads key/value pairs from every appSettings element of an XML file whose name is the calling
 * assembly's code base path plus ".config", and caches them in a static table on first access.
 * Later reads return that same table without touching the disk, and a missing file yields an empty
 * table.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Xml;

namespace Custom.Configuration
{
	public class ConfigurationSettings		
	{
		const string sectionTag = "appSettings";
		static Hashtable settings;

		public static Hashtable AppSettings 
		{
			get
			{
				// Once built, the table is reused, so edits to the file after the first read are
				// not seen.
				if (settings != null)
					return settings;

				settings = new Hashtable(5);

				// Get the calling assembly
				string file = Assembly.GetCallingAssembly().GetName().CodeBase;

				// If it starts with file:/// then strip it off
				if (file.StartsWith("file:///"))
					file = new Uri(file).LocalPath;

				// Root it off on the configuration file's name
				string config_file = file + ".config";

				// Create the document
				XmlDocument doc = new XmlDocument();
				try {
					using (FileStream f = new FileStream(config_file, FileMode.Open, FileAccess.Read)) {
						XmlTextReader reader = new XmlTextReader(f);
						// With no resolver, external resources referenced by the document are not
						// fetched while loading.
						reader.XmlResolver = null;
						doc.Load(reader);
					}
				} catch (FileNotFoundException) {
					// Only a missing file is handled here; since settings was already assigned,
					// later calls also return this empty table.
					return settings;
				}
				foreach (XmlNode section in doc.GetElementsByTagName(sectionTag)) {
					foreach (XmlNode node in section.ChildNodes) { 
						if (node.NodeType != XmlNodeType.Element)
							continue;
						XmlAttributeCollection attributes = node.Attributes;
						// Hashtable.Add throws on a repeated key, and an element lacking a key or
						// value attribute throws too.
						settings.Add(attributes["key"].Value, attributes["value"].Value);
					}
				}

				return settings;
			}
		}
	}
}
