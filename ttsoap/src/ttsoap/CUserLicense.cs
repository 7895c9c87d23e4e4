namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A user licence, as getUserLicenseList returns it.
    /// </summary>
    [SoapType("CUserLicense", "urn:testtrack-interface")]
    public class CUserLicense
    {
        public string name;
    }
}
