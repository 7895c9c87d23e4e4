namespace ttsoap
{
    using System.Xml.Serialization;

    /// <summary>
    /// A file attached to a defect; content is left empty unless attachments are downloaded.
    /// </summary>
    [SoapType("CFileAttachment", "urn:testtrack-interface")]
    public class CFileAttachment
    {
        public string archiveName;
        public byte[] content;
    }
}
