namespace VALVINOR.Hmi.Report.Library
{
    using VALVINOR.Adi.Interop;
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// Implements a report writer for XML format (according to the DTD)
    /// </summary>
    internal class XmlReportWriter : ReportWriter
    {
        private bool isDisposed;

        /// <summary>The XML writer.</summary>
        private XmlWriter xmlWriter;

        /// <summary>Indicates if a group element is open.</summary>
        private bool groupOpen;

        /// <summary>Indicates if a subcategory element is open.</summary>
        private bool subCategoryOpen;

        /// <summary>Inidcates if an item element is open.</summary>
        private bool itemOpen;

        /// <summary>Number of the current group.</summary>
        private uint groupNumber;

        /// <summary>Number of the current item.</summary>
        private uint itemNumber;

        private const string manualSubCats = "MANUALSUBCATS";

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlReportWriter"/> class.
        /// </summary>
        /// <param name="fileName">File name for the report.</param>
        public XmlReportWriter(string fileName)
            : base(fileName)
        {
        }

        /// <summary>
        /// Creates the report file with required content.
        /// </summary>
        public override void Create()
        {
            // Create stylesheet file
            var xslFileName = Path.ChangeExtension(this.fileName, "xsl");
            // The stylesheet is written before the report, and its name is reduced to the file
            // name only. The processing instruction then gives a relative href, which works while
            // both files stay in the same folder.
            CreateStyleSheet(xslFileName);
            xslFileName = Path.GetFileName(xslFileName);

            // NewLineOnAttributes has an effect only because Indent is true; together they put
            // each attribute on its own line.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                NewLineOnAttributes = true,
                Indent = true,
            };

            // Create report file
            this.xmlWriter = XmlWriter.Create(this.fileName, settings);

            // Insert stylesheet directive
            this.xmlWriter.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xslFileName + "\"");

            // Open global report section
            this.xmlWriter.WriteStartElement("HmiReport");

            // Header
            this.xmlWriter.WriteStartElement("Header");            

