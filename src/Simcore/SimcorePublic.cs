using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text;

using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using System.Xml.Linq;


namespace Simcore
{
    /**
     * Class for the simulation workspace.
     */
    public class Workspace : IDisposable
    {
        private string internalErrorMessage = null;
        private string errorTildeText = "";

        private int workspaceId = -1;

        public string InternalErrorMessage       { get { return internalErrorMessage; } }
        public string ErrorTildeText             { get { return errorTildeText;       } }

        private HashSet<string> modelicaPathes;

        /// Constructor
        private Workspace()
        {
            modelicaPathes = new HashSet<string>();
        }


        /// Creates a simulation workspace.
        /// If succeeded the workspace is returned, null otherwise.
        public static Workspace CreateWorkspace()
        {
            if (!CppInterface.Valid)
                return null;
            // A negative id means the engine could not create a workspace. The native workspace is
            // created first and is deleted below if the managed object cannot be built.
            int workspaceId = CppInterface.CreateNewWorkspace();
            if (workspaceId < 0)
                return null;
            try
            {
                var workspace = new Workspace();
                workspace.workspaceId = workspaceId;
                return workspace;
            }
            catch
            {
                CppInterface.DeleteWorkspace(workspaceId);
                return null;
            }
        }


        /// Dispose of resources allocated for this workspace. Call this method when the workspace is no longer needed
        /// to free memory.
        public void Dispose()
        {
            // This check uses > 0, while the other methods treat any id >= 0 as valid. A workspace
            // with id 0 is therefore never deleted here.
            if (workspaceId > 0)
            {
                CppInterface.DeleteWorkspace(workspaceId);
                workspaceId = -1;
            }
        }


        /// Load the source code of a library.
        /// Returns: true if loading the library succeeded, false on error. If the loading fails the reason can found in the
        /// property internalErrorMessage.
        public bool AddLibrary(string library, bool isFilename)
        {
            if ((workspaceId < 0) || string.IsNullOrWhiteSpace(library))
                return false;

            int ret = CppInterface.LoadFile(workspaceId, library, (isFilename ? 1 : 0));

            // check for errors
            if (ret < 0)
            {
                // On failure the engine's error text is kept for InternalErrorMessage. It replaces
                // any earlier message, while a successful call leaves the earlier message in
                // place.
                internalErrorMessage = CppInterface.GetErrorString(workspaceId);
                errorTildeText = "";
                return false;
            }
            else
                return true;
        }


        /// Load the source code of a library from byte array.
        /// Returns: true if loading the library succeeded, false on error. If the loading fails the reason can found in the
        /// property internalErrorMessage.
        public bool AddLibrary(byte[] library)
        {
            if ((workspaceId < 0) || (library == null))
                return false;

            int ret = CppInterface.LoadByteArray(workspaceId, library);

            // check for errors
            if (ret < 0)
            {
                internalErrorMessage = CppInterface.GetErrorString(workspaceId);
                errorTildeText = "";
                return false;
            }
            else
                return true;
        }


