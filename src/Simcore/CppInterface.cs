using System;
using System.Collections.Concurrent;
using System.Timers;

using System.Runtime.InteropServices;
using System.Security;

namespace Simcore
{
    // see also: https://docs.microsoft.com/en-us/dotnet/api/system.runtime.interopservices.unmanagedtype
    // see also: http://www.pinvoke.net/default.aspx/kernel32.loadlibrary
    // see also: http://www.pinvoke.net/default.aspx/kernel32.getprocaddress
    #region Wrapper = CppInterface
    /// <summary>
    /// Provides a simple wrapping to avoid DLL binding problems on 32 and 64-bit target machines.
    /// </summary>
    public class CppInterface
    {
        /// <summary>
        /// This single lock object is shared by every caller of ParseGrafcetRelation, so that
        /// wrapper's native call and its string copy happen one thread at a time.
        /// </summary>
        static readonly Object _locker = new Object();

        #region Import of Executable Module (ddl) functions
        // int checkSimcoreDll(void)
        [DllImport("simcore32.dll", EntryPoint = "checkSimcoreDll", CallingConvention = CallingConvention.Cdecl)]
        static extern int CheckSimcoreDll_32();

        [DllImport("simcore64.dll", EntryPoint = "checkSimcoreDll", CallingConvention = CallingConvention.Cdecl)]
        static extern int CheckSimcoreDll_64();


