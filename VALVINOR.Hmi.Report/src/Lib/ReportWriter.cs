/*
 * Defines the contract that every report format implements. A file is created, filled with groups
 * that can hold categories, subcategories and items with results, and then closed. ItemFormat and
 * ErrorValue describe how a result is shown and how serious it is. Besides the abstract calls, the
 * base class keeps the target path and an aborted flag, which Abort sets before the file is
 * closed.
 */
#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;
using VALVINOR.Hmi.Report.Library.Properties;

#endregion

namespace VALVINOR.Hmi.Report.Library
{
    /// <summary>
    /// Subclasses implement each format. The generator calls Create first, then the group, category
    /// and item calls made by the sections, and CloseReportFile last, also after a cancel.
    /// </summary>
    internal abstract class ReportWriter : IDisposable
    {
        /// <summary>
        /// Target path, set by the constructor.
        /// </summary>
        protected string fileName = String.Empty;
        /// <summary>
        /// Nothing in this class sets errors or alarms; they are left to subclasses.
        /// </summary>
        protected bool errors;
        protected bool alarms;
        /// <summary>
        /// Set by Abort; nothing in this class clears it.
        /// </summary>
        protected bool aborted;

        public enum ItemFormat
        {
            Unknown,
            String,
            Decimal,
            Hex,
            RawData,
            Mhz,
            DegreeCentigrade,
            GigaByte,
            MegaByte,
            KiloByte,
            Percent,
            Bytes,
            Rpm,
            Volt,
            YesNo,
            Ampere,
            ValidInvalid,
            EnableDisable,
            Minutes,
            Seconds,
            Milliseconds,
            Watt,
            Decibel,
            Binary
        }

        /// <summary>
        /// The BIOS group uses No for a value that was read and Failed for a read error.
        /// </summary>
        public enum ErrorValue
        {
            No,
            Failed,
            SensorAlarm,
            Warning
        }

        public ReportWriter(string fileName)
        {
            this.fileName = fileName;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void Create();
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void CloseReportFile();
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void AddNewGroup(string groupName, string groupDescription, string category = null,
            string subCategory = null);

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void AddNewGroupWithManualSubCats(string groupName, string groupDescription,
            string category = null);

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void AddNewCategoryWithManualSubCats(string categoryName);
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void AddNewCategory(string categoryName, string subCategoryName = null);
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void AddNewSubCategory(string subCategoryName);
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void CloseGroup();
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void OpenNewItem(string name, string description = null);
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void WriteItemResult(string value, ErrorValue errorValue, ItemFormat format);
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "needs to called on an instance")]
        public abstract void CloseItem();

        /// <summary>
        /// Only marks the report. Closing it is still left to CloseReportFile, which the generator
        /// calls in its finally block.
        /// </summary>
        public void Abort()
        {
            aborted = true;
        }

        /// <summary>
        /// Standard dispose pattern, with subclasses releasing resources in an override of
        /// Dispose(bool). The generator ends a writer through CloseReportFile rather than Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing in the base class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