        /// Create a unit of simulation by compiling and linking the Modelica source code with the complete library.
        /// Returns: A new SimUnit instance if succeeded, null otherwise.
        ///          In the case of an error the error reason found in the property InternalErrorMessage.
        ///
        /// classname: Modelica class name to create and simulate, e.g. "Motors.DCMotor"
        /// modelDefinition: If != null the string contains a Modelica model which is compiled and added to the workspace
        ///                  before the class given in refers to is compiled and linked and the simultion unit is created.
        /// isModelDefinitionFilename: If true the string modelDefinition contains a filename, otherwise it's directly the
        ///                            Modelica definition of the model.
        /// createUniqueClassname: Only used if modelDefinition is not null:
        ///                        If true (default) the name of the model is changed slighty, in order that if SimUnit is
        ///                        disposed, this model can be asumed to be no longer necessary and can be removed from the
        ///                        worksspace.
        public SimUnit CreateSimUnit(string classname, string modelDefinition = null,
                                     bool isModelDefinitionFilename=false, bool createUniqueClassname=true)
        {
            if (!CppInterface.Valid)
                return null;
            if ((workspaceId < 0) || string.IsNullOrWhiteSpace(classname))
                return null;

            // add model definition, is specified
            if (!string.IsNullOrWhiteSpace(modelDefinition))
            {
                // Only a model read from a file is renamed. An inline definition, or a file with
                // createUniqueClassname false, is loaded under its own class name.
                if (isModelDefinitionFilename && createUniqueClassname)
                {
                    // A missing or unreadable file throws from here to the caller; it does not
                    // return null.
                    modelDefinition = System.IO.File.ReadAllText(modelDefinition);

                    // The counter is static and shared by all workspaces, so every renamed class
                    // gets a new suffix. For example, "Motors.DCMotor" becomes "Motors.DCMotor1",
                    // then "Motors.DCMotor2". This is a plain text replacement of "model X" and
                    // "end X", so any other occurrence of the name is left unchanged.
                    SimUnit.testCaseCounter++;
                    string newClassname = classname + SimUnit.testCaseCounter.ToString();
                    modelDefinition = modelDefinition.Replace("model " + classname, "model " + newClassname);
                    modelDefinition = modelDefinition.Replace("end " + classname, "end " + newClassname);
                    classname = newClassname;

                    // The text has already been read into memory, so it is now passed to the
                    // engine as source code rather than as a path.
                    isModelDefinitionFilename = false;
                }

                int ret = CppInterface.LoadFile(workspaceId, modelDefinition, (isModelDefinitionFilename ? 1 : 0));

                // check for errors
                if (ret < 0)
                {
                    internalErrorMessage = CppInterface.GetErrorString(workspaceId);
                    errorTildeText = "";
                    return null;
                }
            }


            int simUnitId = CppInterface.InstantiateModel(workspaceId, classname);

            // check for errors
            if (simUnitId < 0)
            {
                // The message is rebuilt from scratch here rather than reset to null: an optional
                // code line is placed first, then the engine's error text is appended.
                internalErrorMessage = "";

                if (simUnitId == (int)ReturnCode.MODELGUIDS_NOT_IDENTICAL)
                    internalErrorMessage += "Error code: " + ReturnCode.MODELGUIDS_NOT_IDENTICAL.ToString() + "\r\n";
                // A class loaded from modelDefinition is removed again if instantiation fails, so
                // a failed attempt leaves no class behind in the workspace.
                if (!string.IsNullOrWhiteSpace(modelDefinition))
                    CppInterface.DeleteClass(workspaceId, classname);
                internalErrorMessage += CppInterface.GetErrorString(workspaceId);
                errorTildeText = "";
                return null;
            }

            try
            {
                // The SimUnit deletes the class on Dispose only when a model definition was passed
                // in. Classes loaded through AddLibrary are never deleted from here.
                return new SimUnit(workspaceId, simUnitId, classname, (!string.IsNullOrWhiteSpace(modelDefinition) ? true : false));
            }
            catch
            {
                if (!string.IsNullOrWhiteSpace(modelDefinition))
                    CppInterface.DeleteClass(workspaceId, classname);

                return null;
            }
        }


        /// Creates an intermediate C++ header file describing class variables, class functions, and the class functions' signatures.
        public bool CreateAlgorithmCppHeaderFile(string headerFilename)
        {
            if (!CppInterface.Valid)
                return false;
            if (workspaceId < 0)
                return false;

            int ret = CppInterface.CreateAlgorithmCppHeaderFile(workspaceId, headerFilename);

            return (ret == 0 ? true : false);
        }


        /// Add a path to the Modelica search pathes of the workspace (each path is added only once).
        public void AddModelicaPath(string path)
        {
            // A path is only recorded after the id check, so the set mirrors exactly what was
            // sent to the engine.
            if (workspaceId >= 0)
            {
                if (!modelicaPathes.Contains(path))
                {
                    modelicaPathes.Add(path);
                    CppInterface.AddModelicaPath(workspaceId, path);
                }
            }
        }


        /// Parse the value of an XML attribute as a real number.
        public static double RealValueOfAttribute(XElement node, string attributeName)
        {
            // This throws if the attribute is missing or not a number. NumberStyles.Any with the
            // invariant culture accepts '.' as the decimal point and also accepts thousands
            // separators, exponents and currency symbols.
            var x = double.Parse(node.Attribute(attributeName).Value, NumberStyles.Any, CultureInfo.InvariantCulture);
            return x;
        }