        // int loadXmlFile(const char* xmlfile)
        [DllImport("simcore32.dll", EntryPoint = "loadXmlFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadXmlFile_32([MarshalAs(UnmanagedType.LPStr)] string xmlfile);

        [DllImport("simcore64.dll", EntryPoint = "loadXmlFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadXmlFile_64([MarshalAs(UnmanagedType.LPStr)] string xmlfile);


        // const char* getElementValue(const int xmlID, const char* elementname, const int elementNo)
        [DllImport("simcore32.dll", EntryPoint = "getElementValue", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetElementValue_32(int xmlID, [MarshalAs(UnmanagedType.LPStr)] string elementname, int elementNo);

        [DllImport("simcore64.dll", EntryPoint = "getElementValue", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetElementValue_64(int xmlID, [MarshalAs(UnmanagedType.LPStr)] string elementname, int elementNo);


        // const char* getAttributeValue(const int xmlID, const char* elementname, const int elementNo, const char* attributename)
        [DllImport("simcore32.dll", EntryPoint = "getAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetAttributeValue_32(int xmlID, [MarshalAs(UnmanagedType.LPStr)] string elementname, int elementNo, [MarshalAs(UnmanagedType.LPStr)] string attributename);

        [DllImport("simcore64.dll", EntryPoint = "getAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetAttributeValue_64(int xmlID, [MarshalAs(UnmanagedType.LPStr)] string elementname, int elementNo, [MarshalAs(UnmanagedType.LPStr)] string attributename);


        // bool deleteXml(const int xmlID)
        [DllImport("simcore32.dll", EntryPoint = "deleteXml", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteXml_32(int xmlID);

        [DllImport("simcore64.dll", EntryPoint = "deleteXml", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteXml_64(int xmlID);


        // int createNewWorkspace(void)
        [DllImport("simcore32.dll", EntryPoint = "createNewWorkspace", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateNewWorkspace_32();

        [DllImport("simcore64.dll", EntryPoint = "createNewWorkspace", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateNewWorkspace_64();


        // int addModelicaPath(const int wspaceID, const char* path)
        [DllImport("simcore32.dll", EntryPoint = "addModelicaPath", CallingConvention = CallingConvention.Cdecl)]
        static extern int AddModelicaPath_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string path);

        [DllImport("simcore64.dll", EntryPoint = "addModelicaPath", CallingConvention = CallingConvention.Cdecl)]
        static extern int AddModelicaPath_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string path);


        // int setModelicaDefaultLibraryVersion(int wspaceID, const char* version)
        [DllImport("simcore32.dll", EntryPoint = "setModelicaDefaultLibraryVersion", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetModelicaDefaultLibraryVersion_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string version);

        [DllImport("simcore64.dll", EntryPoint = "setModelicaDefaultLibraryVersion", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetModelicaDefaultLibraryVersion_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string version);


        // const char* getErrorString(const int wspaceID)
        [DllImport("simcore32.dll", EntryPoint = "getErrorString", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetErrorString_32(int wspaceID);

        [DllImport("simcore64.dll", EntryPoint = "getErrorString", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetErrorString_64(int wspaceID);


        // int deleteWorkspace(const int wspaceID)
        [DllImport("simcore32.dll", EntryPoint = "deleteWorkspace", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteWorkspace_32(int wspaceID);

        [DllImport("simcore64.dll", EntryPoint = "deleteWorkspace", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteWorkspace_64(int wspaceID);


        // const char* getMoPrecompiledDllGuid(const int wspaceID)
        [DllImport("simcore32.dll", EntryPoint = "getMoPrecompiledDllGuid", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetMoPrecompiledDllGuid_32(int wspaceID);

        [DllImport("simcore64.dll", EntryPoint = "getMoPrecompiledDllGuid", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetMoPrecompiledDllGuide_64(int wspaceID);


        // const char* getDllPrecompiledDllGuid(void)
        [DllImport("simcore32.dll", EntryPoint = "getDllPrecompiledDllGuid", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetDllPrecompiledDllGuid_32();

        [DllImport("simcore64.dll", EntryPoint = "getDllPrecompiledDllGuid", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetDllPrecompiledDllGuid_64();


        // int loadFile(const int wspaceID, const char* stringOrFilename, int isFilename)
        [DllImport("simcore32.dll", EntryPoint = "loadFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadFile_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string stringOrFilename, int isFilename);

        [DllImport("simcore64.dll", EntryPoint = "loadFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadFile_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string stringOrFilename, int isFilename);


        // int loadByteArray(const int wspaceID, const unsigned char *bytes)
        [DllImport("simcore32.dll", EntryPoint = "loadFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadByteArray_32(int wspaceID, [MarshalAs(UnmanagedType.LPArray)] byte[] bytes, int isFilename);

        [DllImport("simcore64.dll", EntryPoint = "loadFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int LoadByteArray_64(int wspaceID, [MarshalAs(UnmanagedType.LPArray)] byte[] bytes, int isFilename);


        // int deleteClass(const int wspaceID, const char* classname)
        [DllImport("simcore32.dll", EntryPoint = "deleteClass", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteClass_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string classname);

        [DllImport("simcore64.dll", EntryPoint = "deleteClass", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteClass_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string classname);


        // int instantiateModel(const int wspaceID, const char* classname)
        [DllImport("simcore32.dll", EntryPoint = "instantiateModel", CallingConvention = CallingConvention.Cdecl)]
        static extern int InstantiateModel_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string classname);

        [DllImport("simcore64.dll", EntryPoint = "instantiateModel", CallingConvention = CallingConvention.Cdecl)]
        static extern int InstantiateModel_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string classname);


        // int createVarMapFile(const int wspaceID, const char *filename)
        [DllImport("simcore32.dll", EntryPoint = "createVarMapFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateVarMapFile_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string filename);

        [DllImport("simcore64.dll", EntryPoint = "createVarMapFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateVarMapFile_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string filename);


        // int setVarsToWatch(const int wspaceID, const char *varsToWatch)
        [DllImport("simcore32.dll", EntryPoint = "setVarsToWatch", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetVarsToWatch_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string varsToWatch);

        [DllImport("simcore64.dll", EntryPoint = "setVarsToWatch", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetVarsToWatch_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string varsToWatch);


        // int deleteInstance(const int instanceID)
        [DllImport("simcore32.dll", EntryPoint = "deleteInstance", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteInstance_32(int instanceID);

        [DllImport("simcore64.dll", EntryPoint = "deleteInstance", CallingConvention = CallingConvention.Cdecl)]
        static extern int DeleteInstance_64(int instanceID);


        // int setSimOptions(const int instanceID, const enum IntegratorMethod method, const double relTol, const double absTol, const double hmax, const double outputInterval, const double tEnd)
        [DllImport("simcore32.dll", EntryPoint = "setSimOptions", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSimOptions_32(int instanceID, [MarshalAs(UnmanagedType.I4)] IntegratorMethod method, double relTol, double absTol, double hmax, double outputInterval, double tEnd);

        [DllImport("simcore64.dll", EntryPoint = "setSimOptions", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSimOptions_64(int instanceID, [MarshalAs(UnmanagedType.I4)] IntegratorMethod method, double relTol, double absTol, double hmax, double outputInterval, double tEnd);


        // int setSimStartTime(const int instanceID, const double tStart)
        [DllImport("simcore32.dll", EntryPoint = "setSimStartTime", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSimStartTime_32(int instanceID, double tStart);

        [DllImport("simcore64.dll", EntryPoint = "setSimStartTime", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSimStartTime_64(int instanceID, double tStart);


        // int initOutput(const int instanceID, const int maxNumOfStoredResults, const int maxNumOfOutputs, const char* varMap, const int isFilename, int &intOffset, double** infoArray, int* infoArraySize, double** realArray, int* realArraySize, int** intArray, int* intArraySize)
        [DllImport("simcore32.dll", EntryPoint = "initOutput", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitOutput_32(int instanceID, int maxNumOfStoredResults, int maxNumOfOutputs, [MarshalAs(UnmanagedType.LPStr)] string varMap, int isFilename, out int intOffset, out IntPtr infoArray, out int infoArraySize, out IntPtr realArray, out int realArraySize, out IntPtr intArray, out int intArraySize);

        [DllImport("simcore64.dll", EntryPoint = "initOutput", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitOutput_64(int instanceID, int maxNumOfStoredResults, int maxNumOfOutputs, [MarshalAs(UnmanagedType.LPStr)] string varMap, int isFilename, out int intOffset, out IntPtr infoArray, out int infoArraySize, out IntPtr realArray, out int realArraySize, out IntPtr intArray, out int intArraySize);


        // int readResults(const int instanceID, const double tIn, const double timeout, int* numOfOutputs, double* tOut, int* eventOccurred)
        [DllImport("simcore32.dll", EntryPoint = "readResults", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadResults_32(int instanceID, double tIn, double timeout, ref int numOfOutputs, out double tOut, out int eventOccurred);

        [DllImport("simcore64.dll", EntryPoint = "readResults", CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadResults_64(int instanceID, double tIn, double timeout, ref int numOfOutputs, out double tOut, out int eventOccurred);


        // int writeResultsAfterSimulationEnd(const int instanceID, const char* filename, const double maxLogTime)
        [DllImport("simcore32.dll", EntryPoint = "writeResultsAfterSimulationEnd", CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteResultsAfterSimulationEnd_32(int instanceID, [MarshalAs(UnmanagedType.LPStr)] string filename, double maxLogTime);

        [DllImport("simcore64.dll", EntryPoint = "writeResultsAfterSimulationEnd", CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteResultsAfterSimulationEnd_64(int instanceID, [MarshalAs(UnmanagedType.LPStr)] string filename, double maxLogTime);


        // int startSimulation(const int instanceID)
        [DllImport("simcore32.dll", EntryPoint = "startSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int StartSimulation_32(int instanceID);

        [DllImport("simcore64.dll", EntryPoint = "startSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int StartSimulation_64(int instanceID);


        // int stopSimulation(const int instanceID)
        [DllImport("simcore32.dll", EntryPoint = "stopSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int StopSimulation_32(int instanceID);

        [DllImport("simcore64.dll", EntryPoint = "stopSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int StopSimulation_64(int instanceID);


        // int pauseSimulation(const int instanceID)
        [DllImport("simcore32.dll", EntryPoint = "pauseSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int PauseSimulation_32(int instanceID);

        [DllImport("simcore64.dll", EntryPoint = "pauseSimulation", CallingConvention = CallingConvention.Cdecl)]
        static extern int PauseSimulation_64(int instanceID);


        // int changeValues(const int instanceID, double* time, const int* realIds, const double *realValues, const int numOfReals, const int* intIds, const int *intValues, const int numOfInts)
        [DllImport("simcore32.dll", EntryPoint = "changeValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int ChangeValues_32(int instanceID, ref double time, int[] realIds, double[] realValues, int numOfReals, int[] intIds, int[] intValues, int numOfInts);

        [DllImport("simcore64.dll", EntryPoint = "changeValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int ChangeValues_64(int instanceID, ref double time, int[] realIds, double[] realValues, int numOfReals, int[] intIds, int[] intValues, int numOfInts);


        // int getASIM3PhaseValues(const int connType, const int P, const double U_ref_, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ms, const double L_ls, const double L_lr, const double rpm, double* T, double* I_rms, double* cos_phi, double* S)
        [DllImport("simcore32.dll", EntryPoint = "getASIM3PhaseValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetASIM3PhaseValues_32(int connType, int P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ms, double L_ls, double L_lr, double rpm, out double T, out double I_rms, out double cos_phi, out double S);

        [DllImport("simcore64.dll", EntryPoint = "getASIM3PhaseValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetASIM3PhaseValues_64(int connType, int P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ms, double L_ls, double L_lr, double rpm, out double T, out double I_rms, out double cos_phi, out double S);


        // int simASIM3Phase(const int handle, const int job, const int connType, const double P, const double U_ref, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ls, const double L_lr, const double L_ms, const double J, const double T_load, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        [DllImport("simcore32.dll", EntryPoint = "simASIM3Phase", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimASIM3Phase_32(int handle, int job, int connType, double P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ls, double L_lr, double L_ms, double J, double T_load, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);

        [DllImport("simcore64.dll", EntryPoint = "simASIM3Phase", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimASIM3Phase_64(int handle, int job, int connType, double P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ls, double L_lr, double L_ms, double J, double T_load, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);


        // int getSM3PhaseValues(const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double rpm_ref, const double i_f, const double T_load, const double B_m, const double C_m, const double R_s, const double L_ls, const double L_mq, const double L_md, double* P, double* I_rms, double* cos_phi, double* S)
        [DllImport("simcore32.dll", EntryPoint = "getSM3PhaseValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetSM3PhaseValues_32(int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double rpm_ref, double i_f, double T_load, double B_m, double C_m, double R_s, double L_ls, double L_mq, double L_md, out double P, out double I_rms, out double cos_phi, out double S);

        [DllImport("simcore64.dll", EntryPoint = "getSM3PhaseValues", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetSM3PhaseValues_64(int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double rpm_ref, double i_f, double T_load, double B_m, double C_m, double R_s, double L_ls, double L_mq, double L_md, out double P, out double I_rms, out double cos_phi, out double S);


        // int simSM3Phase(const int handle, const int job, const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double v_fd, const double T_load, const double P, const double B_m, const double C_m, const double J, const double R_s, const double L_ls, const double L_lfd, const double R_kd, const double L_lkd, const double R_kq1, const double L_lkq1, const double R_kq2, const double L_lkq2, const double L_mq, const double L_md, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        [DllImport("simcore32.dll", EntryPoint = "simSM3Phase", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimSM3Phase_32(int handle, int job, int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double v_fd, double T_load, double P, double B_m, double C_m, double J, double R_s, double L_ls, double L_lfd, double R_kd, double L_lkd, double R_kq1, double L_lkq1, double R_kq2, double L_lkq2, double L_mq, double L_md, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);

        [DllImport("simcore64.dll", EntryPoint = "simSM3Phase", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimSM3Phase_64(int handle, int job, int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double v_fd, double T_load, double P, double B_m, double C_m, double J, double R_s, double L_ls, double L_lfd, double R_kd, double L_lkd, double R_kq1, double L_lkq1, double R_kq2, double L_lkq2, double L_mq, double L_md, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);


        // int simCapacitorMotor(const int handle, const int job, const double U_ref, const double freq, const double T_load, const double P, const double B_m, const double C_m, const double J, const double N_r, const double C_B, const double R_s, const double L_ls, const double R_r, const double L_lr, const double L_ms, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        [DllImport("simcore32.dll", EntryPoint = "simCapacitorMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimCapacitorMotor_32(int handle, int job, double U_ref, double freq, double T_load, double P, double B_m, double C_m, double J, double N_r, double C_B, double R_s, double L_ls, double R_r, double L_lr, double L_ms, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);

        [DllImport("simcore64.dll", EntryPoint = "simCapacitorMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int SimCapacitorMotor_64(int handle, int job, double U_ref, double freq, double T_load, double P, double B_m, double C_m, double J, double N_r, double C_B, double R_s, double L_ls, double R_r, double L_lr, double L_ms, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);


        // int getParameterOf_DC_Motor_PermanentMagnet(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double C_m, double* R_a, double* k, double* B_m)
        [DllImport("simcore32.dll", EntryPoint = "getParameterOf_DC_Motor_PermanentMagnet", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_Motor_PermanentMagnet_32(double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double C_m, out double R_a, out double k, out double B_m);

        [DllImport("simcore64.dll", EntryPoint = "getParameterOf_DC_Motor_PermanentMagnet", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_Motor_PermanentMagnet_64(double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double C_m, out double R_a, out double k, out double B_m);


        // int getParameterOf_DC_ShuntMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double U_f_ref, const double i_f_ref, const double C_m, double* R_f, double* R_a, double* L_af, double* B_m)
        [DllImport("simcore32.dll", EntryPoint = "getParameterOf_DC_ShuntMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_ShuntMotor_32(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double U_f_ref, double i_f_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);

        [DllImport("simcore64.dll", EntryPoint = "getParameterOf_DC_ShuntMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_ShuntMotor_64(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double U_f_ref, double i_f_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);


        // int getParameterOf_DC_SeriesMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double C_m, double* R_f, double* R_a, double* L_af, double* B_m)
        [DllImport("simcore32.dll", EntryPoint = "getParameterOf_DC_SeriesMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_SeriesMotor_32(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);

        [DllImport("simcore64.dll", EntryPoint = "getParameterOf_DC_SeriesMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_DC_SeriesMotor_64(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);


        // int getParameterOf_UniversalMotor(const int voltageType, const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double freq, const double UAC_UDC, const double C_m, double* R, double* L_af, double* L, double* B_m)
        [DllImport("simcore32.dll", EntryPoint = "getParameterOf_UniversalMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_UniversalMotor_32(int voltageType, double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double freq, double UAC_UDC, double C_m, out double R, out double L_af, out double L, out double B_m);

        [DllImport("simcore64.dll", EntryPoint = "getParameterOf_UniversalMotor", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetParameterOf_UniversalMotor_64(int voltageType, double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double freq, double UAC_UDC, double C_m, out double R, out double L_af, out double L, out double B_m);


        // int parseGrafcetVariable(const char* buffer)
        [DllImport("simcore32.dll", EntryPoint = "parseGrafcetVariable", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetVariable_32([MarshalAs(UnmanagedType.LPStr)] string buffer);

        [DllImport("simcore64.dll", EntryPoint = "parseGrafcetVariable", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetVariable_64([MarshalAs(UnmanagedType.LPStr)] string buffer);


        // int parseGrafcetRelation(const char* buffer, char** parsedVariables)
        [DllImport("simcore32.dll", EntryPoint = "parseGrafcetRelation", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetRelation_32([MarshalAs(UnmanagedType.LPStr)] string buffer, out IntPtr parsedVariables);

        [DllImport("simcore64.dll", EntryPoint = "parseGrafcetRelation", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetRelation_64([MarshalAs(UnmanagedType.LPStr)] string buffer, out IntPtr parsedVariables);


        // int parseGrafcetForcingControl(const char* buffer)
        [DllImport("simcore32.dll", EntryPoint = "parseGrafcetForcingControl", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetForcingControl_32([MarshalAs(UnmanagedType.LPStr)] string buffer);

        [DllImport("simcore64.dll", EntryPoint = "parseGrafcetForcingControl", CallingConvention = CallingConvention.Cdecl)]
        static extern int ParseGrafcetForcingControl_64([MarshalAs(UnmanagedType.LPStr)] string buffer);


        // int	initMeasuringInstrument(const int instanceID, const int instrumentId, const int measuringType, const double timeInterval, const int pot1, const int flow1, const int pot2, const int flow2, const int pot3, const int flow3)
        [DllImport("simcore32.dll", EntryPoint = "initMeasuringInstrument", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitMeasuringInstrument_32(int instanceID, int instrumentId, int measuringType, double timeInterval, int pot1, int flow1, int pot2, int flow2, int pot3, int flow3);

        [DllImport("simcore64.dll", EntryPoint = "initMeasuringInstrument", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitMeasuringInstrument_64(int instanceID, int instrumentId, int measuringType, double timeInterval, int pot1, int flow1, int pot2, int flow2, int pot3, int flow3);


        // double	getMeasuringInstrumentValue(const int instanceID, const int instrumentId, int* failed)
        [DllImport("simcore32.dll", EntryPoint = "getMeasuringInstrumentValue", CallingConvention = CallingConvention.Cdecl)]
        static extern double GetMeasuringInstrumentValue_32(int instanceID, int instrumentId, out int failed);

        [DllImport("simcore64.dll", EntryPoint = "getMeasuringInstrumentValue", CallingConvention = CallingConvention.Cdecl)]
        static extern double GetMeasuringInstrumentValue_64(int instanceID, int instrumentId, out int failed);


        // int	initPlotter(const int instanceId, const int variableId, const int plotterId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double scaleFactor, const int viewportType, const double x1_viewport, const double x2_viewport, const int autoscaleHeight, const double y1_viewport, const double y2_viewport, const double eps, const double y_scale, const double y_offset, const double epsCanvas, const double minDeltaCanvas)
        [DllImport("simcore32.dll", EntryPoint = "initPlotter", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitPlotter_32(int instanceID, int variableId, int plotterId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double scaleFactor, int viewportType, double x1_viewport, double x2_viewport, int autoscaleHeight, double y1_viewport, double y2_viewport, double eps, double y_scale, double y_offset, double epsCanvas, double minDeltaCanvas);

        [DllImport("simcore64.dll", EntryPoint = "initPlotter", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitPlotter_64(int instanceID, int variableId, int plotterId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double scaleFactor, int viewportType, double x1_viewport, double x2_viewport, int autoscaleHeight, double y1_viewport, double y2_viewport, double eps, double y_scale, double y_offset, double epsCanvas, double minDeltaCanvas);


        // int	initOscilloscope(const int instanceID, const int oscilloscopeId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const double eps, const double epsCanvas, const double minDeltaCanvas, const int trigger_channel, const int trigger_type, const double  trigger_level, const int variableId1, const double y_amp1, const double y_offset1, const int variableId2, const double y_amp2, const double y_offset2, const int variableId3, const double y_amp3, const double y_offset3, const int variableId4, const double y_amp4, const double y_offset4, const int optionsBitArray)
        [DllImport("simcore32.dll", EntryPoint = "initOscilloscope", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitOscilloscope_32(int instanceID, int oscilloscopeId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, double eps, double epsCanvas, double minDeltaCanvas, int trigger_channel, int trigger_type, double trigger_level, int variableId1, double y_amp1, double y_offset1, int variableId2, double y_amp2, double y_offset2, int variableId3, double y_amp3, double y_offset3, int variableId4, double y_amp4, double y_offset4, int optionsBitArray);

        [DllImport("simcore64.dll", EntryPoint = "initOscilloscope", CallingConvention = CallingConvention.Cdecl)]
        static extern int InitOscilloscope_64(int instanceID, int oscilloscopeId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, double eps, double epsCanvas, double minDeltaCanvas, int trigger_channel, int trigger_type, double trigger_level, int variableId1, double y_amp1, double y_offset1, int variableId2, double y_amp2, double y_offset2, int variableId3, double y_amp3, double y_offset3, int variableId4, double y_amp4, double y_offset4, int optionsBitArray);


        // int	setPlotterViewport(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas, const double scaleFactor, const double x1, const double y1, const double x2, const double y2, const int viewportType, const int autoscaleHeight)
        [DllImport("simcore32.dll", EntryPoint = "setPlotterViewport", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetPlotterViewport_32(int instanceID, int plotterId, double widthCanvas, double heightCanvas, double scaleFactor, double x1, double y1, double x2, double y2, int viewportType, int autoscaleHeight);

        [DllImport("simcore64.dll", EntryPoint = "setPlotterViewport", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetPlotterViewport_64(int instanceID, int plotterId, double widthCanvas, double heightCanvas, double scaleFactor, double x1, double y1, double x2, double y2, int viewportType, int autoscaleHeight);


        // int	resizePlotter(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas)
        [DllImport("simcore32.dll", EntryPoint = "resizePlotter", CallingConvention = CallingConvention.Cdecl)]
        static extern int ResizePlotter_32(int instanceID, int plotterId, double widthCanvas, double heightCanvas);

        [DllImport("simcore64.dll", EntryPoint = "resizePlotter", CallingConvention = CallingConvention.Cdecl)]
        static extern int ResizePlotter_64(int instanceID, int plotterId, double widthCanvas, double heightCanvas);


        // int	 setOscilloscopeOptions(const int instanceID, const int oscilloscopeId, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const int trigger_channel, const int trigger_type, const double trigger_level, const double y_amp1, const double y_offset1, const double y_amp2, const double y_offset2, const double y_amp3, const double y_offset3, const double y_amp4, const double y_offset4, const int optionsBitArray)
        [DllImport("simcore32.dll", EntryPoint = "setOscilloscopeOptions", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetOscilloscopeOptions_32(int instanceID, int oscilloscopeId, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, int trigger_channel, int trigger_type, double trigger_level, double y_amp1, double y_offset1, double y_amp2, double y_offset2, double y_amp3, double y_offset3, double y_amp4, double y_offset4, int optionsBitArray);

        [DllImport("simcore64.dll", EntryPoint = "setOscilloscopeOptions", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetOscilloscopeOptions_64(int instanceID, int oscilloscopeId, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, int trigger_channel, int trigger_type, double trigger_level, double y_amp1, double y_offset1, double y_amp2, double y_offset2, double y_amp3, double y_offset3, double y_amp4, double y_offset4, int optionsBitArray);


        // int	setPlotterScaleFactor(const int instanceID, const int numOfPlotters, const int* plotterIds, const double scaleFactor)
        [DllImport("simcore32.dll", EntryPoint = "setPlotterScaleFactor", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetPlotterScaleFactor_32(int instanceID, int numOfPlotters, int[] plotterIds, double scaleFactor);

        [DllImport("simcore64.dll", EntryPoint = "setPlotterScaleFactor", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetPlotterScaleFactor_64(int instanceID, int numOfPlotters, int[] plotterIds, double scaleFactor);


        // int	getPlotterPoints(const int instanceID, int* numOfPlotters, const int* plotterIds, int* pointsArraySize, double** pointsArray, double** boxesArray)
        [DllImport("simcore32.dll", EntryPoint = "getPlotterPoints", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetPlotterPoints_32(int instanceID, ref int numOfPlotters, int[] plotterIds, out int pointsArraySize, out IntPtr pointsArrayPtr, out IntPtr boxesArrayPtr);

        [DllImport("simcore64.dll", EntryPoint = "getPlotterPoints", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetPlotterPoints_64(int instanceID, ref int numOfPlotters, int[] plotterIds, out int pointsArraySize, out IntPtr pointsArrayPtr, out IntPtr boxesArrayPtr);


        // int	getOscilloscopePoints(const int instanceID, const int oscilloscopeId, int * pointsArraySize, double ** pointsArray)
        [DllImport("simcore32.dll", EntryPoint = "getOscilloscopePoints", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetOscilloscopePoints_32(int instanceID, int oscilloscopeId, out int pointsArraySize, out IntPtr pointsArrayPtr);

        [DllImport("simcore64.dll", EntryPoint = "getOscilloscopePoints", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetOscilloscopePoints_64(int instanceID, int oscilloscopeId, out int pointsArraySize, out IntPtr pointsArrayPtr);


        // int	getClosestPoint(int instanceID, int plotterId, double x_canvas, double *y_canvas, double *x, double *y)
        [DllImport("simcore32.dll", EntryPoint = "getClosestPoint", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetClosestPoint_32(int instanceID, int plotterId, double x_canvas, out double y_canvas, out double x, out double y);

        [DllImport("simcore64.dll", EntryPoint = "getClosestPoint", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetClosestPoint_64(int instanceID, int plotterId, double x_canvas, out double y_canvas, out double x, out double y);


        // void	checkPlottersForSimplifications(const int instanceID)
        [DllImport("simcore32.dll", EntryPoint = "checkPlottersForSimplifications", CallingConvention = CallingConvention.Cdecl)]
        static extern void CheckPlottersForSimplifications_32(int instanceID);

        [DllImport("simcore64.dll", EntryPoint = "checkPlottersForSimplifications", CallingConvention = CallingConvention.Cdecl)]
        static extern void CheckPlottersForSimplifications_64(int instanceID);


        // int createAlgorithmCppHeaderFile(const int wspaceID, const char* headerFilename)
        [DllImport("simcore32.dll", EntryPoint = "createAlgorithmCppHeaderFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateAlgorithmCppHeaderFile_32(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string headerFilename);

        [DllImport("simcore64.dll", EntryPoint = "createAlgorithmCppHeaderFile", CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateAlgorithmCppHeaderFile_64(int wspaceID, [MarshalAs(UnmanagedType.LPStr)] string headerFilename);


        // int getSystemState(const int instanceID, double** systemStateArray)
        [DllImport("simcore32.dll", EntryPoint = "getSystemState", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetSystemState_32(int instanceID, [Out] out IntPtr systemStateArray);

        [DllImport("simcore64.dll", EntryPoint = "getSystemState", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetSystemState_64(int instanceID, [Out] out IntPtr systemStateArray);


        // int setSystemState(const int instanceID, const double* systemStateArray)
        [DllImport("simcore32.dll", EntryPoint = "setSystemState", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSystemState_32(int instanceID, double[] systemStateArray);

        [DllImport("simcore64.dll", EntryPoint = "setSystemState", CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSystemState_64(int instanceID, double[] systemStateArray);


        // void* getMoFnHandle(const char* moFnName)
        [DllImport("simcore32.dll", EntryPoint = "getMoFnHandle", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetMoFnHandle_32([MarshalAs(UnmanagedType.LPStr)] string moFnName);

        [DllImport("simcore64.dll", EntryPoint = "getMoFnHandle", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetMoFnHandle_64([MarshalAs(UnmanagedType.LPStr)] string moFnName);

        // int test(const int i)
        [DllImport("simcore32.dll", EntryPoint = "test", CallingConvention = CallingConvention.Cdecl)]
        static extern int Test_32(int i);

        [DllImport("simcore64.dll", EntryPoint = "test", CallingConvention = CallingConvention.Cdecl)]
        static extern int Test_64(int i);

        #endregion

        // return types could be: IntPtr, double, System.UIntPtr, and System.String
        #region C# Delegate

        //----------------
        #region LoadXmlFile
        // int loadXmlFile(const char* xmlfile)
        public delegate int LoadXmlFileDelegate(string xmlfile);
        #endregion

        #region GetElementValue
        // const char* getElementValue(const int xmlID, const char* elementname, const int elementNo)
        delegate IntPtr GetElementValueDelegate(int xmlID, string elementname, int elementNo);
        #endregion

        #region GetAttributeValue
        // const char* getAttributeValue(const int xmlID, const char* elementname, const int elementNo, const char* attributename)
        delegate IntPtr GetAttributeValueDelegate(int xmlID, string elementname, int elementNo, string attributename);
        #endregion

        #region DeleteXml
        // bool deleteXml(const int xmlID)
        public delegate int DeleteXmlDelegate(int xmlID);
        #endregion

        #region CreateNewWorkspace
        // int createNewWorkspace(void)
        public delegate int CreateNewWorkspaceDelegate();
        #endregion

        #region AddModelicaPath
        // int addModelicaPath(const int wspaceID, const char* path)
        public delegate int AddModelicaPathDelegate(int wspaceID, string path);
        #endregion

        #region SetModelicaDefaultLibraryVersion
        // int setModelicaDefaultLibraryVersion(int wspaceID, const char* version)
        public delegate int SetModelicaDefaultLibraryVersionDelegate(int wspaceID, string version);
        #endregion

        #region GetErrorString
        // const char* getErrorString(const int wspaceID)
        delegate IntPtr GetErrorStringDelegate(int wspaceID);
        #endregion

        #region DeleteWorkspace
        // int deleteWorkspace(const int wspaceID)
        public delegate int DeleteWorkspaceDelegate(int wspaceID);
        #endregion

        #region GetMoPrecompiledDllGuid
        // const char* getMoPrecompiledDllGuid(const int wspaceID)
        delegate IntPtr GetMoPrecompiledDllGuidDelegate(int wspaceID);
        #endregion

        #region GetDllPrecompiledDllGuid
        // const char* getDllPrecompiledDllGuid(void)
        delegate IntPtr GetDllPrecompiledDllGuidDelegate();
        #endregion

        #region LoadFile
        // int loadFile(const int wspaceID, const char* stringOrFilename, int isFilename)
        public delegate int LoadFileDelegate(int wspaceID, string stringOrFilename, int isFilename);
        #endregion

        #region DeleteClass
        // int deleteClass(const int wspaceID, const char* classname)
        public delegate int DeleteClassDelegate(int wspaceID, string classname);
        #endregion

        #region InstantiateModel
        // int instantiateModel(const int wspaceID, const char* classname)
        public delegate int InstantiateModelDelegate(int wspaceID, string classname);
        #endregion

        #region CreateVarMapFile
        // int createVarMapFile(const int wspaceID, const char *filename)
        public delegate int CreateVarMapFileDelegate(int instanceID, string filename);
        #endregion

        #region SetVarsToWatch
        // int setVarsToWatch(const int wspaceID, const char *varsToWatch)
        public delegate int SetVarsToWatchDelegate(int instanceID, string varsToWatch);
        #endregion

        #region DeleteInstance
        // int deleteInstance(const int instanceID)
        public delegate int DeleteInstanceDelegate(int instanceID);
        #endregion

        #region CreateAlgorithmCppHeaderFile
        // int createAlgorithmCppHeaderFile(const int wspaceID, const char* headerFilename)
        public delegate int CreateAlgorithmCppHeaderFileDelegate(int wspaceID, string headerFilename);
        #endregion

        #region SetSimOptions
        // int setSimOptions(const int instanceID, const enum IntegratorMethod method, const double relTol, const double absTol, const double hmax, const double outputInterval, const double tEnd)
        public delegate int SetSimOptionsDelegate(int instanceID, IntegratorMethod method, double relTol, double absTol, double hmax, double outputInterval, double tEnd);
        #endregion

        #region SetSimStartTime
        // int setSimStartTime(const int instanceID, const double _t_start
        public delegate int SetSimStartTimeDelegate(int instanceID, double tStart);
        #endregion

        #region InitOutput
        // int initOutput(const int instanceID, const int maxNumOfStoredResults, const int maxNumOfOutputs, const char* varMap, const int isFilename, int &intOffset, double** infoArray, int* infoArraySize, double** realArray, int* realArraySize, int** intArray, int* intArraySize)
        public delegate int InitOutputDelegate(int instanceID, int maxNumOfStoredResults, int maxNumOfOutputs, string varMap, int isFilename, out int intOffset, out IntPtr infoArray, out int infoArraySize, out IntPtr realArray, out int realArraySize, out IntPtr intArray, out int intArraySize);
        #endregion

        #region ReadResults
        // int readResults(const int instanceID, const double tIn, const double timeout, int* numOfOutputs, double* tOut, int* eventOccurred)
        public delegate int ReadResultsDelegate(int instanceID, double tIn, double timeout, ref int numOfOutputs, out double tOut, out int eventOccurred);
        #endregion

        #region WriteResultsAfterSimulationEnd
        // int writeResultsAfterSimulationEnd(const int instanceID, const char* filename, const double maxLogTime)
        public delegate int WriteResultsAfterSimulationEndDelegate(int instanceID, string filename, double maxLogTime);
        #endregion

        #region StartSimulation
        // int startSimulation(const int instanceID)
        public delegate int StartSimulationDelegate(int instanceID);
        #endregion

        #region StopSimulation
        // int stopSimulation(const int instanceID)
        public delegate int StopSimulationDelegate(int instanceID);
        #endregion

        #region PauseSimulation
        // int pauseSimulation(const int instanceID)
        public delegate int PauseSimulationDelegate(int instanceID);
        #endregion

        #region ChangeValues
        // int changeValues(const int instanceID, double* time, const int* realIds, const double *realValues, const int numOfReals, const int* intIds, const int *intValues, const int numOfInts)
        public delegate int ChangeValuesDelegate(int instanceID, ref double time, int[] realIds, double[] realValues, int numOfReals, int[] intIds, int[] intValues, int numOfInts);
        #endregion

        #region GetASIM3PhaseValues
        // int getASIM3PhaseValues(const int connType, const int P, const double U_ref_, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ms, const double L_ls, const double L_lr, const double rpm, double* T, double* I_rms, double* cos_phi, double* S)
        public delegate int GetASIM3PhaseValuesDelegate(int connType, int P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ms, double L_ls, double L_lr, double rpm, out double T, out double I_rms, out double cos_phi, out double S);
        #endregion

        #region SimASIM3Phase
        // int simASIM3Phase(const int handle, const int job, const int connType, const double P, const double U_ref, const double freq, const double B_m, const double C_m, const double R_s, const double R_r, const double L_ls, const double L_lr, const double L_ms, const double J, const double T_load, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        public delegate int SimASIM3PhaseDelegate(int handle, int job, int connType, double P, double U_ref, double freq, double B_m, double C_m, double R_s, double R_r, double L_ls, double L_lr, double L_ms, double J, double T_load, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);
        #endregion

        #region GetSM3PhaseValues
        // int getSM3PhaseValues(const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double rpm_ref, const double i_f, const double T_load, const double B_m, const double C_m, const double R_s, const double L_ls, const double L_mq, const double L_md, double* P, double* I_rms, double* cos_phi, double* S)
        public delegate int GetSM3PhaseValuesDelegate(int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double rpm_ref, double i_f, double T_load, double B_m, double C_m, double R_s, double L_ls, double L_mq, double L_md, out double P, out double I_rms, out double cos_phi, out double S);
        #endregion

        #region SimSM3Phase
        // int simSM3Phase(const int handle, const int job, const int connType, const double U_a_ref, const double freq, const double U_f_max, const double i_f_max, const double IfN_Ifmax, const double v_fd, const double T_load, const double P, const double B_m, const double C_m, const double J, const double R_s, const double L_ls, const double L_lfd, const double R_kd, const double L_lkd, const double R_kq1, const double L_lkq1, const double R_kq2, const double L_lkq2, const double L_mq, const double L_md, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        public delegate int SimSM3PhaseDelegate(int handle, int job, int connType, double U_a_ref, double freq, double U_f_max, double i_f_max, double IfN_Ifmax, double v_fd, double T_load, double P, double B_m, double C_m, double J, double R_s, double L_ls, double L_lfd, double R_kd, double L_lkd, double R_kq1, double L_lkq1, double R_kq2, double L_lkq2, double L_mq, double L_md, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);
        #endregion

        #region SimCapacitorMotor
        // int simCapacitorMotor(const int handle, const int job, const double U_ref, const double freq, const double T_load, const double P, const double B_m, const double C_m, const double J, const double N_r, const double C_B, const double R_s, const double L_ls, const double R_r, const double L_lr, const double L_ms, double* time, double* rpm, double* rmp_max, double* rmp_min, double* I_rms, double* phi_average)
        public delegate int SimCapacitorMotorDelegate(int handle, int job, double U_ref, double freq, double T_load, double P, double B_m, double C_m, double J, double N_r, double C_B, double R_s, double L_ls, double R_r, double L_lr, double L_ms, out double time, out double rpm, out double rmp_max, out double rmp_min, out double I_rms, out double S, out double cos_phi);
        #endregion

        #region GetParameterOf_DC_Motor_PermanentMagnet
        // int getParameterOf_DC_Motor_PermanentMagnet(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double C_m, double* R_a, double* k, double* B_m)
        public delegate int GetParameterOf_DC_Motor_PermanentMagnetDelegate(double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double C_m, out double R_a, out double k, out double B_m);
        #endregion

        #region GetParameterOf_DC_ShuntMotor
        // int getParameterOf_DC_ShuntMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double U_f_ref, const double i_f_ref, const double C_m, double* R_f, double* R_a, double* L_af, double* B_m)
        public delegate int GetParameterOf_DC_ShuntMotorDelegate(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double U_f_ref, double i_f_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);
        #endregion

        #region GetParameterOf_DC_SeriesMotor
        // int getParameterOf_DC_SeriesMotor(const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_a_ref, const double i_a_ref, const double C_m, double* R_f, double* R_a, double* L_af, double* B_m)
        public delegate int GetParameterOf_DC_SeriesMotorDelegate(double P_out_ref, double rpm_ref, double n0_nN, double U_a_ref, double i_a_ref, double C_m, out double R_f, out double R_a, out double L_af, out double B_m);
        #endregion

        #region GetParameterOf_UniversalMotor
        // int getParameterOf_UniversalMotor(const int voltageType, const double P_out_ref, const double rpm_ref, const double n0_nN, const double U_ref, const double i_ref, const double freq, const double UAC_UDC, const double C_m, double* R, double* L_af, double* L, double* B_m)
        public delegate int GetParameterOf_UniversalMotorDelegate(int voltageType, double P_out_ref, double rpm_ref, double n0_nN, double U_ref, double i_ref, double freq, double UAC_UDC, double C_m, out double R, out double L_af, out double L, out double B_m);
        #endregion

        #region ParseGrafcetVariable
        // int parseGrafcetVariable(const char* buffer)
        public delegate int ParseGrafcetVariableDelegate([MarshalAs(UnmanagedType.LPStr)] string buffer);
        #endregion

        #region ParseGrafcetRelation
        // int parseGrafcetRelation(const char* buffer, char** parsedVariables)
        public delegate int ParseGrafcetRelationDelegate([MarshalAs(UnmanagedType.LPStr)] string buffer, out IntPtr parsedVariables);
        #endregion

        #region ParseGrafcetForcingControlt
        // int parseGrafcetForcingControl(const char* buffer)
        public delegate int ParseGrafcetForcingControltDelegate([MarshalAs(UnmanagedType.LPStr)]  string buffer);
        #endregion

        #region InitMeasuringInstrument
        // int	initMeasuringInstrument(const int instanceID, const int instrumentId, const int measuringType, const double timeInterval, const int pot1, const int flow1, const int pot2, const int flow2, const int pot3, const int flow3)
        public delegate int InitMeasuringInstrumentDelegate(int instanceID, int instrumentId, int measuringType, double timeInterval, int pot1, int flow1, int pot2, int flow2, int pot3, int flow3);
        #endregion

        #region GetMeasuringInstrumentValue
        // double	getMeasuringInstrumentValue(const int instanceID, const int instrumentId, int* failed)
        public delegate double GetMeasuringInstrumentValueDelegate(int instanceID, int instrumentId, out int failed);
        #endregion

        #region InitPlotter
        // int	initPlotter(const int instanceId, const int variableId, const int plotterId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double scaleFactor, const int viewportType, const double x1_viewport, const double x2_viewport, const int autoscaleHeight, const double y1_viewport, const double y2_viewport, const double eps, const double y_scale, const double y_offset, const double epsCanvas, const double minDeltaCanvas)
        public delegate int InitPlotterDelegate(int instanceID, int variableId, int plotterId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double scaleFactor, int viewportType, double x1_viewport, double x2_viewport, int autoscaleHeight, double y1_viewport, double y2_viewport, double eps, double y_scale, double y_offset, double epsCanvas, double minDeltaCanvas);
        #endregion

        #region InitOscilloscope
        // int	 initOscilloscope(const int instanceID, const int oscilloscopeId, const int maxNumOfPoints, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const double eps, const double epsCanvas, const double minDeltaCanvas, const int trigger_channel, const int trigger_type, const double  trigger_level, const int variableId1, const double y_amp1, const double y_offset1, const int variableId2, const double y_amp2, const double y_offset2, const int variableId3, const double y_amp3, const double y_offset3, const int variableId4, const double y_amp4, const double y_offset4, const int optionsBitArray)
        public delegate int InitOscilloscopeDelegate(int instanceID, int oscilloscopeId, int maxNumOfPoints, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, double eps, double epsCanvas, double minDeltaCanvas, int trigger_channel, int trigger_type, double trigger_level, int variableId1, double y_amp1, double y_offset1, int variableId2, double y_amp2, double y_offset2, int variableId3, double y_amp3, double y_offset3, int variableId4, double y_amp4, double y_offset4, int optionsBitArray);
        #endregion

        #region SetPlotterViewport
        // int	setPlotterViewport(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas, const double scaleFactor, const double x1, const double y1, const double x2, const double y2, const int viewportType, const int autoscaleHeight)
        public delegate int SetPlotterViewportDelegate(int instanceID, int plotterId, double widthCanvas, double heightCanvas, double scaleFactor, double x1, double y1, double x2, double y2, int viewportType, int autoscaleHeight);
        #endregion

        #region ResizePlotter
        // int	resizePlotter(const int instanceID, const int plotterId, const double widthCanvas, const double heightCanvas)
        public delegate int ResizePlotterDelegate(int instanceID, int plotterId, double widthCanvas, double heightCanvas);
        #endregion

        #region SetOscilloscopeOptions
        // int	 setOscilloscopeOptions(const int instanceID, const int oscilloscopeId, const double widthCanvas, const double heightCanvas, const double x_max, const double x_offset, const double scaleFactor, const int trigger_channel, const int trigger_type, const double trigger_level, const double y_amp1, const double y_offset1, const double y_amp2, const double y_offset2, const double y_amp3, const double y_offset3, const double y_amp4, const double y_offset4, const int optionsBitArray)
        public delegate int SetOscilloscopeOptionsDelegate(int instanceID, int oscilloscopeId, double widthCanvas, double heightCanvas, double x_max, double x_offset, double scaleFactor, int trigger_channel, int trigger_type, double trigger_level, double y_amp1, double y_offset1, double y_amp2, double y_offset2, double y_amp3, double y_offset3, double y_amp4, double y_offset4, int optionsBitArray);
        #endregion

        #region SetPlotterScaleFactor
        // int	setPlotterScaleFactor(const int instanceID, const int numOfPlotters, const int* plotterIds, const double scaleFactor)
        public delegate int SetPlotterScaleFactorDelegate(int instanceID, int numOfPlotters, int[] plotterIds, double scaleFactor);
        #endregion

        #region GetPlotterPoints
        // int	getPlotterPoints(const int instanceID, int* numOfPlotters, const int* plotterIds, int* pointsArraySize, double** pointsArray, double** boxesArray)
        public delegate int GetPlotterPointsDelegate(int instanceID, ref int numOfPlotters, int[] plotterIds, out int pointsArraySize, out IntPtr pointsArrayPtr, out IntPtr boxesArrayPtr);
        #endregion

        #region GetOscilloscopePoints
        // int	getOscilloscopePoints(const int instanceID, const int oscilloscopeId, int * pointsArraySize, double ** pointsArray)
        public delegate int GetOscilloscopePointsDelegate(int instanceID, int oscilloscopeId, out int pointsArraySize, out IntPtr pointsArrayPtr);
        #endregion

        #region GetClosestPoint
        // int	getClosestPoint(int instanceID, int plotterId, double x_canvas, double *y_canvas, double *x, double *y)
        public delegate int GetClosestPointDelegate(int instanceID, int plotterId, double x_canvas, out double y_canvas, out double x, out double y);
        #endregion

        #region CheckPlottersForSimplifications
        // void  checkPlottersForSimplifications(const int instanceID)
        public delegate void CheckPlottersForSimplificationsDelegate(int instanceID);
        #endregion

        #region GetSystemState
        // int getSystemState(const int instanceID, double** systemStateArray)
        public delegate int GetSystemStateDelegate(int instanceID, [Out] out IntPtr systemStateArray);
        #endregion

        #region SetSystemState
        // int setSystemState(const int instanceID, const double* systemStateArray)
        public delegate int SetSystemStateDelegate(int instanceID, double[] systemStateArray);
        #endregion

        #region GetMoFuncHandle
        // void* getMoFnHandle(const char* moFnName)
        public delegate IntPtr GetMoFnHandleDelegate([MarshalAs(UnmanagedType.LPStr)] string moFnName);
        #endregion

        #region test
        // int test(const int i)
        public delegate int TestDelegate(int i);
        #endregion

        #endregion

        #region private Delegate Objects
        // these objects are used to map calls from the dotNet Framework clients. e.g. C# WPF GUI calls those functions:
        static GetElementValueDelegate GetElementValue2 = null;
        static GetAttributeValueDelegate GetAttributeValue2 = null;

        static GetErrorStringDelegate GetErrorString2 = null;

        static GetMoPrecompiledDllGuidDelegate GetMoPrecompiledDllGuid2 = null;
        static GetDllPrecompiledDllGuidDelegate GetDllPrecompiledDllGuid2 = null;

        #endregion

        #region public Delegate Objects
        // these objects are used to map calls to the machine code provided in the simcore_Xbit.dll. e.g. CppInterface.LoadXmlFile.
        public static LoadXmlFileDelegate LoadXmlFile = null;
        public static DeleteXmlDelegate DeleteXml = null;
        public static CreateNewWorkspaceDelegate CreateNewWorkspace = null;
        public static AddModelicaPathDelegate AddModelicaPath = null;
        public static SetModelicaDefaultLibraryVersionDelegate SetModelicaDefaultLibraryVersion = null;
        public static DeleteWorkspaceDelegate DeleteWorkspace = null;
        public static LoadFileDelegate LoadFile = null;
        public static DeleteClassDelegate DeleteClass = null;
        public static InstantiateModelDelegate InstantiateModel = null;
        public static CreateVarMapFileDelegate CreateVarMapFile = null;
        public static SetVarsToWatchDelegate SetVarsToWatch = null;
        public static DeleteInstanceDelegate DeleteInstance = null;
        public static CreateAlgorithmCppHeaderFileDelegate CreateAlgorithmCppHeaderFile = null;
        public static SetSimOptionsDelegate SetSimOptions = null;
        public static SetSimStartTimeDelegate SetSimStartTime = null;
        public static InitOutputDelegate InitOutput = null;
        public static ReadResultsDelegate ReadResults = null;
        public static WriteResultsAfterSimulationEndDelegate WriteResultsAfterSimulationEnd = null;
        public static StartSimulationDelegate StartSimulation = null;
        public static StopSimulationDelegate StopSimulation = null;
        public static PauseSimulationDelegate PauseSimulation = null;
        public static ChangeValuesDelegate ChangeValues = null;
        public static GetASIM3PhaseValuesDelegate GetASIM3PhaseValues = null;
        public static SimASIM3PhaseDelegate SimASIM3Phase = null;
        public static GetSM3PhaseValuesDelegate GetSM3PhaseValues = null;
        public static SimSM3PhaseDelegate SimSM3Phase = null;
        public static SimCapacitorMotorDelegate SimCapacitorMotor = null;
        public static GetParameterOf_DC_Motor_PermanentMagnetDelegate GetParameterOf_DC_Motor_PermanentMagnet = null;
        public static GetParameterOf_DC_ShuntMotorDelegate GetParameterOf_DC_ShuntMotor = null;
        public static GetParameterOf_DC_SeriesMotorDelegate GetParameterOf_DC_SeriesMotor = null;
        public static GetParameterOf_UniversalMotorDelegate GetParameterOf_UniversalMotor = null;
        public static ParseGrafcetVariableDelegate ParseGrafcetVariable = null;
        public static ParseGrafcetRelationDelegate ParseGrafcetRelation2 = null;
        public static ParseGrafcetForcingControltDelegate ParseGrafcetForcingControl = null;
        public static InitMeasuringInstrumentDelegate InitMeasuringInstrument = null;
        public static GetMeasuringInstrumentValueDelegate GetMeasuringInstrumentValue = null;
        public static InitPlotterDelegate InitPlotter = null;
        public static InitOscilloscopeDelegate InitOscilloscope = null;
        public static SetPlotterViewportDelegate SetPlotterViewport = null;
        public static ResizePlotterDelegate ResizePlotter = null;
        public static SetOscilloscopeOptionsDelegate SetOscilloscopeOptions = null;
        public static SetPlotterScaleFactorDelegate SetPlotterScaleFactor = null;
        public static GetPlotterPointsDelegate GetPlotterPoints = null;
        public static GetOscilloscopePointsDelegate GetOscilloscopePoints = null;
        public static GetClosestPointDelegate GetClosestPoint = null;
        public static CheckPlottersForSimplificationsDelegate CheckPlottersForSimplifications = null;
        public static GetSystemStateDelegate GetSystemState = null;
        public static SetSystemStateDelegate SetSystemState = null;
        public static GetMoFnHandleDelegate GetMoFnHandle = null;

        public static TestDelegate test = null;
        #endregion

        /// <summary>
        /// Valid is true once the native library was found and its check function returned 1. Check
        /// it before calling any public delegate field.
        /// </summary>
        public static bool Valid
        {
            get
            {
                return valid;
            }
        }
        /// <summary>
        /// This is static state written only by the static constructor, which the runtime runs at
        /// most once per AppDomain.
        /// </summary>
        private static bool valid = false;

        #region CppInterface Constructor
        /// <summary>
        /// Loads the correct dll for the client device and binds the delegate objects to the imported dll-functions, which may then be called from C#.
        /// </summary>
        static CppInterface()
        {
            // The flag is cleared first so that any early return below leaves Valid false; callers
            // should test Valid before invoking any public delegate, because on a failed check
            // every delegate field stays null and calling one throws NullReferenceException.
            valid = false;
            try
            {
                // Only the library matching the process bitness is ever touched. DllImport binds
                // lazily, so the unused simcore32.dll or simcore64.dll never has to be present or
                // loadable, and referencing its externs only here keeps it that way.
                if (Environment.Is64BitProcess)
                {
                    #region Import dll-functions of 64Bit DLL

                    // check if the dll is OK:
                    try
                    {
                        // The probe call is the first point where the native library is actually
                        // loaded. A missing file, a wrong-bitness file or a missing entry point
                        // throws here rather than later inside a caller's simulation code.
                        if (1 != CheckSimcoreDll_64())
                        {
                            // Any return value other than 1 is treated as a failed check; all
                            // delegates then stay null and Valid stays false.
                            return;
                        }

                        // Valid is set before the delegates are bound. If a later binding throws,
                        // the outer catch swallows it and Valid reads true while some delegate
                        // fields remain null.
                        valid = true;
                    }
                    catch
                    {
                        // Load failures such as DllNotFoundException, BadImageFormatException or
                        // EntryPointNotFoundException are absorbed here so the static constructor
                        // never throws; a throwing static constructor would make every later use
                        // of the type fail with TypeInitializationException.
                        return;
                    }

                    // map to dll-module:
                    LoadXmlFile = new LoadXmlFileDelegate(LoadXmlFile_64);
                    // The string-returning entry points go into private delegates and are exposed
                    // only through the wrapper methods below, because their native result is a
                    // const char* that must be converted with Marshal.PtrToStringAnsi, and a null
                    // pointer must be handled explicitly.
                    GetElementValue2 = new GetElementValueDelegate(GetElementValue_64);
                    GetAttributeValue2 = new GetAttributeValueDelegate(GetAttributeValue_64);
                    DeleteXml = new DeleteXmlDelegate(DeleteXml_64);

                    CreateNewWorkspace = new CreateNewWorkspaceDelegate(CreateNewWorkspace_64);
                    AddModelicaPath = new AddModelicaPathDelegate(AddModelicaPath_64);
                    SetModelicaDefaultLibraryVersion = new SetModelicaDefaultLibraryVersionDelegate(SetModelicaDefaultLibraryVersion_64);
                    GetErrorString2 = new GetErrorStringDelegate(GetErrorString_64);
                    DeleteWorkspace = new DeleteWorkspaceDelegate(DeleteWorkspace_64);

                    // This binds the extern named GetMoPrecompiledDllGuide_64. Its EntryPoint is
                    // still getMoPrecompiledDllGuid, so the native call is the same as in the
                    // 32-bit branch.
                    GetMoPrecompiledDllGuid2 = new GetMoPrecompiledDllGuidDelegate(GetMoPrecompiledDllGuide_64);
                    GetDllPrecompiledDllGuid2 = new GetDllPrecompiledDllGuidDelegate(GetDllPrecompiledDllGuid_64);

                    LoadFile = new LoadFileDelegate(LoadFile_64);
                    DeleteClass = new DeleteClassDelegate(DeleteClass_64);
                    InstantiateModel = new InstantiateModelDelegate(InstantiateModel_64);
                    CreateVarMapFile = new CreateVarMapFileDelegate(CreateVarMapFile_64);
                    SetVarsToWatch = new SetVarsToWatchDelegate(SetVarsToWatch_64);
                    DeleteInstance = new DeleteInstanceDelegate(DeleteInstance_64);

                    SetSimOptions = new SetSimOptionsDelegate(SetSimOptions_64);
                    SetSimStartTime = new SetSimStartTimeDelegate(SetSimStartTime_64);
                    InitOutput = new InitOutputDelegate(InitOutput_64);
                    ReadResults = new ReadResultsDelegate(ReadResults_64);
                    WriteResultsAfterSimulationEnd = new WriteResultsAfterSimulationEndDelegate(WriteResultsAfterSimulationEnd_64);
                    StartSimulation = new StartSimulationDelegate(StartSimulation_64);
                    StopSimulation = new StopSimulationDelegate(StopSimulation_64);
                    PauseSimulation = new PauseSimulationDelegate(PauseSimulation_64);
                    ChangeValues = new ChangeValuesDelegate(ChangeValues_64);

                    GetASIM3PhaseValues = new GetASIM3PhaseValuesDelegate(GetASIM3PhaseValues_64);
                    SimASIM3Phase = new SimASIM3PhaseDelegate(SimASIM3Phase_64);

                    GetSM3PhaseValues = new GetSM3PhaseValuesDelegate(GetSM3PhaseValues_64);
                    SimSM3Phase = new SimSM3PhaseDelegate(SimSM3Phase_64);

                    SimCapacitorMotor = new SimCapacitorMotorDelegate(SimCapacitorMotor_64);

                    GetParameterOf_DC_Motor_PermanentMagnet = new GetParameterOf_DC_Motor_PermanentMagnetDelegate(GetParameterOf_DC_Motor_PermanentMagnet_64);
                    GetParameterOf_DC_ShuntMotor = new GetParameterOf_DC_ShuntMotorDelegate(GetParameterOf_DC_ShuntMotor_64);
                    // Each field is assigned in both branches. A newly imported function must be
                    // added to the 64-bit and the 32-bit mapping alike, or the field stays null on
                    // one bitness.
                    GetParameterOf_DC_SeriesMotor = new GetParameterOf_DC_SeriesMotorDelegate(GetParameterOf_DC_SeriesMotor_64);
                    GetParameterOf_UniversalMotor = new GetParameterOf_UniversalMotorDelegate(GetParameterOf_UniversalMotor_64);

                    ParseGrafcetVariable = new ParseGrafcetVariableDelegate(ParseGrafcetVariable_64);
                    // The raw delegate is public under the name ParseGrafcetRelation2. The static
                    // method ParseGrafcetRelation wraps it with a lock and string conversion, and
                    // that wrapper is the one callers are meant to use.
                    ParseGrafcetRelation2 = new ParseGrafcetRelationDelegate(ParseGrafcetRelation_64);
                    ParseGrafcetForcingControl = new ParseGrafcetForcingControltDelegate(ParseGrafcetForcingControl_64);

                    InitMeasuringInstrument = new InitMeasuringInstrumentDelegate(InitMeasuringInstrument_64);
                    GetMeasuringInstrumentValue = new GetMeasuringInstrumentValueDelegate(GetMeasuringInstrumentValue_64);

                    InitPlotter = new InitPlotterDelegate(InitPlotter_64);
                    InitOscilloscope = new InitOscilloscopeDelegate(InitOscilloscope_64);
                    SetPlotterViewport = new SetPlotterViewportDelegate(SetPlotterViewport_64);
                    ResizePlotter = new ResizePlotterDelegate(ResizePlotter_64);
                    SetOscilloscopeOptions = new SetOscilloscopeOptionsDelegate(SetOscilloscopeOptions_64);
                    SetPlotterScaleFactor = new SetPlotterScaleFactorDelegate(SetPlotterScaleFactor_64);
                    GetPlotterPoints = new GetPlotterPointsDelegate(GetPlotterPoints_64);
                    GetOscilloscopePoints = new GetOscilloscopePointsDelegate(GetOscilloscopePoints_64);
                    GetClosestPoint = new GetClosestPointDelegate(GetClosestPoint_64);
                    CheckPlottersForSimplifications = new CheckPlottersForSimplificationsDelegate(CheckPlottersForSimplifications_64);

                    GetSystemState = new GetSystemStateDelegate(GetSystemState_64);
                    SetSystemState = new SetSystemStateDelegate(SetSystemState_64);

                    GetMoFnHandle = new GetMoFnHandleDelegate(GetMoFnHandle_64);

                    CreateAlgorithmCppHeaderFile = new CreateAlgorithmCppHeaderFileDelegate(CreateAlgorithmCppHeaderFile_64);

                    test = new TestDelegate(Test_64);
                    #endregion
                }
                else
                {
                    #region Import dll-functions of 32Bit DLL

                    // check if the dll is OK:
                    try
                    {
                        // The 32-bit path mirrors the 64-bit path: probe, then bind. The same rule
                        // holds here, any result other than 1 leaves every delegate null.
                        if (1 != CheckSimcoreDll_32())
                        {
                            return;
                        }

                        // As in the 64-bit branch, Valid becomes true before binding, so a failure
                        // during binding is hidden by the outer catch.
                        valid = true;
                    }
                    catch
                    {
                        // Same reasoning as the 64-bit branch: exceptions from loading
                        // simcore32.dll are swallowed so type initialization itself still
                        // succeeds.
                        return;
                    }

                    // map to dll-module:
                    LoadXmlFile = new LoadXmlFileDelegate(LoadXmlFile_32);
                    GetElementValue2 = new GetElementValueDelegate(GetElementValue_32);
                    GetAttributeValue2 = new GetAttributeValueDelegate(GetAttributeValue_32);
                    DeleteXml = new DeleteXmlDelegate(DeleteXml_32);

                    CreateNewWorkspace = new CreateNewWorkspaceDelegate(CreateNewWorkspace_32);
                    AddModelicaPath = new AddModelicaPathDelegate(AddModelicaPath_32);
                    SetModelicaDefaultLibraryVersion = new SetModelicaDefaultLibraryVersionDelegate(SetModelicaDefaultLibraryVersion_32);
                    GetErrorString2 = new GetErrorStringDelegate(GetErrorString_32);
                    DeleteWorkspace = new DeleteWorkspaceDelegate(DeleteWorkspace_32);

                    GetMoPrecompiledDllGuid2 = new GetMoPrecompiledDllGuidDelegate(GetMoPrecompiledDllGuid_32);
                    GetDllPrecompiledDllGuid2 = new GetDllPrecompiledDllGuidDelegate(GetDllPrecompiledDllGuid_32);

                    LoadFile = new LoadFileDelegate(LoadFile_32);
                    DeleteClass = new DeleteClassDelegate(DeleteClass_32);
                    InstantiateModel = new InstantiateModelDelegate(InstantiateModel_32);
                    CreateVarMapFile = new CreateVarMapFileDelegate(CreateVarMapFile_32);
                    SetVarsToWatch = new SetVarsToWatchDelegate(SetVarsToWatch_32);
                    DeleteInstance = new DeleteInstanceDelegate(DeleteInstance_32);

                    SetSimOptions = new SetSimOptionsDelegate(SetSimOptions_32);
                    SetSimStartTime = new SetSimStartTimeDelegate(SetSimStartTime_32);
                    InitOutput = new InitOutputDelegate(InitOutput_32);
                    ReadResults = new ReadResultsDelegate(ReadResults_32);
                    WriteResultsAfterSimulationEnd = new WriteResultsAfterSimulationEndDelegate(WriteResultsAfterSimulationEnd_32);
                    StartSimulation = new StartSimulationDelegate(StartSimulation_32);
                    StopSimulation = new StopSimulationDelegate(StopSimulation_32);
                    PauseSimulation = new PauseSimulationDelegate(PauseSimulation_32);
                    ChangeValues = new ChangeValuesDelegate(ChangeValues_32);

                    GetASIM3PhaseValues = new GetASIM3PhaseValuesDelegate(GetASIM3PhaseValues_32);
                    SimASIM3Phase = new SimASIM3PhaseDelegate(SimASIM3Phase_32);

                    GetSM3PhaseValues = new GetSM3PhaseValuesDelegate(GetSM3PhaseValues_32);
                    SimSM3Phase = new SimSM3PhaseDelegate(SimSM3Phase_32);

                    SimCapacitorMotor = new SimCapacitorMotorDelegate(SimCapacitorMotor_32);

                    GetParameterOf_DC_Motor_PermanentMagnet = new GetParameterOf_DC_Motor_PermanentMagnetDelegate(GetParameterOf_DC_Motor_PermanentMagnet_32);
                    GetParameterOf_DC_ShuntMotor = new GetParameterOf_DC_ShuntMotorDelegate(GetParameterOf_DC_ShuntMotor_32);
                    GetParameterOf_DC_SeriesMotor = new GetParameterOf_DC_SeriesMotorDelegate(GetParameterOf_DC_SeriesMotor_32);
                    GetParameterOf_UniversalMotor = new GetParameterOf_UniversalMotorDelegate(GetParameterOf_UniversalMotor_32);

                    ParseGrafcetVariable = new ParseGrafcetVariableDelegate(ParseGrafcetVariable_32);
                    ParseGrafcetRelation2 = new ParseGrafcetRelationDelegate(ParseGrafcetRelation_32);
                    ParseGrafcetForcingControl = new ParseGrafcetForcingControltDelegate(ParseGrafcetForcingControl_32);

                    InitMeasuringInstrument = new InitMeasuringInstrumentDelegate(InitMeasuringInstrument_32);
                    GetMeasuringInstrumentValue = new GetMeasuringInstrumentValueDelegate(GetMeasuringInstrumentValue_32);

                    InitPlotter = new InitPlotterDelegate(InitPlotter_32);
                    InitOscilloscope = new InitOscilloscopeDelegate(InitOscilloscope_32);
                    SetPlotterViewport = new SetPlotterViewportDelegate(SetPlotterViewport_32);
                    ResizePlotter = new ResizePlotterDelegate(ResizePlotter_32);
                    SetOscilloscopeOptions = new SetOscilloscopeOptionsDelegate(SetOscilloscopeOptions_32);
                    SetPlotterScaleFactor = new SetPlotterScaleFactorDelegate(SetPlotterScaleFactor_32);
                    GetPlotterPoints = new GetPlotterPointsDelegate(GetPlotterPoints_32);
                    GetOscilloscopePoints = new GetOscilloscopePointsDelegate(GetOscilloscopePoints_32);
                    GetClosestPoint = new GetClosestPointDelegate(GetClosestPoint_32);
                    CheckPlottersForSimplifications = new CheckPlottersForSimplificationsDelegate(CheckPlottersForSimplifications_32);

                    GetSystemState = new GetSystemStateDelegate(GetSystemState_32);
                    SetSystemState = new SetSystemStateDelegate(SetSystemState_32);

                    GetMoFnHandle = new GetMoFnHandleDelegate(GetMoFnHandle_32);

                    CreateAlgorithmCppHeaderFile = new CreateAlgorithmCppHeaderFileDelegate(CreateAlgorithmCppHeaderFile_32);

                    test = new TestDelegate(Test_32);
                    #endregion
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The instance constructor does nothing. All state is static and is set up once by the
        /// static constructor, the first time the type is used.
        /// </summary>
        public CppInterface()
        {
        }
        #endregion

        #region public methods
        // const char* getElementValue(const int xmlID, const char* elementname, const int elementNo)
        public static string GetElementValue(int xmlID, string elementname, int elementNo)
        {
            // The native call returns a pointer into memory owned by the native library; it is
            // copied into a managed string right away and is never freed here.
            IntPtr p = GetElementValue2(xmlID, elementname, elementNo);

            // A null pointer maps to a null string, so callers must distinguish null, meaning no
            // value, from an empty element value.
            string s = p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

            return s;
        }

        // const char* getAttributeValue(const int xmlID, const char* elementname, const int elementNo, const char* attributename)
        public static string GetAttributeValue(int xmlID, string elementname, int elementNo, string attributename)
        {
            IntPtr p = GetAttributeValue2(xmlID, elementname, elementNo, attributename);

            // Like GetElementValue, a missing attribute comes back as null rather than as an empty
            // string.
            string s = p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

            return s;
        }

        // const char* getErrorString(const int wspaceID)
        public static string GetErrorString(int wspaceID)
        {
            IntPtr p = GetErrorString2(wspaceID);
            // Unlike the other string getters, a null pointer becomes an empty string here, so
            // callers can concatenate or display the error text without a null check.
            string s = p == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(p);

            return s;
        }

        // const char* getMoPrecompiledDllGuid(const int wspaceID)
        public static string GetMoPrecompiledDllGuid(int wspaceID)
        {
            IntPtr p = GetMoPrecompiledDllGuid2(wspaceID);

            // A null pointer yields null, which callers can use to tell that no identifier is
            // available.
            string s = p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

            return s;
        }

        // const char* getDllPrecompiledDllGuid(void)
        public static string GetDllPrecompiledDllGuid()
        {
            IntPtr p = GetDllPrecompiledDllGuid2();
            // A null pointer yields null. The result can be compared with GetMoPrecompiledDllGuid,
            // because both are plain strings copied from native memory.
            string s = p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

            return s;
        }

        // int loadByteArray(const int wspaceID, const unsigned char *bytes)
        public static int LoadByteArray(int wspaceID, byte[] bytes)
        {
            // LoadByteArray has no delegate field and picks its extern directly at each call. Both
            // externs bind to the native loadFile entry with isFilename fixed at 0, so the bytes
            // are passed as content, not as a file name. The array is marshalled as a pointer with
            // no length, so the native side has to find the end of the data itself.
            int retVal = Environment.Is64BitProcess ?
                LoadByteArray_64(wspaceID, bytes, 0) :
                LoadByteArray_32(wspaceID, bytes, 0);

            return retVal;
        }

        // int parseGrafcetRelation(const char* buffer, char** parsedVariables)
        public static int ParseGrafcetRelation(string buffer, out string parsedVariables)
        {
            // The native parser hands back its result through an out char*, which is converted
            // into a string. The shared static lock serialises all callers of this wrapper so that
            // concurrent parses cannot run into each other while the result is being read.
            lock (_locker)
            {
                IntPtr p;
                int retVal = ParseGrafcetRelation2(buffer, out p);
                // The out string starts as an empty string, so a null pointer from the native side
                // still gives callers a non-null value.
                parsedVariables = "";

                if (p != IntPtr.Zero)
                {
                    // The copied text is trimmed of leading and trailing whitespace. For example,
                    // a native result of " x y " is returned as "x y".
                    parsedVariables = Marshal.PtrToStringAnsi(p).Trim();
                }

                // The native return code is passed through unchanged; this wrapper does no
                // interpretation of success or failure.
                return retVal;
            }
        }
        #endregion
    }
    #endregion
}
