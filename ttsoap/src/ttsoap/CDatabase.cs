namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// One database on the server, as getDatabaseList returns it.
    /// </summary>
    [SoapType("CDatabase", "urn:testtrack-interface")]
    public class CDatabase
    {
        public string name;
    }
}
