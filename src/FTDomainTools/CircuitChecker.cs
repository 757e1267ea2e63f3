/*
 * Loads components and their connectors from an XML circuit description and checks them against a
 * ConnectivityRules knowledge base. intitialize drives parse, parseComponent and parseConnector,
 * which fill four shared tables: the component list, an ID table that holds components and
 * connectors together, and connector lists keyed by type and by designation. The Find methods only
 * read those tables, so intitialize must run first. Each Find method returns an array of internal
 * IDs, or null when it cannot answer. Connectors that share a designation form one group, and
 * FindInvalidConnections hands each group to CheckConnectorGroup to test whether some allowed
 * connection can hold all of its members.
 */
namespace FTDomainTools
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Nothing in the class clears its tables, so each intitialize call adds to what earlier calls
    /// loaded.
    /// </summary>
    public class CircuitChecker
    {
        /// <summary>
        /// Designation string to List&lt;Connector&gt;, where each list is one group checked by
        /// FindInvalidConnections. Connectors that end up with no designation are stored under the
        /// empty key, which that check skips.
        /// </summary>
        private Hashtable connectorsByDesignation = new Hashtable(1000);
        /// <summary>
        /// Every component read, in document order, including those marked as secondary elements.
        /// </summary>
        private List<Component> components = new List<Component>(1000);

        /// <summary>
        /// Internal ID (a boxed long) to Component or Connector. Both kinds share this table, so if
        /// an ID is used twice, the object read last is the one kept.
        /// </summary>
        private Hashtable objectsById = new Hashtable(1000);

        /// <summary>
        /// Connector type to every parsed connector of that type, read by
        /// FindConnectableConnectors.
        /// </summary>
        private Hashtable connectorsByType = new Hashtable(1000);

        public CircuitChecker()
        {
        }

        /// <summary>
        /// Opens the file read-only and hands it to the stream overload. Returns 0 on success and
        /// -1 when the file cannot be opened or any exception escapes. The stream is closed on both
        /// paths, and setting it to null after the normal close keeps finally from closing it a
        /// second time.
        /// </summary>
        public int intitialize(string filename)
        {
            int num = 0;
            FileStream stream = null;
            try
            {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                num = this.intitialize((Stream)stream);
                stream.Close();
                stream = null;
            }
            catch
            {
                num = -1;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return num;
        }

        /// <summary>
        /// Parses the XML into the shared tables and returns 0 on success, or -1 on any exception
        /// or an incomplete document. XmlReader.Create with default settings leaves the stream open
        /// when the reader closes, so the caller still owns the stream.
        /// </summary>
        public int intitialize(Stream stream)
        {
            int num = 0;
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(stream);
                num = this.parse(reader);
            }
            catch
            {
                num = -1;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            // Groups are sorted only after a full parse, and CheckConnectorGroup's slot matching
            // depends on this order. A failed parse leaves whatever was read before the failure in
            // the tables, unsorted.
            if (num == 0)
            {
                foreach (DictionaryEntry entry in this.connectorsByDesignation)
                {
                    ((List<Connector>)entry.Value).Sort();
                }
            }
            return num;
        }

        /// <summary>
        /// Returns 0 when at least one connection in kb can hold the whole group, otherwise -1; an
        /// empty group also returns -1. A connection qualifies only if three things hold: every
        /// connector's type lists it, each connector maps in turn to a slot of its own type, and no
        /// slot ends up with more connectors than its MaxNum. Example: a group of types A, A, B
        /// against slots [A max 1, B max 2] maps both A connectors to the first slot, whose count
        /// reaches 2 &gt; 1, so that connection is rejected.
        /// </summary>
        private static int CheckConnectorGroup(ConnectivityRules kb, List<Connector> connectors)
        {
            int count = connectors.Count;
            // Indexed by connection: how many connectors of the group list that connection.
            int[] num2 = new int[kb.ConnectionCount];
            // Indexed by slot: how many group connectors were mapped to that slot.
            int[] num3 = new int[kb.ConnectorCount];
            foreach (Connector connector in connectors)
            {
                // A type missing from ConnectorConnections adds nothing here, so a group that
                // contains it never reaches the full count and fails.
                List<Connection> list = (List<Connection>)kb.ConnectorConnections[connector.Type];
                if (list != null)
                {
                    foreach (Connection connection in list)
                    {
                        num2[connection.Index]++;
                    }
                }
            }
            foreach (Connector connector2 in connectors)
            {
                List<Connection> list2 = (List<Connection>)kb.ConnectorConnections[connector2.Type];
                if (list2 != null)
                {
                    foreach (Connection connection2 in list2)
                    {
                        bool flag = false;
                        // Only connections shared by every member are tried. For example, in a
                        // group of 3 the connection must have been counted 3 times above.
                        if (num2[connection2.Index] == count)
                        {
                            int num = connectors.Count;
                            int length = connection2.Connectors.Length;
                            // num5 walks the group and num6 walks the connection's slots. num6 is
                            // neither reset per connector nor advanced after a match, so equal
                            // types in a row map to the same slot. It also means the group must
                            // come in the same type order as the slots.
                            int num5 = 0;
                            int num6 = 0;
                            while (num5 < num)
                            {
                                Connector connector3 = connectors[num5];
                                flag = false;
                                Connector connector4;
                                while (true)
                                {
                                    connector4 = connection2.Connectors[num6];
                                    if (connector4.Type == connector3.Type)
                                    {
                                        flag = true;
                                        break;
                                    }
                                    num6++;
                                    if (num6 >= length)
                                    {
                                        break;
                                    }
                                }
                                // If a connector finds no slot of its type at or after the current
                                // position, this connection is ruled out, and the continue below
                                // moves on to the next one.
                                if (!flag)
                                {
                                    break;
                                }
                                num3[connector4.Index]++;
                                num5++;
                            }
                            if (!flag)
                            {
                                continue;
                            }
                            flag = true;
                            // Capacity check: any slot filled beyond its MaxNum rules this
                            // connection out.
                            foreach (Connector connector5 in connection2.Connectors)
                            {
                                if (num3[connector5.Index] > connector5.MaxNum)
                                {
                                    flag = false;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                return 0;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Collects the internal IDs of every connector in each designation group that
        /// CheckConnectorGroup rejects. The result is an empty array when all groups pass and null
        /// if anything throws. Its order follows Hashtable enumeration, which is unordered.
        /// </summary>
        public long[] FindInvalidConnections(ConnectivityRules kb)
        {
            try
            {
                List<long> list = new List<long>();
                foreach (DictionaryEntry entry in this.ConnectorsByDesignation)
                {
                    string str = (string)entry.Key;
                    // The empty designation holds connectors that have none, and they are not
                    // checked as a group.
                    if (str == "")
                    {
                        continue;
                    }
                    List<Connector> connectors = (List<Connector>)entry.Value;
                    if (CheckConnectorGroup(kb, connectors) < 0)
                    {
                        foreach (Connector connector in connectors)
                        {
                            list.Add(connector.InternalID);
                        }
                    }
                }
                return list.ToArray();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Reports components whose non-empty designation is shared with another component;
        /// components marked as secondary elements are ignored. The table maps each designation to
        /// its first component, or to the boxed int 1 once a clash has been reported. Example:
        /// three components named K1 whose types have no group add [first, second] when the second
        /// is seen and [third] when the third is seen.
        /// </summary>
        public long[] FindDuplicateDesignations(ConnectivityRules kb)
        {
            try
            {
                List<long> list = new List<long>();
                Hashtable hashtable = new Hashtable(10000);
                foreach (Component component in this.Components)
                {
                    if ((component.Designation != "") && !component.Marked)
                    {
                        object obj2 = hashtable[component.Designation];
                        if (obj2 == null)
                        {
                            hashtable[component.Designation] = component;
                        }
                        else
                        {
                            // First clash for this designation: both components are reported
                            // unless their types belong to the same component group. In that case
                            // nothing is reported, and the first component stays in the table to
                            // be compared with later ones.
                            if (obj2.GetType() == typeof(Component))
                            {
                                List<string> list2 = (List<string>)kb.ComponentGroups[component.Type];
                                Component component2 = (Component)obj2;
                                List<string> list3 = (List<string>)kb.ComponentGroups[component2.Type];
                                // The != on lists compares references, so two types count as one
                                // group only when ComponentGroups returns the same list object for
                                // both. A type without any group always counts as a clash.
                                if ((list2 == null) || (list3 == null) || (list2 != list3))
                                {
                                    list.Add(((Component)obj2).InternalID);
                                    list.Add(component.InternalID);
                                    hashtable[component.Designation] = 1;
                                }
                                continue;
                            }
                            // The marker is already set, so each further component with this
                            // designation is reported on its own.
                            list.Add(component.InternalID);
                        }
                    }
                }
                return list.ToArray();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the IDs of components whose Type equals a slot type of the first connection in
        /// kb.Connections whose Type is groupType. Returns null when no such connection exists or
        /// an exception occurs. Example: slots of types P and Q select every component of type P or
        /// Q.
        /// </summary>
        public long[] FindComponentsOfGroup(string groupType, ConnectivityRules kb)
        {
            try
            {
                Connector[] connectorArray = null;
                foreach (Connection connection in kb.Connections)
                {
                    if (connection.Type == groupType)
                    {
                        connectorArray = connection.Connectors;
                        break;
                    }
                }
                if (connectorArray == null)
                {
                    return null;
                }
                Hashtable hashtable = new Hashtable();
                foreach (Connector connector in connectorArray)
                {
                    // Blank slot types are ignored here, and blank component types are skipped
                    // below, so neither side can match on an empty type.
                    if (!String.IsNullOrWhiteSpace(connector.Type))
                    {
                        hashtable[connector.Type] = true;
                    }
                }
                List<long> list = new List<long>();
                foreach (Component component in this.Components)
                {
                    if ((!String.IsNullOrWhiteSpace(component.Type)) && (hashtable[component.Type] != null))
                    {
                        list.Add(component.InternalID);
                    }
                }
                return list.ToArray();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Lists the IDs of connectors that could share a connection with the given connector: for
        /// each connection its type takes part in, all parsed connectors of each slot type. Returns
        /// null if the ID is unknown, belongs to a component, or anything throws, and an empty
        /// array if the type has no connections. Example: type A with slots [A max 1, B max 2]
        /// yields every B connector.
        /// </summary>
        public long[] FindConnectableConnectors(long connectorId, ConnectivityRules kb)
        {
            try
            {
                List<long> list = new List<long>();
                object obj2 = this.objectsById[connectorId];
                // The exact-type test rejects components, which share the ID table with
                // connectors.
                if (((obj2 == null) || (obj2.GetType() != typeof(Connector))))
                {
                    return null;
                }
                string key = ((Connector)obj2).Type;
                List<Connection> list2 = (List<Connection>)kb.ConnectorConnections[key];
                if (list2 == null)
                {
                    return list.ToArray();
                }
                foreach (Connection connection in list2)
                {
                    foreach (Connector connector2 in connection.Connectors)
                    {
                        // A slot of the connector's own type that takes only one connector is
                        // filled by this connector itself, so other connectors of that type are
                        // not offered for it.
                        if ((connector2.Type == key) && (connector2.MaxNum == 1))
                        {
                            continue;
                        }
                        List<Connector> list3 = (List<Connector>)this.connectorsByType[connector2.Type];
                        if (list3 == null)
                        {
                            continue;
                        }
                        foreach (Connector connector3 in list3)
                        {
                            // Excludes the connector itself and any ID already added through
                            // another slot or connection. Contains scans the list, so the cost
                            // grows with the square of the result size.
                            if ((connector3.InternalID != connectorId) && !list.Contains(connector3.InternalID))
                            {
                                list.Add(connector3.InternalID);
                            }
                        }
                    }
                }
                return list.ToArray();
            }
            catch
            {
            }
            return null;
        }

        
        /// <summary>
        /// Reads until the end tag at the reader's starting depth, which is 0 before the first Read
        /// and so matches the root element's end tag. Each component element, at any depth, goes to
        /// parseComponent, and the first non-zero result stops the parse. Returns -1 when the input
        /// ends without that end tag, which includes a self-closing root element.
        /// </summary>
        private int parse(XmlReader reader)
        {
            int num = 0;
            int depth = reader.Depth;
            while (reader.Read())
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (depth == reader.Depth))
                {
                    return 0;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "component")
                    {
                        num = this.parseComponent(reader);
                        if (num != 0)
                        {
                            return num;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Requires the type and internal-ID attributes and returns -1 if either is missing. The
        /// component is listed and entered in the ID table before the optional attributes are read,
        /// and is-secondary-element must be exactly "true" to mark it. Connector elements at any
        /// depth are parsed up to the component's own end tag; other children are skipped.
        /// </summary>
        private int parseComponent(XmlReader reader)
        {
            int depth;
            int num = 0;
            string attribute = reader.GetAttribute("type");
            if (attribute == null)
            {
                return -1;
            }
            Component component = null;
            string s = reader.GetAttribute("internal-ID");
            if (s != null)
            {
                component = new Component(attribute, Tools.ParseLong(s));
                this.components.Add(component);
            }
            else
            {
                return -1;
            }
            this.objectsById[component.InternalID] = component;
            s = reader.GetAttribute("is-secondary-element");
            if ("true" == s)
            {
                component.Marked = true;
            }
            s = reader.GetAttribute("designation");
            if (s != null)
            {
                component.Designation = s;
            }
            // A self-closing component has no end tag to wait for, so it is complete here.
            if (reader.IsEmptyElement)
            {
                return 0;
            }
            depth = reader.Depth;
            while (reader.Read())
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (depth == reader.Depth))
                {
                    return 0;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "connector")
                    {
                        num = this.parseConnector(reader, ref component);
                        if (num != 0)
                        {
                            return num;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds one connector of comp. Its type and designation default to the component's, the
        /// connector's own attributes override them, and a null designation becomes the empty
        /// string. The connector is entered in the ID table, the type table, the component and the
        /// designation table before its children are skipped. It stays registered even if reading
        /// past it then fails.
        /// </summary>
        private int parseConnector(XmlReader reader, ref Component comp)
        {
            string designation = comp.Designation;
            string type = comp.Type;
            string attribute = reader.GetAttribute("type");
            if (attribute != null)
            {
                type = attribute;
            }
            if (type == null)
            {
                return -1;
            }
            Connector connector = new Connector(type);
            attribute = reader.GetAttribute("internal-ID");
            if (attribute != null)
            {
                connector.InternalID = Tools.ParseLong(attribute);
            }
            else
            {
                return -1;
            }
            this.objectsById[connector.InternalID] = connector;
            List<Connector> list = (List<Connector>)this.connectorsByType[type];
            if (list == null)
            {
                list = new List<Connector>();
                this.connectorsByType[type] = list;
            }
            list.Add(connector);
            attribute = reader.GetAttribute("designation");
            if (attribute != null)
            {
                designation = attribute;
            }
            if (designation == null)
            {
                designation = "";
            }
            connector.Designation = designation;
            comp.AddConnector(connector);
            connector.Owner = comp;
            list = (List<Connector>)this.connectorsByDesignation[designation];
            if (list == null)
            {
                list = new List<Connector>();
                this.connectorsByDesignation[designation] = list;
            }
            list.Add(connector);
            if (reader.IsEmptyElement)
            {
                return 0;
            }
            // Skips any child content up to the connector's own end tag, returning -1 if the input
            // ends first.
            int depth = reader.Depth;
            while (reader.Read())
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (depth == reader.Depth))
                {
                    return 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the live table rather than a copy, so callers see, and can change, the checker's
        /// own data.
        /// </summary>
        public Hashtable ConnectorsByDesignation =>
            this.connectorsByDesignation;

        public List<Component> Components =>
            this.components;
    }
}
