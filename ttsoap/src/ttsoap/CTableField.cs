/*
 * Maps the SOAP type CTableField, which carries only a name string.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CTableField", "urn:testtrack-interface")]
    public class CTableField
    {
        public string name;
    }
}
