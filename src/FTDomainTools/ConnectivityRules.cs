/*
 * Loads permitted-link rules from XML and indexes them so callers can ask which connector types
 * may link to a given type. intitialize opens a file or stream and hands an XmlReader to parse.
 * parse finds each section whose type is permitted-links and passes it to parseSection, which
 * dispatches connection and component-connection elements to their own parsers. Those parsers fill
 * three shared structures: the Connections list, the ConnectorConnections table keyed by connector
 * type, and ComponentGroups keyed by component type. Each parse method returns 0 on success and -1
 * on bad input or on input that ends before the closing tag, and the first nonzero status stops
 * all parsing.
 */
using System;
using System.Xml;
using  System.IO;

namespace FTDomainTools {

    public class ConnectivityRules {

        /// <summary>
        /// Maps each connector type string to a List&lt;Connection&gt; of the connections that
        /// contain a connector of that type. A connection is added once per matching connector, so
        /// it can appear twice in one list.
        /// </summary>
        public System.Collections.Hashtable ConnectorConnections {
            get { return connectorConnections; }
        }
        public System.Collections.Generic.List<Connection> Connections {
            get { return connections; }
        }
        public int ConnectionCount {
            get { 
                return connections.Count; 
            }         
        }
        public int ConnectorCount {
            get { 
                return connectorCount; 
            }         
        }

        System.Collections.Hashtable connectorConnections = new System.Collections.Hashtable(1000);
        /// <summary>
        /// Maps each component type to the list of types declared in the same component-connection
        /// element, and every member shares that one list. A type listed again in a later group is
        /// remapped to the later group.
        /// </summary>
        public System.Collections.Hashtable ComponentGroups = new System.Collections.Hashtable(1000);
        System.Collections.Generic.List<Connection> connections = new System.Collections.Generic.List<Connection>();
        /// <summary>
        /// Running counter that supplies the Index of every parsed Connector, so indices are unique
        /// across all connections rather than per connection.
        /// </summary>
        int connectorCount = 0;

        /// <summary>
        /// Returns -1 when the file cannot be opened or reading throws, otherwise the status from
        /// the stream overload.
        /// </summary>
        public int intitialize(string filename) {
            int status = 0;
            System.IO.FileStream stream = null;
            try {
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                status = intitialize((Stream)stream);
                stream.Close();
                stream = null;
            } catch {
                status = -1;
            } finally {
                if (stream != null) {
                    stream.Close();
                }
            }
            return status;           
        }

        /// <summary>
        /// Any exception from creating the reader or from parsing is reported as -1. The reader is
        /// closed whenever it was created.
        /// </summary>
        public int intitialize(System.IO.Stream stream) { 
            int status = 0;
            XmlReader reader = null;
            try {
                reader = XmlReader.Create(stream);
                status = parse(reader);
            } catch {
                status = -1;
            } finally {
                if (reader != null) {
                    reader.Close();
                }
            }
            return status;
        }

        /// <summary>
        /// Returns null for a type that no parsed connector uses, otherwise the distinct other
        /// types that can pair with it. The first pass checks whether the type is a source in any
        /// of its connections, and the second pass collects types with the opposite role. Example:
        /// one connection holds A marked as source, plus B and C. Asking for A yields B and C,
        /// while asking for B yields A.
        /// </summary>
        public string[] GetCompatibleTypes(string connectorType) {

            System.Collections.Generic.List<string> compatible = new System.Collections.Generic.List<string>();
            try {
                System.Collections.Generic.List<Connection> connections = (System.Collections.Generic.List<Connection>)connectorConnections[connectorType];

                if (connections == null)
                    return null;

                bool sourceConnector = false;
                
                foreach (Connection con in connections) { 
                    for (int ii = 0; ii < con.Count; ii++) {
                        Connector conn = con.Connectors[ii];
                        if (connectorType == conn.Type && conn.IsSource)
                            sourceConnector = true;
                    }
                }
                foreach (Connection con in connections) {
                    for (int ii = 0; ii < con.Count; ii++) {
                        Connector conn = con.Connectors[ii];
                        // Connectors of the requested type are skipped. A type is taken only when
                        // its IsSource differs from the role found in the first pass.
                        if (conn.Type != connectorType && (sourceConnector && !conn.IsSource || !sourceConnector && conn.IsSource)) { 
                            if (!compatible.Contains(conn.Type))
                                compatible.Add(conn.Type);
                        }
                    }
                }
            } catch {
            }
            return compatible.ToArray();
        }

        /// <summary>
        /// Steps over nodes one at a time until it reaches a section start element of type
        /// permitted-links, so such sections nested inside other elements are still reached. After
        /// parseSection returns 0 the reader sits on an end tag, which the next MoveToContent check
        /// steps past.
        /// </summary>
        private int parse(XmlReader reader) {

            int status = 0;
            while (!reader.EOF) { 
                if (reader.MoveToContent() != XmlNodeType.Element) { 
                    reader.Read();
                    continue;
                }
                if (reader.Name != "section") { 
                    reader.Read();
                    continue;
                }
                string type = reader.GetAttribute("type");
                if (type != "permitted-links") { 
                    reader.Read();
                    continue;
                }
                status = parseSection(reader);
                if (status != 0) 
                    return status;
            }
            return 0;
        }

