using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace VALVINOR.Adi.Service
{
    /// <summary>
    /// Serializes data using a given class downwards or upwards
    /// </summary>
    internal class ClassToXmlSerializer
    {
        /// <summary>
        /// Path to a file
        /// </summary>
        private readonly string filePath = string.Empty;

        /// <summary>
        /// XML serializer (set via constructor)
        /// </summary>
        private readonly XmlSerializer serializer;

        /// <summary>
        /// Flag on one-time retry of serialization
        /// </summary>
        private bool writeRetry;

        /// <summary>
        /// Flag on one-time retry of deserialization
        /// </summary>
        private bool readRetry;

        /// <summary>
        /// Initialize a new instance of the <see cref="ClassToXmlSerializer"/> class
        /// </summary>
        /// <param name="filePath">File containing the serialized XML</param>
        /// <param name="classTypeToSerialize">Type of the object to serialize</param>
        /// <param name="extraTypes">Extra encountered types</param>
        public ClassToXmlSerializer(string filePath, Type classTypeToSerialize, Type[] extraTypes)
        {
            this.filePath = filePath;
            serializer = new XmlSerializer(classTypeToSerialize, extraTypes);
        }

        /// <summary>
        /// Serializes an object to an XML file
        /// </summary>
        /// <typeparam name="T">Type of the class to serialize</typeparam>
        /// <param name="classReference">Object to serialize</param>
        public void SerializeToXml<T>(T classReference) where T : new()
        {
            SerializeToXml<T>(filePath, classReference);
        }

        /// <summary>
        /// Serializes an object to an XML file
        /// </summary>
        /// <typeparam name="T">Type of the class to serialize</typeparam>
        /// <param name="filePath">Path to data file</param>
        /// <param name="classReference">Object to serialize</param>
        public void SerializeToXml<T>(string filePath, T classReference) where T : new()
        {
            try
            {
                // Returns without writing on an empty path; the file is left unchanged.
                if ((serializer is null) || string.IsNullOrEmpty(filePath))
                {
                    return;
                }
                
                // Create the directory if it doesn't exist
                string directoryName = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    _ = Directory.CreateDirectory(directoryName);
                }
                
                // Remove hidden attribute from XML file if file exists
                if (File.Exists(filePath))
                {
                    // A hidden file cannot be opened with FileMode.Create, so the attribute is
                    // cleared first and set again after writing.
                    FileAttributes attributes = File.GetAttributes(filePath);
                    if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        attributes &= ~FileAttributes.Hidden;
                        File.SetAttributes(filePath, attributes);
                    }
                }

                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    serializer.Serialize(stream, classReference);
                    stream.Flush();
                }

                // Set hidden attribute on xml file
                File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.Hidden);
                writeRetry = false;
            }
            catch (InvalidOperationException) { }
            catch (IOException)
            {
                // Retries once after 100 ms; writeRetry is reset only after a successful write, so
                // a second IOException in a row is dropped.
                if (!writeRetry)
                {
                    writeRetry = true;
                    Thread.Sleep(100);
                    SerializeToXml(filePath, classReference);
                }
            }
            catch (Exception)
            {
                //Do not throw any exceptions
            }
        }

        /// <summary>
        /// Deserializes an object from an XML file
        /// </summary>
        /// <typeparam name="T">Type of the class to deserialize</typeparam>
        /// <param name="destinationClass">Object reference to deserialize to</param>
        public void DeserializeFromXml<T>(out T destinationClass) where T : new()
        {
            DeserializeFromXml(filePath, out destinationClass);
        }

        /// <summary>
        /// Deserializes an object from an XML file
        /// </summary>
        /// <typeparam name="T">Type of the class to deserialize</typeparam>
        /// <param name="filePath">Path to data file</param>
        /// <param name="destinationClass">Object reference to deserialize to</param>
        public void DeserializeFromXml<T>(string filePath, out T destinationClass) where T : new()
        {
            try
            {
                // A missing file or path gives a default instance instead of an error.
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || serializer is null)
                {
                    destinationClass = new T();
                    return;
                }

                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    using (XmlReader reader = XmlReader.Create(stream))
                    {
                        destinationClass = (T)serializer.Deserialize(reader);
                    }
                }
                readRetry = false;
            }
            catch (InvalidOperationException)
            {
                // A corrupted or incompatible file also gives a default instance, so stored values
                // fall back to their defaults.
                destinationClass = new T();
            }
            catch (IOException)
            {
                // One retry after 100 ms for a file briefly locked by a writer; a second failure
                // gives a default instance.
                if (!readRetry)
                {
                    readRetry = true;
                    Thread.Sleep(100);
                    DeserializeFromXml(filePath, out destinationClass);
                }
                else
                {
                    destinationClass = new T();
                }
            }
            catch (Exception)
            {
                destinationClass = new T();
            }
        }
    }
}
