namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A custom field definition; CIntegerField and CStringField derive from it.
    /// </summary>
    [SoapInclude(typeof(CIntegerField))]
    [SoapInclude(typeof(CStringField))]
    [SoapType("CField", "urn:testtrack-interface")]
    public class CField
    {
        public string name;
    }
}
