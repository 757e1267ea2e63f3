// Stand-in for the Softing OPC toolbox's client classes (namespace Softing.OPCToolbox.Client): the
// members src/cOPCDAReadWrite.cs calls. Sessions, subscriptions and items connect to the in-process
// item store (ItemStore.cs) that stands in for the OPC server. Connecting happens at once; reads
// and writes run at once when SYNCHRONOUS and on a worker thread when ASYNCHRONOUS, which then
// raises ReadCompleted / WriteCompleted. Written values come back as data changes to every
// activated item of the store item.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Softing.OPCToolbox.Client
{
    public enum EnumExecutionType
    {
        SYNCHRONOUS,
        ASYNCHRONOUS
    }

    public enum EnumServerBrowserData
    {
        PROGID
    }

    public class ExecutionOptions
    {
        public EnumExecutionType ExecutionType { get; set; }

        /// <summary>Handed back with the completion events of an asynchronous call.</summary>
        public uint ExecutionContext { get; set; }
    }

    public delegate void ValueChangedEventHandler(DaItem aDaItem, ValueQT aValue);

    public delegate void DataChangedEventHandler(DaSubscription aDaSubscription, DaItem[] items, ValueQT[] values, int[] results);

    public delegate void SubscriptionReadEventHandler(DaSubscription aDaSubscription, uint executionContext, DaItem[] items, ValueQT[] values, int[] results, int result);

    public delegate void SubscriptionWriteEventHandler(DaSubscription aDaSubscription, uint executionContext, DaItem[] items, ValueQT[] values, int[] results, int result);

    /// <summary>The toolbox application: must be initialised before sessions connect.</summary>
    public class Application
    {
        private static readonly Application instance = new Application();
        private readonly List<DaSession> sessions = new List<DaSession>();
        private bool initialized;

        public static Application Instance
        {
            get { return instance; }
        }

        internal bool IsInitialized
        {
            get { return initialized; }
        }

        public int Initialize()
        {
            initialized = true;
            return (int)EnumResultCode.S_OK;
        }

        internal void AddDaSession(DaSession session)
        {
            lock (sessions)
                sessions.Add(session);
        }

        public int RemoveDaSession(DaSession session)
        {
            lock (sessions)
            {
                if (!sessions.Remove(session))
                    return (int)EnumResultCode.E_FAIL;
            }
            if (session.CurrentState != EnumObjectState.DISCONNECTED)
                session.Disconnect(new ExecutionOptions());
            return (int)EnumResultCode.S_OK;
        }
    }

    /// <summary>A session with one server of the item store, named by its url.</summary>
    public class DaSession
    {
        private readonly List<DaSubscription> subscriptions = new List<DaSubscription>();

        public DaSession(string url)
        {
            ProgId = ItemStore.ProgIdOf(url);
            Application.Instance.AddDaSession(this);
        }

        internal string ProgId { get; private set; }

        public EnumObjectState CurrentState { get; private set; }

        internal void AddDaSubscription(DaSubscription subscription)
        {
            lock (subscriptions)
                subscriptions.Add(subscription);
        }

        private DaSubscription[] Subscriptions
        {
            get { lock (subscriptions) return subscriptions.ToArray(); }
        }

        /// <summary>Connects to the server (and, deep, its subscriptions and items); E_FAIL for an
        /// unknown server or an application not initialised.</summary>
        public int Connect(bool deep, bool active, ExecutionOptions executionOptions)
        {
            if (!Application.Instance.IsInitialized || !ItemStore.HasServer(ProgId))
                return (int)EnumResultCode.E_FAIL;
            CurrentState = active ? EnumObjectState.ACTIVATED : EnumObjectState.CONNECTED;
            if (deep)
            {
                foreach (DaSubscription subscription in Subscriptions)
                    subscription.Connect(deep, active, executionOptions);
            }
            return (int)EnumResultCode.S_OK;
        }

        public int Disconnect(ExecutionOptions executionOptions)
        {
            foreach (DaSubscription subscription in Subscriptions)
                subscription.Disconnect(executionOptions);
            CurrentState = EnumObjectState.DISCONNECTED;
            return (int)EnumResultCode.S_OK;
        }

        public int RemoveDaSubscription(DaSubscription subscription)
        {
            lock (subscriptions)
            {
                if (!subscriptions.Remove(subscription))
                    return (int)EnumResultCode.E_FAIL;
            }
            subscription.Disconnect(new ExecutionOptions());
            return (int)EnumResultCode.S_OK;
        }
    }

    /// <summary>A group of items of one session: reads, writes and data changes.</summary>
    public class DaSubscription
    {
        private readonly List<DaItem> items = new List<DaItem>();

        /// <summary>
        /// In this stub the update rate is ignored, and a value written to the store reaches the
        /// subscription's items as a data change at once. An OPC DA server instead sends a group's
        /// data changes at most once per its update rate.
        /// </summary>
        public DaSubscription(uint updateRate, DaSession session)
        {
            Session = session;
            session.AddDaSubscription(this);
        }

        internal DaSession Session { get; private set; }

        public EnumObjectState CurrentState { get; private set; }

        public DaItem[] ItemList
        {
            get { lock (items) return items.ToArray(); }
        }

        public event DataChangedEventHandler DataChanged;

        public event SubscriptionReadEventHandler ReadCompleted;

        public event SubscriptionWriteEventHandler WriteCompleted;

        internal void AddDaItem(DaItem item)
        {
            lock (items)
                items.Add(item);
        }

        public int Connect(bool deep, bool active, ExecutionOptions executionOptions)
        {
            if (Session.CurrentState == EnumObjectState.DISCONNECTED)
                return (int)EnumResultCode.E_FAIL;
            CurrentState = active ? EnumObjectState.ACTIVATED : EnumObjectState.CONNECTED;
            if (deep)
            {
                foreach (DaItem item in ItemList)
                    item.Connect(deep, active, executionOptions);
            }
            return (int)EnumResultCode.S_OK;
        }

        public int Disconnect(ExecutionOptions executionOptions)
        {
            foreach (DaItem item in ItemList)
                item.Disconnect();
            CurrentState = EnumObjectState.DISCONNECTED;
            return (int)EnumResultCode.S_OK;
        }

        public int RemoveDaItem(DaItem item)
        {
            lock (items)
            {
                if (!items.Remove(item))
                    return (int)EnumResultCode.E_FAIL;
            }
            item.Disconnect();
            return (int)EnumResultCode.S_OK;
        }

        /// <summary>Reads the items' values from the store (maxAge is not needed: the store is always
        /// current). Gives each item's result, and S_FALSE when one of them failed.</summary>
        public int Read(uint maxAge, DaItem[] items, out ValueQT[] values, out int[] results, ExecutionOptions executionOptions)
        {
            values = null;
            results = null;
            if (CurrentState == EnumObjectState.DISCONNECTED)
                return (int)EnumResultCode.E_FAIL;
            if (executionOptions != null && executionOptions.ExecutionType == EnumExecutionType.ASYNCHRONOUS)
            {
                uint executionContext = executionOptions.ExecutionContext;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    ValueQT[] readValues;
                    int[] readResults;
                    int result = ReadItems(items, out readValues, out readResults);
                    SubscriptionReadEventHandler handler = ReadCompleted;
                    if (handler != null)
                        handler(this, executionContext, items, readValues, readResults, result);
                });
                return (int)EnumResultCode.S_OK;
            }
            return ReadItems(items, out values, out results);
        }

        private int ReadItems(DaItem[] items, out ValueQT[] values, out int[] results)
        {
            values = new ValueQT[items.Length];
            results = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                results[i] = ItemStore.Read(Session.ProgId, items[i].Id, out values[i]);
                if (values[i] != null)
                    items[i].ValueQT = values[i];
            }
            return results.All(r => r == 0) ? (int)EnumResultCode.S_OK : (int)EnumResultCode.S_FALSE;
        }

        /// <summary>Writes the values into the store; each item's result, S_FALSE when one failed.</summary>
        public int Write(DaItem[] items, ValueQT[] values, out int[] results, ExecutionOptions executionOptions)
        {
            results = null;
            if (CurrentState == EnumObjectState.DISCONNECTED)
                return (int)EnumResultCode.E_FAIL;
            if (executionOptions != null && executionOptions.ExecutionType == EnumExecutionType.ASYNCHRONOUS)
            {
                uint executionContext = executionOptions.ExecutionContext;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    int[] writeResults;
                    int result = WriteItems(items, values, out writeResults);
                    SubscriptionWriteEventHandler handler = WriteCompleted;
                    if (handler != null)
                        handler(this, executionContext, items, values, writeResults, result);
                });
                return (int)EnumResultCode.S_OK;
            }
            return WriteItems(items, values, out results);
        }

        private int WriteItems(DaItem[] items, ValueQT[] values, out int[] results)
        {
            results = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
                results[i] = ItemStore.Write(Session.ProgId, items[i].Id, values[i]);
            return results.All(r => r == 0) ? (int)EnumResultCode.S_OK : (int)EnumResultCode.S_FALSE;
        }

        internal void OnDataChanged(DaItem item, ValueQT value)
        {
            DataChangedEventHandler handler = DataChanged;
            if (handler != null)
                handler(this, new[] { item }, new[] { value }, new[] { 0 });
        }
    }

    /// <summary>An item of a subscription; its type, rights and value come from the store once connected.</summary>
    public class DaItem
    {
        private EnumObjectState state;

        public DaItem(string itemId, DaSubscription subscription)
        {
            Id = itemId;
            Subscription = subscription;
            subscription.AddDaItem(this);
        }

        public string Id { get; private set; }

        internal DaSubscription Subscription { get; private set; }

        public Type NativeDatatype { get; private set; }

        public EnumAccessRights AccessRights { get; private set; }

        /// <summary>Last value read or received by a data change; null before.</summary>
        public ValueQT ValueQT { get; internal set; }

        public event ValueChangedEventHandler ValueChanged;

        public event EventHandler ValueQTChanged;

        /// <summary>Connects to the store item (E_UNKNOWNITEMID if the server has none); activated and
        /// readable, it gets the current value as its first data change.</summary>
        public int Connect(bool deep, bool active, ExecutionOptions executionOptions)
        {
            if (Subscription.CurrentState == EnumObjectState.DISCONNECTED)
                return (int)EnumResultCode.E_FAIL;
            Type type;
            EnumAccessRights accessRights;
            ValueQT value;
            int result = ItemStore.Watch(Subscription.Session.ProgId, this, out type, out accessRights, out value);
            if (ResultCode.FAILED(result))
                return result;
            NativeDatatype = type;
            AccessRights = accessRights;
            state = active ? EnumObjectState.ACTIVATED : EnumObjectState.CONNECTED;
            OnDataChange(value);
            return result;
        }

        internal void Disconnect()
        {
            ItemStore.Unwatch(Subscription.Session.ProgId, this);
            state = EnumObjectState.DISCONNECTED;
        }

        internal void OnDataChange(ValueQT value)
        {
            if (state != EnumObjectState.ACTIVATED || Subscription.CurrentState != EnumObjectState.ACTIVATED
                || (AccessRights & EnumAccessRights.READABLE) == 0)
                return;
            ValueQT = value;
            ValueChangedEventHandler valueChanged = ValueChanged;
            if (valueChanged != null)
                valueChanged(this, value);
            EventHandler valueQTChanged = ValueQTChanged;
            if (valueQTChanged != null)
                valueQTChanged(this, EventArgs.Empty);
            Subscription.OnDataChanged(this, value);
        }
    }

    /// <summary>Lists the servers of the item store.</summary>
    public class ServerBrowser
    {
        /// <summary>
        /// The address is ignored in this stub, which lists the servers of the in-process item
        /// store. The toolbox instead browses the servers of the host at that address.
        /// </summary>
        public ServerBrowser(string ipAddress)
        {
        }

        /// <summary>
        /// The specification and the kind of server data asked for are ignored: every server of the
        /// store comes back, with only its prog id filled in.
        /// </summary>
        public int Browse(EnumOPCSpecification specification, EnumServerBrowserData whatServerData, out ServerBrowserData[] serverData, ExecutionOptions executionOptions)
        {
            serverData = ItemStore.ProgIds.Select(progId => new ServerBrowserData(progId)).ToArray();
            return (int)EnumResultCode.S_OK;
        }
    }

    public class ServerBrowserData
    {
        internal ServerBrowserData(string progId)
        {
            ProgId = progId;
        }

        public string ProgId { get; private set; }
    }
}
