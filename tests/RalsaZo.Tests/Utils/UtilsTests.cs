/*
 * Unit tests drive the RalsaZo utility helpers through small inputs built in memory or in the temp
 * folder, then check what comes back. Spreadsheets are written with NPOI and read back by two
 * reader classes. A CNAB 240 payment file is built one record at a time with CnabExport and parsed
 * again with Import. Other tests cover zip extraction, file-type detection for OFX and certificate
 * streams, EAN check digits, S3 settings and date helpers. Tests share no state; each builds its
 * own data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.XSSF.UserModel;
using RalsaZo.Utils;
using static RalsaZo.Utils.CnabUtils.Cnab240;
using Xunit;

namespace RalsaZo.Tests.Utils
{
    public class UtilsTests
    {
        [Fact]
        public void ExcelAndXlsxReadersReadASmallSheet()
        {
            // The sheet has a header row, one data row with padded text, a number and an OLE
            // Automation date, and a third row holding only the text "null".
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Itens");
            var head = sheet.CreateRow(0);
            head.CreateCell(0).SetCellValue("Nome");
            head.CreateCell(1).SetCellValue("Qtd");
            head.CreateCell(2).SetCellValue("Data");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue(" Café ");
            row.CreateCell(1).SetCellValue(12);
            row.CreateCell(2).SetCellValue(new DateTime(2024, 3, 7).ToOADate());
            sheet.CreateRow(2).CreateCell(0).SetCellValue("null");
            var stream = new MemoryStream();
            // Passing true keeps the stream open after writing, so ToArray can still copy its
            // bytes below.
            workbook.Write(stream, true);
            stream.Position = 0;

            // Each reader gets its own copy of the bytes, so one reader moving or closing its
            // stream does not affect the other.
            var table = RalsaZo.ExcelReader.Read2(new MemoryStream(stream.ToArray()));

            // One row is expected, so the row whose only cell is "null" must be dropped. The
            // padded name comes back trimmed, the number 12 comes back as the text "12", and the
            // date cell comes back as day/month/year text.
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Café", table.Rows[0]["Nome"]);
            Assert.Equal("12", table.Rows[0]["Qtd"]);
            Assert.Equal("07/03/2024", table.Rows[0]["Data"]);

            // The second reader is expected to name the table after the sheet.
            table = RalsaZo.XlsxReader.Read(new MemoryStream(stream.ToArray()));

            Assert.Equal("Itens", table.TableName);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Café", table.Rows[0]["Nome"]);
            Assert.Equal("12", table.Rows[0]["Qtd"]);
        }

        [Fact]
        public void ExcelReaderReadsAWorkbookWithAnEmptySheet()
        {
            // The first sheet gets a header and one row, and the second sheet is left with no rows
            // at all.
            var workbook = new XSSFWorkbook();
            var head = workbook.CreateSheet("Itens").CreateRow(0);
            head.CreateCell(0).SetCellValue("Nome");
            workbook.GetSheet("Itens").CreateRow(1).CreateCell(0).SetCellValue("Café");
            workbook.CreateSheet("Plan2");
            var stream = new MemoryStream();
            workbook.Write(stream, true);

            var set = RalsaZo.ExcelReader.ReadAllSheets(new MemoryStream(stream.ToArray()));

            // An empty sheet still yields a table, with zero rows, and the tables follow the order
            // of the sheets.
            Assert.Equal(2, set.Tables.Count);
            Assert.Equal("Café", set.Tables[0].Rows[0]["Nome"]);
            Assert.Equal(0, set.Tables[1].Rows.Count);
        }

        [Fact]
        public void UnZipFileKeepsEntriesInTheirFolders()
        {
            // A new GUID in the folder name keeps separate runs from writing into the same folder.
            var folder = Path.Combine(Path.GetTempPath(), "unzip-" + Guid.NewGuid().ToString("N"));
            var zip = folder + ".zip";
            File.WriteAllBytes(zip, CompressionHelper.ZipByteArrays(new Dictionary<string, byte[]> { { "jan/nota.xml", Encoding.UTF8.GetBytes("<a/>") }, { "fev/nota.xml", Encoding.UTF8.GetBytes("<b/>") } }));

            CompressionHelper.UnZipFile(zip, folder);

            // Entry names that contain a slash must come out as subfolders, so the two entries
            // with the same file name do not overwrite each other.
            Assert.Equal("<a/>", File.ReadAllText(Path.Combine(folder, "jan", "nota.xml")));
            Assert.Equal("<b/>", File.ReadAllText(Path.Combine(folder, "fev", "nota.xml")));
        }

        [Fact]
        public void OfxIsRecognisedAndRewound()
        {
            var ofx = new MemoryStream(Encoding.UTF8.GetBytes("OFXHEADER:100\n<OFX><BANKMSGSRSV1></BANKMSGSRSV1></OFX>"));
            // The stream must be back at position 0 after IsOFX looks at it, so a parser can still
            // read it from the start.
            Assert.True(OfxHelper.IsOFX(ofx));
            Assert.Equal(0, ofx.Position);
            Assert.False(OfxHelper.IsOFX(new MemoryStream(Encoding.UTF8.GetBytes("a;b;c"))));
        }

        [Fact]
        public void IsCertificateRefusesAFileThatIsNoCertificateButTakesAPfxThatNeedsItsPassword()
        {
            // Issue returns the path of a new PFX file protected by the password "1234".
            var pfx = new SefazTls.CertificateAuthority("/tmp/ralsazo-invoiceissuer-ca").Issue("EMPRESA TESTE LTDA:11222333000181", "1234", 3650, false);

            Assert.False(CertificateHelper.IsCertificate(new MemoryStream(Encoding.UTF8.GetBytes("numero;serie\n1;1"))));
            // Only the stream is passed, with no password, and the password-protected PFX must
            // still be recognised as a certificate.
            Assert.True(CertificateHelper.IsCertificate(new MemoryStream(File.ReadAllBytes(pfx))));
        }

        [Fact]
        public void ValidUtilsChecksEan()
        {
            // EAN-13 check digit: weighting the first twelve digits 1,3,1,3,... gives
            // 7+24+9+3+0+0+0+9+1+15+5+0 = 73, and (10 - 73 % 10) % 10 = 7, the last digit. The
            // same digits ending in 8 must fail.
            Assert.True(ValidUtils.IsEanValid("7891000315507"));
            Assert.False(ValidUtils.IsEanValid("7891000315508"));
            // The same calculation for 150123456789 gives 111, so the check digit should be 9, and
            // a final 0 must fail.
            Assert.False(ValidUtils.IsEanValid("1501234567890"));
            // One of the two values is empty, and the method is expected to return true for that.
            Assert.True(ValidUtils.IsNullOrEmpty("a", ""));
        }

        [Theory]
        [InlineData("4006381333931")]
        [InlineData("036000291452")]
        public void ValidUtilsAcceptsAValidEan13OrTwelveDigitCode(string code)
        {
            // Both a thirteen-digit code and a twelve-digit code are expected to pass.
            Assert.True(ValidUtils.IsEanValid(code));
        }

        [Fact]
        public void GarneRoPlaceWithoutLoggerSettingsTakesItsUrlSetting()
        {
            var config = AmazonHelper.GetS3Config(AmazonHelper.S3Places.GarneRo, 7);

            // The place's bucket name and URL are expected to come from its own settings.
            Assert.Equal(("garnero-bucket", "https://garnero.example"), (config.BucketName, config.BucketUrl));
        }

        [Fact]
        public void DateUtilsSkipsWeekends()
        {
            // Adding one useful day to a Friday skips Saturday and Sunday and lands on the
            // following Monday.
            Assert.Equal(new DateTime(2024, 3, 11), DateUtils.GetNextDaysUseful(new DateTime(2024, 3, 8), 1));
            // The first field is read as the month and the second as the day, and hour, minute and
            // second may each be a single digit.
            Assert.Equal(new DateTime(2024, 3, 7, 9, 5, 3), DateUtils.BuildDateTimeParameter("03/07/2024 9:5:3"));
            // One day after the Unix epoch is 24 × 3600 × 1000 = 86,400,000 milliseconds.
            Assert.Equal(86400000, DateUtils.GetJavascriptTimestamp(new DateTime(1970, 1, 2)));
            // Month numbers start at 1 and names come back in Portuguese.
            Assert.Equal("Março", DateUtils.GetMonthFullname(3));
        }
        [Fact]
        public void Cnab240FileOfTwoPaymentsReadsBack()
        {
            // Each list entry becomes one or more 240-character lines once the entries are joined
            // with "\n".
            var lines = new List<string>();
            var header = new Cnab();
            header.Payment.HeaderControl.CodigoBanco = 341;
            header.Payment.HeaderControl.TipoRegistro = "0";
            header.Payment.HeaderControl.TipoServico = " ";
            // The header gets a CNPJ written with punctuation, while the batch header below gets
            // it as bare digits.
            header.Payment.HeaderControl.InscricaoNumero = "11.222.333/0001-81";
            header.Payment.HeaderControl.AccountCnab.Codigo = "4567";
            header.Payment.HeaderControl.NomeEmpresa = "Loja";
            header.Payment.HeaderControl.InscricaoTipo = "1";
            header.Payment.HeaderControl.CodigoRemessaRetorno = "1";
            lines.Add(Cnab.CnabExport(header));
            var batch = new Cnab();
            batch.Payment.HeaderControl.TipoRegistro = "1";
            batch.Payment.HeaderControl.TipoServico = "0";
            batch.Payment.HeaderControl.InscricaoNumero = "11222333000181";
            batch.Payment.HeaderControl.TipoInscricao = "2";
            lines.Add(Cnab.CnabExport(batch));
            // Each payment adds a segment A record with number n and a segment B record with
            // number n + 1, and the two are joined into one entry.
            foreach (var (registro, cpf, value) in new[] { (1, "529.982.247-25", 1234.50m), (3, "111.444.777-35", 10m) })
            {
                var paymentSegmentA = new Cnab();
                paymentSegmentA.Payment.BodyControl.Controle.Registro = 3;
                paymentSegmentA.Payment.BodyControl.Servico.Registro = registro;
                paymentSegmentA.Payment.BodyControl.Servico.Segmento = "A";
                paymentSegmentA.Payment.BodyControl.Favorecido.Camara = "018";
                paymentSegmentA.Payment.BodyControl.Favorecido.Nome = "Cliente " + registro;
                paymentSegmentA.Payment.BodyControl.Credito.NroDocumentoCliente = "77";
                paymentSegmentA.Payment.BodyControl.Credito.DataPagamento = new DateTime(2024, 3, 7);
                // The amount is set on Moeda here but read back below from Credito, in cents:
                // 1234.50 becomes 123450 and 10 becomes 1000.
                paymentSegmentA.Payment.BodyControl.Moeda.ValorPagamento = value;
                var paymentSegmentB = new Cnab();
                paymentSegmentB.Payment.BodyControl.Controle.Registro = 3;
                paymentSegmentB.Payment.BodyControl.Servico.Registro = registro + 1;
                paymentSegmentB.Payment.BodyControl.Servico.Segmento = "B";
                paymentSegmentB.Payment.BodyControl.Favorecido.CPFCNPJ = cpf;
                lines.Add(Cnab.CnabExport(paymentSegmentA) + "\n" + Cnab.CnabExport(paymentSegmentB));
            }
            var trailer = new Cnab();
            trailer.Payment.TrailerLoteControl.Registro = "5";
            lines.Add(Cnab.CnabExport(trailer));
            trailer = new Cnab();
            trailer.Payment.TrailerFileControl.Registro = "9";
            lines.Add(Cnab.CnabExport(trailer));
            string file = string.Join("\n", lines);
            // Every exported record must be exactly 240 characters, including the ones joined
            // inside a payment entry.
            Assert.All(file.Split('\n'), line => Assert.Equal(240, line.Length));

            List<Cnab> cnabs = Cnab.Import(new MemoryStream(Encoding.UTF8.GetBytes(file)));

            // Eight records: file header, batch header, two A and B pairs, batch trailer and file
            // trailer.
            Assert.Equal(8, cnabs.Count);
            Assert.Equal(341, cnabs.Single(x => x.IsHead0()).Payment.HeaderControl.CodigoBanco);
            // The account code "4567" is expected back zero-padded to twelve digits.
            Assert.Equal("000000004567", cnabs.Single(x => x.IsHead0()).Payment.HeaderControl.AccountCnab.Codigo);
            Assert.Single(cnabs, x => x.IsHead1());
            var payments = cnabs.Where(x => x.IsBody3A()).ToList();
            Assert.Equal(new[] { 123450m, 1000m }, payments.Select(x => x.Payment.BodyControl.Credito.ValorPagamento));
            Assert.Equal(new DateTime(2024, 3, 7), payments[0].Payment.BodyControl.Credito.DataPagamento);
            Assert.Equal("Cliente 3", payments[1].Payment.BodyControl.Favorecido.Nome.Trim());
            // The B record is matched to the second payment by its record number, one above the A
            // record's number.
            var segmentB = cnabs.Single(x => x.IsBody3B() && x.Payment.BodyControl.Servico.Registro == payments[1].Payment.BodyControl.Servico.Registro + 1);
            // The CPF is expected back with its punctuation removed and zero-padded on the left to
            // fourteen digits.
            Assert.Equal("00011144477735", segmentB.Payment.BodyControl.Favorecido.CPFCNPJ);
            // A file header with only its record type and service type set is expected to be
            // rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => Cnab.CnabExport(new Cnab { Payment = { HeaderControl = { TipoRegistro = "0", TipoServico = " " } } }));
        }

        [Fact]
        public void Cnab240HeaderKeepsItsGenerationTime()
        {
            var header = new Cnab();
            header.Payment.HeaderControl.CodigoBanco = 341;
            header.Payment.HeaderControl.TipoRegistro = "0";
            header.Payment.HeaderControl.TipoServico = " ";
            header.Payment.HeaderControl.NomeEmpresa = "Loja";
            header.Payment.HeaderControl.InscricaoTipo = "1";
            header.Payment.HeaderControl.CodigoRemessaRetorno = "1";
            header.Payment.HeaderControl.DataGeracao = new DateTime(2024, 3, 7, 15, 42, 10);
            string line = Cnab.CnabExport(header);

            // Zero-based offset 143 holds 14 characters of generation date and time in
            // ddMMyyyyHHmmss order.
            Assert.Equal("07032024154210", line.Substring(143, 14));
            // Import must parse the same characters back to the full date and time, seconds
            // included.
            Assert.Equal(new DateTime(2024, 3, 7, 15, 42, 10), Cnab.Import(new MemoryStream(Encoding.UTF8.GetBytes(line))).Single().Payment.HeaderControl.DataGeracao);
        }
    }
}