        /// Parse simulation file and return data as string
        public static bool CreateDataFromSimFile(string simFile, out string mapData, ref double simFileStopTime, ref List<double> inputChanges, ref string varsToWatch)
        {
            mapData = null;
            simFileStopTime = -1.0;

            // inputChanges must not be null, because it is cleared before the try block. A null
            // list therefore throws to the caller instead of returning false.
            inputChanges.Clear();
            varsToWatch = "";

            try
            {
                if (System.IO.File.Exists(simFile))
                {
                    XElement doc = XElement.Load(simFile);
                    if (doc == null)
                        return false;

                    XElement varMapping = doc.Element("variable-mapping");
                    if (varMapping == null)
                        return false;

                    StringBuilder sBuilder = new StringBuilder();
                    foreach (XElement varNode in varMapping.Elements())
                    {
                        // One variable name per line, in document order. The order of the names in
                        // mapData is the order the names are handed on in.
                        sBuilder.Append(varNode.Attribute("name").Value);
                        sBuilder.Append(Environment.NewLine);
                    }
                    mapData = sBuilder.ToString();


                    varMapping = doc.Element("watch");
                    if (varMapping != null)
                    {
                        sBuilder.Clear();
                        foreach (XElement varNode in varMapping.Elements())
                        {
                            sBuilder.Append(varNode.Attribute("name").Value.Trim());
                            sBuilder.Append("|");
                        }
                        if (sBuilder.Length > 0)
                        {
                            // This removes the trailing "|" separator, so the result is, for
                            // example, "a|b|c". If there are no watch entries, varsToWatch stays
                            // empty.
                            sBuilder.Remove(sBuilder.Length - 1, 1);
                            varsToWatch = sBuilder.ToString();
                        }
                    }


                    // check, if there are modifications of input variables
                    XElement schedule = doc.Element("schedule");
                    if (schedule == null)
                        return false;
                    // simFileStopTime is already -1.0 here, and it is overwritten by TryParse. On
                    // a parse failure TryParse leaves it at 0.
                    if (!double.TryParse(schedule.Attribute("stop-time").Value, NumberStyles.Any, CultureInfo.InvariantCulture, out simFileStopTime))
                        return false;


                    // Each schedule child becomes one flat block: time, realCount, (index, value)
                    // * realCount, intCount, (index, value) * intCount. Example: time 2.5 with one
                    // real input index 3 value 1.0 and no integer inputs gives 2.5, 1, 3, 1.0, 0.
                    // GetChangeValuesData reads the blocks back in exactly this order, so both
                    // methods must change together.
                    foreach (XElement timeNode in schedule.Elements())
                    {
                        // time
                        inputChanges.Add(RealValueOfAttribute(timeNode, "time"));

                        // real-inputs
                        int len = 0;
                        int indexOfLenOfBlock = inputChanges.Count;
                        // A placeholder for the count, filled in once the real-input elements have
                        // been counted. The count is kept in the same list of doubles as the
                        // values.
                        inputChanges.Add(      0.0   );               // store len of this block

                        // The variable schedule is reused here to hold the input element. The
                        // foreach keeps enumerating the original schedule element, because its
                        // sequence was taken before this reassignment.
                        schedule = timeNode.Element("real-inputs");
                        if (schedule != null)
                        {
                            foreach (XElement varNode in schedule.Elements())
                            {
                                len++;
                                inputChanges.Add(RealValueOfAttribute(varNode, "index"));
                                inputChanges.Add(RealValueOfAttribute(varNode, "value"));
                            }
                        }

                        // The block length is written back into its placeholder slot. Its value is
                        // the number of pairs, not the number of doubles, so a length of 2 covers
                        // 4 following entries.
                        inputChanges[indexOfLenOfBlock] = (double)len;


                        // integer-inputs
                        len = 0;
                        indexOfLenOfBlock = inputChanges.Count;
                        inputChanges.Add(      0.0   );               // store len of this block

                        schedule = timeNode.Element("integer-inputs");
                        if (schedule != null)
                        {
                            foreach (XElement varNode in schedule.Elements())
                            {
                                len++;
                                inputChanges.Add(RealValueOfAttribute(varNode, "index"));
                                inputChanges.Add(RealValueOfAttribute(varNode, "value"));
                            }
                        }

                        // Same back-patch for the integer block. Integer indices and values are
                        // also stored as doubles and are truncated back to int by the reader.
                        inputChanges[indexOfLenOfBlock] = (double)len;
                    }
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// Get next change values from simfile data.
        public static double GetChangeValuesData(List<double> inputChanges, ref int inputChangesIndex,
                                                 ref int[] realIds, ref double[] realValues, ref int[] intIds, ref int[] intValues)
        {
            // Once every block has been read, a huge time is returned, so the caller sees no
            // further pending change. The ref arrays are left untouched in that case.
            if (inputChangesIndex >= inputChanges.Count)
                return (double)1e99;

            // inputChangesIndex is advanced past everything this block consumes, so the next call
            // starts at the next time entry. The list must have the layout CreateDataFromSimFile
            // produces, or the reads go out of step or past the end.
            double time = inputChanges[inputChangesIndex++];
            int len = (int)inputChanges[inputChangesIndex++];

            // The arrays are reallocated only when the count changes, so blocks of equal size
            // reuse the caller's arrays. The caller must pass non-null arrays, even if they are
            // empty, because Length is read here.
            if (len != realIds.Length)
            {
                realIds = new int[len];
                realValues = new double[len];
            }
            for (int i = 0; i < len; i++)
            {
                realIds[i] = (int)inputChanges[inputChangesIndex++];
                realValues[i] = inputChanges[inputChangesIndex++];
            }

            len = (int)inputChanges[inputChangesIndex++];

            if (len != intIds.Length)
            {
                intIds = new int[len];
                intValues = new int[len];
            }
            for (int i = 0; i < len; i++)
            {
                intIds[i] = (int)inputChanges[inputChangesIndex++];
                intValues[i] = (int)inputChanges[inputChangesIndex++];
            }

            return time;
        }
    }



    /**
     * Class for a simulation run (unit) within the workspace. This handles one model and can be controlled by the GUI.
     */
    public class SimUnit : IDisposable
    {
        /// contains id of the model in the workspace of the backend
        private int workspaceId = -1;
        /// contains id of the model / simulation unit in the backend
        private int instanceID = -1;
        /// classname of the model (this can be used to delete the model from the workspace if it's no longer needed
        private string classname = null;
        /// <summary>
        /// True only for classes compiled from a model definition in CreateSimUnit. Dispose then
        /// also removes the class from the workspace.
        /// </summary>
        private bool deleteClassWhenDisposed = false;

        private string internalErrorMessage = null;
        private string errorTildeText = "";
        public string InternalErrorMessage       { get { return internalErrorMessage; } }
        public string ErrorTildeText             { get { return errorTildeText;       } }

        /// <summary>
        /// A shared suffix counter used by Workspace.CreateSimUnit to make class names unique. It
        /// is not thread-safe.
        /// </summary>
        public static int testCaseCounter = 0;


        /// Set options for the simulation. Returns: True if succeeded, false in case of an error.
        public bool SetSimOptions(IntegratorMethod method, double relTol, double absTol, double hmax,
                                  double outputInterval, double tEnd)
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.SetSimOptions(instanceID, method, relTol, absTol, hmax, outputInterval, tEnd);

            return ret < 0 ? false : true;
        }

        /// Set start time of the simulation. Returns: True if succeeded, false in case of an error.
        public bool SetSimStartTime(double tStart)
        {
            if (instanceID < 0)
                return false;

            try
            {
                int ret = CppInterface.SetSimStartTime(instanceID, tStart);

                return ret < 0 ? false : true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in SetSimStartTime: " + ex.Message);
                return false;
            }
        }


        /// Create a list of all variables the C++ code has been compiled with (necessary for plotter!). Returns: True if succeeded, false in case of an error.
        public bool CreateVarMapFile(string filename)
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.CreateVarMapFile(instanceID, filename);

            return (ret == 0 ? true : false);
        }


        /// Write simulation result of current simulation to a file. Returns: True if succeeded, false in case of an error.
        public bool WriteResultsAfterSimulationEnd(string filename, double maxLogTime)
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.WriteResultsAfterSimulationEnd(instanceID, filename, maxLogTime);

            return (ret == 0 ? true : false);
        }


