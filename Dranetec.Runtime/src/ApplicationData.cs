/*
 * Wraps one data file path and exposes the common File read and write helpers on it, each of which
 * first makes sure the file exists. A data item therefore acts as an empty file on first use:
 * ReadAllText returns an empty string and ReadAllBytes an empty array instead of throwing
 * FileNotFoundException.
 */
using System.IO;

using Dranetec.Core;

namespace Dranetec.Runtime
{
    public class ApplicationData : IApplicationData
    {
        private string m_DataFilename;

        public ApplicationData(string dataFilename)
        {
            m_DataFilename = dataFilename;
        }

        /// <summary>
        /// Creates a zero-length file when it is missing and closes the handle at once in finally,
        /// so the next File call can open it; the directory must already exist or File.Create
        /// throws.
        /// </summary>
        private void CheckIfFileExists()
        {
            if (!File.Exists(m_DataFilename))
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = File.Create(m_DataFilename);
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
        }

        public FileStream OpenRead()
        {
            CheckIfFileExists();
            return File.OpenRead(m_DataFilename);
        }
 
        public StreamReader OpenText()
        {
            CheckIfFileExists();
            return File.OpenText(m_DataFilename);
        }
 
        public FileStream OpenWrite()
        {
            CheckIfFileExists();
            return File.OpenWrite(m_DataFilename);
        }
 
        public byte[] ReadAllBytes()
        {
            CheckIfFileExists();
            return File.ReadAllBytes(m_DataFilename);
        }
 
        public string[] ReadAllLines()
        {
            CheckIfFileExists();
            return File.ReadAllLines(m_DataFilename);
        }
 
        public string ReadAllText()
        {
            CheckIfFileExists();
            return File.ReadAllText(m_DataFilename);
        }
 
        public void WriteAllBytes(byte[] bytes)
        {
            CheckIfFileExists();
            File.WriteAllBytes(m_DataFilename, bytes);
        }
 
        public void WriteAllLines(string[] contents)
        {
            CheckIfFileExists();
            File.WriteAllLines(m_DataFilename, contents);
        }
 
        public void WriteAllText(string contents)
        {
            CheckIfFileExists();
            File.WriteAllText(m_DataFilename, contents);
        }
    }
}
