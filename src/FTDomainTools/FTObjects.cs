/*
 * Defines the data objects behind the connectivity rules. A Connector describes one end of a
 * permitted link, with its type, limit and source flag. A Connection holds its connectors sorted
 * by type, and a Component collects the connectors attached to one item. Tools parses numbers and
 * signals failure with the type's minimum value instead of throwing.
 */
namespace FTDomainTools {

    public class Tools {
        /// <summary>
        /// Returns int.MinValue for null, empty, non-numeric or out-of-range text. Callers treat
        /// that value as a failure marker, so a genuine int.MinValue input cannot be told apart.
        /// </summary>
        public static int ParseInt(string str) {
            int result;
            if (!int.TryParse(str, out result))
                result = int.MinValue;
            return result;
        }
        /// <summary>
        /// Same contract as ParseInt, with long.MinValue as the failure value.
        /// </summary>
        public static long ParseLong(string str) {
            long result;
            if (!long.TryParse(str, out result))
                result = long.MinValue;
            return result;
        }
    }

    #region --------------- Component ---------------

    public class Component {
        public string Type {
            get { return type; }
        }
        public long InternalID {
            get { return internalID; }
        }
        public bool Marked {
            set { 
                marked = value; 
            }
            get { return marked; }
        }
        bool marked = false;

        public string Designation {
            set { designation = value; }
            get { return designation; }
        }

        public Component(string type, long internalID) {
            this.type = type;
            this.internalID = internalID;
        }
        
        /// <summary>
        /// The list is created on first use, so a component that never gets a connector keeps it
        /// null.
        /// </summary>
        public void AddConnector(Connector conn) {
            if (connectors == null)
                connectors = new System.Collections.Generic.List<Connector>();

            connectors.Add(conn);
        }

        private string type;
        private long internalID; 
        private System.Collections.Generic.List<Connector> connectors = null;
        private string designation;
    }
    #endregion

    #region --------------- Connector ---------------

    public class Connector : System.IComparable<Connector> {

        public string Type {
            get { return type; }
        }
        public int MaxNum {
            get { return maxNum; }
            // A negative value, including int.MinValue from a failed ParseInt, is stored as
            // int.MaxValue, which is also the default. For example, setting -1 reads back as
            // 2147483647.
            set { maxNum = (value < 0) ? int.MaxValue : value; }
        }
        public string InstanceAttribute {
            get { return instanceAttribute; }
            set { instanceAttribute = value; }
        }
        public long InternalID {
            get { return internalID; }
            set { internalID = value;}
        }
        public string Designation {
            get { return designation; }
            set { designation = value; }
        }
        public Component Owner {
            get { return owner; }
            set { owner = value; }
        }
        /// <summary>
        /// Set only by the two-argument constructor; the one-argument constructor leaves it at -1.
        /// </summary>
        public int Index { 
            get { return index; }
        }
        private string type;
        private string instanceAttribute;
        private long internalID;
        int maxNum = int.MaxValue;
        private string designation = null;
        public Connector(string type) { 
            this.type = type;
        }
        public Connector(string type, int index) { 
            this.type = type;
            this.index = index;
        }
        public bool IsSource = false;
        Component owner = null;
        int index = -1;

        /// <summary>
        /// Orders connectors by type string alone, using culture-sensitive string comparison; two
        /// connectors of the same type compare as 0.
        /// </summary>
        public int CompareTo(Connector obj) {
            return type.CompareTo(obj.type);
        }
    }

    #endregion

    #region --------------- Connection ---------------

    public class Connection {
        /// <summary>
        /// Count and Connectors read the array that SetConnectors builds, so SetConnectors must run
        /// before either is used.
        /// </summary>
        public int Count {
            get { return connectors.Length; }
        }
        public Connector[] Connectors {
            get { return connectors; }
        }
        public string Type {
            get { return type; }
            set { type = value; }
        }
        public int Index {
            get { return index; }
        }
        string type = null;
        int index = -1;
        public Connection(int index) { 
            this.index = index;
        }
        /// <summary>
        /// Sorts the caller's list in place by connector type and keeps an array copy, so later
        /// changes to the list do not reach this connection.
        /// </summary>
        public void SetConnectors(System.Collections.Generic.List<Connector> connectors) {
            connectors.Sort();
            this.connectors = connectors.ToArray();
        }
        private Connector[] connectors;
    }
    #endregion 
}
