/*
 * Validates an XML file against an XSD, using the location given to the constructor or, when that
 * is empty, the xsi:noNamespaceSchemaLocation attribute found in the file. Discovery reads the
 * file once with a plain reader, then a second reader validates it, and each reader is closed in a
 * finally block. Validation messages accumulate in ErrorMessage through the callback. ValidateXml
 * returns false when any message was reported or when no schema location was found.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using Ralsavel.eDeklaracje.XMLValidate;

namespace Ralsavel.eDeklaracje
{
    public class XMLValidatorV3: IXMLValidator
    {
        private string schemalocation = string.Empty;
        private string _ErrorMessage;

        private int ErrorsCount = 0;
        private bool m_Success;

        public XMLValidatorV3(string xsdlocation)
        {
            schemalocation = xsdlocation;
        }

        #region IXMLValidator Members

        public string ErrorMessage
        {
            get
            { return _ErrorMessage; }
        }

        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            _ErrorMessage = _ErrorMessage + args.Message+"\r\n";
            this.ErrorsCount++;
            m_Success = false;
        }

        public bool ValidateXml(string infile)
        {
            // A local copy keeps a location discovered from one file from being reused on the next
            // call.
            string schemalocation = this.schemalocation;
            _ErrorMessage = null;
            XmlTextReader txtReader;
            if (string.IsNullOrEmpty(schemalocation))
            {
                txtReader = new XmlTextReader(infile);
                txtReader.XmlResolver = null;
                try
                {
                    while (txtReader.Read())
                    {
                        if (txtReader.HasAttributes)
                        {
                            txtReader.MoveToFirstAttribute();
                            do
                            {
                                // Compares the qualified name literally, so the attribute is found
                                // only with the xsi prefix, and the first element carrying it
                                // wins.
                                if (txtReader.Name.Equals("xsi:noNamespaceSchemaLocation"))
                                {
                                    schemalocation = txtReader.Value;
                                    break;
                                }
                            }
                            while (txtReader.MoveToNextAttribute());
                            // The break above leaves only the attribute loop; this one ends the
                            // read loop once a location is known.
                            if (!string.IsNullOrEmpty(schemalocation))
                                break;
                            // Returns the reader from the attributes to their element before the
                            // next Read.
                            txtReader.MoveToElement();
                        }
                    }
                }
                finally
                {
                    txtReader.Close();
                }
            }

            XmlTextReader schemaRdr = new XmlTextReader(infile);
            schemaRdr.XmlResolver = null;
            
            // With no location found, the file is not validated and ErrorMessage holds a fixed
            // message instead.
            if (string.IsNullOrEmpty(schemalocation))
            {
                schemaRdr.Close();
                _ErrorMessage = "brak atrybutu xsi:noNamespaceSchemaLocation w pliku";
                m_Success = false;
                return m_Success;
            }

            try
            {
                XmlReaderSettings vrs = new XmlReaderSettings();
                vrs.ValidationType = ValidationType.Schema;
                vrs.Schemas.Add(null, schemalocation);
                vrs.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);

                XmlReader vr = XmlReader.Create(schemaRdr,vrs);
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
