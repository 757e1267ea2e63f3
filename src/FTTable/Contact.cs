using System;

namespace FTTable
{
	/// <summary>
	/// A contact of a full-contact table: its kind, up to three pin labels, the link text and the
	/// link references. Read from and written to the "contacts" section of a table file.
	/// </summary>
	public class Contact
	{
		public enum Type { Make, Break, Changeover };

		public Contact(Type type, string pin1, string pin2, string pin3, string link, string linkReferences)
		{
			m_type = type;
			m_label1 = pin1;
			m_label2 = pin2;
			m_label3 = pin3;
			m_link = link;
			m_linkReferences = linkReferences;
		}

		public Type ContactType { get { return m_type; } }
		public string Label1 { get { return m_label1; } }  // pin1
		public string Label2 { get { return m_label2; } }  // pin2
		public string Label3 { get { return m_label3; } }  // pin3
		public string Link { get { return m_link; } }
		public string LinkReferences { get { return m_linkReferences; } }

		private Type m_type;
		private string m_label1;
		private string m_label2;
		private string m_label3;
		private string m_link;
		private string m_linkReferences;
	}
}