        private int parseSection(XmlReader reader) {
            
            // tagDepth is the depth of the start tag, and the matching end tag reports the same
            // depth, which is how this loop and the loops in the other parse methods detect the
            // close.
            int status = 0, tagDepth = reader.Depth;
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && tagDepth == reader.Depth) 
                    return 0;     // done
                if (reader.NodeType == XmlNodeType.Element) { 
                    if (reader.Name == "connection") { 
                        status = parseConnection(reader);
                        if (status != 0) 
                            return status;
                        continue;
                    } 
                    if (reader.Name == "component-connection") { 
                        status = parseComponentConnection(reader);
                        if (status != 0) 
                            return status;
                        continue;
                    } 
                }
            }
            return -1;
        }

        /// <summary>
        /// Gathers the type of each component child into one list, which parseComponent links to
        /// every member through ComponentGroups.
        /// </summary>
        private int parseComponentConnection(XmlReader reader) {
            
            int status = 0, tagDepth = reader.Depth;
            System.Collections.Generic.List<string> connectors = new System.Collections.Generic.List<string>();
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && tagDepth == reader.Depth) 
                    return 0;     // done
                if (reader.NodeType == XmlNodeType.Element) { 
                    if (reader.Name == "component") { 
                        status = parseComponent(reader, connectors);
                        if (status != 0) 
                            return status;
                        continue;
                    } 
                }
            }
            return -1;
        }

        /// <summary>
        /// Requires a non-empty type attribute, and a duplicate type within the same group is
        /// recorded only once. For a non-empty element the reader advances to the end tag and
        /// ignores the content.
        /// </summary>
        private int parseComponent(XmlReader reader, System.Collections.Generic.List<string> group) {
            
            string type = reader.GetAttribute("type");
            if (type == null || type == "")
                return -1;

            if (!group.Contains(type)) { 
                group.Add(type);
                ComponentGroups[type] = group;
            }
            if (reader.IsEmptyElement)
                return 0;

            int tagDepth = reader.Depth;
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && tagDepth == reader.Depth) 
                    return 0;     // done
            }
            return -1;
        }

        /// <summary>
        /// The Connection is appended before its children are read, so its Index equals its
        /// position in Connections. Its connectors are gathered locally and only reach the
        /// connection through SetConnectors, on the end tag or a self-closing tag.
        /// </summary>
        private int parseConnection(XmlReader reader) {
            
            int status = 0, tagDepth = reader.Depth;
            Connection connection = new Connection(connections.Count);
            connections.Add(connection);

            System.Collections.Generic.List<Connector> connectors = new System.Collections.Generic.List<Connector>(); 

            string type = reader.GetAttribute("type");
            // A missing or blank type leaves Type null; any other value is stored with surrounding
            // whitespace removed.
            if (!String.IsNullOrWhiteSpace(type))
                connection.Type = type.Trim();

            if (reader.IsEmptyElement) {
                connection.SetConnectors(connectors);
                return 0;
            }

            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && tagDepth == reader.Depth) {
                    connection.SetConnectors(connectors);
                    return 0;     // done
                }
                if (reader.NodeType == XmlNodeType.Element) { 
                    if (reader.Name == "connector") { 
                        status = parseConnector(reader, ref connection, ref connectors);
                        if (status != 0) 
                            return status;
                        continue;
                    } 
                }
            }
            return -1;
        }
        /// <summary>
        /// Requires a type attribute, though an empty string passes this check. The connector is
        /// registered in ConnectorConnections right away and points at the connection that is still
        /// being parsed.
        /// </summary>
        private int parseConnector(XmlReader reader, ref Connection connection, ref System.Collections.Generic.List<Connector> connectors) {
            
            string type = reader.GetAttribute("type");
            if (type == null)
                return -1;
            
            Connector connector = new Connector(type, connectorCount++);

            // An unparsable max-num becomes int.MinValue in Tools.ParseInt, and the MaxNum setter
            // turns any negative into int.MaxValue. A bad value therefore means no limit, the same
            // as an absent attribute.
            string att = reader.GetAttribute("max-num");
            if (att != null) 
                connector.MaxNum = Tools.ParseInt(att);

            att = reader.GetAttribute("set-instance-attribute");
            if (att != null) 
                connector.InstanceAttribute = att;

            // Compared after lowercasing, so True or TRUE also marks a source; any other value
            // leaves IsSource false.
            att = reader.GetAttribute("source");
            if (att != null && att.ToLower() == "true") 
                connector.IsSource = true;

            connectors.Add(connector);

            System.Collections.Generic.List<Connection> conns = (System.Collections.Generic.List<Connection>)connectorConnections[type];
            if (conns == null) { 
                conns = new System.Collections.Generic.List<Connection>();
                connectorConnections[type] = conns;
            }
            conns.Add(connection);
            if (reader.IsEmptyElement) 
                return 0;

            int tagDepth = reader.Depth;
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.EndElement && tagDepth == reader.Depth)
                    return 0; // done
            }
            return -1;
        }
    }
}
