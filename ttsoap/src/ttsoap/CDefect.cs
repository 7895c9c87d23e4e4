namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A defect record; getDefect finds it by number or summary.
    /// </summary>
    [SoapType("CDefect", "urn:testtrack-interface")]
    public class CDefect : CItemWithDBRecordId
    {
        public long defectNumber;
        public string szSummary;
        public CFileAttachment[] attachments;
    }
}