        /// Initialize the output memory for receiving results of the simulation. Returns the return code of the backend.
        public ReturnCode InitOutput(int maxNumOfStoredResults, int maxNumOfOutputs, string varMap, bool isFilename,
                                     out int intOffset,
                                     out IntPtr infoArray, out int infoArraySize,
                                     out IntPtr realArray, out int realArraySize,
                                     out IntPtr intArray,  out int intArraySize)
        {
            intOffset = 0;
            infoArray = IntPtr.Zero;
            infoArraySize = 0;
            realArray = IntPtr.Zero;
            realArraySize = 0;
            intArray = IntPtr.Zero;
            intArraySize = 0;

            if (instanceID < 0)
                return ReturnCode.ERROR;

            // The engine fills the buffer pointers and sizes. The out values stay zero when the
            // instance is invalid.
            int ret = CppInterface.InitOutput(instanceID, maxNumOfStoredResults, maxNumOfOutputs, varMap, (isFilename ? 1 : 0),
                                              out intOffset, out infoArray, out infoArraySize, out realArray, out realArraySize, out intArray, out intArraySize);
            return (ReturnCode)ret;
        }


        /// Set variables to watch (used, if simulation is stopped to enable the watch panel)
        public ReturnCode SetVarsToWatch(string varsToWatch)
        {
            if (instanceID < 0)
                return ReturnCode.ERROR;

            int ret = CppInterface.SetVarsToWatch(instanceID, varsToWatch);
            return (ReturnCode)ret;
        }


