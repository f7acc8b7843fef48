// Stand-in for the game's server: merges the achievements file (AchievementController's XML: an
// Achievements root, one Achievement element a handler, named by its Name attribute) that one device
// sends with the one the server holds. Every achievement of either is kept; where both have one, a
// flag is set when either has it set ("True") and a counter keeps the higher value; other values
// are the device's. With neither, the answer is an empty Achievements document (the device saves
// the answer as its file).
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GameServer
{
	public static class AchievementsMerge
	{
		public static string Merge(string stored, string sent)
		{
			XDocument storedDoc = Parse(stored);
			XDocument sentDoc = Parse(sent);
			if (sentDoc == null)
			{
				return storedDoc == null ? Write(new XDocument(new XElement("Achievements"))) : stored;
			}
			if (storedDoc == null)
			{
				return sent;
			}

			XElement root = sentDoc.Root;
			foreach (XElement storedAchievement in storedDoc.Root.Elements("Achievement"))
			{
				string name = (string)storedAchievement.Attribute("Name");
				XElement achievement = root.Elements("Achievement").FirstOrDefault(a => (string)a.Attribute("Name") == name);
				if (achievement == null)
				{
					root.Add(new XElement(storedAchievement));
					continue;
				}
				foreach (XAttribute storedValue in storedAchievement.Attributes())
				{
					XAttribute value = achievement.Attribute(storedValue.Name);
					if (value == null)
					{
						achievement.SetAttributeValue(storedValue.Name, storedValue.Value);
					}
					else
					{
						value.Value = Combine(value.Value, storedValue.Value);
					}
				}
			}

			return Write(sentDoc);
		}

		private static string Write(XDocument doc)
		{
			var text = new StringBuilder();
			var settings = new XmlWriterSettings { Indent = true, IndentChars = "    ", NewLineChars = "\r\n", NewLineHandling = NewLineHandling.Replace };
			using (XmlWriter writer = XmlWriter.Create(text, settings))
			{
				doc.Save(writer);
			}
			return text.ToString();
		}

		private static string Combine(string sent, string stored)
		{
			bool sentFlag, storedFlag;
			if (bool.TryParse(sent, out sentFlag) && bool.TryParse(stored, out storedFlag))
			{
				return (sentFlag || storedFlag).ToString();
			}
			long sentCount, storedCount;
			if (long.TryParse(sent, out sentCount) && long.TryParse(stored, out storedCount))
			{
				return Math.Max(sentCount, storedCount).ToString();
			}
			return sent;
		}

		// Null unless the text is an Achievements document.
		private static XDocument Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			try
			{
				XDocument doc = XDocument.Parse(text);
				return doc.Root != null && doc.Root.Name == "Achievements" ? doc : null;
			}
			catch (XmlException)
			{
				return null;
			}
		}
	}
}
