namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A test configuration, addressed by its name.
    /// </summary>
    [SoapType("CSystem", "urn:testtrack-interface")]
    public class CSystem : CItemWithDBRecordId
    {
        public string name;
    }
}
