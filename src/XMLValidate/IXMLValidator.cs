/*
 * Validates an XML file given by its path and exposes an ErrorMessage text.
 */
namespace Ralsavel.eDeklaracje.XMLValidate
{
    public interface IXMLValidator
    {
        string ErrorMessage { get;}

        bool ValidateXml(string infile);
    }
}
