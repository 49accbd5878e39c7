/*
 * Keeps the program's view of attached monitors and their VCP controls, writes VCP values with a
 * timed undo, and turns EDID blocks from the registry into readable text. ScanMonitors enumerates
 * display monitors, and its callback records each physical monitor handle, reads its capabilities
 * string and caches every listed VCP code with its current and maximum value in
 * ListOfPhysicalMonitors. SaveSetVCP saves the cached old value in LastSetVCP, writes the new one
 * and stamps TimeOfLastActivity. A polling thread then asks the user to confirm, and any answer
 * but OK rolls the writes back through RestoreSavedVCP and the Update delegate. CommitVCPData and
 * RegisterActivity close that window by emptying the undo list, while GetAllEDIDs matches monitor
 * descriptions against present monitor devices and appends ParseEDID's text to EDIDInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;
using Microsoft.Win32;
using System.Resources;
using System.Reflection;

namespace GALMEREX.NET
{
    public class GALMEREXData
    {
        private const int UserNotWorkingDelay = 5 * 1000; // 5s
        private const int DialogNotWorkingDelay = 15 * 1000; // 15s
        
        /// <summary>
        /// Called by the timeout thread after a rollback so the caller can redisplay values that
        /// RestoreSavedVCP has just changed.
        /// </summary>
        public delegate void UpdateDelegate();
        UpdateDelegate _Update;

        /// <summary>
        /// Polls CheckForUserTimeout for the object's lifetime; it is started in the constructor
        /// and stopped only by Dispose.
        /// </summary>
        private System.Threading.Thread UserTimeoutThread;

        /// <summary>
        /// GetDongleModel casts the Max field of the DISPLAY_CONTROLLER_TYPE control to this type;
        /// NONE is returned when no such control is cached.
        /// </summary>
        public enum DongleModel
        {
            NONE = -1,
            DEFAULT = 0,
            DVA = 1,
            NORLEVAN_VA = 2
        }

        /// <summary>
        /// One EDIDInfo entry: Name gathers the manufacturer code, product code and any name or
        /// serial descriptors, and Data holds the text lines ParseEDID or the scan diagnostics
        /// produce.
        /// </summary>
        public class EDIDList
        {
            public String Name = "";
            public List<String> Data = new List<String>();
        }

        /// <summary>
        /// Keyed by NextMonitor, so entries are numbered 0, 1, 2 in the order NextEDIDInfo opens
        /// them after a ClearEDIDInfo.
        /// </summary>
        public SortedList<int, EDIDList> EDIDInfo = new SortedList<int, EDIDList>();
        public int NextMonitor = 0;
        
        /// <summary>
        /// SETTINGS (0xB0) is written by CommitVCPData, DISPLAY_CONTROLLER_TYPE (0xC8) selects the
        /// dongle model, and EDID_MODE feeds HasEDIDCloneMode.
        /// </summary>
        public enum VCPCodes
        {
            RESTORE = 4,
            RED_GAIN = 22,
            GREEN_GAIN = 24,
            BLUE_GAIN = 26,
            HORIZONTAL_POS = 32,
            VERTICAL_POS = 48,
            CLOCK_PHASE = 62,
            SETTINGS = 176,
            DISPLAY_CONTROLLER_TYPE = 200,
            TYPE = 224,
            FIRMWARE_VERSION = 225,
            EDID_MODE = 226,
            EDID_CLONE = 227
        }

        /// <summary>
        /// Setting NextMonitor to -1 makes the next NextEDIDInfo call open key 0.
        /// </summary>
        public void ClearEDIDInfo()
        {
            EDIDInfo.Clear();
            NextMonitor = -1;
        }

        /// <summary>
        /// Opens a fresh EDIDInfo entry and makes it current; every later Data.Add and Name change
        /// targets EDIDInfo[NextMonitor], so this must run before ParseEDID or any diagnostic line.
        /// </summary>
        public void NextEDIDInfo()
        {
            NextMonitor++;
            EDIDInfo[NextMonitor] = new EDIDList();
            EDIDInfo[NextMonitor].Name = "";
        }


        /// <summary>
        /// Supplies the localized words used only in the scan's diagnostic lines.
        /// </summary>
        ResourceManager rm = new ResourceManager("GALMEREX.NET.Properties.Resources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Undo list for the current unconfirmed group of writes: each entry holds a monitor
        /// handle, a VCP code and the cached value from before the write.
        /// </summary>
        List<WinMonitors.Control> LastSetVCP = new List<WinMonitors.Control>();
        // The inactivity thread restores the undo list while the UI thread writes, commits or
        // scans, so the undo list and the monitor lists change only under this lock.
        readonly object DataLock = new object();

        public List<WinMonitors.Monitor> ListOfMonitors = new List<WinMonitors.Monitor>();
        public List<WinMonitors.PhysicalMonitor> ListOfPhysicalMonitors = new List<WinMonitors.PhysicalMonitor>();
        public List<String> EDIDInformation = new List<string>();

        /// <summary>
        /// DateTime.MinValue means no write is waiting for confirmation; SaveSetVCP sets it to the
        /// write time and RegisterActivity puts it back to MinValue.
        /// </summary>
        DateTime TimeOfLastActivity = DateTime.MinValue;
        DateTime TimeOfConfirmDialog = DateTime.MinValue;

        /// <summary>
        /// The timeout thread starts before _Update is stored and ClearEDIDInfo runs.
        /// </summary>
        public GALMEREXData(UpdateDelegate Update)
        {
            // set up user timeout checker
            UserTimeoutThread = new System.Threading.Thread(CheckForUserTimeout);
            UserTimeoutThread.Start();

            _Update = Update;
            ClearEDIDInfo();
        }

        /// <summary>
        /// Stops the polling thread and waits for it to end, so no confirmation dialog or rollback
        /// can start after this returns.
        /// </summary>
        public void Dispose()
        {
            // clean up user timeout checker
            UserTimeoutThread.Abort();
            UserTimeoutThread.Join();
        }

        /// <summary>
        /// Empties the cached monitor lists under the lock; ScanMonitors only appends, so this must
        /// run before a rescan to avoid duplicate entries.
        /// </summary>
        public void ClearData()
        {
            lock (DataLock)
            {
                if (ListOfMonitors != null)
                    ListOfMonitors.Clear();
                if (ListOfPhysicalMonitors != null)
                    ListOfPhysicalMonitors.Clear();
            }
        }

        /// <summary>
        /// True when any cached physical monitor has HasChanged set; an empty list gives false.
        /// </summary>
        public bool ThereAreDVAChanges()
        {
            bool Ret = false;
            foreach (WinMonitors.PhysicalMonitor m in ListOfPhysicalMonitors)
                Ret |= m.HasChanged;
            return (Ret); 
        }

        /// <summary>
        /// Confirms the pending group: dropping the undo entries and resetting the time to MinValue
        /// disarms the inactivity check, so nothing can be rolled back afterwards.
        /// </summary>
        public void RegisterActivity()
        {
            lock (DataLock)
            {
                LastSetVCP.Clear();
                TimeOfLastActivity = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Checks twice a second; with the 5 s delay, a write at time t brings the dialog up
        /// between t+5 s and about t+5.5 s.
        /// </summary>
        public void CheckForUserTimeout()
        {
            while (true)
            {
                // Only a pending write, stamped by SaveSetVCP, leads to a check; after
                // RegisterActivity the time is MinValue and the loop just sleeps.
                if (TimeOfLastActivity > DateTime.MinValue)
                    VCPTimeoutAlert();
                System.Threading.Thread.Sleep(500);
            }
        }

        public void VCPTimeoutAlert()
        {
            // Fires once the last write is more than UserNotWorkingDelay old; the dialog runs on
            // the polling thread, which blocks until it closes, so one dialog is open at a time.
            if (DateTime.Compare(DateTime.Now, TimeOfLastActivity.AddMilliseconds(UserNotWorkingDelay)) > 0)
            {
                DialogResult Result = TimedMessageBox.Show("Inactivity detected: please confirm that the last VCP command is OK?", "Confirm VCP Settings", DialogNotWorkingDelay);
                // Only an explicit OK keeps the new values; any other result, including the dialog
                // timing out after DialogNotWorkingDelay, restores the saved ones.
                if (Result == DialogResult.OK)
                {
                    RegisterActivity();
                }
                else
                {
                    RestoreSavedVCP();
                    // RestoreSavedVCP has already updated the cached controls, so the delegate can
                    // redraw from them.
                    _Update();
                }
            }
        }

        /// <summary>
        /// Finds the first defined cached monitor with this handle; when none matches, a new
        /// PhysicalMonitor is returned, and callers treat a null ListOfControls as not found.
        /// </summary>
        WinMonitors.PhysicalMonitor GetPhysicalMonitorFromHandle(IntPtr handle)
        {
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                if ((M.Defined) && (M.hPhysicalMonitor == handle))
                    return M;

            return new WinMonitors.PhysicalMonitor();
        }

        // some specific functions

        public bool HasEDIDCloneMode(IntPtr hPhysicalMonitor)
        {
            return (CheckVCPCode(hPhysicalMonitor, VCPCodes.EDID_MODE, 2));
        }
        
        // util functions

        private bool CheckVCPCode(IntPtr hPhysicalMonitor, VCPCodes Code, int Value)
        {
            WinMonitors.PhysicalMonitor M = GetPhysicalMonitorFromHandle(hPhysicalMonitor);
            if (M.ListOfControls == null)
                return false;
            foreach (WinMonitors.Control Ctrl in M.ListOfControls)
                if (Ctrl.Code == Convert.ToInt32(Code))
                    return (Ctrl.Value == Value);

            return false;
        }

        /// <summary>
        /// Takes the model from the DISPLAY_CONTROLLER_TYPE control's maximum, not its current
        /// value; for example a cached Max of 1 yields DVA and 2 yields NORLEVAN_VA.
        /// </summary>
        public DongleModel GetDongleModel(IntPtr hPhysicalMonitor)
        {
            DongleModel Ret = DongleModel.NONE;
            
            WinMonitors.PhysicalMonitor M = GetPhysicalMonitorFromHandle(hPhysicalMonitor);
            if (M.ListOfControls == null)
                return Ret;

            foreach (WinMonitors.Control Ctrl in M.ListOfControls)
                if (Ctrl.Code == Convert.ToInt32(VCPCodes.DISPLAY_CONTROLLER_TYPE))
                {
                    Ret = (DongleModel) Ctrl.Max;
                    break;
                }
            return Ret;
        }

        /// <summary>
        /// With GetDefault the model lookup is skipped and the generic device name is returned;
        /// otherwise the monitor must have a firmware version and a cached DISPLAY_CONTROLLER_TYPE
        /// control, or a bracketed reason is returned instead.
        /// </summary>
        public string GetDongleName(IntPtr hPhysicalMonitor, bool GetDefault)
        {
            string Ret = "<No Dongle>";
            DongleModel Model = DongleModel.NONE;

            if (GetDefault)
                Model = DongleModel.DEFAULT;
            else
            {
                if (!IsDVA(hPhysicalMonitor))
                    return ("<Not a Dongle>");
                Model = GetDongleModel(hPhysicalMonitor);
                if (Model == DongleModel.NONE)
                    return ("<No VCP C8>");
            }

            // Only DVA gets its own name; DEFAULT, NORLEVAN_VA and any other cast value share the
            // generic one.
            if (Model == DongleModel.DVA) /* DVA */
                Ret = "WelveNix DVA";
            else
                Ret = "WelveNix Video Device";
            return (Ret);
        }

        /// <summary>
        /// Looks the handle up in the raw PHYSICAL_MONITOR arrays of ListOfMonitors; a dongle is
        /// shown by its dongle name, with the long form adding the monitor description in
        /// parentheses, and an unknown handle gives "&lt;No name&gt;".
        /// </summary>
        public string GetMonitorName(IntPtr hMonitor, bool ShortName)
        {
            string Ret = "<No name>";

            foreach (WinMonitors.Monitor M in ListOfMonitors)
                for (int i = 0; i < M.NumPhysicalMonitors; i++)
                    if (M.PhysicalMonitors[i].hPhysicalMonitor == hMonitor)
                    {
                        if (IsDVA(M.PhysicalMonitors[i].hPhysicalMonitor))
                        {
                            if (ShortName)
                                Ret = string.Format("{0}", GetDongleName(hMonitor, false));
                            else
                                Ret = string.Format("{0} ({1})", GetDongleName(hMonitor, false), M.PhysicalMonitors[i].szPhysicalMonitorDescription);
                        }
                        else
                            Ret = string.Format("{0}", M.PhysicalMonitors[i].szPhysicalMonitorDescription);
                        return Ret;
                    }   

            return Ret;
        }

        // Verify if **** physical monitor is connected ****

        public bool IsDVA(WinMonitors.PhysicalMonitor M)
        {
            return ((M.FirmwareVersion != null) && (M.FirmwareVersion.Length > 0));
        }
        
        /// <summary>
        /// Uses the first cached entry with this handle; a handle not in the list gives false.
        /// </summary>
        public bool IsDVA(IntPtr hPhysicalMonitor)
        {
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                if (M.hPhysicalMonitor == hPhysicalMonitor)
                    return IsDVA(M);

            return false;
        }

        public bool IsDVAPresent()
        {
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                if (IsDVA(M))
                    return true;

            return false;
        }

        /// <summary>
        /// EnumDisplayMonitors calls TheMonitorEnumDelegate once per display monitor before it
        /// returns, so holding the lock here keeps the timeout thread away from the lists for the
        /// whole scan.
        /// </summary>
        public void ScanMonitors()
        {
            lock (DataLock)
            {
                WinMonitors.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, TheMonitorEnumDelegate, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Returning true on every path lets the enumeration go on to the next display monitor even
        /// when this one has no readable physical monitors.
        /// </summary>
        public bool TheMonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData)
        {
            // there is ONE instance of M per physical monitor
            bool Flag_DebugPrint = false;
            bool ret = false;
            bool ret2 = false;
            uint num = 0u;
            ret2 = WinMonitors.GetNumPhysicalMonitors(hMonitor, ref num);
            if (Flag_DebugPrint)
            {
                NextEDIDInfo();
                EDIDInfo[NextMonitor].Data.Add(string.Format("{0} {1} {2} {3} {4}.\n", rm.GetString("Monitor"), hMonitor.ToString("x16"), rm.GetString("has"), num, rm.GetString("physmonitors")));
            }
            // A failed count query or a count of zero skips the display monitor without adding
            // anything to either list.
            if (ret2 && num > 0U)
            {
                WinMonitors.PHYSICAL_MONITOR[] array = new WinMonitors.PHYSICAL_MONITOR[num];
                ret = WinMonitors.GetPhysicalMonitors(hMonitor, num, array);
                if (ret)
                {
                    // The raw handle array is kept in ListOfMonitors, which GetMonitorName and
                    // GetVCPData search, while each physical monitor also gets its own cache entry
                    // below.
                    WinMonitors.Monitor MonitorTemp = new WinMonitors.Monitor();
                    MonitorTemp.NumPhysicalMonitors = num;
                    MonitorTemp.PhysicalMonitors = array;
                    ListOfMonitors.Add(MonitorTemp);

                    for (uint i = 0u; i < num; i += 1U)
                    {
                        WinMonitors.PhysicalMonitor M = new WinMonitors.PhysicalMonitor();
                        M.hPhysicalMonitor = array[i].hPhysicalMonitor;
                        M.MonitorName = array[i].szPhysicalMonitorDescription;
                        // The entry is added before capabilities are read so that AddControl and
                        // the firmware update below can find it by handle.
                        ListOfPhysicalMonitors.Add(M);
                        if (Flag_DebugPrint)
                            EDIDInfo[NextMonitor].Data.Add(string.Format("PHYSICAL MONITOR #{0}: {1}.\n", i, array[i].szPhysicalMonitorDescription));

                        uint capabilitiesStringLength = 0u;
                        int num2 = 0;
                        // The capabilities length query is retried up to 51 times, since GALMEREX/CI
                        // reads can fail briefly.
                        do
                        {
                            ret2 = WinMonitors.GetCapabilitiesStringLength(array[i].hPhysicalMonitor, ref capabilitiesStringLength);
                            num2++;
                        }
                        while (!ret2 && num2 <= 50);
                        if (Flag_DebugPrint)
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Fetched length {0} times.\n", num2));
                        if (ret2)
                        {
                            // The capacity comes from the length query so the capabilities reply
                            // fits in one buffer.
                            StringBuilder stringBuilder = new StringBuilder((int)capabilitiesStringLength);
                            ret2 = WinMonitors.CapabilitiesRequestAndCapabilitiesReply(array[i].hPhysicalMonitor, stringBuilder, capabilitiesStringLength);
                            if (ret2)
                            {
                                // The entry is read, its firmware version set from the
                                // capabilities string, and stored back at the same index, which
                                // keeps the list entry in step with the local copy whether
                                // PhysicalMonitor is a class or a struct.
                                int Index = ListOfPhysicalMonitors.FindIndex(z => z.hPhysicalMonitor == array[i].hPhysicalMonitor);
                                WinMonitors.PhysicalMonitor P = ListOfPhysicalMonitors[Index];
                                P.FirmwareVersion = WinMonitors.GetData(stringBuilder.ToString(), "firmware_version");
                                ListOfPhysicalMonitors[Index] = P;

                                // VCPToArray fills this with the codes listed in the capabilities
                                // string; each one is queried and cached in the loop below.
                                List<byte> VcpCodes = new List<byte>();
                                WinMonitors.VCPToArray(stringBuilder, ref VcpCodes);

                                foreach (byte Code in VcpCodes)
                                {
                                    int tempMin = 0, tempCurr = 0, tempMax = 0;
                                    IntPtr Monitor = array[i].hPhysicalMonitor;
                                    // The minimum is discarded, and the control is added whatever
                                    // ret2 says, so a failed read leaves the 0 defaults as its
                                    // value and maximum.
                                    ret2 = WinMonitors.GetVCPFeatureAndVCPFeatureReply(Monitor, Code, ref tempMin, ref tempCurr, ref tempMax);
                                    AddControl(Monitor, Code, tempCurr, tempMax);
                                }
                                if (Flag_DebugPrint)
                                    EDIDInfo[NextMonitor].Data.Add(string.Format("  {0} has {1} VCP codes.\n", array[i].szPhysicalMonitorDescription, VcpCodes.Count));
                            }
                            else if (Flag_DebugPrint)
                                EDIDInfo[NextMonitor].Data.Add(string.Format("  No VCP codes were reported.\n", new object[0]));
                        }
                        else if (Flag_DebugPrint)
                        {
                            uint lastError = WinMonitors.GetLastError();
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  {0} {1} / Error = {2:X8}.\n", array[i].szPhysicalMonitorDescription, rm.GetString("NoGALMEREX"), lastError));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a cached control and appends it to the matching monitor's list, creating the list
        /// on the first control; for HORIZONTAL_POS both the current and the original position
        /// start at the read value.
        /// </summary>
        private bool AddControl(IntPtr Monitor, int Code, int Value, int Max)
        {
            WinMonitors.Control Setting = new WinMonitors.Control(Monitor, Code, Value, Max);

            if (Code == Convert.ToInt32(VCPCodes.HORIZONTAL_POS))
            {
                Setting.CurrentHPos = Value;
                Setting.OriginalHPos = Value;
            }

            // The monitor must already be in ListOfPhysicalMonitors, as TheMonitorEnumDelegate
            // guarantees by adding it before reading controls.
            int Index = ListOfPhysicalMonitors.FindIndex(z => z.hPhysicalMonitor == Monitor);
            WinMonitors.PhysicalMonitor T = ListOfPhysicalMonitors[Index];
            if (T.ListOfControls == null)
                T.ListOfControls = new List<WinMonitors.Control>();
            T.ListOfControls.Add(Setting);
            // Stored back at the same index so the list entry carries the new control list even
            // when PhysicalMonitor is a value type.
            ListOfPhysicalMonitors[Index] = T;
            
            return true;
        }
        
        /// <summary>
        /// Returns 0 and fills Value and Max from the first cached control with this code; the
        /// handle must appear both in a ListOfMonitors array and in ListOfPhysicalMonitors,
        /// otherwise -1 is returned with both outputs left at -1.
        /// </summary>
        public int GetVCPData(IntPtr hMonitor, int VCPCode, ref int Value, ref int Max)
        {
            Value = -1;
            Max = -1;
            foreach (WinMonitors.Monitor M in ListOfMonitors)
                for (int i = 0; i < M.NumPhysicalMonitors; i++)
                    if (M.PhysicalMonitors[i].hPhysicalMonitor == hMonitor)
                    {
                        int Index = ListOfPhysicalMonitors.FindIndex(z => z.hPhysicalMonitor == hMonitor);
                        if (ListOfPhysicalMonitors[Index].ListOfControls != null)
                            foreach (WinMonitors.Control S in ListOfPhysicalMonitors[Index].ListOfControls)
                                if (S.Code == VCPCode)
                                {
                                    Value = S.Value;
                                    Max = S.Max;
                                    return (0);
                                }
                    }
            return (-1);
        }

        /// <summary>
        /// Kept as a plain entry point; every write goes through the confirming loop.
        /// </summary>
        public void SetVCPData(IntPtr PhysicalMonitor, Byte Code, int Value)
        {
            SetAndConfirmVCPData(PhysicalMonitor, Code, Value);
        }

        /// <summary>
        /// Writes, reads back, and repeats until the monitor reports the requested value; retries
        /// starts at 3 and is decremented before the check, so there are at most four writes and
        /// the method returns silently after the fourth mismatch or failed read.
        /// </summary>
        public void SetAndConfirmVCPData(IntPtr PhysicalMonitor, Byte Code, int Value)
        {
            int tempMin = -1, tempCurr = -1, tempMax = -1, retries = 3;
            bool BoolRet = false;

            do
            {
                WinMonitors.SetVCPFeature(PhysicalMonitor, Code, Value);
                BoolRet = WinMonitors.GetVCPFeatureAndVCPFeatureReply(PhysicalMonitor, Code, ref tempMin, ref tempCurr, ref tempMax);
                if ((BoolRet) && (tempCurr != Value))
                    BoolRet = false;
                if ((--retries) < 0)
                    return;
            } while (!BoolRet);
        }

        /// <summary>
        /// Records the old value, arms the timeout, writes the new value and updates the cache, all
        /// under the lock; returns 0 when the cached control was updated and -1 when none with this
        /// code exists.
        /// </summary>
        public int SaveSetVCP(WinMonitors.PhysicalMonitor M, Byte Code, int Value, bool NewDataSet)
        {
            lock (DataLock)
            {
                // NewDataSet starts a new undo group; otherwise the entry joins the current group,
                // so one confirmation or rollback covers several writes.
                if (NewDataSet)
                    LastSetVCP.Clear();

                int tempMin = -1, tempMax = -1;
                // The cached current value lands in tempMin, so the undo entry holds the value
                // from before this write; an uncached control gives -1 for both.
                GetVCPData(M.hPhysicalMonitor, Convert.ToInt32(Code), ref tempMin, ref tempMax);
                WinMonitors.Control OldSetting = new WinMonitors.Control(M.hPhysicalMonitor, Code, tempMin, tempMax);
                LastSetVCP.Add(OldSetting);

                // Stamping the time here starts the 5 s wait before the confirmation dialog.
                TimeOfLastActivity = DateTime.Now;

                if (IsDVA(M))
                    M.HasChanged = true;
            
                SetVCPData(M.hPhysicalMonitor, Code, Value);
                return UpdateExistingControl(M, Code, Value);
            }
        }

        /// <summary>
        /// Writes 1 to the SETTINGS code, clears the change flag and then empties the undo list, so
        /// after a commit the timeout thread has nothing to restore.
        /// </summary>
        public void CommitVCPData(WinMonitors.PhysicalMonitor M)
        {
            SetVCPData(M.hPhysicalMonitor, Convert.ToByte(VCPCodes.SETTINGS), 1);
            M.HasChanged = false;
            RegisterActivity();
        }

        /// <summary>
        /// Commits each dongle in the cache, then clears the undo list once more so it is emptied
        /// even when no dongle is present.
        /// </summary>
        public void CommitVCPData()
        {
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                if (IsDVA(M))
                    CommitVCPData(M);
            RegisterActivity();
        }

        /// <summary>
        /// Replays the undo list from newest to oldest; if one code was written twice, e.g. 50 to
        /// 60 to 70, the entries 50 and 60 are applied as 60 then 50, ending at the first saved
        /// value. RegisterActivity takes the same lock again, which Monitor allows on the owning
        /// thread, and empties the list afterwards.
        /// </summary>
        public void RestoreSavedVCP()
        {
            lock (DataLock)
            {
                for (int i = LastSetVCP.Count-1; i >= 0; i--)
                {
                    WinMonitors.Control OldSetting = LastSetVCP[i];
                    SetVCPData(OldSetting.Monitor, Convert.ToByte(OldSetting.Code), OldSetting.Value);
                    FindMonitorAndUpdateExistingControl(OldSetting.Monitor, Convert.ToByte(OldSetting.Code), OldSetting.Value);
                }
                RegisterActivity();
            }
        }

        /// <summary>
        /// Updates the first cached control with this code on the first monitor with this handle;
        /// returns 0 when one was changed and -1 otherwise.
        /// </summary>
        public int FindMonitorAndUpdateExistingControl(IntPtr Monitor, Byte Code, int Value)
        {
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                if (M.hPhysicalMonitor == Monitor)
                {
                    if (M.ListOfControls == null)
                        return -1;
                    foreach (WinMonitors.Control OldSetting in M.ListOfControls)
                        if (OldSetting.Code == Code)
                        {
                            // Control must be a reference type for this assignment to compile on a
                            // foreach variable, so the change reaches the cached entry.
                            OldSetting.Value = Value;
                            return 0;
                        }
                    return -1;
                }
            return -1;
        }

        /// <summary>
        /// Same update as FindMonitorAndUpdateExistingControl, but on the control list of the
        /// monitor passed in; -1 means no list or no control with this code.
        /// </summary>
        public int UpdateExistingControl(WinMonitors.PhysicalMonitor M, Byte Code, int Value)
        {
            if (M.ListOfControls == null)
                return -1;
            foreach (WinMonitors.Control OldSetting in M.ListOfControls)
                if (OldSetting.Code == Code)
                {
                    OldSetting.Value = Value;
                    return 0;
                }
            return -1;
        }

        
        /* Functions used to get the EDID's */

        public void GetAllEDIDs()
        {
            ClearEDIDInfo();
            foreach (WinMonitors.PhysicalMonitor M in ListOfPhysicalMonitors)
                GetEDID(M.MonitorName);
        }

        /// <summary>
        /// Walks every present device of the monitor setup class, keeps those whose device
        /// description contains MonitorID, and parses each value of their device registry key as an
        /// EDID block.
        /// </summary>
        public bool GetEDID(String MonitorID)
        {
            IntPtr deviceInfoSet;
            WinMonitors.SP_DEVINFO_DATA deviceInfoData;

            uint index, length = 0;

            if (MonitorID == null)
                return (false);

            // The standard setup class GUID for monitor devices.
            Guid monitorGuid = new Guid("4D36E96E-E325-11CE-BFC1-08002BE10318");
            // DIGCF_PRESENT
            deviceInfoSet = WinMonitors.SetupDiGetClassDevsEx(ref monitorGuid, IntPtr.Zero, IntPtr.Zero, 0x00000002 , IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (deviceInfoSet == IntPtr.Zero)
                return (false);

            deviceInfoData = new WinMonitors.SP_DEVINFO_DATA();
            Marshal.SizeOf(deviceInfoData);
            index = 0;

            do
            {
                // cbSize is set to the structure's marshalled size on every pass, as
                // SetupDiEnumDeviceInfo requires before it fills the structure.
                deviceInfoData.cbSize = 0;
                deviceInfoData.ClassGuid = monitorGuid;
                deviceInfoData.DevInst = 0;
                deviceInfoData.Reserved = IntPtr.Zero;

                deviceInfoData.cbSize = Marshal.SizeOf(deviceInfoData);
                if (WinMonitors.SetupDiEnumDeviceInfo(deviceInfoSet, (int)index, ref deviceInfoData))
                {
                    string devicename = GetDeviceInfo(deviceInfoSet, deviceInfoData, WinMonitors.SPDRP.SPDRP_DEVICEDESC, "Device Description");

                    // A substring match, so one MonitorID can select several devices and each of
                    // them is read; an empty description from GetDeviceInfo never matches a
                    // non-empty MonitorID.
                    if (!devicename.Contains(MonitorID))
                    {
                        // A continue in a do-while jumps to the loop condition, so this increment
                        // replaces the one at the end of the body and length still controls when
                        // the walk stops.
                        index++;
                        continue;
                    }
                    //KEY_READ
                    IntPtr edidKey = WinMonitors.SetupDiOpenDevRegKey(deviceInfoSet, ref deviceInfoData, 1, 0, 1, 0x20019);
                    if (edidKey == IntPtr.Zero || edidKey == new IntPtr(-1))
                    {
                        index++;
                        continue;
                    }

                    int j = 0;
                    int lRet = 0;
                    // Enumerates the key's values until RegEnumValue returns 259; a value that
                    // fails with another code is skipped and j moves on to the next one.
                    do
                    {
                        // The capacities are recreated on each pass because RegEnumValue
                        // overwrites them with the lengths it actually read.
                        int cValueName = 0;
                        int _MAX_VALUE_LENGTH = 1024;
                        StringBuilder valueName = new StringBuilder(_MAX_VALUE_LENGTH);
                        int valueNameCapacity = _MAX_VALUE_LENGTH;
                        // The buffer holds a base EDID block and the 255 extension blocks that
                        // byte 126 can count; ParseEDID indexes only the base block.
                        int bufferCapacity = 128 * 256;
                        byte[] buffer = new byte[bufferCapacity];

                        lRet = WinMonitors.RegEnumValue(edidKey, j++, valueName, ref valueNameCapacity, IntPtr.Zero, ref cValueName, buffer, ref bufferCapacity);

                        if (lRet != 0) continue;

                        // bufferCapacity now holds the length of the value read, so only its bytes
                        // are dumped, not the whole buffer.
                        StringBuilder rawArray = new StringBuilder(bufferCapacity * 2);
                        foreach (byte b in buffer.Take(bufferCapacity))
                            rawArray.AppendFormat("{0:x2}", b);

                        // Each value read opens a new EDIDInfo entry before parsing, whatever its
                        // name in the key.
                        NextEDIDInfo();
                        ParseEDID(buffer, MonitorID);
                    }
                    while (lRet != 259/*ERROR.ERROR_NO_MORE_ITEMS*/);
                    WinMonitors.RegCloseKey(edidKey);
                }
                else
                {
                    // Only a failed device lookup updates length, so the walk ends when the index
                    // runs past the last device.
                    length = WinMonitors.GetLastError();
                }
                index++;
            } while (length != 259/*ERROR.ERROR_NO_MORE_ITEMS*/);
            WinMonitors.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            return (false);
        }

        /// <summary>
        /// Reads fields at fixed offsets of the 128-byte base block and appends one text line per
        /// field to EDIDInfo[NextMonitor], building Name from the manufacturer code, product code
        /// and any name or serial descriptors.
        /// </summary>
        private bool ParseEDID(byte[] edid, string MonitorID)
        {
            int tempInt;
            string temp;
            bool FirstTiming = true;

            // Bytes 8 and 9 form a big-endian word holding three 5-bit letters where 1 is 'A';
            // e.g. 0x0443 splits into 1, 2 and 3 and gives "ABC".
            int manfid = (edid[8] << 8) | edid[9];
            int char1 = ((manfid & 0x7c00) >> 10) + 'A' - 1;
            int char2 = ((manfid & 0x3e0) >> 5) + 'A' - 1;
            int char3 = (manfid & 0x1f) + 'A' - 1;

            string TmpWeek, TmpDate;
            string[] AspectRatio = { "16:10", "4:3", "5:4", "16:9" };
            string[] FlagStereo = { "No stereo", "No stereo", "Field sequential stereo, sync=1 is right image", "2-way interleaved stereo, even lines are right image", "Field sequential stereo, sync=1 is left image", "2-way interleaved stereo, even lines are left image", "4-way interleaved stereo", "Side-by-side interleaved stereo" };
            string[] FlagSignal = { "Analog composite", "Bipolar analog composite", "Digital composite", "Digital separate" };

            EDIDInfo[NextMonitor].Name = "";

            EDIDInfo[NextMonitor].Data.Add(string.Format("EDID information from the Windows registry for {0}.\n", MonitorID));

            temp = ((char)(char1)).ToString();
            temp += (char)(char2);
            temp += (char)(char3);
            EDIDInfo[NextMonitor].Data.Add(string.Format("Manufacturer 3-digit code: {0}.\n", temp));
            EDIDInfo[NextMonitor].Name += string.Format("{0}", temp);

            // Byte 17 counts years from 1990 and byte 16 is the week number.
            TmpDate = Convert.ToString(edid[17] + 1990);
            TmpWeek = Convert.ToString(edid[16]);
            EDIDInfo[NextMonitor].Data.Add(string.Format("Manufactured: week {0}, {1}.\n", TmpWeek, TmpDate));

            // The product code is little-endian: bytes 0x34 then 0x12 give 0x1234, so Name "ABC"
            // becomes "ABC1234".
            tempInt = edid[10] + (edid[11] << 8);
            EDIDInfo[NextMonitor].Data.Add(string.Format("Product code: {0:X4}.\n", tempInt));
            EDIDInfo[NextMonitor].Name += string.Format("{0:X4}", tempInt);

            tempInt = edid[18];
            int revision = edid[19];
            EDIDInfo[NextMonitor].Data.Add(string.Format("EDID Version: {0}.{1}\n", tempInt, revision));

            tempInt = edid[20];
            EDIDInfo[NextMonitor].Data.Add(string.Format("Input type: {0}.\n", (tempInt & 0x80) == 0x80 ? "Digital" : "Analog"));

            int h_size_cm = edid[21];
            int v_size_cm = edid[22];
            EDIDInfo[NextMonitor].Data.Add(string.Format("Maximum size: {0}cm x {1}cm.\n", h_size_cm, v_size_cm));

            tempInt = edid[23];
            if (tempInt == 0xff)
                EDIDInfo[NextMonitor].Data.Add(string.Format("Gamma value is not defined.\n"));
            else
                EDIDInfo[NextMonitor].Data.Add(string.Format("Gamma: {0}.\n", 1 + (Convert.ToDouble(tempInt) / 100)));

            tempInt = edid[24];
            temp = "";
            if ((tempInt & 0x80) == 0x80) temp += " Standby";
            if ((tempInt & 0x40) == 0x40) temp += " Suspend";
            if ((tempInt & 0x20) == 0x20) temp += " Active-Off";
            // Bits 4 and 3 pick the display type; the value 0x18 has no case and adds nothing.
            switch (tempInt & 0x18)
            {
                case 0x00: temp += " Monochome-Display"; break;
                case 0x08: temp += " RGB-Colour-Display"; break;
                case 0x10: temp += " Non-RGB-Colour-Display"; break;
            }
            if ((tempInt & 0x04) == 0x04) temp += " Standard-RGB-Colourspace";
            if ((tempInt & 0x02) == 0x02) temp += " Preferred-Timing-Mode(in first detailed timing block)";
            if ((tempInt & 0x01) == 0x01) temp += " Default-GTF";
            EDIDInfo[NextMonitor].Data.Add(string.Format("Features: {0}.\n", temp));

            // Bytes 35 to 37 are bit flags for the fixed established modes, one line per set bit.
            tempInt = edid[35];
            EDIDInfo[NextMonitor].Data.Add(string.Format("Established timings:\n"));
            if ((tempInt & 0x80) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  720 x 400 @ 70Hz\n"));
            if ((tempInt & 0x40) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  720 x 400 @ 88Hz\n"));
            if ((tempInt & 0x20) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  640 x 480 @ 60Hz\n"));
            if ((tempInt & 0x10) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  640 x 480 @ 67Hz\n"));
            if ((tempInt & 0x08) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  640 x 480 @ 72Hz\n"));
            if ((tempInt & 0x04) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  640 x 480 @ 75Hz\n"));
            if ((tempInt & 0x02) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  800 x 600 @ 56Hz\n"));
            if ((tempInt & 0x01) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  800 x 600 @ 60Hz\n"));

            tempInt = edid[36];
            if ((tempInt & 0x80) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  800 x 600 @ 72Hz\n"));
            if ((tempInt & 0x40) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  800 x 600 @ 75Hz\n"));
            if ((tempInt & 0x20) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  832 x 624 @ 75Hz\n"));
            if ((tempInt & 0x10) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1024 x 768 @ 87Hz\n"));
            if ((tempInt & 0x08) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1024 x 768 @ 60Hz\n"));
            if ((tempInt & 0x04) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1024 x 768 @ 70Hz\n"));
            if ((tempInt & 0x02) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1024 x 768 @ 75Hz\n"));
            if ((tempInt & 0x01) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1280 x 1024 @ 75Hz\n"));

            tempInt = edid[37];
            if ((tempInt & 0x80) > 0) EDIDInfo[NextMonitor].Data.Add(string.Format("  1152 x 870 @ 75Hz\n"));

            // Eight two-byte standard timings at offsets 38 to 52; a pair with 0x01 in either byte
            // is skipped, and the printed ID is the byte offset Q, not a 1-8 index.
            for (var Q = 38; Q < 38 + (8 * 2); Q = Q + 2)
            {
                tempInt = edid[Q];
                int tempInt2 = edid[Q + 1];
                // Width is (byte + 31) * 8, the ratio comes from the top two bits and the refresh
                // from 60 plus the low six bits; bytes 0x81 and 0x80 give 1280, index 2 "5:4", at
                // 60 Hz.
                if ((tempInt != 0x01) && (tempInt2 != 0x01))
                    EDIDInfo[NextMonitor].Data.Add(string.Format("Standard Timing ID {0}: {1} Ratio = {2} @ {3}Hz.\n", Q,
                                                            248 + (tempInt * 8),
                                                            AspectRatio[(tempInt2 & 0xC0) >> 6],
                                                            60 + (tempInt2 & 0x3F)
                                                            )
                                                  );
            }

            // Decode Detailed Timing Descriptor 
            for (var Q = 0; Q < 4; Q++)
            {
                // Four 18-byte descriptors start at offsets 54, 72, 90 and 108; a block whose
                // first three bytes are not all zero is read as a detailed timing.
                int descriptorOffset = 54 + Q * 18;
                if (((edid[descriptorOffset + 0] << 16) | (edid[descriptorOffset + 1] << 8) | (edid[descriptorOffset + 2])) != 0)
                {
                    EDIDInfo[NextMonitor].Data.Add(string.Format("Have descriptor block (#{0}) with detailed timing description.\n", Q));

                    // FirstTiming is cleared after the first detailed timing, so only that one is
                    // labelled as preferred.
                    if (FirstTiming)
                        EDIDInfo[NextMonitor].Data.Add(string.Format("  *** Preferred Timing Mode ***\n"));
                    // The pixel clock is little-endian in 10 kHz units; bytes 0x02 and 0x3A give
                    // 14850, shown as 148.5 MHz.
                    double pixelclock = Convert.ToDouble((edid[descriptorOffset + 1] * 0x100) + edid[descriptorOffset + 0]) / 100;
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Pixel clock: {0} MHz.\n", pixelclock));

                    // Each size is 12 bits: a low byte plus a nibble from a shared byte; byte 2 at
                    // 0x80 with 0x7 in the high nibble of byte 4 gives 1920 pixels.
                    int hactive = edid[descriptorOffset + 2] + ((edid[descriptorOffset + 4] >> 4) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Horizontal Active: {0} pixels.\n", hactive));

                    int hblanking = edid[descriptorOffset + 3] + ((edid[descriptorOffset + 4] & 0xF) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Horizontal Blanking: {0} pixels.\n", hblanking));

                    int vactive = edid[descriptorOffset + 5] + ((edid[descriptorOffset + 7] >> 4) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Vertical Active: {0} pixels.\n", vactive));

                    int vblanking = edid[descriptorOffset + 6] + ((edid[descriptorOffset + 7] & 0xF) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Vertical Blanking: {0} pixels.\n", vblanking));

                    int imagehsize = edid[descriptorOffset + 12] + ((edid[descriptorOffset + 14] >> 4) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Horizontal Image Size: {0} mm.\n", imagehsize));

                    int imagevsize = edid[descriptorOffset + 13] + ((edid[descriptorOffset + 14] & 0xF) * 0x100);
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Vertical Image Size: {0} mm.\n", imagevsize));

                    int flags = edid[descriptorOffset + 17];

                    string Interlaced = ((flags & 0x80) > 0) ? "Interlaced" : "Non-interlaced";
                    // Stereo bits 6-5 move to bits 2-1 and join bit 0, giving an index 0 to 7 into
                    // the eight FlagStereo entries; bits 4-3 give 0 to 3 for FlagSignal.
                    int FlagStereoTemp = ((flags & 0x60) >> 4) | (flags & 0x01);
                    int FlagSignalTemp = (flags & 0x18) >> 3;
                    EDIDInfo[NextMonitor].Data.Add(string.Format("  Flags: {0}, {1}, {2}.\n", Interlaced, FlagStereo[FlagStereoTemp], FlagSignal[FlagSignalTemp]));

                    FirstTiming = false;
                }
                else
                {
                    // Byte 3 holds the display descriptor type; types other than fc, fd and ff are
                    // only reported by number.
                    tempInt = edid[descriptorOffset + 3];
                    EDIDInfo[NextMonitor].Data.Add(string.Format(
                                                         "Have descriptor block (#{0}) type {1:x2}.\n",
                                                         Q,
                                                         tempInt
                                                         )
                                  );
                    switch (tempInt)
                    {
                        case 0xfc:	// Monitor Name
                            temp = "";
                            // The text field is up to 13 bytes from offset 5 and ends early at a
                            // line feed.
                            for (var tstring = 0; tstring < 13; tstring++)
                            {
                                byte tchar = edid[descriptorOffset + 5 + tstring];
                                if (tchar == 0x0A) break;
                                temp += (char)(tchar);
                            }
                            EDIDInfo[NextMonitor].Data.Add(string.Format("Monitor name: {0}.\n", temp));
                            EDIDInfo[NextMonitor].Name += string.Format("/{0}", temp);
                            break;
                        case 0xfd:	// Monitor Range Limits
                            temp = (edid[descriptorOffset + 10] == 0x02) ? "Secondary GTF curve supported" : "No secondary timing formula supported";
                            EDIDInfo[NextMonitor].Data.Add(string.Format("Monitor range limits:\n"));
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Min vertical rate: {0}Hz.\n", edid[descriptorOffset + 5]));
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Max vertical rate: {0}Hz.\n", edid[descriptorOffset + 6]));
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Min horizontal rate: {0}kHz.\n", edid[descriptorOffset + 7]));
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Max horizontal rate: {0}kHz.\n", edid[descriptorOffset + 8]));
                            // Byte 9 stores the maximum pixel clock in 10 MHz steps.
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Max pixel clock: {0}MHz.\n", edid[descriptorOffset + 9] * 10));
                            EDIDInfo[NextMonitor].Data.Add(string.Format("  Secondary timing support: {0}/{1}.\n", edid[descriptorOffset + 10], temp));
                            break;
                        case 0xff:	// Monitor Serial Number (not always there)
                            temp = "";
                            for (var tstring = 0; tstring < 13; tstring++)
                            {
                                byte tchar = edid[descriptorOffset + 5 + tstring];
                                if (tchar == 0x0A) break;
                                temp += (char)(tchar);
                            }
                            EDIDInfo[NextMonitor].Data.Add(string.Format("Monitor S/N: {0}.\n", temp));
                            EDIDInfo[NextMonitor].Name += string.Format("/{0}", temp);
                            break;
                    }
                }
            }

            // Only the count is reported; extension blocks are not parsed.
            int NumOfExts = edid[126];

            EDIDInfo[NextMonitor].Data.Add(string.Format("There are {0} extension blocks.\n", NumOfExts));

            return (true);
        }

        /// <summary>
        /// Reads a device registry property into a 1000-byte buffer and keeps each non-zero byte as
        /// a character, so a string stored as 16-bit characters comes back as its low bytes; a
        /// failed read returns an empty string.
        /// </summary>
        private string GetDeviceInfo(IntPtr devInfo, WinMonitors.SP_DEVINFO_DATA devInfoData, WinMonitors.SPDRP item, string itemName)
        {
            byte[] array = new byte[1000];
            uint num;
            uint num2;
            if (WinMonitors.SetupDiGetDeviceRegistryProperty(devInfo, ref devInfoData, Convert.ToUInt32(item), out num, array, 1000u, out num2))
            {
                StringBuilder sb = new StringBuilder(array.Length * 2);
                foreach (byte b in array)
                    if (b > 0)
                        sb.AppendFormat("{0}", Convert.ToChar(b));
                return sb.ToString();
            }
            return "";
        }
    }
}
