using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
    /// <summary>
    /// The management data of a file: its lock settings and the list of items (columns) with the knowledge-base items
    /// each one lists. XMLInOut.ListSettingsWriter (Ser_ManageItem) writes it as the management section, XMLInOut.ListDefinitionsReader
    /// (ReadInstructionHeader) reads it; defaults are the values the writer leaves out.
    /// </summary>
    public class ManagementFile
    {
        public class Management
        {
            public string Password;
            public bool ReadOnly = false;
            public bool EnabledWrite = true;
            public string KeyAttribute;
            public List<Item> Items = new List<Item>();

            /// <summary>
            /// The item titled key; null when there is none (the writer keeps KeyAttribute only while it names an item).
            /// </summary>
            public Item GetAttribute(string key)
            {
                foreach (Item item in Items)
                {
                    if (item.Title == key)
                        return item;
                }
                return null;
            }

            public class Item
            {
                public string Title;
                public string Title_c;
                public string Comment;
                public bool Visible = true;
                public bool Enabled = true;
                public Color TextColor;
                public Color BackColor;
                public double Shift;
                public int Width = -1;       // -1: not set
                public int MaxLength = -1;   // -1: not set
                public List<KBItem> KBItems = new List<KBItem>();

                public Item(string title)
                {
                    Title = title;
                }

                public class KBItem
                {
                    public long ID;
                    public int ItemCount;
                    public Dictionary<string, FTKB.FTClass.FTParameter> Params;
                    public List<ConnectorPosition> Connectors;

                    /// <summary>
                    /// A connector of the knowledge-base item: its object, path and connector name.
                    /// </summary>
                    public class ConnectorPosition
                    {
                        public string name;
                        public string path;
                        public string connector;

                        public ConnectorPosition(string name, string path, string connector)
                        {
                            this.name = name;
                            this.path = path;
                            this.connector = connector;
                        }
                    }
                }
            }
        }
    }
}
