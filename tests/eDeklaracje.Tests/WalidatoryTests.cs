/*
 * Checks two XML validators against declaration files. A valid PIT-11 declaration and a copy with
 * one value changed are written to temporary files. Each validator must accept the first, reject
 * the second, and name the failing element in ErrorMessage. XMLValidatorV3 built with null must
 * take its schema from the file's noNamespaceSchemaLocation attribute, and one instance must reset
 * its result between calls.
 */
using System.IO;
using Xunit;

namespace Ralsavel.eDeklaracje.Tests
{
    public class WalidatoryTests
    {
        /// <summary>
        /// Writes the text under a fixed name in the temp folder, overwriting any earlier file of
        /// that name, and returns the full path.
        /// </summary>
        private static string Plik(string nazwa, string tresc)
        {
            string plik = Path.Combine(Path.GetTempPath(), nazwa);
            File.WriteAllText(plik, tresc);
            return plik;
        }

        [Fact]
        public void J12_WalidatoryOdrozniajaPlikPoprawnyOdBlednego()
        {
            string xsd = Path.Combine(OknoProgramu.Dane, "Deklaracja.xsd");
            // Atrybut xsi:noNamespaceSchemaLocation stoi pierwszy w korzeniu.
            string poprawna = OknoProgramu.Deklaracja("PIT-11.xml").Replace(
                "<Deklaracja xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"" + xsd + "\">",
                "<Deklaracja xsi:noNamespaceSchemaLocation=\"" + xsd + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            string poprawny = Plik("poprawny.xml", poprawna);
            // Replacing ">17<" with ">x<" is what the asserts below expect to surface as an error
            // in WariantFormularza.
            string bledny = Plik("bledny.xml", poprawna.Replace(">17<", ">x<"));

            // With null the schema comes from the file's own attribute; the next validator gets
            // the xsd path explicitly.
            Assert.True(new XMLValidatorV3(null).ValidateXml(poprawny));
            XMLValidatorV3 v3 = new XMLValidatorV3(xsd);
            Assert.False(v3.ValidateXml(bledny));
            Assert.Contains("WariantFormularza", v3.ErrorMessage);

            Assert.True(new XMLValidator().ValidateXml(poprawny));
            XMLValidator v1 = new XMLValidator();
            Assert.False(v1.ValidateXml(bledny));
            Assert.Contains("WariantFormularza", v1.ErrorMessage);
        }

        [Fact]
        public void XMLValidatorV3_BezSchematuWPlikuZwracaBlad()
        {
            XMLValidatorV3 v3 = new XMLValidatorV3(null);
            // PIT-40.xml is expected to lack the schema-location attribute, so validation with a
            // null schema fails.
            Assert.False(v3.ValidateXml(Path.Combine(OknoProgramu.Dane, "PIT-40.xml")));
            Assert.Contains("noNamespaceSchemaLocation", v3.ErrorMessage);
        }

        [Fact]
        public void XMLValidatorV3_KazdyPlikSprawdzaWlasnymSchematemIWlasnymiBledami()
        {
            XMLValidatorV3 v3 = new XMLValidatorV3(null);
            Assert.False(v3.ValidateXml(Plik("bledny.xml", OknoProgramu.Deklaracja("PIT-11.xml").Replace(">17<", ">x<"))));
            Assert.True(v3.ValidateXml(Plik("poprawny.xml", OknoProgramu.Deklaracja("PIT-11.xml"))));
            // A success after a failure must clear the previous message on the same instance.
            Assert.Null(v3.ErrorMessage);
            Assert.False(v3.ValidateXml(Path.Combine(OknoProgramu.Dane, "PIT-40.xml")));
            Assert.Contains("noNamespaceSchemaLocation", v3.ErrorMessage);
        }
    }
}