            // Version of the HMI program
            var info = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location);
            this.xmlWriter.WriteElementString("Version", info.ProductName + " V" + info.FileVersion);

            string deviceType = "Not supported";
            try
            {
                // If the native call returns false, "Unknown" is written. If the native library
                // cannot be loaded, the default "Not supported" is kept instead.
                if (NativeMethods.AdiGetHardwareValue(HardwareValue.DeviceType, out deviceType) == false)
                {
                    deviceType = "Unknown";
                }
            }
            catch (DllNotFoundException)
            {
                // triggered during own CI tests
            }
            this.xmlWriter.WriteElementString("BrDeviceType", deviceType);

            // Time
            this.xmlWriter.WriteElementString(
                "Time", DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));

            // Date
            this.xmlWriter.WriteElementString(
                "Date", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));

            // Computer name
            this.xmlWriter.WriteElementString("ComputerName", Environment.MachineName );

            this.xmlWriter.WriteEndElement();

            // Flushing after the header leaves a readable partial file on disk while the groups
            // are still being written.
            this.xmlWriter.Flush();
        }

        /// <summary>
        /// Closes the report file and finalizes the content.
        /// </summary>
        public override void CloseReportFile()
        {
            // close last item
            if (this.itemOpen)
            {
                this.CloseItem();
            }

            // close last group
            if (this.groupOpen)
            {
                this.CloseGroup();
            }

            this.xmlWriter.WriteStartElement("Footer");

                // Stays empty only if no branch matches. The four flag combinations below cover
                // every case, so after an abort check one of them always applies.
                string state = string.Empty;

                // An abort outranks any errors or alarms already recorded, so the footer then
                // reports only the abort.
                if (this.aborted)
                {
                        state = "Aborted by the user";
                }
                else if (!this.errors && !this.alarms)
                {
                        state = "Completed";
                }
                else if (this.errors && !this.alarms)
                {
                        state = "Completed with errors";
                }
                else if (!this.errors && this.alarms)
                {
                        state = "Completed with alarms";
                }
                else if (this.errors && this.alarms)
                {
                        state = "Completed with alarms and errors";
                }

            this.xmlWriter.WriteElementString("State", state);

            this.xmlWriter.WriteEndElement();

            // Closes the HmiReport root opened in Create. Footer is its last child, so Footer must
            // be closed first by the preceding WriteEndElement.
            this.xmlWriter.WriteEndElement();

            // close the document
            this.xmlWriter.WriteEndDocument();
            this.xmlWriter.Close();
        }

        /// <summary>
        /// Create a new group in the report.
        /// </summary>
        /// <param name="groupName">Name of the new group.</param>
        /// <param name="groupDescription">Description of the new group.</param>
        public override void AddNewGroup(string groupName, string groupDescription, string category = null, string subCategory = null)
        {
            // Completely closes last group
            if (this.itemOpen)
            {
                this.CloseItem();
            }

            if (this.groupOpen)
            {
                this.CloseGroup();
            }

            // Groups are numbered from 1 because the counter starts at 0 and is incremented before
            // it is written.
            this.groupNumber++;

            // Open new group element
            this.xmlWriter.WriteStartElement("Group");
            this.groupOpen = true;

            // Number of the new group
            this.xmlWriter.WriteElementString("GroupNumber", this.groupNumber.ToString(CultureInfo.CurrentCulture));

            // Name of the new group
            this.xmlWriter.WriteElementString("GroupName", groupName );

            // Description of the new group
            this.xmlWriter.WriteElementString("GroupDescription", groupDescription);

            // Open categories
            this.xmlWriter.WriteStartElement("Category");

            // Category
            if (category != null)
            {
                this.xmlWriter.WriteElementString("CategoryName", category);
            }
            else
            {
                this.xmlWriter.WriteElementString("CategoryName", "CatUndef");
            }

            //SubCategory
            if (subCategory != null && subCategory != manualSubCats)
            {
                this.xmlWriter.WriteStartElement("SubCategory");
                this.xmlWriter.WriteElementString("SubCategoryName", subCategory);
                this.subCategoryOpen = true;
            }
            // no subcats defined
            else if (subCategory == null)
            {
                this.xmlWriter.WriteStartElement("SubCategory");
                this.xmlWriter.WriteElementString("SubCategoryName", "CatUndef");
                this.subCategoryOpen = true;
            }
            // make no subcat elem at all for manual setting
        }

        /// <summary>
        /// Opens a group whose Category has no SubCategory, so that AddNewSubCategory can add
        /// several of them later.
        /// </summary>
        public override void AddNewGroupWithManualSubCats(string groupName, string groupDescription, string category = null)
        {
            AddNewGroup(groupName, groupDescription, category, manualSubCats);
        }

        /// <summary>
		/// Creates a new category and ends the last one.
		/// </summary>
		/// <param name="categoryName">Name of the category to open.</param>
        /// <param name="subCategoryName">Name of the sub category to open.</param>
        public override void AddNewCategory(string categoryName, string subCategoryName = null)
        {
            // Close categories
            if (this.subCategoryOpen)
            {
                // The SubCategory is nested inside the Category, so it has to be closed before its
                // parent.
                this.xmlWriter.WriteEndElement();
                this.subCategoryOpen = false;
            }
            // Closes the current Category element unconditionally. A group always opens a
            // Category, so this assumes a group is open; calling it with no open group would close
            // the wrong element.
            this.xmlWriter.WriteEndElement();

            // Open and Name category
            this.xmlWriter.WriteStartElement("Category");
            this.xmlWriter.WriteElementString("CategoryName", categoryName);

            // SubCategory
            // conventional subcats
            if (subCategoryName != null && subCategoryName != manualSubCats)
            {
                this.xmlWriter.WriteStartElement("SubCategory");
                this.xmlWriter.WriteElementString("SubCategoryName", subCategoryName);
                this.subCategoryOpen = true;
            }
            // no subcats defined
            else if (subCategoryName == null)
            {
                this.xmlWriter.WriteStartElement("SubCategory");
                this.xmlWriter.WriteElementString("SubCategoryName", "CatUndef");
                this.subCategoryOpen = true;
            }
            // make no subcat elem at all for manual setting
        }

        /// <summary>
        /// Opens a Category with no SubCategory, to be filled by later AddNewSubCategory calls.
        /// </summary>
        public override void AddNewCategoryWithManualSubCats(string categoryName)
        {
            AddNewCategory(categoryName, manualSubCats);
        }

        /// <summary>
        /// Creates a new sub category and ends the last one.
        /// </summary>
        /// <param name="subCategoryName">Name of the sub category to open.</param>
        public override void AddNewSubCategory(string subCategoryName)
        {
            // Close last subcat if necessary
            if (this.subCategoryOpen)
            {
                // Only one SubCategory is open at a time. The previous one is closed so that
                // siblings do not nest inside each other.
                this.xmlWriter.WriteEndElement();
                this.subCategoryOpen = false;
            }

            // Open subcat
            this.xmlWriter.WriteStartElement("SubCategory");
            this.xmlWriter.WriteElementString("SubCategoryName", subCategoryName);
            this.subCategoryOpen = true;
        }

        /// <summary>
        /// Closes the current group, must be called before a new group can be added.
        /// </summary>
        public override void CloseGroup()
        {
            // close last item
            if (this.itemOpen)
            {
                // The Item is innermost, so it is closed before the SubCategory, Category and
                // Group. Any other order would make WriteEndElement close the wrong elements.
                this.CloseItem();
            }

            // Close subcats if necessary
            if (this.subCategoryOpen)
            {
                this.xmlWriter.WriteEndElement();
                this.subCategoryOpen = false;
            }

            // Close categories
            this.xmlWriter.WriteEndElement();

            // Close Group
            this.xmlWriter.WriteEndElement();

            this.groupOpen = false;

            this.xmlWriter.Flush();
        }

        /// <summary>
        /// Opens a new item element in the current group.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        /// <param name="description">Description of the item.</param>
        public override void OpenNewItem(string name, string description = null)
        {
            // close last item
            if (this.itemOpen)
            {
                this.CloseItem();
            }

            // open new item
            this.xmlWriter.WriteStartElement("Item");
            this.itemOpen = true;
            this.xmlWriter.WriteElementString("Name", name);

            if (description != null)
            {
                this.xmlWriter.WriteElementString("Description", description);
            }
            else
            {
                this.xmlWriter.WriteElementString("Description", "DescrUndef");
            }

            // The item counter is never reset between groups, so item numbers run on across the
            // whole report. For example, with two items in group 1, the first item in group 2 gets
            // number 3.
            this.itemNumber++;
            this.xmlWriter.WriteElementString("Number", this.itemNumber.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Adds the results of an item operation to the report.
        /// </summary>
        /// <param name="value">Value as string.</param>
        /// <param name="errorValue">Error code if any.</param>
        /// <param name="format">Format of the value.</param>
        public override void WriteItemResult(string value, ErrorValue errorValue, ItemFormat format)
        {
            string formatString;

            // convert format from enumeration to an xml format string
            switch (format)
            {
                case ItemFormat.String:
                    formatString = "String";
                    break;
                case ItemFormat.Decimal:
                    formatString = "Dec";
                    break;
                case ItemFormat.Hex:
                    formatString = "Hex";
                    break;
                case ItemFormat.RawData:
                    formatString = "Raw";
                    break;
                case ItemFormat.Mhz:
                    formatString = "MHz";
                    break;
                case ItemFormat.DegreeCentigrade:
                    formatString = "DegreeCentigrade";
                    break;
                case ItemFormat.GigaByte:
                    formatString = "GigaByte";
                    break;
                case ItemFormat.MegaByte:
                    formatString = "MegaByte";
                    break;
                case ItemFormat.KiloByte:
                    formatString = "KiloByte";
                    break;
                case ItemFormat.Percent:
                    formatString = "Percent";
                    break;
                case ItemFormat.Bytes:
                    formatString = "Bytes";
                    break;
                case ItemFormat.Rpm:
                    formatString = "Rpm";
                    break;
                case ItemFormat.Volt:
                    formatString = "Volt";
                    break;
                case ItemFormat.YesNo:
                    formatString = "YesNo";
                    break;
                case ItemFormat.Ampere:
                    formatString = "Ampere";
                    break;
                case ItemFormat.ValidInvalid:
                    formatString = "ValidInvalid";
                    break;
                case ItemFormat.EnableDisable:
                    formatString = "EnableDisable";
                    break;
                case ItemFormat.Minutes:
                    formatString = "Minutes";
                    break;
                case ItemFormat.Seconds:
                    formatString = "Seconds";
                    break;
                case ItemFormat.Milliseconds:
                    formatString = "MilliSeconds";
                    break;
                case ItemFormat.Watt:
                    formatString = "Watt";
                    break;
                case ItemFormat.Decibel:
                    formatString = "Decibel";
                    break;
                case ItemFormat.Binary:
                    formatString = "Bin";
                    break;
                case ItemFormat.Unknown:
                // Any format not listed here is written as "Unknown", so the Format attribute
                // always gets a value.
                default:
                    formatString = "Unknown";
                    break;
            }

            string status;

            // convert error value to xml error string
            switch (errorValue)
            {
                case ErrorValue.No:
                    status = "Passed";
                    break;
                case ErrorValue.Failed:
                    status = "Failed";
                    // The errors and alarms flags only ever become true. Together they decide the
                    // footer state written in CloseReportFile.
                    this.errors = true;
                    break;
                case ErrorValue.SensorAlarm:
                    status = "Alarm";
                    this.alarms = true;
                    break;
                // Any unrecognised error value is reported as Failed and also counts as an error
                // in the footer.
                default:
                    status = "Failed";
                    this.errors = true;
                    break;
            }

            this.xmlWriter.WriteStartElement("Result");
            this.xmlWriter.WriteAttributeString("Format", formatString);

            if (!CheckValidXmlChars(value))
            {
                value = ReplaceInvalidXmlChars(value);
            }

            this.xmlWriter.WriteString( value );
            this.xmlWriter.WriteEndElement();
            this.xmlWriter.WriteElementString("Status", status);
        }

        private static string ReplaceInvalidXmlChars(string content)
        {
            return new string(content.Select(ch => XmlConvert.IsXmlChar(ch) ? ch : '\uFFFD').ToArray());
        }

        private static bool CheckValidXmlChars(string content)
        {
            return content.All(ch => XmlConvert.IsXmlChar(ch));
        }

        /// <summary>
        /// Closes the last open item element.
        /// </summary>
        public override void CloseItem()
        {
            // Closes the Item element. This assumes no child element, such as Result, is still
            // open; WriteItemResult always closes its own Result.
            this.xmlWriter.WriteEndElement();

            this.itemOpen = false;

            this.xmlWriter.Flush();
        }

        /// <summary>
        /// Create the style sheet file. The style sheet is used to show that layout of the report in modern browsers.
        /// </summary>
        /// <param name="xslFileName">File name for the style sheet</param>
        private static void CreateStyleSheet(string xslFileName)
        {
            if (xslFileName == null)
            {
                throw new ArgumentNullException("xslFileName");
            }

            // An existing stylesheet is deleted and written again from the embedded resource, so
            // the stylesheet always matches the one inside this assembly.
            if (File.Exists(xslFileName))
            {
                File.Delete(xslFileName);
            }

            // FileMode.Create would also truncate an existing file on its own.
            using (Stream xslFile = new FileStream(xslFileName, FileMode.Create, FileAccess.Write))
            using (Stream xslResource = Assembly.GetExecutingAssembly().GetManifestResourceStream("VALVINOR.Hmi.Report.Library.HmiReport.xsl"))
            {
                xslResource.CopyTo(xslFile);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Makes Dispose safe to call more than once: the XML writer is disposed only the first
            // time.
            if(isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (xmlWriter != null)
                {
                    xmlWriter.Dispose();
                }
            }

            this.isDisposed = true;
        }
    }
}
