/*
 * Extends CField for SOAP encoding and adds an integer value field.
 */
namespace ttsoap
{
    using System.Xml.Serialization;

    [SoapType("CIntegerField", "urn:testtrack-interface")]
    public class CIntegerField : CField
    {
        public int value;
    }
}
