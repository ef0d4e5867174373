/*
 * WCF service contract exposing one operation that returns an options file's text as a string.
 */
using System.ServiceModel;

namespace WcfOptionfileReaderServiceLibrary
{
    [ServiceContract]
    public interface IOptFileReader
    {
        [OperationContract]
        string ReadOptFile();
    }
}
