/*
 * Builds the object model for a group element of a view definition. A group collects rows and
 * nested groups in insertion order and writes them as its extra content when the GroupElement base
 * writes the element. Text and IsGroupBox are kept as XML attributes through the base GetAttribute
 * and SetAttribute. Parent links set by the AddGroup overloads let AddGroup(Group) refuse a group
 * that is this group or one of its ancestors, which would create a cycle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace ValdeVan.FluidTools.Config.Base.OptionsPageBuilder
{
    /// <summary>
    /// The logical equivalent to all &lt;group&gt; tags in the view definition XML.
    /// </summary>
    public partial class Group : GroupElement
    {
        #region Constants and Enums
        protected static class XmlTags
        {
            public static string Text           = "text";
            public static string Type           = "type";
            public static string GroupBox       = "groupbox";
        }
        #endregion


        /// <summary>
        /// Set only by the AddGroup overloads, and null for a group that has not been added to
        /// another group.
        /// </summary>
        private Group _parent;


        #region Public helpers
        public string Text {
            get { return GetAttribute(XmlTags.Text); }
            set { SetAttribute(XmlTags.Text, value); }
        }

        /// <summary>
        /// True only when the type attribute equals "groupbox" exactly, with case-sensitive
        /// comparison.
        /// </summary>
        public bool IsGroupBox {
            get {
                string type = GetAttribute(XmlTags.Type);
                if (type == XmlTags.GroupBox) {
                    return true;
                }
                return false;
            }
            set {
                if (value == true) {
                    SetAttribute(XmlTags.Type, XmlTags.GroupBox);
                }
                else {
                    SetAttribute(XmlTags.Type, null);
                }
            }
        }
        #endregion


        /// <summary>
        /// Child rows and groups in insertion order, which is also the order they are written.
        /// </summary>
        private List<GroupElement> _xmlElements = new List<GroupElement>();


        /// <summary>
        /// Derived types can pass a different element name. The style is stored on the base Style
        /// object's Ident.
        /// </summary>
        protected Group (string xmlElementName, string text, string style) 
            : base(xmlElementName) {
            Text = text;
            this.Style.Ident = style;
        }

        public Group (string text, string style) : this("group", text, style) {
        }

        public Group (string text) : this(text, null) {
        }

        public Group () : this(null) {
        }

        /// <summary>
        /// The new row is appended before the caller fills it, so content added later is still
        /// written. Rows get no parent link.
        /// </summary>
        public Row AddRow() {
            try {
                var newRow = new Row();
                _xmlElements.Add(newRow);
                return newRow;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in Group.AddRow(): "+e.Message);
            }
            return null;
        }

        public bool AddRow (Row row) {
            if (row == null) {
                return false;
            }
            try {
                _xmlElements.Add(row);
                return true;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in Group.AddRow(Row): " + e.Message);
            }
            return false;
        }

        public Group AddGroup() {
            Group grp = this.AddGroup(null, null);
            return grp;
        }

        public Group AddGroup (string text) {
            Group grp = this.AddGroup(text, null);
            return grp;
        }

        public Group AddGroup(string text, string style) {
            try {
                var newGroup = new Group(text, style);
                _xmlElements.Add(newGroup);
                newGroup._parent = this;
                return newGroup;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in Group.AddGroup(string, string): "+e.Message);
            }
            return null;
        }

        /// <summary>
        /// The given group may be neither 'this' nor one of its ancestors!
        /// </summary>
        public bool AddGroup (Group group) {
            if (group == null  ||  group == this) {
                return false;
            }
            // Crawl through the tree one up from 'this' until we reach the root node.
            // If one of these nodes is the 'group' we reject the operation.
            Group parent = this;
            // The loop stops after a null parent, so a group without ancestors passes the check.
            do {
                parent = parent._parent;
                if (parent == group) {
                    return false;
                }
            }
            while (parent != null);

            try {
                _xmlElements.Add(group);
                group._parent = this;
                return true;
            }
            catch (Exception e) {
                Trace.WriteLine("Exception in Group.AddGroup(Group): "+e.Message);
            }
            return false;
        }
        

        #region Internal methods
        /// <summary>
        /// Writes each child through its own WriteTo, in insertion order. A null writer writes
        /// nothing.
        /// </summary>
        internal override void WriteAdditioanlContent (XmlWriter writer) {
            if (writer == null) {
                return;
            }
            foreach (GroupElement element in _xmlElements) {
                element.WriteTo(writer);
            }
        }
        #endregion
    }
}
