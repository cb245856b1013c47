using System.IO;

namespace Dranetec.Core
{
    /// <summary>
    /// A data file kept by the browser for one application context
    /// </summary>
    public interface IApplicationData
    {
        FileStream OpenRead();
        StreamReader OpenText();
        FileStream OpenWrite();
        byte[] ReadAllBytes();
        string[] ReadAllLines();
        string ReadAllText();
        void WriteAllBytes(byte[] bytes);
        void WriteAllLines(string[] contents);
        void WriteAllText(string contents);
    }
}
