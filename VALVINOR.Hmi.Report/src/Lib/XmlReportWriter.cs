/*
 * Writes an HMI report as an XML document alongside an XSL stylesheet copied from an embedded
 * resource, with a processing instruction linking the two so the XML can be rendered. Create
 * writes a Header element inside the HmiReport root. Groups, categories, subcategories and items
 * then nest as Group, Category, SubCategory and Item elements. Boolean fields record which of
 * these elements are open, so each add or open method can first close the sibling before it.
 * CloseGroup and CloseReportFile unwind whatever is still open, and the footer state comes from
 * the shared abort, alarm and error flags.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Hmi.Report.Lib
{
    internal class XmlReportWriter
	    :
		    ReportWriter
    {
        /// <summary>
        /// Created in Create. Every other method writes through it, so Create must run first.
        /// </summary>
        private XmlWriter xmlWriter;
        /// <summary>
        /// True while a SubCategory element is open inside the current Category. After the
        /// manual-subcategory marker it stays false, and the caller opens subcategories with
        /// AddNewSubCategory.
        /// </summary>
        private bool subCategoryOpen;
        private bool itemOpen;
        private bool groupOpen;
        /// <summary>
        /// Incremented before each group is written, so the first group is numbered 1. It is never
        /// reset.
        /// </summary>
        private uint groupNumber;
        /// <summary>
        /// Counts items across the whole report, not per group.
        /// </summary>
        private uint itemNumber;
        /// <summary>
        /// Passing this marker in place of a subcategory name opens the Category without any
        /// SubCategory. A real subcategory with exactly this name is treated the same way.
        /// </summary>
        private const string manualSubCats = "MANUALSUBCATS";


        public XmlReportWriter(string fileName)
            : base(fileName)
        {
        }

        public override void Create()
        {
            // The stylesheet sits next to the report with the same base name, so "report.xml" gets
            // "report.xsl". Only the bare file name goes into the href, so the stylesheet is
            // resolved relative to the XML file.
            string xslFileName = Path.ChangeExtension(fileName, "xsl");
            CreateStyleSheet(xslFileName);
            xslFileName = Path.GetFileName(xslFileName);

            XmlWriterSettings settings = new XmlWriterSettings{NewLineOnAttributes = true, Indent = true};
            xmlWriter = XmlWriter.Create(fileName, settings);

            // The processing instruction must come before the root element.
            xmlWriter.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xslFileName + "\"");

            // The root element stays open until CloseReportFile ends it.
            xmlWriter.WriteStartElement("HmiReport");

            xmlWriter.WriteStartElement("Header");

            FileVersionInfo assemblyInfo = FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location);
            xmlWriter.WriteElementString("Version", assemblyInfo.ProductName + " V" + assemblyInfo.FileVersion);

            // This text is written when the native library cannot be found. Only
            // DllNotFoundException is caught.
            String deviceType = "Not supported";
            try
            {
                NativeMethods.AdiGetHardwareValue(HardwareValue.AdiHwValBrDeviceType, out deviceType);
            }
            catch(DllNotFoundException)
            {
            }
            xmlWriter.WriteElementString("BrDeviceType", deviceType);
			
            xmlWriter.WriteElementString("Time", DateTime.Now.ToString("HH:mm:ss"));
            xmlWriter.WriteElementString("Date", DateTime.Now.ToString("yyyy-MM-dd"));
            xmlWriter.WriteElementString("Author", Environment.UserName);
            xmlWriter.WriteElementString("ComputerName", Environment.MachineName);

            xmlWriter.WriteEndElement();

            // Flushing here pushes the header to the file straight away instead of leaving it in
            // the writer's buffer.
            xmlWriter.Flush();
        }

        public override void CloseReportFile()
        {
            // Any open item and group are closed first, so that Footer becomes a direct child of
            // the root.
            if (itemOpen)
            {
                CloseItem();
            }
            if (groupOpen)
            {
                CloseGroup();
            }

            xmlWriter.WriteStartElement("Footer");

            string state = String.Empty;
            // An abort takes precedence. Otherwise the flags choose one of four states; for
            // example, errors true and alarms false gives "Completed with errors".
            if (aborted)
            {
                state = "Aborted by the user";
            }
            else if (!errors && !alarms)
            {
                state = "Completed";
            }
            else if (errors && !alarms)
            {
                state = "Completed with errors";
            }
            else if (!errors && alarms)
            {
                state = "Completed with alarms";
            }
            else if (errors && alarms)
            {
                state = "Completed with alarms and errors";
            }
            xmlWriter.WriteElementString("State", state);

            xmlWriter.WriteEndElement();

            // Ends the HmiReport root.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }

        public override void AddNewGroup(string groupName, string groupDescription, string category = null, string subCategory = null)
        {
            // A new group is a sibling of the previous one, so any open item and group are closed
            // first.
            if (itemOpen)
            {
                CloseItem();
            }
            if (groupOpen)
            {
                CloseGroup();
            }

            groupNumber++;

            xmlWriter.WriteStartElement("Group");
            groupOpen = true;

            xmlWriter.WriteElementString("GroupNumber", groupNumber.ToString());
            xmlWriter.WriteElementString("GroupName", groupName);
            xmlWriter.WriteElementString("GroupDescription", groupDescription);


            // A Category is always opened, named "CatUndef" when none is given. This lets
            // CloseGroup and AddNewCategory end it without checking.
            xmlWriter.WriteStartElement("Category");
            if(category != null)
            {
                xmlWriter.WriteElementString("CategoryName", category);
            }
            else
            {
                xmlWriter.WriteElementString("CategoryName", "CatUndef");
            }

            // There are three cases. Null opens a SubCategory named "CatUndef", the marker opens
            // none, and any other name opens a SubCategory with that name.
            if (subCategory != null)
            {
                if(subCategory != manualSubCats)
                {
                    xmlWriter.WriteStartElement("SubCategory");
                    xmlWriter.WriteElementString("SubCategoryName", subCategory);
                    subCategoryOpen = true;
                }
            }
            else
            {
                xmlWriter.WriteStartElement("SubCategory");
                xmlWriter.WriteElementString("SubCategoryName", "CatUndef");
                subCategoryOpen = true;
            }
        }

        public override void AddNewGroupWithManualSubCats(string groupName, string groupDescription, string category = null)
        {
            // The marker makes AddNewGroup leave the Category without a SubCategory.
            AddNewGroup(groupName, groupDescription, category, manualSubCats);
        }

        public override void AddNewCategory(string categoryName, string subCategoryName = null)
        {
            // Requires an open group and no open item, because itemOpen is not checked and the
            // next end call closes the innermost element. After ending any SubCategory, it ends
            // the current Category and starts a sibling Category in the same Group.
            if (subCategoryOpen)
            {
                xmlWriter.WriteEndElement(); //sub category
                subCategoryOpen = false;
            }
            xmlWriter.WriteEndElement(); //category

            xmlWriter.WriteStartElement("Category");
            xmlWriter.WriteElementString("CategoryName", categoryName);

            if (subCategoryName != null)
            {
                // The subcategory cases are the same as in AddNewGroup: null, the marker, or a
                // real name.
                if( subCategoryName != manualSubCats)
                {
                    xmlWriter.WriteStartElement("SubCategory");
                    xmlWriter.WriteElementString("SubCategoryName", subCategoryName);
                    subCategoryOpen = true;
                }
            }
            else
            {
                xmlWriter.WriteStartElement("SubCategory");
                xmlWriter.WriteElementString("SubCategoryName", "CatUndef");
                subCategoryOpen = true;
            }
        }

        public override void AddNewCategoryWithManualSubCats(string categoryName)
        {
            AddNewCategory(categoryName, manualSubCats);
        }

        public override void AddNewSubCategory(string subCategoryName)
        {
            // Ends any open SubCategory and starts a sibling one under the current Category. The
            // name is written as given, with no null or marker check. As in AddNewCategory, no
            // item may be open.
            if (subCategoryOpen)
            {
                xmlWriter.WriteEndElement(); //sub category
                subCategoryOpen = false;
            }
            xmlWriter.WriteStartElement("SubCategory");
            xmlWriter.WriteElementString("SubCategoryName", subCategoryName);
            subCategoryOpen = true;
        }

        public override void CloseGroup()
        {
            // Elements are unwound in nesting order: Item, SubCategory, Category, then Group.
            // Ending the Category needs no check, because AddNewGroup always opens one.
            if (itemOpen)
            {
                CloseItem();
            }

            if (subCategoryOpen)
            {
                xmlWriter.WriteEndElement(); //sub category
                subCategoryOpen = false;
            }
            xmlWriter.WriteEndElement(); //category

            xmlWriter.WriteEndElement(); //group
            groupOpen = false;

            xmlWriter.Flush();
        }

        public override void OpenNewItem(string name, string description = null)
        {
            // Opening a new item closes the previous one, so callers may skip CloseItem between
            // items.
            if (itemOpen)
            {
                CloseItem();
            }

            xmlWriter.WriteStartElement("Item");
            itemOpen = true;

            xmlWriter.WriteElementString("Name", name);
            if (description != null)
            {
                xmlWriter.WriteElementString("Description", description);
            }
            else
            {
                // A missing description is written as "DescrUndef", so every Item has a
                // Description element.
                xmlWriter.WriteElementString("Description", "DescrUndef");
            }
            // The number is written after Name and Description and keeps counting across groups.
            itemNumber++;
            xmlWriter.WriteElementString("Number", itemNumber.ToString());
        }

        public override void WriteItemResult(string value, ErrorValue errorValue, ItemFormat format)
        {
            string resultFormatString;
            // Any format without a case here is labelled "Unknown". The label only tags the Result
            // element; the value itself is written unchanged.
            switch (format)
            {
                default:
	                resultFormatString = "Unknown";
	                break;
				case ItemFormat.String:
					resultFormatString = "String";
					break;
				case ItemFormat.Decimal:
					resultFormatString = "Dec";
					break;
				case ItemFormat.Hex:
					resultFormatString = "Hex";
					break;
				case ItemFormat.RawData:
					resultFormatString = "Raw";
					break;
				case ItemFormat.Mhz:
					resultFormatString = "MHz";
					break;
				case ItemFormat.DegreeCentigrade:
					resultFormatString = "DegreeCentigrade";
					break;
				case ItemFormat.GigaByte:
					resultFormatString = "GigaByte";
					break;
				case ItemFormat.MegaByte:
					resultFormatString = "MegaByte";
					break;
				case ItemFormat.KiloByte:
					resultFormatString = "KiloByte";
					break;
				case ItemFormat.Percent:
					resultFormatString = "Percent";
					break;
				case ItemFormat.Bytes:
					resultFormatString = "Bytes";
					break;
				case ItemFormat.Rpm:
					resultFormatString = "Rpm";
					break;
				case ItemFormat.Volt:
					resultFormatString = "Volt";
					break;
				case ItemFormat.YesNo:
					resultFormatString = "YesNo";
					break;
				case ItemFormat.Ampere:
					resultFormatString = "Ampere";
					break;
				case ItemFormat.ValidInvalid:
					resultFormatString = "ValidInvalid";
					break;
				case ItemFormat.EnableDisable:
					resultFormatString = "EnableDisable";
					break;
				case ItemFormat.Minutes:
					resultFormatString = "Minutes";
					break;
				case ItemFormat.Seconds:
					resultFormatString = "Seconds";
					break;
				case ItemFormat.Milliseconds:
					resultFormatString = "MilliSeconds";
					break;
				case ItemFormat.Watt:
					resultFormatString = "Watt";
					break;
				case ItemFormat.Decibel:
					resultFormatString = "Decibel";
					break;
			}

            string status;
            // Any error value other than the three named ones counts as a failure and sets the
            // errors flag.
            switch (errorValue)
            {
                case ErrorValue.No:
                    status = "Passed";
                    break;
                case ErrorValue.Failed:
                    status = "Failed";
                    errors = true;
                    break;
                case ErrorValue.SensorAlarm:
                    status = "Alarm";
                    alarms = true;
                    break;
                default:
                    status = "Failed";
                    errors = true;
                    break;
            }

            // The value is written as text content, so XmlWriter escapes any markup characters in
            // it.
            xmlWriter.WriteStartElement("Result");
            xmlWriter.WriteAttributeString("Format", resultFormatString);
            xmlWriter.WriteString(value);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteElementString("Status", status);
        }

        /// <summary>
        /// Ends the innermost open element, whatever it is. The internal callers only call this
        /// while itemOpen is true.
        /// </summary>
        public override void CloseItem()
        {
            xmlWriter.WriteEndElement();
            itemOpen = false;
            xmlWriter.Flush();
        }

        private void CreateStyleSheet(string xslFileName)
        {
            // Deletes an existing stylesheet file, then copies the embedded resource into a new
            // file of the same name. The resource name must match the manifest name the stylesheet
            // is embedded under.
            if (xslFileName == null)
            {
                throw new ArgumentNullException(nameof(xslFileName));
            }

            if (File.Exists(xslFileName))
            {
                File.Delete(xslFileName);
            }

            using (FileStream file = new FileStream(xslFileName, FileMode.Create, FileAccess.Write))
            {
                Assembly.GetExecutingAssembly().GetManifestResourceStream("VALVINOR.Hmi.Report.Lib.HmiReport.xsl").CopyTo(file);
            }
        }
    }
}
