/*
 * Wraps one OPC DA item on one server for reading and writing, and shares a single session,
 * subscription and item among all instances built with the same server, item and execution mode.
 * The first instance for a key connects and registers itself in static tables with a use count.
 * Later instances borrow its OPC objects and attach their own handlers, and Dispose tears the
 * connection down only when the count reaches zero. Values are read and written directly with
 * polling and retries, continuously on background workers fed through locked fields, or as
 * requests whose results arrive in subscription callbacks. An optional timer collects changed
 * values into a bounded, timestamp-sorted buffer, while errors and log lines go to events, a log
 * file, or buffers replayed once a handler subscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Timers;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Client;

/// <summary>
/// Implements IDisposable because each instance holds a share of a counted OPC connection, and only
/// Dispose(true) gives that share back; the finalizer releases nothing.
/// </summary>
public class cOPCDAReadWrite : IDisposable
{
    #region [Variables]

    #region Private members

    // Shared connections and their usage count
    private static Hashtable _CurrentConnections;
    /// <summary>
    /// Both tables are keyed by the string from CreateKey. _CurrentConnections holds the instance
    /// that made the connection, and this table holds how many instances use it. Both are created
    /// on the first construction, and Dispose removes a key from both when its count falls to zero.
    /// </summary>
    private static Hashtable _ConnectionCount;

    //Events
    private List<string> _logsBeforeEvent = null;
    /// <summary>
    /// These lists are filled only when buffering is on and no handler is attached. WriteLog and
    /// ERROR replay and clear them, oldest first, as soon as a handler exists.
    /// </summary>
    private List<EventArgsError> _errorsBeforeEvent = null;
    /// <summary>
    /// Holds changed values collected by the recording timer, kept sorted by timestamp and capped
    /// at 1000 entries; it is read through BufferedValues under the _puffer lock.
    /// </summary>
    private List<cOPCDAReadWrite.ItemValue> _valuePuffer = null;
    #endregion

    #region Properties

    public string StatusText = null;

    /// <summary>
    /// When true, the read and write retry loops sleep an extra _retryMsReading ms after a pass
    /// that did not yet produce a good value.
    /// </summary>
    public bool RetryWithDelay
    {
        get;
        set;
    }

    public bool IsActive
    {
        get;
        set;
    }

    /// <summary>
    /// Specifies the data type of the item at the server
    /// </summary>
    public DataType ForcedDataType
    {
        get;
        set;
    }

    /// <summary>
    /// Sets the pause between passes of the background read loop, and AutoWriteSleepMs does the
    /// same for the write loop. Initialisation sets both to 25 ms.
    /// </summary>
    public int AutoReadSleepMs
    {
        get;
        set;
    }

    public int AutoWriteSleepMs
    {
        get;
        set;
    }

    /// <summary>
    /// When false, GetValueActive samples the item once and SetValueActive sends a single write, so
    /// each call returns after one pass.
    /// </summary>
    public bool RetryReadingIfFailed
    {
        get;
        set;
    }

    public bool RetryWritingIfFailed
    {
        get;
        set;
    }

    public DaItem[] Items
    {
        get { return _DaItems; }
    }

    public static Hashtable ConnectionCache
    {
        get
        {
            return _CurrentConnections;
        }
    }

    /// <summary>
    /// Attempts how often it should try reading from OPC-Server
    /// </summary>
    public int MaxRetries
    {
        // Backs _retryCountReading, which bounds both the read loop (up to 20 passes by default)
        // and the write confirmation loop (up to 21 passes).
        get { return this._retryCountReading; }
        set
        {
            this._retryCountReading = value;
        }
    }

    /// <summary>
    /// Only Connect reads this value, when it creates the subscription. Connect runs inside the
    /// constructor, so a value set afterwards never reaches an existing subscription.
    /// </summary>
    public UInt32 SubscriptionUpdateRate
    {
        get { return _updateRate; }
        set { _updateRate = value; }
    }

    /// <summary>
    /// Passed as the maximum-age argument of the subscription Read in GetValueAsync; it is 10 by
    /// default.
    /// </summary>
    public UInt32 ReadMaxAge
    {
        get { return _pollingRate; }
        set { _pollingRate = value; }
    }

    /// <summary>
    /// Returns a snapshot array, so callers can enumerate it while the timer keeps adding entries.
    /// It is null until the first timer tick has run.
    /// </summary>
    public ItemValue[] BufferedValues
    {
        get
        {
            lock (_puffer)
            {
                if (_valuePuffer != null)
                    return _valuePuffer.ToArray();
                return null;
            }
        }
    }

    public bool IsConnected
    {
        get { return _isConnected; }
        set { _isConnected = value; }
    }

    /// <summary>
    /// Sets the milliseconds between recording-timer ticks, 1000 by default. A timer that already
    /// exists picks up a new interval at once; otherwise AutoReadEnabled uses the value when it
    /// creates the timer. The timer rejects zero.
    /// </summary>
    public UInt32 ReadIntervalMs
    {
        get
        {
            return _autoReadingRate;
        }
        set
        {
            _autoReadingRate = value;

            // Update rate for recodiong timer
            if (_RecodingTimer != null)
            {
                _RecodingTimer.Interval = _autoReadingRate;
            }
        }
    }

    /// <summary>
    /// Turning recording on runs timerReadPuffer_Elapsed on timer threads, and each tick does a
    /// full GetValueActive read. Turning it off leaves the collected buffer intact.
    /// </summary>
    public Boolean AutoReadEnabled
    {
        get
        {
            return this._startAutoReading;
        }
        set
        {
            this._startAutoReading = value;
            if (value)
            {
                // The timer is created once and then only started and stopped until Dispose
                // releases it, so ReadIntervalMs changes reach it directly.
                if (_RecodingTimer == null)
                {
                    _RecodingTimer = new System.Timers.Timer(_autoReadingRate);
                    _RecodingTimer.Elapsed += new System.Timers.ElapsedEventHandler(timerReadPuffer_Elapsed);
                }
                _RecodingTimer.Start();
            }
            else
            {
                if (_RecodingTimer != null)
                {
                    _RecodingTimer.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Filepath of logging file.
    /// </summary>
    public String LogFilePath
    {
        // A relative path resolves against the process working directory, and the file is opened
        // for append on every WriteLog call.
        get
        {
            return _logPath;
        }
        set
        {
            _logPath = value;
        }
    }

    /// <summary>
    /// Enable/Disable logging functionality.
    /// </summary>
    public Boolean LogEnabled
    {
        // Turning this off also stops log buffering, because WriteLog returns before its buffering
        // branch. ERROR still raises or buffers errors.
        get
        {
            return _writeLogFile;
        }
        set
        {
            _writeLogFile = value;
        }
    }

    #region Connection stuff

    /// <summary>
    /// These objects are either created by Connect or borrowed from the first instance with the
    /// same key. The public getters below let later instances copy them in Initialisation.
    /// </summary>
    private Softing.OPCToolbox.Client.DaSession _DaSession = null;
    private Softing.OPCToolbox.Client.DaSubscription _DaSubscription = null;
    private Softing.OPCToolbox.Client.DaItem[] _DaItems = null;
    private Softing.OPCToolbox.Client.ExecutionOptions _ExecutionOptions = null;
    public Softing.OPCToolbox.Client.DaSession Session
    {
        get { return _DaSession; }
    }
    public Softing.OPCToolbox.Client.DaSubscription Subscription
    {
        get { return _DaSubscription; }
    }
    public Softing.OPCToolbox.Client.DaItem[] ItemArray
    {
        get { return _DaItems; }
    }
    public Softing.OPCToolbox.Client.ExecutionOptions ExecOptions
    {
        get { return _ExecutionOptions; }
    }

    #endregion
    #endregion

    // Result of the connection attempt
    private int _connectResult = -1;

    // Retry-Count while reading and writing.
    private int _retryCountReading = 20;

    // Every how many attempts the value gets written again
    private int _retryCountWriting = 10;   //Default=10

    // Additional sleep while retry reading cuze of write was unsuccessful
    private int _retryMsReading = 1;    //Default=1

    // How many items was added to a puffer while reading.
    private int readingCount = 0;

    // Active background workers
    private Int32 _activeThreadAsync = 0;

    /// <summary>
    /// Set when Dispose(true) starts. The worker completion handlers use it to run Dispose again
    /// once the last worker has ended.
    /// </summary>
    private bool _DisposeIsSet = false;

    private UInt32 _autoReadingRate = 1000;   //Default=1000

    /// <summary>
    /// _updateRate is handed to DaSubscription in Connect, and _pollingRate is the maximum age used
    /// by GetValueAsync.
    /// </summary>
    UInt32 _updateRate = 1;        //Default=1
    UInt32 _pollingRate = 10;    //Default=10

    private bool _isConnected = false;
    private bool _hasDisposed = false;
    private bool _writeLogFile = false;
    private bool _startAutoReading = false;

    //Puffering
    private bool _pufferingOfLogMsgAndErrors = false;

    /// <summary>
    /// This flag is part of the connection key, so synchronous and asynchronous instances for the
    /// same item never share OPC objects.
    /// </summary>
    Boolean _useAsynchPolling = false;

    private String _urlServerConvert = null;
    private String _itemName = null;

    private String _logPath = "opcrw.log";

    /// <summary>
    /// _puffer is taken around updates of the read results (_readValue, _lastReadValue,
    /// _valueHistory, _valuePuffer), and _puffer2 guards _valueToWrite, which hands values to the
    /// write worker. Both locks are created in Initialisation.
    /// </summary>
    private object _puffer = null;
    private object _puffer2 = null;

    private System.Timers.Timer _RecodingTimer = null;

    // Puffer for reading items
    private List<string> _valueHistory = null;

    /// <summary>
    /// These holders are reused across calls: each read, write or callback refills one of them in
    /// place through CopyItemValue. A reference returned earlier therefore changes with the next
    /// operation unless it was cloned.
    /// </summary>
    private ItemValue _readValue = null;
    private ItemValue _writeValue = null;
    private ItemValue _valueChanged = null;
    private ItemValue _dataChanged = null;
    private ItemValue _lastReadValue = null;

    /// <summary>
    /// Background loops for continuous reading and writing. Each one is counted in
    /// _activeThreadAsync while it runs.
    /// </summary>
    private System.ComponentModel.BackgroundWorker m_bkWorkerGet = null;
    private System.ComponentModel.BackgroundWorker m_bkWorkerSet = null;

    /// <summary>
    /// Uses en-US with user overrides off, so GetTypedObject always parses with '.' as the decimal
    /// separator, whatever the machine culture.
    /// </summary>
    private NumberFormatInfo _numberFormat = new CultureInfo("en-US", false).NumberFormat;

    /// <summary>
    /// Holds the latest value requested for continuous writing. SetValue stores it and
    /// bkWorkerSetting_DoWork reads it, both under _puffer2.
    /// </summary>
    private String _valueToWrite = null;
    #endregion

    #region Events
    /// <summary>
    /// Occurs when an error occurred
    /// </summary>
    public event System.EventHandler<EventArgsError> EventError;
    /// <summary>
    /// Occurs when new writeLogMessage received
    /// </summary>
    public event System.EventHandler<LogEventArgs> EventWriteLog;

    /// <summary>
    /// Occurs when new value arrived (only asynchronous mode available)
    /// </summary>
    public event System.EventHandler<ItemCompletedEventArgs> EventReadCompleted;
    /// <summary>
    /// Occurs when a write completed (only asynchronous mode available)
    /// </summary>
    public event System.EventHandler<ItemCompletedEventArgs> EventWriteCompleted;
    /// <summary>
    /// Occurs when new data received
    /// </summary>
    public event System.EventHandler<DataChangedEventArgs> EventDataChanged;
    public event System.EventHandler<ValueChangedEventArgs> EventValueChanged;
    #endregion

    #region Deconstructor & Destructor

    /// <summary>
    /// Defaults to a deep, active, asynchronous connection without buffering of log messages or
    /// errors.
    /// </summary>
    public cOPCDAReadWrite(string urlServer, string itemName)
    {
        this.Initialisation(urlServer, itemName, true, true, true);
    }

    /// <summary>
    /// Decide how the OPC-Read/Write functions should be processed. asynchronous=true OPC-functions will
    /// be processed with callbacks. asynchronous=false the OPC-functions will be called
    /// direct and the thread is blocked till OPC-function is finished.
    /// </summary>
    /// <param name="urlServer"></param>
    /// <param name="itemName"></param>
    /// <param name="asynchronous"></param>
    public cOPCDAReadWrite(string urlServer, string itemName, bool asynchronous)
    {
        this.Initialisation(urlServer, itemName, true, true, asynchronous);
    }

    /// <summary>
    /// Fill all parameters for this constructor.
    /// </summary>
    /// <param name="urlServer"></param>
    /// <param name="itemName"></param>
    /// <param name="deepConnection"></param>
    /// <param name="activeConnection"></param>
    /// <param name="asynchronous"></param>
    /// <param name="pufferingOfLogMsgAndErrors"></param>
    public cOPCDAReadWrite(string urlServer, string itemName, bool deepConnection, bool activeConnection, bool asynchronous, bool pufferingOfLogMsgAndErrors)
    {
        // Turning on buffering also turns on file logging, because WriteLog buffers a message only
        // after passing the logging-enabled check.
        _pufferingOfLogMsgAndErrors = pufferingOfLogMsgAndErrors;
        _writeLogFile = pufferingOfLogMsgAndErrors;
        this.Initialisation(urlServer, itemName, deepConnection, activeConnection, asynchronous);
    }

    /// <summary>
    /// Set defaults and create or reuse the connection to the OPC-Server
    /// </summary>
    private void Initialisation(string urlServer, string itemName, bool deepConnection, bool activeConnection, bool asynchronous)
    {
        try
        {
            // Property defaults are assigned before connecting, so they are in place even when the
            // connection below fails.
            RetryWithDelay = true;
            ForcedDataType = DataType.NOTHING;
            AutoReadSleepMs = 25;
            AutoWriteSleepMs = 25;
            RetryReadingIfFailed = true;
            RetryWritingIfFailed = true;

            _urlServerConvert = NormalizeServerUrl(urlServer, true);
            _itemName = itemName;
            _useAsynchPolling = asynchronous;
            _puffer = new object();
            _puffer2 = new object();

            // The key combines the normalized URL, the item name and the mode. Two instances for
            // the same item but different modes therefore get separate connections.
            string key = CreateKey(_urlServerConvert, _itemName, asynchronous);
            if (_ConnectionCount == null)
            {
                _ConnectionCount = new Hashtable();
            }
            // The toolbox application is initialised only by the first instance constructed, while
            // the connection table is still null. A failure is logged, but construction goes on.
            if (_CurrentConnections == null)
            {
                _CurrentConnections = new Hashtable();
                int result = Softing.OPCToolbox.Client.Application.Instance.Initialize();
                if (ResultCode.FAILED(result))
                {
                    WriteLog("Failed core-initialisation of OPC: " + key);
                }
            }

            if (_CurrentConnections.ContainsKey(key))
            {
                // Use existing connection
                cOPCDAReadWrite existing = (cOPCDAReadWrite)_CurrentConnections[key];
                _DaSession = existing.Session;
                _DaSubscription = existing.Subscription;
                _DaItems = existing.ItemArray;
                _ExecutionOptions = existing.ExecOptions;
                IsConnected = existing.IsConnected;
                // This instance's own handlers, as Connect attached the first instance's.
                _DaItems[0].ValueChanged += new ValueChangedEventHandler(daItem_ValueChanged);
                _DaSubscription.DataChanged += new DataChangedEventHandler(m_daSubscription_DataChanged);
                if (asynchronous)
                {
                    _DaSubscription.ReadCompleted += new SubscriptionReadEventHandler(m_daSubscription_ReadCompleted);
                    _DaSubscription.WriteCompleted += new SubscriptionWriteEventHandler(m_daSubscription_WriteCompleted);
                }
                // Counting the borrower keeps the shared connection open in Dispose until every
                // instance using it has been disposed.
                if (_ConnectionCount.ContainsKey(key))
                {
                    int openConnections = (int)_ConnectionCount[key];
                    _ConnectionCount[key] = openConnections + 1;
                }
                WriteLog("Using existing connection: " + key);
            }
            else
            {
                _connectResult = Connect(_urlServerConvert, _itemName, deepConnection, activeConnection, asynchronous);
                // On failure nothing is registered, so a later instance with the same key tries to
                // connect again instead of borrowing this session.
                if (_connectResult == 0)
                {
                    IsConnected = true;
                    if (_CurrentConnections != null && !_CurrentConnections.ContainsKey(key))
                    {
                        _CurrentConnections.Add(key, this);
                        _ConnectionCount.Add(key, 1);
                        WriteLog("Created new connection: " + key);
                    }
                }
                else
                {
                    IsConnected = false;
                    ERROR("Failed creating connection: " + key, "cOPCDAReadWrite");
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "Initialisation");
        }
    }

    /// <summary>
    /// Create session, subscription and item at the OPC-Server
    /// </summary>
    private int Connect(string urlServer, string itemName, bool deepConnection, bool activeConnection, bool asynchronous)
    {
        // Stays -1 if an exception occurs before the session connects, and Initialisation treats
        // that as a failure.
        int result = -1;
        try
        {
            _ExecutionOptions = new ExecutionOptions();
            _ExecutionOptions.ExecutionType = asynchronous ? EnumExecutionType.ASYNCHRONOUS : EnumExecutionType.SYNCHRONOUS;
            // The execution context starts at 0 and is incremented after each read or write
            // request sent with these options.
            _ExecutionOptions.ExecutionContext = 0;

            _DaSession = new DaSession(urlServer);
            _DaSubscription = new DaSubscription(SubscriptionUpdateRate, _DaSession);
            _DaItems = new DaItem[1];
            _DaItems[0] = new DaItem(itemName, _DaSubscription);
            _DaItems[0].ValueChanged += new ValueChangedEventHandler(daItem_ValueChanged);
            _DaItems[0].ValueQTChanged += new EventHandler(daItem_ValueQTChanged);

            // The subscription's result is overwritten on the next line, so only the session's
            // Connect result decides success.
            result = _DaSubscription.Connect(deepConnection, activeConnection, _ExecutionOptions);
            result = _DaSession.Connect(deepConnection, activeConnection, _ExecutionOptions);
            if (result != 0)
            {
                WriteLog("Failed create connection for: " + CreateKey(urlServer, itemName, asynchronous));
            }
            else
            {
                _DaSubscription.DataChanged += new DataChangedEventHandler(m_daSubscription_DataChanged);
                if (asynchronous)
                {
                    _DaSubscription.ReadCompleted += new SubscriptionReadEventHandler(m_daSubscription_ReadCompleted);
                    _DaSubscription.WriteCompleted += new SubscriptionWriteEventHandler(m_daSubscription_WriteCompleted);
                }
                // Failures to connect an item are ignored here. GetValueActive and SetValueActive
                // later check the item's access rights and the session state.
                try
                {
                    foreach (DaItem daItem in _DaSubscription.ItemList)
                    {
                        daItem.Connect(deepConnection, activeConnection, _ExecutionOptions);
                    }
                }
                catch { }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "Connect");
        }
        return result;
    }
    #endregion

    #region Value changed handler (item as argument)

    private void daItem_ValueQTChanged(object sender, EventArgs e)
    {
    }

    private void daItem_ValueChanged(Softing.OPCToolbox.Client.DaItem item, Softing.OPCToolbox.ValueQT value)
    {
        // The copy is made only when a handler is subscribed. Value and Quality come from the
        // item's stored ValueQT through CopyItemValue, while RawValue and SourceQuality come from
        // the value passed in.
        try
        {
            if (EventValueChanged != null)
            {
                // Copy wrapper from server source object
                CopyItemValue(item, ref _valueChanged);

                if (value != null && value.Data != null && _valueChanged != null)
                {
                    // Set new value
                    _valueChanged.RawValue = value.Data.ToString();
                    _valueChanged.SourceQuality = value.Quality;
                }
                EventValueChanged(this, new ValueChangedEventArgs(_valueChanged));
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "ValueChanged");
        }
    }
    #endregion
    #region Value changed handler (items-Array as arguments)
    private void m_daSubscription_DataChanged(Softing.OPCToolbox.Client.DaSubscription subscription, Softing.OPCToolbox.Client.DaItem[] items, Softing.OPCToolbox.ValueQT[] values, int[] errors)
    {
        try
        {
            if (EventDataChanged != null)
            {
                // Only the first item is used, since each connection holds one item. With no
                // items, the previously filled _dataChanged, or null, is passed on.
                if (items != null && items.Length > 0)
                {
                    CopyItemValue(items[0], ref _dataChanged);
                }
                EventDataChanged(this, new DataChangedEventArgs(_dataChanged));
            }
        }
        catch(Exception ex)
        {
            ERROR(ex, "m_daSubscription_DataChanged");
        }
    }
    #endregion
    #region Write completed handler (items-Array as arguments)
    private void m_daSubscription_WriteCompleted(Softing.OPCToolbox.Client.DaSubscription subscription, uint executionContext, Softing.OPCToolbox.Client.DaItem[] items, Softing.OPCToolbox.ValueQT[] values, int[] errors, int result)
    {
        try
        {
            // _writeValue is shared with SetValueActive, which also refills it. A handler
            // therefore sees whichever operation wrote last, unless it clones the item.
            if (EventWriteCompleted != null)
            {
                if (items != null && items.Length > 0 && items[0] != null)
                {
                    CopyItemValue(items[0], ref _writeValue);

                    if (values != null && values.Length > 0 && values[0] != null && _writeValue != null)
                    {
                        _writeValue.SourceQuality = values[0].Quality;
                        _writeValue.RawValue = (values[0].Data != null) ? values[0].Data.ToString() : null;
                    }
                }
                
                EventWriteCompleted(this, new ItemCompletedEventArgs(_writeValue));
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "m_daSubscription_WriteCompleted");
        }
    }
    #endregion
    #region Read completed handler (items-Array as arguments)
    private void m_daSubscription_ReadCompleted(Softing.OPCToolbox.Client.DaSubscription subscription, uint executionContext, Softing.OPCToolbox.Client.DaItem[] items, Softing.OPCToolbox.ValueQT[] values, int[] errors, int result)
    {
        try
        {
            if (items != null && items.Length > 0 && items[0] != null)
            {
                // The copy comes from this instance's own item rather than items[0]. RawValue and
                // SourceQuality are then overwritten from the callback's first value.
                CopyItemValue(_DaItems[0], ref _readValue);

                if (values != null && values.Length > 0 && values[0] != null && _readValue != null)
                {
                    _readValue.SourceQuality = values[0].Quality;
                    _readValue.RawValue = (values[0].Data != null) ? values[0].Data.ToString() : null;
                } 
            }

            //-- -- -- -- -- Puffer Values and Fire Completed-Event -- -- -- --
            if (_readValue != null && _readValue.Quality == Softing.OPCToolbox.EnumQuality.GOOD)
            {
                WriteLog("GetValueAsyncCallback: Successful read value!");

                // Steal object 
                lock (_puffer)
                {
                    CopyItemValue(_DaItems[0], ref _lastReadValue);
                }
            }
            else
            {
                ERROR("Failed reading value: " + _itemName, "GetValueAsyncCallback");
            }

            // Fireing complete-event
            if (EventReadCompleted != null)
            {
                EventReadCompleted(this, new ItemCompletedEventArgs(_readValue));
            }
        }
        catch(Exception ex)
        {
            ERROR(ex, "m_daSubscription_ReadCompleted");
        }
    }
    #endregion

    #region Conversions
    /// <summary>
    /// Maps a type name, either a .NET type name or a short alias such as 'I4' or 'BSTR', to a
    /// parsed value. Commas become dots and en-US parsing is used, so '2,75' as Double yields 2.75.
    /// Integer parsers reject the dot: '1,000' as Int32 becomes '1.000', throws, is reported
    /// through ERROR and yields null, which callers treat as invalid. Null input and failed parses
    /// return null.
    /// </summary>
    private object GetTypedObject(string value, string nativeDatatypeName)
    {
        try
        {
            if (value != null)
            {
                switch(nativeDatatypeName)
                {
                    //Legacy
                    case "I1":
                    case "SByte":
                        return sbyte.Parse(value.Replace(',', '.'), _numberFormat);
                    case "I2":
                    case "Int16":
                        return Int16.Parse(value.Replace(',', '.'), _numberFormat);
                    case "I4":
                    case "Int32":
                        return Int32.Parse(value.Replace(',', '.'), _numberFormat);
                    case "I8":
                    case "Int64":
                        return Int64.Parse(value.Replace(',', '.'), _numberFormat);
                    case "UI1":
                    case "Byte":
                        return Byte.Parse(value.Replace(',', '.'), _numberFormat);
                    case "UI2":
                    case "UInt16":
                        return UInt16.Parse(value.Replace(',', '.'), _numberFormat);
                    case "UI4":
                    case "UInt32":
                        return UInt32.Parse(value.Replace(',', '.'), _numberFormat);
                    case "UI8":
                    case "UInt64":
                        return UInt64.Parse(value.Replace(',', '.'), _numberFormat);
                    case "R4":
                    case "Single":
                        return Single.Parse(value.Replace(',', '.'), _numberFormat);
                    case "R8":
                    case "CY":
                    case "Double":
                        return Double.Parse(value.Replace(',', '.'), _numberFormat);
                    case "BSTR":
                    case "String":
                        return value;
                    // Boolean.Parse ignores the number format and accepts only 'true' or 'false'
                    // in any letter case, so '1' fails and yields null.
                    case "BOOL":
                    case "Bool":
                    case "Boolean":
                        return Boolean.Parse(value);
                    case "DATE":
                    case "DateTime":
                        return DateTime.Parse(value, _numberFormat);
                    case "DECIMAL":
                    case "Decimal":
                        return Decimal.Parse(value.Replace(',', '.'), _numberFormat);
                    // A type name not listed here returns the text unchanged, so the value is
                    // written as a string.
                    default:
                        return value;
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetTypedObject");
        }
        return null;
    }
    #endregion

    #region Get / Sets for Items

    public static string NormalizeServerUrl(string url, bool plusUrlStart)
    {
        string result = url;

        // Kontrollieren das Resultat vorhanden ist und Eingabe nicht leer.
        if (!string.IsNullOrEmpty(url))
        {
            // Input anpassen
            result = System.Text.RegularExpressions.Regex.Replace(url, "\\/\\{.+\\}", "");

            // opcda:/// einfügen
            if (plusUrlStart)
            {
                if (!System.Text.RegularExpressions.Regex.IsMatch(result, "opcda:\\/\\/\\/"))
                {
                    result = "opcda:///" + result;
                }
            }
            else // opcda:/// entfernen
            {
                result = System.Text.RegularExpressions.Regex.Replace(result, "opcda:\\/\\/\\/", "");
            }
        }

        // Fertig >
        return result;
    }

    /// <summary>
    /// Returns the item's native .NET type as reported by the toolbox. It returns null when there
    /// is no item or on error.
    /// </summary>
    public Type GetValueType()
    {
        Type type = null;

        try
        {
            if (_DaItems != null && _DaItems.Length > 0)
                type = _DaItems[0].NativeDatatype;
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValueType");
        }
        return type;
    }

    /// <summary>
    /// Process item
    /// </summary>
    public static void CopyItemValue(Softing.OPCToolbox.Client.DaItem sourceItem, ref cOPCDAReadWrite.ItemValue targetItem)
    {
        // An existing target is reused, so every holder of that reference sees the new values, and
        // a null target is replaced through the ref parameter. A null source leaves the target
        // cleared but not null. Any exception ends the copy silently, with the fields set so far
        // kept.
        try
        {
            if (targetItem == null)
                targetItem = new ItemValue();
            else
                targetItem.Clear();

            if (sourceItem == null)
                return;

            targetItem.Id = sourceItem.Id;
            targetItem.DataType = sourceItem.NativeDatatype;
            // RawValue and SourceQuality are reset here, and the callbacks fill them afterwards
            // from their own value data.
            targetItem.RawValue = null;
            targetItem.SourceQuality = Softing.OPCToolbox.EnumQuality.QUALITY_NOT_SET;

            if (sourceItem.ValueQT != null)
            {
                targetItem.Timestamp = sourceItem.ValueQT.TimeStamp;
                targetItem.Quality = sourceItem.ValueQT.Quality;
                targetItem.Value = sourceItem.ValueQT.Data.ToString();
            }
            else
            {
                targetItem.Timestamp = DateTime.Now;
                targetItem.Quality = Softing.OPCToolbox.EnumQuality.QUALITY_NOT_SET;
                targetItem.Value = null;
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Maps fields the same way as CopyItemValue, but always into a new object, and returns null
    /// for a null source instead of a cleared object.
    /// </summary>
    public static cOPCDAReadWrite.ItemValue CreateItemValue(Softing.OPCToolbox.Client.DaItem sourceItem)
    {
        if (sourceItem == null)
            return null;

        cOPCDAReadWrite.ItemValue targetItem = new cOPCDAReadWrite.ItemValue();
        try
        {
            targetItem.Id = sourceItem.Id;
            targetItem.DataType = sourceItem.NativeDatatype;
            targetItem.RawValue = null;
            targetItem.SourceQuality = Softing.OPCToolbox.EnumQuality.QUALITY_NOT_SET;

            if (sourceItem.ValueQT != null)
            {
                targetItem.Timestamp = sourceItem.ValueQT.TimeStamp;
                targetItem.Quality = sourceItem.ValueQT.Quality;
                targetItem.Value = sourceItem.ValueQT.Data.ToString();
            }
            else
            {
                targetItem.Timestamp = DateTime.Now;
                targetItem.Quality = Softing.OPCToolbox.EnumQuality.QUALITY_NOT_SET;
                targetItem.Value = null;
            }
        }
        catch
        {
        }
        return targetItem;
    }

    #endregion

    #region Private functions
    /// <summary>
    /// Create a key containing important values of the connection to the OPC-Server
    /// </summary>
    /// <param name="urlServer"></param>
    /// <param name="itemName"></param>
    /// <param name="asynchronous"></param>
    /// <returns></returns>
    private string CreateKey(string urlServer, string itemName, bool asynchronous)
    {
        string key = itemName;
        string asynch = (asynchronous) ? "AC" : "SC";
        try
        {
            key = urlServer + "|" + itemName + "|" + asynch;
        }
        catch { }
        return key;
    }

    /// <summary>
    /// Writes innaformation about whats happening inside the machine
    /// </summary>
    /// <param name="logText"></param>
    private void WriteLog(String logText)
    {
        // Each call opens, appends to and closes the file. Events fire inside the using block,
        // after the line is written; a handler that throws lands in the catch and is reported as a
        // WriteLog error, which ERROR does not log again.
        try
        {
            if (_writeLogFile == false || String.IsNullOrEmpty(_logPath))
            {
                return;
            }

            // Write log-file
            using (FileStream fileLogging = new FileStream(_logPath, FileMode.Append))
            using (StreamWriter swLogging = new StreamWriter(fileLogging))
            {
                System.DateTime dtNow = System.DateTime.Now;
                // Renders the short date, the short time, then seconds and milliseconds, so second
                // 7 and millisecond 42 appear as ':07,042' after the short time.
                string dtFormatted = "[" + dtNow.Date.ToShortDateString() + "][" + dtNow.ToShortTimeString() + ":" + dtNow.Second.ToString("00") + "," + dtNow.Millisecond.ToString("000") + "]";
                string strWriting = dtFormatted + " " + logText;
                swLogging.WriteLine(strWriting);

                if (EventWriteLog != null)
                {
                    // Clear puffer if something was stored.
                    if (_logsBeforeEvent != null && _logsBeforeEvent.Count > 0)
                    {
                        foreach (string _logMsg in _logsBeforeEvent)
                        {
                            EventWriteLog(this, new LogEventArgs(_logMsg));
                        }
                        _logsBeforeEvent.Clear();
                    }
                    // Fire Write-Log-Event
                    EventWriteLog(this, new LogEventArgs(strWriting));
                }
                // if no event was registered puffer the messages
                else if (_pufferingOfLogMsgAndErrors)
                {
                    // Messages are buffered only here, after the file write, so nothing is
                    // buffered while file logging is off.
                    if (_logsBeforeEvent == null) _logsBeforeEvent = new List<string>();
                    _logsBeforeEvent.Add(strWriting);
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "WriteLog");
        }
    }
    #endregion
    #region IDisposable
    /// <summary>
    /// Destructor
    /// </summary>
    public void Dispose()
    {
        // Any exception from the teardown is reported through ERROR instead of being thrown to the
        // caller.
        try
        {
            Dispose(true);

            // Kill current class?
            GC.SuppressFinalize(this);
        }
        catch (Exception ex)
        {
            ERROR(ex, "Dispose");
        }
    }
    /// <summary>
    /// Destructing old instance of the object
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
        try
        {
            // The teardown runs once, because _hasDisposed blocks repeats. A call from the
            // finalizer (disposing false) only sets the flag and releases no OPC objects.
            if (_hasDisposed == false)
            {
                if (disposing)
                {
                    _DisposeIsSet = true;
                    // The recording timer is released first, so it schedules no further reads
                    // during the teardown.
                    if (_RecodingTimer != null) _RecodingTimer.Dispose();

                    // Anhalten write/read-loop if running
                    try
                    {
                        bool cancelSuccessful = false;
                        if (m_bkWorkerGet != null && m_bkWorkerGet.IsBusy)
                        {
                            m_bkWorkerGet.CancelAsync();
                            cancelSuccessful = true;
                        }
                        if (m_bkWorkerSet != null && m_bkWorkerSet.IsBusy)
                        {
                            m_bkWorkerSet.CancelAsync();
                            cancelSuccessful = true;
                        }

                        // If a worker was still running, teardown stops here without setting
                        // _hasDisposed. When the last worker completes, its completion handler
                        // sees _DisposeIsSet and calls Dispose(true) again to finish.
                        if(cancelSuccessful)
                        {
                            return;
                        }
                    }
                    catch (Exception ex) { ERROR(ex, "Dispose_BackgroundWorkerCancelAsync"); }

                    // Shutdown connection if no open instaces available anmore. An instance whose
                    // own connect failed holds another session and was never counted.
                    string key = CreateKey(_urlServerConvert, _itemName, _useAsynchPolling);
                    // Comparing sessions also matches an instance that borrowed the session, since
                    // it holds the same reference as the owner.
                    if (_CurrentConnections != null && _CurrentConnections.ContainsKey(key)
                        && ((cOPCDAReadWrite)_CurrentConnections[key]).Session == _DaSession)
                    {
                        cOPCDAReadWrite _old = (cOPCDAReadWrite)_CurrentConnections[key];

                        int openConnections = 0;
                        if (_ConnectionCount != null && _ConnectionCount.ContainsKey(key))
                        {
                            openConnections = (Int32)_ConnectionCount[key];
                            openConnections--;
                            _ConnectionCount[key]=openConnections;
                        }
                        // Zero is also reached when the key has no count entry, and then the
                        // connection is torn down at once.
                        if (openConnections == 0)
                        {
                            // Stop datachanged-subscription updateing from server
                            if (_DaSubscription.CurrentState != EnumObjectState.DISCONNECTED) _DaSubscription.Disconnect(new ExecutionOptions());
                            // Trys removing items - Not really needed cuze its removed while the connection is destroyed
                            if (_DaItems != null && _DaItems.Length > 0)
                            {
                                for (int i = 0; i < _DaItems.Length; i++)
                                {
                                    DaItem itemToRemove = _DaItems[i];
                                    try { _DaSubscription.RemoveDaItem(itemToRemove); }
                                    catch { }
                                    itemToRemove = null;
                                }
                            }
                            // Remove subscription from session
                            try { _DaSession.RemoveDaSubscription(_DaSubscription); }
                            catch { }
                            _DaSubscription = null;
                            // Disconnect session
                            if (_DaSession.CurrentState != EnumObjectState.DISCONNECTED) _DaSession.Disconnect(new ExecutionOptions());
                            // remove session
                            try { Softing.OPCToolbox.Client.Application.Instance.RemoveDaSession(_DaSession); }
                            catch { }
                            _DaSession = null;
                            _ExecutionOptions = null;

                            // Removing the key last means the next constructor with this key
                            // connects afresh instead of borrowing released objects.
                            _CurrentConnections.Remove(key);
                            _ConnectionCount.Remove(key);
                        }
                    }
                }
            }
            _hasDisposed = true;
        }
        catch (Exception ex)
        {
            ERROR(ex, "Dispose(bool)");
        }
    }

    /// <summary>
    /// Passes false, so an undisposed instance never lowers its connection count or disconnects
    /// when collected.
    /// </summary>
    ~cOPCDAReadWrite()
    {
        Dispose(false);
    }
    #endregion

    #region ERROR handling

    /// <summary>
    /// Information while exception
    /// </summary>
    private void ERROR(string errorText, string functionName)
    {
        try
        {
            // Wraps the text in an Exception, so both overloads reach handlers, the buffer and the
            // log in the same way.
            ERROR(new Exception(errorText), functionName);
        }
        catch { }
    }

    /// <summary>
    /// Get informaion while exception
    /// </summary>
    private void ERROR(Exception exception, string functionName)
    {
        // Buffered errors are replayed before the current one and keep their order. With neither a
        // handler nor buffering, the error is only logged.
        try
        {
            // Firing error-message
            if (EventError != null)
            {
                // Clear puffer if something was stored.
                if (_errorsBeforeEvent != null && _errorsBeforeEvent.Count > 0)
                {
                    foreach (EventArgsError _err in _errorsBeforeEvent)
                    {
                        EventError(this, _err);
                    }
                    _errorsBeforeEvent.Clear();
                }
                // Fire actual exception
                EventError(this, new EventArgsError(exception, functionName));
            }
            // if no event was registered puffer the messages
            else if (_pufferingOfLogMsgAndErrors)
            {
                if (_errorsBeforeEvent == null) _errorsBeforeEvent = new List<EventArgsError>();
                _errorsBeforeEvent.Add(new EventArgsError(exception, functionName));
            }

            // Writing Log-Message (not for failures of the logging itself)
            if (_writeLogFile && exception != null && functionName != "WriteLog")
            {
                // Skipping 'WriteLog' stops a cycle WriteLog → ERROR → WriteLog when the log file
                // itself fails.
                WriteLog("Error: " + exception.Message + " Function: " + functionName);
            }
        }
        catch{}
    }
    #endregion
    #region AutoRecord

    /// <summary>
    /// Periodic update after monitoring was active
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bkWorkerGet_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
        // Loops until cancelled, and each pass is a full GetValueActive read whose own retry loop
        // also watches the cancel flag. Results land in _readValue, _lastReadValue and the
        // history.
        while (!m_bkWorkerGet.CancellationPending)
        {
            GetValueActive(this.RetryReadingIfFailed);
            System.Threading.Thread.Sleep(AutoReadSleepMs);
        }
    }

    /// <summary>
    /// Reading OPC-value permanently.
    /// </summary>
    private void StartAutoReading()
    {
        try
        {
            // A worker already stored, even one cancelled but not yet completed, prevents starting
            // another. The field is cleared only in m_bkWorkerGet_RunWorkerCompleted.
            if (m_bkWorkerGet == null)
            {
                m_bkWorkerGet = new System.ComponentModel.BackgroundWorker();
                m_bkWorkerGet.WorkerSupportsCancellation = true;
                m_bkWorkerGet.DoWork += new DoWorkEventHandler(bkWorkerGet_DoWork);
                m_bkWorkerGet.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_bkWorkerGet_RunWorkerCompleted);
                m_bkWorkerGet.RunWorkerAsync();
                _activeThreadAsync++;
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "StartAutoReading");
        }
    }

    private void m_bkWorkerGet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        try
        {
            m_bkWorkerGet = null;

            _activeThreadAsync--;
            // Finishes a Dispose that returned early while this worker was still running.
            if (_activeThreadAsync < 1 && _DisposeIsSet)
            {
                Dispose(true);
            }
        }
        catch { }
    }

    /// <summary>
    /// Stop reading permanently.
    /// </summary>
    private void StopAutoReading()
    {
        try
        {
            // Only requests cancellation. The loop ends after its current pass and sleep, so one
            // more read may still happen.
            if (m_bkWorkerGet != null && m_bkWorkerGet.IsBusy)
            {
                m_bkWorkerGet.CancelAsync();
            }
        }
        catch (Exception ex) { ERROR(ex, "StopAutoReading"); }
    }
    #endregion

    #region AutoUpdate
    /// <summary>
    /// Returns array of values found on OPC-Server build up while permanent reading.
    /// </summary>
    /// <returns></returns>
    private String[] GetValue(int pufferSize)
    {
        // Reading automatically and wait till pufferSize will fit
        try
        {
            // Setting readingCount turns on the history in GetValueActive, and passive reading
            // starts the worker that fills it. The call returns without waiting, and the array
            // holds whatever has been collected, at most pufferSize entries.
            readingCount = pufferSize;
            GetValue(true);
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValue");
        }
        // Return all values found while permanent reading (AutoReading)
        if (_valueHistory != null)
        {
            lock (_puffer)
            {
                return _valueHistory.ToArray();
            }
        }
        return null;
    }

    /// <summary>
    /// Deletes the permanent history (sequence left)
    /// </summary>
    private void GetValueHistory_Remove()
    {
        // Clears the history only. readingCount stays set, so the worker keeps filling it.
        lock (_puffer)
        {
            if (_valueHistory != null)
            {
                _valueHistory.Clear();
            }
        }
    }
    public string GetValue(bool usePassiveReading)
    {
        string inner = null;
        try
        {
            // Active mode stops a running read worker and returns the value text of a synchronous
            // read, or null on failure. Passive mode starts the worker if none is stored and
            // returns the last good value seen, so the first passive call can return null.
            if (!usePassiveReading)
            {
                // Stop automatic reading if any
                if (m_bkWorkerGet != null && m_bkWorkerGet.IsBusy)
                    StopAutoReading();

                // We need the value as simple return value.
                _readValue = GetValueActive(this.RetryReadingIfFailed);
                if (_readValue != null)
                    inner = _readValue.Value;

            }
            else
            {
                // Start automatich reading
                StartAutoReading();
                // We need the value changes
                lock (_puffer)
                {
                    if (_lastReadValue != null)
                        inner = _lastReadValue.Value;
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValue");
        }
        return inner;
    }
    public ItemValue GetValueItem(bool usePassiveReading)
    {
        try
        {
            // Passive results are cloned under the lock, so the caller's copy stays fixed. The
            // active result is the shared _readValue object, which the next read refills.
            if (!usePassiveReading)
            {
                // Stop automatic reading if any
                if (m_bkWorkerGet != null && m_bkWorkerGet.IsBusy)
                    StopAutoReading();

                // We need the value as simple return value.
                return GetValueActive(this.RetryReadingIfFailed);
            }
            else
            {
                // Start automatich reading
                StartAutoReading();
                // We need the value changes
                lock (_puffer)
                {
                    if (_lastReadValue != null)
                        return _lastReadValue.Clone();
                    return null;
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValueItem");
        }
        return null;
    }

    /// <summary>
    /// Read the OPC-item from OPC-Server
    /// </summary>
    /// <returns></returns>
    private ItemValue GetValueActive(bool retryReadingIfFailed)
    {
        try
        {
            // Checks!
            if (!IsConnected)
            {
                ERROR("Trying reading with closed connection.", "GetValue");
                return null;
            }
            if (_DaItems == null || (_DaItems != null && _DaItems.Length < 1) || (_DaItems[0] == null))
            {
                ERROR("Missing defined DAItem.", "GetValue");
                return null;
            }
            // Only READABLE and READWRITEABLE pass; any other rights value, WRITEABLE included, is
            // refused.
            if (_DaItems[0].AccessRights != EnumAccessRights.READABLE && _DaItems[0].AccessRights != EnumAccessRights.READWRITEABLE)
            {
                ERROR("Item is not readable.", "GetValue");
                return null;
            }
            if (_DaSession == null || (_DaSession.CurrentState == EnumObjectState.DISCONNECTED))
            {
                ERROR("Trying reading item while closed connection.", "GetValue");
                return null;
            }

            // Read old school
            EnumQuality quality = EnumQuality.QUALITY_NOT_SET;
            int attempts = 0;

            // No request is sent here; each pass samples the item's current ValueQT. attempts
            // counts passes: with defaults, a good first sample gives 1, and a value that never
            // turns good ends the loop after 20 passes. A pending cancel of the read worker also
            // ends the loop.
            while (quality != EnumQuality.GOOD && attempts++ < _retryCountReading && (m_bkWorkerGet == null || !m_bkWorkerGet.CancellationPending))
            {
                quality = _DaItems[0].ValueQT.Quality;

                if (!retryReadingIfFailed)
                    break;

                // Wait for valide value.
                if (RetryWithDelay)
                {
                    if (quality != EnumQuality.GOOD)
                        System.Threading.Thread.Sleep(_retryMsReading);
                }
            }

            // Process result
            if (quality == EnumQuality.GOOD)
            {
                WriteLog("GetValue: Successful read value! (" + _DaItems[0].ValueQT.Data.ToString());
                lock (_puffer)
                {
                    // ReadAttempts records the pass count from the loop above, for example 1 when
                    // the first sample was good.
                    CopyItemValue(_DaItems[0], ref _readValue);

                    if (_readValue != null)
                    {
                        _readValue.ReadAttempts = attempts;
                    }
                }

                // Pufferring value as last read value
                try
                {
                    lock (_puffer)
                    {
                        CopyItemValue(_DaItems[0], ref _lastReadValue);
                    }
                }
                catch { }

                // Pufferring value to internal puffer
                try
                {
                    // The history is kept only when GetValue(int) has set readingCount. It stores
                    // consecutive distinct values and keeps the newest readingCount of them. With
                    // readingCount 3 and history [a, b, c], a new d removes 3 - 3 + 1 = 1 entry
                    // and gives [b, c, d], while a repeat of c adds nothing.
                    if (readingCount > 0)
                    {
                        lock (_puffer)
                        {
                            if (_valueHistory == null)
                                _valueHistory = new List<string>(readingCount);

                            // Inner
                            var currentValue = _DaItems[0].ValueQT.Data;

                            // If value has changed.
                            if (currentValue != null && (_valueHistory.Count < 1 || currentValue.ToString() != _valueHistory[_valueHistory.Count-1]))
                            {
                                // If sequence is done, clear
                                if (_valueHistory.Count >= readingCount)
                                {
                                    _valueHistory.RemoveRange(0, Math.Max(0, _valueHistory.Count - readingCount + 1));
                                }
                                _valueHistory.Add(currentValue.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ERROR(ex, "GetValueAsItem_ReadingPuffer");
                }
                return _readValue;
            }
            else
            {
                // Do logging
                ERROR("Failed reading value: " + _itemName, "GetValue");
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValue");
        }
        return null;
    }

    /// <summary>
    /// Read the OPC-item from OPC-Server; in asynchronous mode the value arrives by the read-completed callback.
    /// </summary>
    public void GetValueAsync()
    {
        try
        {
            // Checks!
            if (!IsConnected)
            {
                ERROR("Trying reading with closed connection.", "GetValueAsync");
                return;
            }
            if (_DaItems == null || (_DaItems != null && _DaItems.Length < 1) || (_DaItems[0] == null))
            {
                ERROR("Missing defined DAItem.", "GetValueAsync");
                return;
            }
            if (_DaItems[0].AccessRights != EnumAccessRights.READABLE && _DaItems[0].AccessRights != EnumAccessRights.READWRITEABLE)
            {
                ERROR("Item is not readable.", "GetValue");
                return;
            }
            if (_DaSession == null || (_DaSession.CurrentState == EnumObjectState.DISCONNECTED))
            {
                ERROR("Trying reading item while closed connection.", "GetValueAsync");
                return;
            }
            if (m_bkWorkerGet != null && m_bkWorkerGet.IsBusy)
            {
                StopAutoReading();
            }

            // Start reading
            EnumResultCode result = EnumResultCode.S_FALSE;
            ValueQT[] values = null;
            int[] errors = null;

            // _pollingRate is the maximum age. values and errors are output parameters and are not
            // used here.
            result = (EnumResultCode)_DaSubscription.Read(this._pollingRate, _DaItems, out values, out errors, this._ExecutionOptions);
            _ExecutionOptions.ExecutionContext++; // Important

            if (result == EnumResultCode.S_OK)
            {
                WriteLog("GetValueAsync: Successful read value.");
            }
            else
            {
                ERROR("Failed reading value.", "GetValueAsync");
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "GetValueAsync");
        }
    }
    #endregion

    #region AutoWriting

    /// <summary>
    /// Auto-Writing DoWork-Function
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void bkWorkerSetting_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
    {
        // last holds the text of the last confirmed write, so an unchanged request is skipped.
        // sameValue counts skipped passes: after a good write it runs 0, 1, …, and the test
        // sameValue++ > 10 is first true on the twelfth unchanged pass, which writes the value
        // again. A failed write clears last, so the next pass tries again.
        string last = "";
        int sameValue = 0;
        while (!((System.ComponentModel.BackgroundWorker)sender).CancellationPending)
        {
            try
            {
                // Read value before
                string newValue = null;
                lock (_puffer2)
                {
                    newValue = _valueToWrite;
                }
                if (newValue != last || sameValue++ > 10)
                {
                    var written = SetValueActive(newValue, this.RetryWritingIfFailed);
                    if (written != null && written.Quality == Softing.OPCToolbox.EnumQuality.GOOD)
                    {
                        // last is the server's text, which can differ from the request, as with
                        // '2,75' against '2.75'. In that case every pass calls SetValueActive,
                        // which finds the value already in place and sends no write.
                        last = written.Value.ToString();
                        sameValue = 0;
                    }
                    else
                    {
                        last = "";
                    }
                }
            }
            catch { }
            System.Threading.Thread.Sleep(AutoWriteSleepMs);
        }
    }
    private void bkWorkerSetting_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        try
        {
            // StopAutoWriting clears the field itself, and a new worker may already be stored
            // there, so the field is cleared only while it still refers to this worker.
            if (m_bkWorkerSet == sender)
                m_bkWorkerSet = null;
            _activeThreadAsync--;
            if (_activeThreadAsync < 1 && _DisposeIsSet)
            {
                Dispose(true);
            }
        }
        catch { }
    }
    /// <summary>
    /// Writing OPC-value permanently.
    /// </summary>
    private void StartAutoWriting()
    {

        try
        {
            // Check!
            if (m_bkWorkerSet == null)
            {
                m_bkWorkerSet = new System.ComponentModel.BackgroundWorker();
                m_bkWorkerSet.WorkerSupportsCancellation = true;
                m_bkWorkerSet.DoWork += new DoWorkEventHandler(bkWorkerSetting_DoWork);
                m_bkWorkerSet.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkWorkerSetting_RunWorkerCompleted);
                m_bkWorkerSet.RunWorkerAsync();
                _activeThreadAsync++;
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "StartAutoWriting");
        }
    }

    /// <summary>
    /// Stop writing permanently.
    /// </summary>
    private void StopAutoWriting()
    {

        try
        {
            // Check
            if (m_bkWorkerSet != null && m_bkWorkerSet.IsBusy)
            {
                // The field is cleared right away, so StartAutoWriting called straight after
                // stopping creates a new worker while the old one finishes its current pass.
                m_bkWorkerSet.CancelAsync();
                m_bkWorkerSet.Dispose();
                m_bkWorkerSet = null;
            }
        }
        catch (Exception ex) { ERROR(ex, "StopAutoReading"); }
    }

    /// <summary>
    /// Read/Setting the OPC-item at the OPC-Server
    /// </summary>
    /// <returns></returns>
    public void SetValue(string value, bool usePassiveWriting)
    {
        try
        {
            // Active mode stops any write worker and writes synchronously, discarding the result.
            // Passive mode starts the worker if needed and hands over the value, which the worker
            // keeps writing until another value is set or writing stops.
            if (!usePassiveWriting)
            {
                // Stop automatic writing if any
                if (m_bkWorkerSet != null && m_bkWorkerSet.IsBusy)
                    StopAutoWriting();

                // We need the value as simple return value.
                SetValueActive(value, this.RetryWritingIfFailed);
            }
            else
            {
                StartAutoWriting();
                lock (_puffer2)
                {
                    _valueToWrite = value;
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "SetValue");
        }
    }
    private bool SetValue(string value)
    {
        // Returns true only for a confirmed write with GOOD quality.
        var result = SetValueActive(value, this.RetryWritingIfFailed);
        return (result != null && result.Quality == EnumQuality.GOOD);

    }
    /// <summary>
    /// Read/Setting the OPC-item at the OPC-Server
    /// </summary>
    /// <returns></returns>
    public ItemValue SetValueActive(string value, bool retryWritingIfFailed)
    {
        try
        {
            // Checks!
            if (_DaItems == null || (_DaItems != null && _DaItems.Length < 1) || (_DaItems[0] == null))
            {
                ERROR("Missing defined DAItem.", "SetValueActive");
                return null;
            }
            // Only WRITEABLE and READWRITEABLE pass.
            if (_DaItems[0].AccessRights != EnumAccessRights.WRITEABLE && _DaItems[0].AccessRights != EnumAccessRights.READWRITEABLE)
            {
                ERROR("Item is not writable.", "SetValueActive");
                return null;
            }
            if (_DaSession.CurrentState == EnumObjectState.DISCONNECTED)
            {
                ERROR("Trying setting item while closed connection.", "SetValueActive");
                return null;
            }

            // The type name comes from the item's native type, for example 'Int32', or from
            // ForcedDataType, where DataType.Double gives 'Double'. Both match case labels in
            // GetTypedObject.
            string datatypeToWrite = _DaItems[0].NativeDatatype.Name;
            // Overwrite type if specified.
            if (this.ForcedDataType != DataType.NOTHING)
            {
                datatypeToWrite = this.ForcedDataType.ToString();
            }

            object value_write = GetTypedObject(value, datatypeToWrite);
            if (value_write == null)
            {
                ERROR("Value is not valide! Won't write value!", "SetValueActive");
                return null;
            }
            // Build up new value
            ValueQT[] values = new ValueQT[1];
            values[0] = new ValueQT(value_write, EnumQuality.QUALITY_NOT_SET, new System.DateTime());

            // Buffer results cuze of categories below.
            EnumResultCode res = EnumResultCode.S_OK;
            int[] errors = null;

            int attempts = 0;
            // The write counts as confirmed when the item's value, as text, equals the text of the
            // converted value written ("2,75" is written as 2.75 and read back as 2.75). At most
            // _retryCountReading + 1 passes run (21 by default). If the value already matches, the
            // loop is skipped, no write is sent and attempts stays 0.
            while ((_DaItems[0].ValueQT.Data == null || _DaItems[0].ValueQT.Data.ToString() != value_write.ToString()) && attempts++ <= _retryCountReading)
            {
                // Write again every few attempts
                if ((attempts - 1) % _retryCountWriting == 0 && (m_bkWorkerSet == null || !m_bkWorkerSet.CancellationPending))
                {
                    // The modulo check writes on passes 1, 11 and 21 with the default
                    // _retryCountWriting of 10. Passes in between only wait for the item to report
                    // the new value, and no write is sent once the write worker has a cancel
                    // pending.
                    res = (EnumResultCode)_DaSubscription.Write(_DaItems, values, out errors, _ExecutionOptions);
                    _ExecutionOptions.ExecutionContext++; // Important
                }

                if (!retryWritingIfFailed)
                    break;

                // The 1 ms sleep runs on every pass. The _retryMsReading sleep is added only when
                // the last write failed or the quality is not GOOD.
                System.Threading.Thread.Sleep(1);
                if (RetryWithDelay)
                {
                    if ((res != EnumResultCode.S_OK) || (_DaItems[0].ValueQT.Quality != EnumQuality.GOOD))
                        System.Threading.Thread.Sleep(_retryMsReading);
                }
            }

            // Success needs both matching text and GOOD quality. A matching value with any other
            // quality is reported as a failed write.
            if (_DaItems[0].ValueQT.Data != null && _DaItems[0].ValueQT.Data.ToString() == value_write.ToString() && _DaItems[0].ValueQT.Quality == Softing.OPCToolbox.EnumQuality.GOOD)
            {
                if (_writeValue == null)
                {
                    _writeValue = new cOPCDAReadWrite.ItemValue();
                }
                else
                {
                    _writeValue.Clear();
                }

                // RawValue, SourceQuality and DataType stay cleared here, unlike the copies made
                // by CopyItemValue.
                _writeValue.Timestamp = _DaItems[0].ValueQT.TimeStamp;
                _writeValue.Value = _DaItems[0].ValueQT.Data.ToString();
                _writeValue.Id = _DaItems[0].Id;
                _writeValue.Quality = _DaItems[0].ValueQT.Quality;
                _writeValue.ReadAttempts = attempts;

                WriteLog("Successful wrote value: " + _itemName + " > " + value);

                return _writeValue;
            }
            else
            {
                ERROR("Failed writing value: " + _itemName + " > " + value + " | ConnectionState=" + ((_DaSession == null)?"Null":_DaSession.CurrentState.ToString()) + " | SubscriptionState=" + ((_DaSubscription == null)?"Null":_DaSubscription.CurrentState.ToString()), "SetValueActive");
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "SetValueActive");
        }
        return null;
    }
    /// <summary>
    /// Write the OPC-item by callback funtion
    /// </summary>
    /// <returns></returns>
    public void SetValueAsync(string value)
    {
        try
        {
            // Checks!
            if (_DaItems == null || (_DaItems != null && _DaItems.Length < 1) || (_DaItems[0] == null))
            {
                ERROR("Missing defined DAItem.", "SetValueAsync");
                return;
            }
            if (_DaItems[0].AccessRights != EnumAccessRights.WRITEABLE && _DaItems[0].AccessRights != EnumAccessRights.READWRITEABLE)
            {
                ERROR("Item is not writable.", "SetValue");
                return;
            }

            if (_DaSession.CurrentState == EnumObjectState.DISCONNECTED)
            {
                ERROR("Trying setting item while closed connection.", "SetValueAsync");
                return;
            }

            string datatypeToWrite = _DaItems[0].NativeDatatype.Name;
            // Overwrite type if specified.
            if (this.ForcedDataType != DataType.NOTHING)
            {
                datatypeToWrite = this.ForcedDataType.ToString();
            }

            object value_write = GetTypedObject(value, datatypeToWrite);
            if (value_write == null)
            {
                ERROR("Value if not valide! Won't write value!", "SetValueAsync");
                return;
            }

            // Stop Auto writing
            if (m_bkWorkerSet != null && m_bkWorkerSet.IsBusy)
            {
                StopAutoWriting();
            }

            // Build up new value
            ValueQT[] values = new ValueQT[1];
            values[0] = new ValueQT(value_write, EnumQuality.QUALITY_NOT_SET, new System.DateTime());

            // Buffer results cuze of categories below.
            EnumResultCode res = EnumResultCode.S_OK;
            int[] errors = null;

            // Read/Setting value on server
            res = (EnumResultCode)_DaSubscription.Write(_DaItems, values, out errors, _ExecutionOptions);
            _ExecutionOptions.ExecutionContext++; // Important
        }
        catch (Exception ex)
        {
            ERROR(ex, "SetValueAsync");
        }
    }
    #endregion

    private void timerReadPuffer_Elapsed(object sender, ElapsedEventArgs e)
    {
        try
        {
            // Each tick performs a full synchronous read, so a tick can last as long as the read
            // retry loop. Updates to the buffer are serialized by the _puffer lock.
            cOPCDAReadWrite.ItemValue current = GetValueActive(this.RetryReadingIfFailed);
            lock (_puffer)
            {
                if (_valuePuffer == null)
                    _valuePuffer = new List<ItemValue>();

                //Check if value has changed
                Boolean hasChanged = true;
                // A value whose text equals the newest entry is not stored, so the buffer holds
                // changes only: reads of 5, 5 and 6 store 5 and 6.
                if (_valuePuffer.Count > 0)
                {
                    var lastValue = _valuePuffer[_valuePuffer.Count - 1];
                    if (lastValue.Value == current.Value)
                    {
                        hasChanged = false;
                    }
                }

                // We need to store the value in the puffer
                if (hasChanged == true)
                {
                    // A copy is stored, as every read reuses the object it returns.
                    _valuePuffer.Add(current.Clone());
                    // Sorting keeps the oldest entry at index 0, which the size limit below drops
                    // first.
                    _valuePuffer.Sort(new TimestampComparer());
                }

                // Limit size of the puffer
                if (_valuePuffer != null && _valuePuffer.Count > 1000)
                {
                    _valuePuffer.RemoveAt(0);
                }
            }
        }
        catch (Exception ex)
        {
            ERROR(ex, "timerReadPuffer_Elapsed");
        }
    }

    public void ClearValueBuffer()
    {
        // Empties the recording buffer, so the next tick stores its value whatever came before.
        if (_valuePuffer != null)
            _valuePuffer.Clear();
    }

    /// <summary>
    /// Browses only the local machine and returns only the first ProgId found, or none.
    /// </summary>
    public static String[] BrowseServerProgIds()
    {
        String                                  computer = "localhost";
        Softing.OPCToolbox.Client.ServerBrowser browser = new Softing.OPCToolbox.Client.ServerBrowser(computer);
        Softing.OPCToolbox.Client.ExecutionOptions ex = new Softing.OPCToolbox.Client.ExecutionOptions();
        Softing.OPCToolbox.Client.ServerBrowserData[] ses = null;

        // Browses ProgIDs of DA 3.0 servers and returns an empty array, not null, when nothing is
        // found.
        browser.Browse(Softing.OPCToolbox.EnumOPCSpecification.DA30, Softing.OPCToolbox.Client.EnumServerBrowserData.PROGID, out ses, ex);
        String[] opcServerNames = (ses != null && ses.Length > 0) ? new String[] { ses[0].ProgId } : new String[0];

        return opcServerNames;
    }

    #region Value and event args classes
    /// <summary>
    /// A plain holder filled by CopyItemValue, CreateItemValue and SetValueActive. Value is the
    /// item's data as text, while RawValue and SourceQuality carry data and quality from a callback
    /// or change event, and Quality comes from the item's stored ValueQT.
    /// </summary>
    public class ItemValue
    {
        public DateTime Timestamp = DateTime.MinValue;
        public string Value = null;

        public string RawValue = null;
        public string Id = null;
        public EnumQuality Quality = EnumQuality.QUALITY_NOT_SET;
        public EnumQuality SourceQuality = EnumQuality.QUALITY_NOT_SET;
        public Type DataType = null;
        public bool IsFlagged = false;

        public UInt32 ExecutionContext = 0;

        /// <summary>
        /// Holds the pass count of the read or write loop that produced this value. It is 0 for
        /// holders filled by callbacks.
        /// </summary>
        public int ReadAttempts = 0;

        public ItemValue()
        {

        }
        public void Clear()
        {
            // Resets every field to its initializer value, so a reused holder carries nothing over
            // from its previous use.
            Timestamp = DateTime.MinValue;
            Value = null;
            RawValue = null;
            Id = null;
            Quality = EnumQuality.QUALITY_NOT_SET;
            SourceQuality = EnumQuality.QUALITY_NOT_SET;
            DataType = null;
            IsFlagged = false;
            ExecutionContext = 0;
            ReadAttempts = 0;
        }
        public ItemValue(DateTime _datetime, string _value, string _id)
        {
            Timestamp = _datetime;
            Value = _value;
            Id = _id;
        }
        public ItemValue(DateTime _datetime, string _value, string _id, EnumQuality _quality)
        {
            Timestamp = _datetime;
            Value = _value;
            Id = _id;
            Quality= _quality;
        }
        public cOPCDAReadWrite.ItemValue Clone()
        {
            // MemberwiseClone copies every field. All fields are value types, strings or a Type,
            // so the copy does not change when the original is refilled later.
            cOPCDAReadWrite.ItemValue newObject = (cOPCDAReadWrite.ItemValue)this.MemberwiseClone();
            return newObject;
        }
        public override string ToString()
        {
            // Create a TimeStamp
            string dtFormatted = Timestamp.ToShortDateString() + "|" + Timestamp.ToShortTimeString() + ":" + Timestamp.Second.ToString("00") + Timestamp.Millisecond.ToString("000");

            return dtFormatted + ((Value != null) ? Value : "");
        }
    }

    /// <summary>
    /// Event arguments for the opc data changed event.
    /// </summary>
    public class DataChangedEventArgs : System.EventArgs
    {
        /// <summary> Containing item</summary>
        public ItemValue Item = null;
        /// <summary>Containing value</summary>
        public string Value = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public DataChangedEventArgs(ItemValue item)
        {
            Item = item;
            // Value is copied at construction, so it keeps its text even after a later change
            // refills the shared ItemValue.
            if (Item != null)
                Value = Item.Value;
        }
    }
    /// <summary>
    /// Event arguments for the opc value changed event.
    /// </summary>
    public class ValueChangedEventArgs : System.EventArgs
    {
        /// <summary> Containing item</summary>
        public ItemValue Item = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public ValueChangedEventArgs(ItemValue item)
        {
            Item = item;
        }
    }
    /// <summary>
    /// Event arguments for the opc read/write completed events.
    /// </summary>
    public class ItemCompletedEventArgs : System.EventArgs
    {
        /// <summary> Containing item</summary>
        public ItemValue Item = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item"></param>
        public ItemCompletedEventArgs(ItemValue item)
        {
            Item = item;
        }
    }
    /// <summary>
    /// Event arguments for the write log event.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public string LogText = null;
        public LogEventArgs(string _logText)
        {
            LogText = _logText;
        }

    }
    /// <summary>
    /// Sorts values by their timestamp.
    /// </summary>
    public class TimestampComparer : IComparer<cOPCDAReadWrite.ItemValue>
    {
        public int Compare(cOPCDAReadWrite.ItemValue x, cOPCDAReadWrite.ItemValue y)
        {
            // A null entry sorts before any value; otherwise entries are ordered by Timestamp,
            // earliest first.
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            return DateTime.Compare(x.Timestamp, y.Timestamp);
        }
        public TimestampComparer()
        {
        }
    }
    /// <summary>
    /// Event arguments for the error event.
    /// </summary>
    public class EventArgsError : System.EventArgs
    {
        public Exception Error = null;
        public string FunctionName = null;
        public EventArgsError(Exception _error, string _functionName)
        {
            // Error is the exception passed to ERROR, or one wrapping the message text, and
            // FunctionName is the name the reporting method passed in.
            Error = _error;
            FunctionName = _functionName;
        }
    }
    #endregion

    #region Enums
    /// <summary>
    /// Specifies the data type of the item at the server
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Data type not specifed
        /// </summary>
        NOTHING = 0,
        /// <summary>
        /// data type signed char (=System.SByte)
        /// </summary>
        SByte = 1,
        /// <summary>
        /// data type short (=System.Int16)
        /// </summary>
        Int16 = 2,
        /// <summary>
        /// data type long (32 bit int=System.Int32)
        /// </summary>
        Int32 = 3,
        /// <summary>
        /// data type long long (64 bit int=System.Int64)
        /// </summary>
        Int64 = 4,

        /// <summary>
        /// data type char (unsigned byte=System.byte)
        /// </summary>
        Byte = 5,
        /// <summary>
        /// data type unsigned short (=System.UInt16)
        /// </summary>
        UInt16 = 6,
        /// <summary>
        /// data type unsigned long (=System.UInt32)
        /// </summary>
        UInt32 = 7,
        /// <summary>
        /// data type unsigned long long (=System.UInt64)
        /// </summary>
        UInt64 = 8,

        /// <summary>
        /// data type float (=System.Single)
        /// </summary>
        Single = 9,
        /// <summary>
        /// data type double (=System.Double)
        /// </summary>
        Double = 10,

        /// <summary>
        /// data type String (=System.String)
        /// </summary>
        String = 11,
        /// <summary>
        /// data type BOOL (=System.Boolean)
        /// </summary>
        Bool = 12,
        /// <summary>
        /// data type DATE (=System.DateTime)
        /// </summary>
        DateTime = 13,
        /// <summary>
        /// data type DECIMAL (=System.Decimal)
        /// </summary>
        Decimal = 14
    }

    /// <summary>
    /// Stores HRESULT values as signed 32-bit integers, so a code with the top bit set is negative.
    /// For example, 0x80004005 is 2147500037 - 4294967296 = -2147467259.
    /// </summary>
    public enum HResultCode
    {
        E_NOTIMPL = -2147467263,        // 0x80004001
        E_NOINTERFACE = -2147467262,    // 0x80004002
        E_FAIL = -2147467259,           // 0x80004005
        E_UNEXPECTED = -2147418113,     // 0x8000FFFF

        DISP_E_TYPEMISMATCH = -2147352571,  // 0x80020005
        DISP_E_OVERFLOW = -2147352566,      // 0x8002000A

        CONNECT_E_NOCONNECTION = -2147220992,// 0x80040200
        CONNECT_E_ADVISELIMIT = -2147220991,// 0x80040201

        E_ACCESSDENIED = -2147024891,   // 0x80070005
        E_OUTOFMEMORY = -2147024882,    // 0x8007000E
        E_INVALIDARG = -2147024809,     // 0x80070057

        E_INVALIDHANDLE = -1073479679,      // 0xC0040001
        E_BADTYPE = -1073479676,            // 0xC0040004
        E_PUBLIC = -1073479675,             // 0xC0040005
        E_BADRIGHTS = -1073479674,          // 0xC0040006
        E_UNKNOWNITEMID = -1073479673,      // 0xC0040007
        E_INVALIDITEMID = -1073479672,      // 0xC0040008
        E_INVALIDFILTER = -1073479671,      // 0xC0040009
        E_UNKNOWNPATH = -1073479670,        // 0xC004000A
        E_RANGE = -1073479669,              // 0xC004000B
        E_DUPLICATENAME = -1073479668,      // 0xC004000C
        E_INVALIDCONFIGFILE = -1073479664,  // 0xC0040010
        E_NOTFOUND = -1073479663,           // 0xC0040011

        E_INVALID_PID = -1073479165,        // 0xC0040203

        E_DEADBANDNOTSET = -1073478656,     // 0xC0040400
        E_DEADBANDNOTSUPPORTED = -1073478655,// 0xC0040401

        E_NOBUFFERING = -1073478654,        // 0xC0040402

        E_INVALIDCONTINUATIONPOINT = -1073478653,   // 0xC0040403

        E_RATENOTSET = -1073478651,         // 0xC0040405
        E_NOTSUPPORTED = -1073478650,       //0xC0040406

        S_OK = 0,                           // 0x00000000
        S_FALSE = 1,                        // 0x00000001
        S_UNSUPPORTEDRATE = 262157,         // 0x0004010D
        S_CLAMP = 262158,                   // 0x0004010E
        S_INUSE = 262159,                   // 0x0004010F
        S_DATAQUEUEOVERFLOW = 263172,       // 0x00040504
    }
    #endregion
}
