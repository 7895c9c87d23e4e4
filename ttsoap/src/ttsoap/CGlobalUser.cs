namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A server-wide user or customer account.
    /// </summary>
    [SoapType("CGlobalUser", "urn:testtrack-interface")]
    public class CGlobalUser
    {
        public string name;
        public string loginName;
    }
}
