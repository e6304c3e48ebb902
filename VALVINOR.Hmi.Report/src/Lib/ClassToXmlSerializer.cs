/*
 * Saves an object to an XML file and reads it back, using one XmlSerializer built in the
 * constructor for a root type plus extra types. The overloads without a path use the path stored
 * at construction. Both directions swallow every exception. A failed save writes nothing further,
 * and a failed or skipped load hands back a freshly constructed T.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace VALVINOR.Hmi.Report.Library
{
    internal class ClassToXmlSerializer
    {
        #region Variables.
        private XmlSerializer serializer;
        private string filePath = string.Empty;
        #endregion
        #region Constructors.
        public ClassToXmlSerializer(string filePath, Type classTypeToSerialize, Type[] extraTypes)
        {
            this.filePath = filePath;
            serializer = new XmlSerializer(classTypeToSerialize, extraTypes);
        }
        #endregion
        #region Methods (public).
        public void SerializeToXml<T>(T classReference) where T : new()
        {
            SerializeToXml(filePath, classReference);
        }
        public void SerializeToXml<T>(string filePath, T classReference) where T : new()
        {
            try
            {
                if (serializer == null || string.IsNullOrEmpty(filePath))
                {
                    return;
                }

                // A bare file name such as "settings.xml" gives an empty directory, and a root
                // path gives null, so no folder is created and the file lands relative to the
                // current directory.
                string directoryName = Path.GetDirectoryName(filePath);

                if (directoryName != string.Empty && directoryName != null)
                {
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                }

                if (File.Exists(filePath))
                {
                    FileAttributes fileAttributes = File.GetAttributes(filePath);

                    // The hidden flag is cleared first because opening an existing hidden file
                    // with FileMode.Create throws UnauthorizedAccessException on Windows.
                    if ((fileAttributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        fileAttributes &= ~FileAttributes.Hidden;

                        File.SetAttributes(filePath, fileAttributes);
                    }
                }

                //This will create the file if not exists, but will overwrite it.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                {
                    serializer.Serialize(fileStream, classReference);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception)
            {
            }
        }

        public void DeserializeFromXml<T>(out T destinationClass) where T : new()
        {
            DeserializeFromXml(filePath, out destinationClass);
        }
        public void DeserializeFromXml<T>(string filePath, out T destinationClass) where T : new()
        {
            try
            {
                // A missing file is not an error: the caller gets a default-constructed instance,
                // so a first run starts from T's own defaults.
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || serializer == null)
                {
                    destinationClass = new T();
                    return;
                }

                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    destinationClass = (T)serializer.Deserialize(fileStream);
                }
            }
            catch (Exception)
            {
                destinationClass = new T();
            }
        }
        #endregion
    }
}
