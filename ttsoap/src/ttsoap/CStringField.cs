/*
 * Extends CField for SOAP encoding and adds a string value field.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CStringField", "urn:testtrack-interface")]
    public class CStringField : CField
    {
        public string value;
    }
}
