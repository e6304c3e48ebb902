using VALVINOR.Adi.Interop;
using System;
using System.ComponentModel;
using System.Globalization;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Adi.Service
{
    public class BrAdiSvc : ServiceBase
    {
        private readonly AdiMonitor adiMonitor = new AdiMonitor();
        private readonly DiskMonitor diskMonitor = new DiskMonitor();
        private readonly Settings settings = Settings.Instance;
        private readonly BrAdiSvcEventLog eventLog = new BrAdiSvcEventLog();
        private CancellationTokenSource cts = new CancellationTokenSource();
        private Task diskMonitorTask;
        private Task adiMonitorTask;
        private Task adiPanelMonitorTask;
        private IContainer components;

        public BrAdiSvc()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // A failed restore is logged but does not stop the service from starting.
            if (!NativeMethods.AdiRestoreDefaultSettings())
            {
                eventLog.WriteEntry(BrAdiSvcEventLog.EventLogMessage.AdiSettingsRestoreFailed, NativeMethods.AdiGetLastError().ToString(CultureInfo.CurrentCulture));
            }

            // Each loop gets its own LongRunning task so that a slow hardware or disk check does
            // not delay the others; Unwrap keeps the loop itself, not only its start up to the
            // first await.
            adiMonitorTask = Task.Factory.StartNew(() => AdiMonitorTask(cts.Token), cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
            diskMonitorTask = Task.Factory.StartNew(() => DiskMonitorTask(cts.Token), cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
            adiPanelMonitorTask = Task.Factory.StartNew(() => AdiPanelMonitorTask(cts.Token), cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// Cancellation ends the loop quietly; any other exception faults the task and stops disk
        /// monitoring.
        /// </summary>
        private async Task DiskMonitorTask(CancellationToken ct)
        { 
            try
            {
                do
                {
                    ct.ThrowIfCancellationRequested();

                    if (settings.MonitorEnable)
                    {
                        // Check disk smart values
                        diskMonitor.CheckSmartValues();
                        ct.ThrowIfCancellationRequested();

                        // Write the alarms in shared memory
                        diskMonitor.WriteAlarms();
                        ct.ThrowIfCancellationRequested();
                    } else
                    {
                        diskMonitor.ResetAlarms();
                    }
                    // SmartCycleTime is in hours, for example 24 gives one check a day.
                    await Task.Delay(TimeSpan.FromHours(settings.SmartCycleTime), ct);
                } while (true);
            }
            catch (OperationCanceledException)
            {
                //nop
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The try sits inside the loop, but only cancellation is caught, so any other exception
        /// still ends the loop.
        /// </summary>
        private async Task AdiMonitorTask(CancellationToken ct)
        {
            while (true)
            {
                try
                {
                    ct.ThrowIfCancellationRequested();

                    if (settings.MonitorEnable)
                    {
                        // Check ADI alarms
                        adiMonitor.CheckPcModules();
                        ct.ThrowIfCancellationRequested();
                        adiMonitor.CheckCmosBattery();
                        ct.ThrowIfCancellationRequested();

                        // Write the alarms in shared memory
                        adiMonitor.WritePcAlarms();
                        ct.ThrowIfCancellationRequested();
                    } else
                    {
                        adiMonitor.ResetPcAlarms();
                    }
                    // CycleTime is in seconds; the token makes the delay end at once when the
                    // service stops.
                    await Task.Delay(TimeSpan.FromSeconds(settings.CycleTime), ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private async Task AdiPanelMonitorTask(CancellationToken ct)
        {
            while (true)
            {
                try
                {
                    ct.ThrowIfCancellationRequested();

                    if (settings.MonitorEnable)
                    {
                        // Check ADI panel alarms
                        adiMonitor.CheckPanelModules();
                        ct.ThrowIfCancellationRequested();

                        // Write the alarms in shared memory
                        adiMonitor.WritePanelAlarms();
                        ct.ThrowIfCancellationRequested();
                    } else
                    {
                        adiMonitor.ResetPanelAlarms();
                    }
                    await Task.Delay(TimeSpan.FromSeconds(settings.PanelCycleTime), ct);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// async void: the SCM sees the stop as finished at the first await, before the tasks have
        /// ended; an exception that ended a loop is rethrown here.
        /// </summary>
        protected override async void OnStop()
        {
            cts?.Cancel();
            // Waits for all three loops so cts is not disposed while they are still running.
            await Task.WhenAll(diskMonitorTask, adiMonitorTask, adiPanelMonitorTask);
            cts?.Dispose();
            cts = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                adiMonitor?.Dispose();
                settings?.Dispose();
                eventLog?.Dispose();
                cts?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            AutoLog = false;
            ServiceName = "BrAdiSvc";
        }
    }
}
