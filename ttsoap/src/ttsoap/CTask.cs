namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A task record, addressed by its summary.
    /// </summary>
    [SoapType("CTask", "urn:testtrack-interface")]
    public class CTask : CItemWithDBRecordId
    {
        public string summary;
    }
}
