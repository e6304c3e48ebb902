/*
 * Polls the hardware interface for module temperature and fan alarms, panel module temperature
 * alarms, and CMOS battery and UPS status, then condenses the results into the flags of the shared
 * Alarms instance. Each sensor reading goes into an Alarm object kept in alarmList, and that
 * object's AlarmState setter writes an event log entry only when the state flips; battery and UPS
 * do the same with two bool fields. The Check methods gather these states, and the Write methods
 * must run after them to turn the states into any-alarm flags, while the Reset methods clear only
 * those flags. Every Check method stops early while settings.DataTransferActive is true.
 */
using VALVINOR.Adi.Interop;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// Tracks per-sensor alarm state across cycles so that only changes reach the event log;
    /// CheckPcModules and CheckCmosBattery run on one task and CheckPanelModules on another, all
    /// sharing alarmList, so each use of it takes its lock.
    /// </summary>
    public class AdiMonitor : IDisposable
    {
        /// <summary>
        /// Holds one entry per sensor key: module and item for PC and fan alarms, or panel, module
        /// and item for panel alarms. Entries are added here but never removed, so a sensor keeps
        /// its last recorded state.
        /// </summary>
        private readonly List<Alarm> alarmList = new List<Alarm>();
        private readonly BrAdiSvcEventLog eventLog = new BrAdiSvcEventLog();
        private readonly Settings settings = Settings.Instance;
        private readonly Alarms alarms = Alarms.Instance;
        /// <summary>
        /// Decided once in the constructor. It becomes false when the hardware call fails or
        /// reports zero panels, and CheckPanelModules then does nothing.
        /// </summary>
        private readonly bool panelsSupported = true;
        /// <summary>
        /// Both last-state fields start false, so a healthy first reading writes nothing to the
        /// log, while a bad first reading writes an alarm entry.
        /// </summary>
        private bool lastUpsAlarm;
        private bool lastCmosBatteryAlarm;
        private bool isDisposed;

        public AdiMonitor()
        {
            if (!NativeMethods.AdiGetHardwareValue(HardwareValue.NumberOfSupportedPanels, out byte panelCount) || panelCount == 0) {
                // No panels supported
                panelsSupported = false;
            }
        }

        /// <summary>
        /// Check modules
        /// </summary>
        public void CheckPcModules()
        {
            // Returns before touching hardware when a data transfer is active or when neither PC
            // option is enabled.
            if (settings.DataTransferActive ||
                (!settings.MonitorPcTemperatures && !settings.MonitorPcFans))
            {
                return;
            }

            var moduleNumbers = (ModuleNumber[])Enum.GetValues(typeof(ModuleNumber));

            foreach (var moduleNumber in moduleNumbers)
            {
                // DataTransferActive is checked again before each module, before each item and
                // between the temperature and fan reads. A transfer that starts during a scan
                // therefore stops further hardware calls quickly, and the sensors not yet read
                // keep their previous states.
                if (settings.DataTransferActive)
                {
                    return;
                }

                // If the presence query itself fails, the module is skipped just as if it were
                // absent.
                if (!NativeMethods.AdiGetModuleHardwareValue(ModuleHardwareValue.Present, moduleNumber, 0, out var present))
                {
                    continue;
                }

                if (!present)
                {
                    continue;
                }

                // When a temperature or fan read fails for an item, that item is skipped and its
                // stored state stays unchanged.
                for (var itemNumber = (byte)0; itemNumber < NativeMethods.MaxItems; itemNumber++)
                {
                    if (settings.DataTransferActive)
                    {
                        return;
                    }

                    if (settings.MonitorPcTemperatures &&
                        NativeMethods.AdiGetModuleTemperatureValue(ModuleTemperatureValue.Alarm, moduleNumber, itemNumber, out bool tempAlarm))
                    {
                        // The lock covers only the list lookup and update, not the native read, so
                        // the panel task waits only briefly. The event log write triggered by the
                        // setter does happen inside the lock.
                        lock (alarmList)
                        {
                            // If no entry exists yet, the new object's constructor sets
                            // AlarmState. A sensor first seen in alarm is logged at once; one
                            // first seen as OK is not logged.
                            if (alarmList.Find(x => x is PcAlarm && (x as PcAlarm)?.ModuleNumber == moduleNumber && (x as PcAlarm)?.ItemNumber == itemNumber) is PcAlarm pcAlarm)
                            {
                                pcAlarm.AlarmState = tempAlarm;
                            }
                            else
                            {
                                alarmList.Add(new PcAlarm(moduleNumber, itemNumber, tempAlarm));
                            }
                        }
                    }

                    if (settings.DataTransferActive)
                    {
                        return;
                    }

                    if (settings.MonitorPcFans &&
                        NativeMethods.AdiGetModuleFanValue(ModuleFanValue.Alarm, moduleNumber, itemNumber, out bool fanAlarm))
                    {
                        lock (alarmList)
                        {
                            // Fan alarms use their own type in the same list, so a temperature
                            // entry and a fan entry with equal module and item numbers never match
                            // each other.
                            if (alarmList.Find(x => x is FanAlarm && (x as FanAlarm)?.ModuleNumber == moduleNumber && (x as FanAlarm)?.ItemNumber == itemNumber) is FanAlarm fan)
                            {
                                fan.AlarmState = fanAlarm;
                            }
                            else
                            {
                                alarmList.Add(new FanAlarm(moduleNumber, itemNumber, fanAlarm));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check panel modules
        /// </summary>
        public void CheckPanelModules()
        {
            if (settings.DataTransferActive ||
                !settings.MonitorPanelTemperatures ||
                !panelsSupported)
            {
                return;
            }

            var panelModuleNumbers = (PanelModuleNumber[])Enum.GetValues(typeof(PanelModuleNumber));

            // Tries panel numbers 0 to 14. PanelDetected is read right after AdiSelectPanel
            // succeeds for that number, and any number whose select call fails is skipped.
            for (var panelNumber = (byte)0; panelNumber < 15; panelNumber++)
            {
                if (NativeMethods.AdiSelectPanel(panelNumber))
                {
                    if (settings.DataTransferActive)
                    {
                        return;
                    }

                    if (NativeMethods.AdiGetHardwareValue(HardwareValue.PanelDetected, out bool panelInstalled) &&
                        panelInstalled)
                    {
                        foreach (var moduleNumber in panelModuleNumbers)
                        {
                            if (settings.DataTransferActive)
                            {
                                return;
                            }

                            // A module whose presence query fails or reports absent is skipped,
                            // the same as in CheckPcModules.
                            if (NativeMethods.AdiGetPanelModuleHardwareValue(ModuleHardwareValue.Present, panelNumber, moduleNumber, 0, out var present))
                            {
                                if (!present)
                                {
                                    continue;
                                }

                                for (var itemNumber = (byte)0; itemNumber < NativeMethods.MaxItems; itemNumber++)
                                {
                                    if (settings.DataTransferActive)
                                    {
                                        return;
                                    }

                                    // MonitorPanelTemperatures is read again for each item because
                                    // the setting can change while a scan is running.
                                    if (settings.MonitorPanelTemperatures &&
                                        NativeMethods.AdiGetPanelModuleTemperatureValue(ModuleTemperatureValue.Alarm, panelNumber, moduleNumber, itemNumber, out bool tempAlarm))
                                    {
                                        lock (alarmList)
                                        {
                                            // The lookup needs all three keys, because equal
                                            // module and item numbers occur on different panels.
                                            if (alarmList.Find(x => x is PanelAlarm && (x as PanelAlarm)?.PanelNumber == panelNumber && (x as PanelAlarm)?.PanelModuleNumber == moduleNumber && (x as PanelAlarm)?.ItemNumber == itemNumber) is PanelAlarm panelAlarm)
                                            {
                                                panelAlarm.AlarmState = tempAlarm;
                                            }
                                            else
                                            {
                                                alarmList.Add(new PanelAlarm(panelNumber, moduleNumber, itemNumber, tempAlarm));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check CMOS battery and UPS state
        /// </summary>
        public void CheckCmosBattery()
        {
            if (settings.DataTransferActive ||
                !settings.MonitorPcVoltages)
            {
                return;
            }
            if (NativeMethods.AdiGetHardwareValue(HardwareValue.BatteryState, out CmosBatteryState batteryState))
            {
                // Any state other than Good counts as an alarm.
                bool batteryAlarm = batteryState != CmosBatteryState.Good;
                // Only changes are logged. For example, the readings Good, Bad, Bad, Good write
                // CmosBatteryBad once and then CmosBatteryGood once. A failed read leaves
                // lastCmosBatteryAlarm as it was.
                if (lastCmosBatteryAlarm != batteryAlarm)
                {
                    if (batteryAlarm)
                    {
                        eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.CmosBatteryBad);
                    }
                    else
                    {
                        eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.CmosBatteryGood);
                    }
                    lastCmosBatteryAlarm = batteryAlarm;
                }
            }

            if (NativeMethods.AdiGetHardwareValue(HardwareValue.UpsStatus, out UpsStatus upsStatus))
            {
                // Only the battery overcurrent bit raises the alarm, whatever other status bits
                // come with it; every other UPS status counts as OK.
                bool upsAlarm = upsStatus.HasFlag(UpsStatus.OverCurrent);
                // Works like the battery check, so a failed status read keeps the previous UPS
                // state.
                if (lastUpsAlarm != upsAlarm)
                {
                    if (upsAlarm)
                    {
                        eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.UpsBatOverCurrent);
                    }
                    else
                    {
                        eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.UpsBatOk);
                    }
                    lastUpsAlarm = upsAlarm;
                }
            }
        }

        /// <summary>
        /// Write alarm to shared memory
        /// </summary>
        public void WritePcAlarms()
        {
            // The flag is true if any stored PC temperature entry is in alarm. Turning the option
            // off clears only the flag, and the stored entries come back into effect if the option
            // is turned on again.
            if (settings.MonitorPcTemperatures)
            {
                lock (alarmList)
                {
                    alarms.TemperatureAlarm = alarmList.Where(x => x is PcAlarm && x.AlarmState).Any();
                }
            }
            else
            {
                alarms.TemperatureAlarm = false;
            }

            if (settings.MonitorPcFans)
            {
                lock (alarmList)
                {
                    alarms.FanAlarm = alarmList.Where(x => x is FanAlarm && x.AlarmState).Any();
                }
            }
            else
            {
                alarms.FanAlarm = false;
            }

            if (settings.MonitorPcVoltages)
            {
                // The battery and UPS results share one flag, and either one alone sets it.
                alarms.VoltageAlarm = lastCmosBatteryAlarm || lastUpsAlarm;
            }
            else
            {
                alarms.VoltageAlarm = false;
            }
        }

        /// <summary>
        /// Write alarm to shared memory
        /// </summary>
        public void WritePanelAlarms()
        {
            if (settings.MonitorPanelTemperatures)
            {
                lock (alarmList)
                {
                    alarms.PanelTemperatureAlarm = alarmList.Where(x => x is PanelAlarm && x.AlarmState).Any();
                }
            }
            else
            {
                alarms.PanelTemperatureAlarm = false;
            }
        }

        /// <summary>
        /// Reset PC alarms in shared memory
        /// </summary>
        public void ResetPcAlarms()
        {
            // Only the shared flags are cleared. alarmList and the last-state fields keep their
            // values, so resuming monitoring logs nothing unless a reading differs from the stored
            // state.
            alarms.TemperatureAlarm = false;
            alarms.FanAlarm = false;
            alarms.VoltageAlarm = false;
        }

        /// <summary>
        /// Reset panel alarms in shared memory
        /// </summary>
        public void ResetPanelAlarms()
        {
            alarms.PanelTemperatureAlarm = false;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <exclude></exclude>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                eventLog?.Dispose();
                lock (alarmList)
                {
                    // Each alarm releases its own event log handle.
                    alarmList.ForEach(x => x.Dispose());
                }
                settings?.Dispose();
            }

            isDisposed = true;
        }

        private abstract class Alarm : IDisposable
        {
            private bool disposed;
            private bool alarmState;
            /// <summary>
            /// Each alarm opens its own event log handle; AdiMonitor disposes its alarms with itself.
            /// </summary>
            protected readonly BrAdiSvcEventLog eventLog = new BrAdiSvcEventLog();

            public bool AlarmState {
                get => alarmState;
                set {
                    // Assigning the same value again does nothing, so only real transitions reach
                    // the event log.
                    if (value != alarmState)
                    {
                        alarmState = value;
                        // Runs after the field is updated, so the subclass reads the new state.
                        WriteEventLog();
                    }
                }
            }
            public byte ItemNumber { get; protected set; }
            public string Name { get; protected set; }

            /// <summary>
            /// Write the eventlog
            /// </summary>
            protected abstract void WriteEventLog();

            /// <summary>
            /// Dispose
            /// </summary>
            /// <exclude></exclude>
            protected virtual void Dispose(bool disposing)
            {
                if (disposed)
                {
                    return;
                }

                if (disposing)
                {
                    eventLog?.Dispose();
                }

                disposed = true;
            }

            /// <summary>
            /// Dispose
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        private class PcAlarm : Alarm
        {
            public ModuleNumber ModuleNumber { get; private set; }

            /// <summary>
            /// AlarmState is assigned last so that Name and the keys are already set if the
            /// assignment writes a log entry.
            /// </summary>
            public PcAlarm(ModuleNumber moduleNumber, byte itemNumber, bool alarmState)
            {
                NativeMethods.AdiGetModuleName(moduleNumber, out string name);
                // Name combines the module name returned by the hardware with the item number and
                // is passed to the log as the insert string.
                Name = string.Format(Properties.Resources.AdiPcEventLogName, name, itemNumber);
                ModuleNumber = moduleNumber;
                ItemNumber = itemNumber;
                AlarmState = alarmState;
            }

            protected override void WriteEventLog()
            {
                // True writes TempAlarm and false writes TempOk.
                eventLog.WriteEntry(AlarmState ? BrAdiSvcEventLog.EventLogMessage.TempAlarm : BrAdiSvcEventLog.EventLogMessage.TempOk, Name);
            }
        }

        private class FanAlarm : Alarm
        {
            public ModuleNumber ModuleNumber { get; private set; }

            public FanAlarm(ModuleNumber moduleNumber, byte itemNumber, bool alarmState)
            {
                NativeMethods.AdiGetModuleName(moduleNumber, out string name);
                Name = string.Format(Properties.Resources.AdiFanEventLogName, name, itemNumber);
                ModuleNumber = moduleNumber;
                ItemNumber = itemNumber;
                AlarmState = alarmState;
            }

            protected override void WriteEventLog()
            {
                // Same pattern as the PC temperature alarm, using the fan messages.
                eventLog.WriteEntry(AlarmState ? BrAdiSvcEventLog.EventLogMessage.FanAlarm : BrAdiSvcEventLog.EventLogMessage.FanOk, Name);
            }
        }

        private class PanelAlarm : Alarm
        {
            public byte PanelNumber { get; private set; }
            public PanelModuleNumber PanelModuleNumber { get; private set; }

            public PanelAlarm(byte panelNumber, PanelModuleNumber panelModuleNumber, byte itemNumber, bool alarmState)
            {
                NativeMethods.AdiGetPanelModuleName(panelNumber, panelModuleNumber, out string name);
                // The module name comes from the panel-specific lookup, which is keyed by both
                // panel and module.
                Name = string.Format(Properties.Resources.AdiPanelEventLogName, name, itemNumber);
                PanelNumber = panelNumber;
                PanelModuleNumber = panelModuleNumber;
                ItemNumber = itemNumber;
                AlarmState = alarmState;
            }

            protected override void WriteEventLog()
            {
                // Panel temperatures reuse the same TempAlarm and TempOk messages as PC modules;
                // only Name tells them apart.
                eventLog.WriteEntry(AlarmState ? BrAdiSvcEventLog.EventLogMessage.TempAlarm : BrAdiSvcEventLog.EventLogMessage.TempOk, Name);
            }
        }
    }
}