        /// Read result of simulation (returns: true if read process succeeded, false on error).
        ///
        /// Background: The parameter numOfOutputs is both both, input and output paramter.
        /// Input: Code must initialized the variable with -1 before calling this function the first time. After the system returns
        ///        it contains the number of available simulation results.
        /// Output: After return if (numOfOutputs > 0) the caller must read out the results from the buffer pointed to by realArrayPtr and intArrayPtr.
        ///         Then he or she should clear the memory by calling look the function again with "numOfOutputs = 0".
        public bool ReadResults(double tIn, double timeout, ref int numOfOutputs, out double tOut, out int eventOccurred)
        {
            tOut = 0.0;
            eventOccurred = 0;

            if (instanceID < 0)
                return false;

            // numOfOutputs is passed by reference both ways. Start with -1; after a positive count
            // has been returned, read the buffers and then call again with 0 so the engine can
            // release them.
            int ret = CppInterface.ReadResults(instanceID, tIn, timeout, ref numOfOutputs, out tOut, out eventOccurred);
            return (ret == 0 ? true : false);
        }


        /// Start the simulation. Returns: True if the the simulation was successfully started, false otherwise
        public bool StartSimulation()
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.StartSimulation(instanceID);

            if (ret < 0)
                return false;
            else
                return true;
        }


        /// Stop the simulation. Returns: True if succeeded, false in case of an error.
        public bool StopSimulation()
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.StopSimulation(instanceID);

