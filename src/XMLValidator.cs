/*
 * Checks an XML file by reading it to the end through a validating reader; a callback gathers each
 * validation message into ErrorMessage and clears the success flag that ValidateXml returns.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;


namespace Ralsavel.eDeklaracje
{
	public class XMLValidator: XMLValidate.IXMLValidator
	{
		#region Members
		private int ErrorsCount;
		#endregion

		#region Properties Declarations Section
		private string _ErrorMessage;

		public string ErrorMessage
		{
			get{return _ErrorMessage;}
		}
		#endregion

		#region Validations Handlers
		//Collects validation errors and marks the validation as failed.
		private void ValidationCallBack(object sender,ValidationEventArgs args)
		{
			// Messages pile up one per line, each ended by CRLF; after the reset to null,
			// concatenating still works because null joins as empty.
			_ErrorMessage+=args.Message + "\r\n";
			ErrorsCount+=1;
			m_Success = false;
		}
		#endregion


		private bool m_Success;

		public bool ValidateXml(string infile)
		{
			_ErrorMessage = null;
			XmlTextReader InputXmlTextReader=new XmlTextReader(infile);
			InputXmlTextReader.DtdProcessing = DtdProcessing.Ignore;
			XmlValidatingReader InputXmlValidatingReader=new XmlValidatingReader(InputXmlTextReader);

			// Set the event handler for validation errors.
			InputXmlValidatingReader.ValidationEventHandler +=new ValidationEventHandler(ValidationCallBack);
			// Success is assumed until the callback fires during reading.
			m_Success = true;

			try
			{
				// Reading every node is what drives validation, and validation errors reach the
				// callback.
				while (InputXmlValidatingReader.Read()) {}
			}
			finally
			{
				InputXmlValidatingReader.Close();
			}

			return m_Success;
		}
	}
}
