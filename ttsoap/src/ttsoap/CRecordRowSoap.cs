/*
 * Represents one SOAP record row as an array of CRecordData values.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CRecordRowSoap", "urn:testtrack-interface")]
    public class CRecordRowSoap
    {
        public CRecordData[] row;
    }
}
