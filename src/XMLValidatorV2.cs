/*
 * Validates an XML file against one fixed schema file. Each validation message is collected into
 * ErrorMessage, and the result is false if any was reported.
 */
using System.Xml;
using System.Xml.Schema;
using Ralsavel.eDeklaracje.XMLValidate;

namespace Ralsavel.eDeklaracje
{
    public class XMLValidatorV2 : IXMLValidator
    {
        private string _ErrorMessage;

        #region IXMLValidator Members

        public string ErrorMessage
        {
            get
            {return _ErrorMessage; }
        }

        /// <summary>
        /// Called by the validating reader for each reported problem, it appends the message with
        /// CRLF and marks the run failed.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            _ErrorMessage = _ErrorMessage + args.Message+"\r\n";
            this.ErrorsCount++;
            m_Success = false;
        }


        private int ErrorsCount = 0;
        private bool m_Success;
        public bool ValidateXml(string infile)
        {
            _ErrorMessage = null;
            XmlTextReader schemaRdr = new XmlTextReader(infile);
            // A null resolver stops the text reader from fetching external resources such as a
            // DTD.
            schemaRdr.XmlResolver = null;
            try
            {
                XmlReaderSettings vrs = new XmlReaderSettings();
                vrs.ValidationType = ValidationType.Schema;
                vrs.Schemas.Add(null, "D:\\Lab\\temp\\CIT-6R(1)_v1-1.xsd");
                vrs.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                XmlReader vr = XmlReader.Create(schemaRdr, vrs);
                // Set true only after the schema has loaded; the callback turns it false while the
                // loop reads the whole file.
                m_Success = true;
                while (vr.Read());
                vr.Close();
            }
            finally
            {
                schemaRdr.Close();
            }
            return m_Success;
        }
        #endregion
    }
}
