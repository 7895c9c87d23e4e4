/*
 * Maps the SOAP type CDatabaseTable, which carries only a name string.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CDatabaseTable", "urn:testtrack-interface")]
    public class CDatabaseTable
    {
        public string name;
    }
}
