namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// One value of a dropdown field.
    /// </summary>
    [SoapType("CFieldValue", "urn:testtrack-interface")]
    public class CFieldValue
    {
        public string value;
    }
}