            if (ret < 0)
                return false;
            else
                return true;
        }


        /// Pause the simulation. Returns: True if successfully paused, false if an error occured.
        public bool PauseSimulation()
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.PauseSimulation(instanceID);

            if (ret < 0)
                return false;
            else
                return true;
        }


        // Change input or parameter values at runtime for inputs and parameters.
        //
        // WARNING: the pointer "time" must point to a memory location of C# caller side, that is initialized with the current simulation time.
        //          The simulation kernel reads the memory location to know the current simulation time!
        public bool ChangeValues(ref double time,
                                 int[] realIds, double[] realValues,
                                 int[] intIds, int[] intValues)
        {
            if (instanceID < 0)
                return false;

            // A null id array is sent with length 0. The value arrays are expected to have the
            // same length as their id arrays, but this is not checked here.
            int realLen = (realIds == null ? 0 : realIds.Length);
            int intLen  = (intIds  == null ? 0 : intIds.Length);

            // time is passed by reference into native memory. The engine reads the caller's
            // current simulation time from it, so it must be set before the call.
            int ret = CppInterface.ChangeValues(instanceID, ref time, realIds, realValues, realLen, intIds, intValues, intLen);

            if (ret < 0)
                return false;
            else
                return true;
        }



        /// Initialize a measuring unit in the simulation.
        /// Returns: true, if succeeded, false otherwise
        public bool InitMeasuringInstrument(int instrumentId, int measuringType, double timeInterval,
                                            int pot1, int flow1, int pot2, int flow2, int pot3, int flow3)
        {
            if (instanceID < 0)
                return false;

            int ret = CppInterface.InitMeasuringInstrument(instanceID, instrumentId, measuringType, timeInterval,
                                                           pot1, flow1, pot2, flow2, pot3, flow3);

            if (ret < 0)
                return false;
            else
                return true;
        }


        /// Read value from the measuring unit in the simulation.
        /// Returns: value, -1.0 in case of an error (if ok == false)
        public double GetMeasuringInstrumentValue(int instrumentId, out bool ok)
        {
            // -1.0 is also a possible measured value, so callers must check ok rather than the
            // return value.
            double val = -1.0;
            ok = false;

            if (instanceID < 0)
                return val;

            int error;
            val = CppInterface.GetMeasuringInstrumentValue(instanceID, instrumentId, out error);

            ok = (error == 0 ? true : false);

            return val;
        }



        /// Initialize a plotter in the simulation.
        /// Returns 0: if succeeded 
        ///         1: if succeeded, but no valid variable id
        ///         -2: if error
        public int InitPlotter(int variableId, int plotterId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double scaleFactor,
                               int viewportType, double x1_viewport, double x2_viewport, int autoscaleHeight, double y1_viewport, double y2_viewport,
                               double eps, double y_scale, double y_offset, double epsCanvas, double minDeltaCanvas)
        {
            if (instanceID < 0)
                return -2;

            int ret = CppInterface.InitPlotter(instanceID, variableId, plotterId, maxNumOfPoints, widthCanvas, heightCanvas, scaleFactor,
                                               viewportType, x1_viewport, x2_viewport, autoscaleHeight, y1_viewport, y2_viewport,
                                               eps, y_scale, y_offset, epsCanvas, minDeltaCanvas);

            return ret;
        }


        /// During the simulation check if the plotter data need some simplification (reduced points).
        public void CheckPlottersForSimplifications()
        {
            if (instanceID < 0)
                return;

            CppInterface.CheckPlottersForSimplifications(instanceID);
        }


        /// Initialize an oscilloscope in the simulation.
        /// Returns 0: if succeeded 
        ///         1: if succeeded, but no valid variable id
        ///         -2: if error
        public int InitOscilloscope(int oscilloscopeId, int maxNumOfPoints, double widthCanvas, double heightCanvas,
                                    double x_max, double x_offset, double scaleFactor, double eps, double epsCanvas, double minDeltaCanvas,
                                    int trigger_channel, int trigger_type, double trigger_level,
                                    int variableId1, double y_amp1, double y_offset1, int variableId2, double y_amp2, double y_offset2,
                                    int variableId3, double y_amp3, double y_offset3, int variableId4, double y_amp4, double y_offset4,
                                    int optionsBitArray)
        {
            if (instanceID < 0)
                return -2;

            int ret = CppInterface.InitOscilloscope(instanceID, oscilloscopeId, maxNumOfPoints, widthCanvas, heightCanvas,
                                                    x_max, x_offset, scaleFactor, eps, epsCanvas, minDeltaCanvas,
                                                    trigger_channel, trigger_type, trigger_level,
                                                    variableId1, y_amp1, y_offset1, variableId2, y_amp2, y_offset2,
                                                    variableId3, y_amp3, y_offset3, variableId4, y_amp4, y_offset4,
                                                    optionsBitArray);

            return ret;
        }

        /// Set viewport for a plotter in the simulation
        /// Returns 0: if succeeded 
        ///         1: if succeeded, but no valid variable id
        ///         -2: if error
        public int SetPlotterViewport(int plotterId, double widthCanvas, double heightCanvas, double scaleFactor,
                                      double x1, double y1, double x2, double y2, int viewportType, bool autoscaleHeight)
        {
            if (instanceID < 0)
                return -2;

            int ret = CppInterface.SetPlotterViewport(instanceID, plotterId, widthCanvas, heightCanvas, scaleFactor, x1, y1, x2, y2, viewportType,
                                                      (autoscaleHeight ? 1 : 0));

            return ret;
        }

        /// Resize a plotter (backend re-calculates the automatic y viewport size if necessary for an already drawn diagram)
        /// Returns 0: if succeeded 
        ///         1: if succeeded, but no valid variable id
        ///         -2: if error
        public int ResizePlotter(int plotterId, double widthCanvas, double heightCanvas)
        {
            if (instanceID < 0)
                return -2;

            int ret = CppInterface.ResizePlotter(instanceID, plotterId, widthCanvas, heightCanvas);

            return ret;
        }


        /// Set options for an oscilloscope in the simulation
        /// Returns 0: if succeeded 
        ///         1: if succeeded, but no valid variable id
        ///         -2: if error
        public int SetOscilloscopeOptions(int oscilloscopeId, double widthCanvas, double heightCanvas,
                                          double x_max, double x_offset, double scaleFactor,
                                          int trigger_channel, int trigger_type, double trigger_level,
                                          double y_amp1, double y_offset1, double y_amp2, double y_offset2,
                                          double y_amp3, double y_offset3, double y_amp4, double y_offset4,
                                          int optionsBitArray)
        {
            if (instanceID < 0)
                return -2;

            int ret = CppInterface.SetOscilloscopeOptions(instanceID, oscilloscopeId, widthCanvas, heightCanvas,
                                                          x_max, x_offset, scaleFactor,
                                                          trigger_channel, trigger_type, trigger_level,
                                                          y_amp1, y_offset1, y_amp2, y_offset2, y_amp3, y_offset3, y_amp4, y_offset4,
                                                          optionsBitArray);

            return ret;
        }

        
        /// Set scale factor to y_amp of one or multiple plotters.
        /// Returns 0: if succeeded 
        ///         -2: if error
        public int SetPlotterScaleFactor(int[] plotterIds, double scaleFactor)
        {
            if (instanceID < 0)
                return -2;

            // This throws when plotterIds is null. GetPlotterPoints checks for null instead and
            // returns -3.
            int numOfPlotters = plotterIds.Length;
            int ret = CppInterface.SetPlotterScaleFactor(instanceID, numOfPlotters, plotterIds, scaleFactor);

            return ret;
        }


        /// Get points of plotters.
        /// Returns 0: if succeeded 
        ///         -2: if error
        public int GetPlotterPoints(int[] plotterIds, out int numOfPlotters, out int pointsArraySize, out IntPtr pointsArrayPtr, out IntPtr boxesArrayPtr)
        {
            numOfPlotters = pointsArraySize = 0;
            pointsArrayPtr = boxesArrayPtr = IntPtr.Zero;

            if (instanceID < 0)
                return -2;
            // -3 is a separate code for a missing id array, next to -2 for an invalid instance.
            if (plotterIds == null)
                return -3;

            numOfPlotters = plotterIds.Length;

            // numOfPlotters goes in as the number of ids requested and comes back holding the
            // engine's count.
            int ret = CppInterface.GetPlotterPoints(instanceID, ref numOfPlotters, plotterIds, out pointsArraySize, out pointsArrayPtr, out boxesArrayPtr);

            return ret;
        }


        /// Get points of oscilloscopes.
        /// Returns 0: if succeeded 
        ///         -2: if error
        public int GetOscilloscopePoints(int oscilloscopeId, out int pointsArraySize, out IntPtr pointsArrayPtr)
        {
            pointsArraySize = 0;
            pointsArrayPtr = IntPtr.Zero;

            if (instanceID < 0)
                return -2;

            int ret = CppInterface.GetOscilloscopePoints(instanceID, oscilloscopeId, out pointsArraySize, out pointsArrayPtr);

            return ret;
        }


        /// Get nearest point of a plotter compared to x_canvas
        /// Returns 0: if succeeded 
        ///         -2: if error
        public int GetClosestPoint(int plotterId, double x_canvas, out double y_canvas, out double x, out double y)
        {
            x = y = y_canvas = 0.0;

            if (instanceID < 0)
                return -2;

            int ret = CppInterface.GetClosestPoint(instanceID, plotterId, x_canvas, out y_canvas, out x, out y);

            return ret;
        }


        /// Dispose of resources allocated for this simulation. Call this method when the simulation isn't needed any more
        /// to free memory
        public void Dispose()
        {
            // As in Workspace, instance id 0 is skipped. The instance is deleted before its class,
            // and the id is set to -1 afterwards so that a second Dispose does nothing.
            if (instanceID > 0)
            {
                // delete simulation unit
                CppInterface.DeleteInstance(instanceID);

                // delete class from compiled and linked model in workspace (only if this is a test case class)
                if (deleteClassWhenDisposed)
                    CppInterface.DeleteClass(workspaceId, classname);

                // set instance invalid
                instanceID = -1;
            }
        }


        /// Private constructor (only one definition of a constructor must be public), to prevent a default empty constructor as public constructor.
        private SimUnit()
        {
        }


        /// Constructor
        public SimUnit(int workspaceId, int instanceID, string classname, bool deleteClassWhenDisposed)
        {
            // An invalid native interface makes construction throw. CreateSimUnit catches this and
            // returns null.
            if (!CppInterface.Valid)
                throw new Exception();

            this.workspaceId = workspaceId;
            this.instanceID  = instanceID;

            this.classname              = classname;
            this.deleteClassWhenDisposed = deleteClassWhenDisposed;
        }


        // convert function
        public static string ToString(IntegratorMethod method)
        {
            IntegratorMethod p = method;
            string ret;
            switch (p)
            {
                case IntegratorMethod.AUTO        : ret = "AUTO";         break;
                case IntegratorMethod.FORWARD_EULER: ret = "FORWARD_EULER"; break;
                case IntegratorMethod.CVODE_BDF   : ret = "CVODE_BDF";    break;
                case IntegratorMethod.RADAU5      : ret = "RADAU5";       break;
                case IntegratorMethod.LSODE_BDF   : ret = "LSODE_BDF";    break;
                case IntegratorMethod.LSODE_ADAMS : ret = "LSODE_ADAMS";  break;
                case IntegratorMethod.LSODA       : ret = "LSODA";        break;
                case IntegratorMethod.DASPK       : ret = "DASPK";        break;
                case IntegratorMethod.IDA         : ret = "IDA";          break;
                case IntegratorMethod.DOPRI5      : ret = "DOPRI5";       break;
                case IntegratorMethod.DOPRI853    : ret = "DOPRI853";     break;
                case IntegratorMethod.CVODE_ADAMS : ret = "CVODE_ADAMS";  break;
                case IntegratorMethod.TRAP_INLINED  : ret = "TRAP_INLINED";   break;
                case IntegratorMethod.EULER_INLINED : ret = "EULER_INLINED";  break;
                // An unknown enum value maps to "CVODE_BDF", so this conversion and
                // ToIntegratorMethod agree on their fallback.
                default: ret = "CVODE_BDF"; break;
            }
            return ret;
        }
        public static IntegratorMethod ToIntegratorMethod(string method)
        {
            string p = method;

            switch (p)
            {
                case "AUTO"         : return IntegratorMethod.AUTO;
                case "FORWARD_EULER": return IntegratorMethod.FORWARD_EULER;
                case "CVODE_BDF"    : return IntegratorMethod.CVODE_BDF;
                case "RADAU5"       : return IntegratorMethod.RADAU5;
                case "LSODE_BDF"    : return IntegratorMethod.LSODE_BDF;
                case "LSODE_ADAMS"  : return IntegratorMethod.LSODE_ADAMS;
                case "LSODA"        : return IntegratorMethod.LSODA;
                case "DASPK"        : return IntegratorMethod.DASPK;
                case "IDA"          : return IntegratorMethod.IDA;
                case "DOPRI5"       : return IntegratorMethod.DOPRI5;
                case "DOPRI853"     : return IntegratorMethod.DOPRI853;
                case "CVODE_ADAMS"  : return IntegratorMethod.CVODE_ADAMS;
                case "TRAP_INLINED"   : return IntegratorMethod.TRAP_INLINED;
                case "EULER_INLINED"  : return IntegratorMethod.EULER_INLINED;
                // Unknown names, case variants and null all fall back to CVODE_BDF without any
                // error being reported.
                default: return IntegratorMethod.CVODE_BDF;
            }
        }
    }
}
