namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A defect event (workflow step) definition.
    /// </summary>
    [SoapType("CDefectEventDefinition", "urn:testtrack-interface")]
    public class CDefectEventDefinition
    {
        public string name;
    }
}
