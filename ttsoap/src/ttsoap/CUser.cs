namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A user or customer record, addressed by first and last name.
    /// </summary>
    [SoapType("CUser", "urn:testtrack-interface")]
    public class CUser : CItemWithDBRecordId
    {
        public string firstName;
        public string lastName;
    }
}
