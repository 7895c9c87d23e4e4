namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// Base of the record types; cancelSave calls name a record by this id.
    /// </summary>
    [SoapType("CItemWithDBRecordId", "urn:testtrack-interface")]
    public class CItemWithDBRecordId
    {
        public long recordid;
    }
}
