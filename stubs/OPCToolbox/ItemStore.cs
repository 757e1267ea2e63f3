// Stand-in for the OPC DA server: an in-process store of servers (by ProgId) and their items, which
// the sessions of the toolbox stand-in (Client.cs) connect to instead of a real OPC server. A value
// written is the value read; every item connected and activated in a subscription gets a data
// change when its value is written. An unknown server refuses the session's Connect (E_FAIL), an
// unknown item its Connect, reads and writes (E_UNKNOWNITEMID).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Softing.OPCToolbox.Client
{
    public static class ItemStore
    {
        private class StoreItem
        {
            public Type Type;
            public EnumAccessRights AccessRights;
            public ValueQT Value;
            public readonly List<DaItem> Watchers = new List<DaItem>();
        }

        private static readonly object sync = new object();
        private static readonly Dictionary<string, Dictionary<string, StoreItem>> servers =
            new Dictionary<string, Dictionary<string, StoreItem>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds a server under its ProgId ("Demo.Server.1": its url is opcda:///Demo.Server.1).</summary>
        public static void AddServer(string progId)
        {
            lock (sync)
            {
                if (!servers.ContainsKey(progId))
                    servers.Add(progId, new Dictionary<string, StoreItem>());
            }
        }

        /// <summary>Adds an item to a server (adding the server too) or sets its value; the value's
        /// type is the item's data type.</summary>
        public static void AddItem(string progId, string itemId, object value, EnumAccessRights accessRights)
        {
            lock (sync)
            {
                AddServer(progId);
                servers[progId][itemId] = new StoreItem
                {
                    Type = value.GetType(),
                    AccessRights = accessRights,
                    Value = new ValueQT(value, EnumQuality.GOOD, DateTime.Now)
                };
            }
        }

        internal static string[] ProgIds
        {
            get { lock (sync) return servers.Keys.ToArray(); }
        }

        /// <summary>The server part of a url: "opcda://host/Prog.Id/{clsid}" and "opcda:///Prog.Id" give Prog.Id.</summary>
        internal static string ProgIdOf(string url)
        {
            string rest = url ?? "";
            if (rest.StartsWith("opcda://", StringComparison.OrdinalIgnoreCase))
            {
                rest = rest.Substring("opcda://".Length);
                int hostEnd = rest.IndexOf('/');
                rest = hostEnd < 0 ? "" : rest.Substring(hostEnd + 1);
            }
            int end = rest.IndexOf('/');
            return end < 0 ? rest : rest.Substring(0, end);
        }

        internal static bool HasServer(string progId)
        {
            lock (sync) return servers.ContainsKey(progId);
        }

        private static StoreItem Find(string progId, string itemId)
        {
            Dictionary<string, StoreItem> items;
            StoreItem item;
            if (itemId != null && servers.TryGetValue(progId, out items) && items.TryGetValue(itemId, out item))
                return item;
            return null;
        }

        /// <summary>Registers a connecting item for data changes and tells its type, rights and value.</summary>
        internal static int Watch(string progId, DaItem daItem, out Type type, out EnumAccessRights accessRights, out ValueQT value)
        {
            lock (sync)
            {
                type = null;
                accessRights = 0;
                value = null;
                StoreItem item = Find(progId, daItem.Id);
                if (item == null)
                    return (int)EnumResultCode.E_UNKNOWNITEMID;
                if (!item.Watchers.Contains(daItem))
                    item.Watchers.Add(daItem);
                type = item.Type;
                accessRights = item.AccessRights;
                value = item.Value;
                return (int)EnumResultCode.S_OK;
            }
        }

        internal static void Unwatch(string progId, DaItem daItem)
        {
            lock (sync)
            {
                StoreItem item = Find(progId, daItem.Id);
                if (item != null)
                    item.Watchers.Remove(daItem);
            }
        }

        internal static int Read(string progId, string itemId, out ValueQT value)
        {
            lock (sync)
            {
                value = null;
                StoreItem item = Find(progId, itemId);
                if (item == null)
                    return (int)EnumResultCode.E_UNKNOWNITEMID;
                if ((item.AccessRights & EnumAccessRights.READABLE) == 0)
                    return (int)EnumResultCode.E_BADRIGHTS;
                value = item.Value;
                return (int)EnumResultCode.S_OK;
            }
        }

        /// <summary>Stores a value converted to the item's type, then hands it to the watching items.</summary>
        internal static int Write(string progId, string itemId, ValueQT value)
        {
            ValueQT stored;
            DaItem[] watchers;
            lock (sync)
            {
                StoreItem item = Find(progId, itemId);
                if (item == null)
                    return (int)EnumResultCode.E_UNKNOWNITEMID;
                if ((item.AccessRights & EnumAccessRights.WRITEABLE) == 0)
                    return (int)EnumResultCode.E_BADRIGHTS;
                object data;
                try
                {
                    data = Convert.ChangeType(value.Data, item.Type, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return (int)EnumResultCode.E_BADTYPE;
                }
                stored = item.Value = new ValueQT(data, EnumQuality.GOOD, DateTime.Now);
                watchers = item.Watchers.ToArray();
            }
            foreach (DaItem watcher in watchers)
                watcher.OnDataChange(stored);
            return (int)EnumResultCode.S_OK;
        }
    }
}
