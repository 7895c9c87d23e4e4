/*
 * Maps the SOAP type CRecordData, which wraps a single string value.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CRecordData", "urn:testtrack-interface")]
    public class CRecordData
    {
        public string value;
    }
}
