/*
 * Maps the SOAP type CTableColumn, which carries only a name string.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CTableColumn", "urn:testtrack-interface")]
    public class CTableColumn
    {
        public string name;
    }
}
