/*
 * Maps the SOAP type CFilter, which carries only a name string.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CFilter", "urn:testtrack-interface")]
    public class CFilter
    {
        public string name;
    }
}
