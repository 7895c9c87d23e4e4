/*
 * Carries a SOAP record list as two separate arrays: column descriptors and record rows.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CRecordListSoap", "urn:testtrack-interface")]
    public class CRecordListSoap
    {
        public CTableColumn[] columnlist;
        public CRecordRowSoap[] records;
    }
}
