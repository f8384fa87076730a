/*
 * Reads and writes single 240-column text lines of a bank payment file. A Cnab wraps a Payment,
 * which checks the characters at zero-based columns 7 and 13 and sends the line to HeaderControl
 * (file header 0/blank or batch header 1/0) or to BodyControl (detail 3/A or 3/B). Each part fills
 * its properties from fixed Substring offsets on Read. On Write it rebuilds the line by joining
 * fields, each padded and then cut to its width by Cnab240Utils. Import(Stream) makes one Cnab per
 * text line in file order, and the two trailer parts are only written, from values the caller
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace RalsaZo.Utils.CnabUtils
{
    /// <summary>
    /// Groups the record model, the reader and writer classes and the padding helpers; it holds no
    /// state of its own.
    /// </summary>
    public class Cnab240
    {
        #region Interface
        /// <summary>
        /// Shared by Cnab, Payment, HeaderControl and BodyControl: Read fills the object from one
        /// line of text, and Write renders it back as one line.
        /// </summary>
        internal interface ICnabReadWrite
        {
            void Read(string txt);
            string Write();
        }
        #endregion
        #region Structure
        /// <summary>
        /// Opening control fields of a detail line as BodyControl.Read parses them: bank from
        /// columns 0-2, batch from 3-6 and record type from column 7, which must be 3 for
        /// BodyControl.Write to produce output.
        /// </summary>
        public class Control
        {
            public int Banco { get; set; }
            public int Lote { get; set; }
            public int Registro { get; set; }
        }
        /// <summary>
        /// Movement type (column 14) and code (columns 15-16) of a detail line; unparsable text
        /// leaves Tipo at 0 and Codigo at its previous value.
        /// </summary>
        public class Movement
        {
            public int Tipo { get; set; }
            public int Codigo { get; set; }
        }
        /// <summary>
        /// Sequence number (columns 8-12) and segment letter (column 13) of a detail line; Segmento
        /// chooses between the A and B layouts.
        /// </summary>
        public class Service
        {
            /// <summary>
            /// Movimento is created here so BodyControl.Read and the writers can set and read its
            /// fields without null checks.
            /// </summary>
            public Service()
            {
                Movimento = new Movement();
            }
            public Movement Movimento { get; set; }
            public int Registro { get; set; }
            public string Segmento { get; set; }
        }
        /// <summary>
        /// Branch code and its check character; HeaderControl and BodyControl each hold their own
        /// instance.
        /// </summary>
        public class Agency
        {
            public string Codigo { get; set; }
            public string DV { get; set; }
        }
        /// <summary>
        /// Account number and check character; in a file header these are columns 58-69 and 70.
        /// </summary>
        public class AccountCnab
        {
            public string Codigo { get; set; }
            public string DV { get; set; }
        }
        /// <summary>
        /// A single check character; HeaderControl.Read fills it from column 70, and BodyControl
        /// writes it at column 42 of an A segment.
        /// </summary>
        public class CheckingAccount
        {
            public string DV { get; set; }
        }
        /// <summary>
        /// Payee data: the A segment carries Camara, Banco, ContaCorrente, DV and Nome, and the B
        /// segment carries CPFCNPJ and TipoInscricao.
        /// </summary>
        public class Favored
        {
            public string Camara { get; set; }
            public string Banco { get; set; }
            public string ContaCorrente { get; set; }
            public string Nome { get; set; }
            public string CPFCNPJ { get; set; }
            public string DV { get; set; }
            public string TipoInscricao { get; set; }
        }
        public class Currency
        {
            /// <summary>
            /// Default code written at columns 101-103 of an A segment; ReadBody3A replaces it with
            /// the three characters on the line. WriteStringLimit only cuts it, so it must hold
            /// three characters for the line to stay 240 wide.
            /// </summary>
            public string Tipo = "BRL";
            public decimal Quantidade { get; set; }
            public decimal ValorPagamento { get; set; }
        }
        /// <summary>
        /// Payment data of an A segment. DataReal stays the raw eight-character text from columns
        /// 154-161, while the other values are parsed.
        /// </summary>
        public class Credit
        {
            public string NroDocumentoCliente { get; set; }
            public DateTime DataPagamento { get; set; }
            public decimal ValorPagamento { get; set; }
            public string DocumentoBanco { get; set; }
            public string DataReal { get; set; }
            public decimal ValorReal { get; set; }
        }
        /// <summary>
        /// Payee address carried by a B segment in columns 32-126.
        /// </summary>
        public class AddressCnab
        {
            public string Lograduro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Bairro { get; set; }
            public string Cidade { get; set; }
            public string CEP { get; set; }
            public string Estado { get; set; }
        }
        #endregion
        #region Class CNAB
        /// <summary>
        /// One parsed or to-be-written line. Every record kind uses this same wrapper, and the
        /// IsHead and IsBody checks tell which part of Payment holds the data.
        /// </summary>
        public class Cnab : ICnabReadWrite
        {
            public Payment Payment { get; set; }
            public Cnab()
            {
                Payment = new Payment();
            }

            /// <summary>
            /// Parses one line into a new Cnab. A line that Payment.Read does not recognise gives a
            /// Cnab whose parts stay at their defaults.
            /// </summary>
            public static Cnab Import(string txt)
            {
                var cnab240 = new Cnab();
                cnab240.Read(txt);
                return cnab240;
            }
            public static Cnab Export()
            {
                var cnab240 = new Cnab();
                cnab240.Write();
                return cnab240;
            }
            /// <summary>
            /// Reads the stream as UTF-8 and turns every line into its own Cnab, in file order.
            /// Disposing the StreamReader also closes the caller's stream. A line shorter than 14
            /// characters, an empty line included, throws from the indexing in Payment.Read, and a
            /// stream with no lines throws the generic exception below.
            /// </summary>
            public static List<Cnab> Import(Stream file)
            {
                List<Cnab> cnab;
                cnab = new List<Cnab>();
                using (StreamReader sr = new StreamReader(file, Encoding.UTF8))
                {
                    while (!sr.EndOfStream)
                    {
                        string txt = sr.ReadLine();
                        var cnabS = new Cnab();
                        cnabS.Read(txt);
                        cnab.Add(cnabS);
                    }
                    if (!cnab.Any())
                    {
                        throw new Exception("Arquivo CNAB Inválido");
                    }
                }
                return cnab;
            }
            /// <summary>
            /// Renders the given Cnab through Write; Payment.Write decides which part is output.
            /// </summary>
            public static string CnabExport(Cnab cnab)
            {
                return cnab.Write();
            }
            /// <summary>
            /// A Cnab holds one line. Reading a second line into the same object overwrites only
            /// the fields that line's layout sets, and the rest keep their earlier values.
            /// </summary>
            public void Read(string txt)
            {
                Payment.Read(txt);
            }
            /// <summary>
            /// The builder holds only Payment's single line, with no line terminator appended;
            /// callers join the lines themselves.
            /// </summary>
            public string Write()
            {
                var cnab = new StringBuilder();
                cnab.Append(Payment.Write());
                return cnab.ToString();
            }
            /// <summary>
            /// True for either header kind.
            /// </summary>
            public bool IsHead()
            {
                return IsHead0() || IsHead1();
            }
            /// <summary>
            /// File header: record type 0 with a blank at column 13. A Cnab made from a detail line
            /// leaves these header fields null, so both compares are false.
            /// </summary>
            public bool IsHead0()
            {
                return string.Equals(Payment.HeaderControl.TipoRegistro, "0", StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(Payment.HeaderControl.TipoSegmento, " ", StringComparison.CurrentCultureIgnoreCase);
            }
            /// <summary>
            /// Batch header: record type 1 and '0' at column 13. On such a line, column 13 is also
            /// the first character of LayoutLote, for example the default "031".
            /// </summary>
            public bool IsHead1()
            {
                return string.Equals(Payment.HeaderControl.TipoRegistro, "1", StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(Payment.HeaderControl.TipoSegmento, "0", StringComparison.CurrentCultureIgnoreCase);
            }
            /// <summary>
            /// Detail A segment. Controle.Registro stays 0 for any line not routed to BodyControl,
            /// so header lines give false here.
            /// </summary>
            public bool IsBody3A()
            {
                return Payment.BodyControl.Controle.Registro == 3 &&
                    string.Equals(Payment.BodyControl.Servico.Segmento, "A", StringComparison.CurrentCultureIgnoreCase);
            }
            /// <summary>
            /// Detail B segment, under the same rule as IsBody3A.
            /// </summary>
            public bool IsBody3B()
            {
                return Payment.BodyControl.Controle.Registro == 3 &&
                    string.Equals(Payment.BodyControl.Servico.Segmento, "B", StringComparison.CurrentCultureIgnoreCase);
            }
        }
        #endregion
        #region Class Header/Body/Trailer File & Lote
        /// <summary>
        /// Holds all four parts of one line, but Read fills at most one of them. Any type and
        /// segment pair other than the header and detail pairs, trailer codes included, leaves
        /// every part untouched.
        /// </summary>
        public class Payment : ICnabReadWrite
        {
            public HeaderControl HeaderControl { get; set; }
            public BodyControl BodyControl { get; set; }
            public TrailerFileControl TrailerFileControl { get; set; }
            public TrailerLoteControl TrailerLoteControl { get; set; }
            public Payment()
            {
                HeaderControl = new HeaderControl();
                BodyControl = new BodyControl();
                TrailerFileControl = new TrailerFileControl();
                TrailerLoteControl = new TrailerLoteControl();
            }
            public void Read(string txt)
            {
                // Columns 7 and 13 pick the layout; a line shorter than 14 characters throws
                // IndexOutOfRangeException here.
                string Registro = txt[7].ToString();
                string Segmento = txt[13].ToString();

                // & binds tighter than ||, so this reads as (1 and 0) or (0 and blank), the same
                // pairs HeaderControl.Write accepts.
                if (Registro == "1" & Segmento == "0" || Registro == "0" & Segmento == " ")
                {
                    HeaderControl.Read(txt);
                }
                // Both segments go to BodyControl.Read, which splits them again on column 13.
                if (Registro == "3" && Segmento == "A" || Registro == "3" && Segmento == "B")
                {
                    BodyControl.Read(txt);
                }
            }
            /// <summary>
            /// Chooses the part to render from the stored type codes, checking the header first,
            /// then the detail, then the trailers. It returns that one part's line.
            /// </summary>
            public string Write()
            {
                var tipoRegistro = HeaderControl?.TipoRegistro;
                // Uses TipoSegmento when it is set, as HeaderControl.Write does, so this guard and
                // the header's own choice agree.
                var tipoServico = HeaderControl?.TipoSegmento ?? HeaderControl?.TipoServico;
                bool HeaderControlNotNull = !string.IsNullOrEmpty(tipoRegistro) && !string.IsNullOrEmpty(tipoServico);

                var registro = BodyControl?.Controle?.Registro;
                var segmento = BodyControl?.Servico?.Segmento;
                // registro is an int? only because of the ?. operator. With Controle present it
                // has a value, 0 by default, so the segment is what decides here.
                bool BodyControlNotNull = registro != null && !string.IsNullOrEmpty(segmento);

                var tipoRegistroTrailerLote = TrailerLoteControl?.Registro;
                var tipoRegistroTrailerFile = TrailerFileControl?.Registro;
                // Either trailer with a non-empty Registro enters the branch. Read never sets the
                // trailers, so they are written only from values the caller assigns.
                bool TrailerNotNull = !string.IsNullOrEmpty(tipoRegistroTrailerLote) || !string.IsNullOrEmpty(tipoRegistroTrailerFile);


                if (HeaderControlNotNull)
                {
                    if (tipoRegistro == "1" && tipoServico == "0" || tipoRegistro == "0" && tipoServico == " ")
                    {
                        return HeaderControl.Write();
                    }
                }
                if (BodyControlNotNull)
                {
                    if (registro == 3 && segmento == "A" || registro == 3 && segmento == "B")
                    {
                        return BodyControl.Write();
                    }
                }
                if (TrailerNotNull)
                {


                    // The batch trailer wins when both are set; a Registro other than "5" or "9"
                    // falls through to the exception.
                    if (tipoRegistroTrailerLote == "5")
                    {
                        return TrailerLoteControl.Write();
                    }
                    else if (tipoRegistroTrailerFile == "9")
                    {
                        return TrailerFileControl.Write();
                    }                   
                }
                // Reached for a fresh Payment, whose header codes, segment and trailer codes are
                // all unset, and for any codes outside the pairs above.
                throw new Exception("Tipo ou o segmento não existe");
            }
        }
        /// <summary>
        /// One header line, either the file header (type 0) or the batch header (type 1). The two
        /// layouts share the first 18 columns and a few later fields, and each has its own reader
        /// and writer.
        /// </summary>
        public class HeaderControl : ICnabReadWrite
        {
            #region Local Variables 
            public int CodigoBanco { get; set; }
            public string LoteServico { get; set; }
            public string TipoRegistro { get; set; }
            public string TipoSegmento { get; set; }
            public string Operacao { get; set; }
            public string TipoServico { get; set; }
            public string FormaLancamento { get; set; }
            /// <summary>
            /// Default written at columns 13-15 of a batch header; Header10 replaces it with the
            /// value read. It is only cut, not padded, so it must keep three characters.
            /// </summary>
            public string LayoutLote = "031";
            public string Filler1 { get; set; }
            public string InscricaoTipo { get; set; }
            public string InscricaoNumero { get; set; }
            public string Convenio { get; set; }
            public string Conta { get; set; }
            public string ContaDigitoVerificador { get; set; }
            public string AgenciaContaDigito { get; set; }
            public string NomeEmpresa { get; set; }
            public string NomeBanco { get; set; }
            public string Mensagem { get; set; }
            public string Logradouro { get; set; }
            public string Numero { get; set; }
            public string Complemento { get; set; }
            public string Cidade { get; set; }
            public string Cep { get; set; }
            public string CepComplemento { get; set; }
            public string Estado { get; set; }
            public string Filler2 { get; set; }
            public string CodigoRemessaRetorno { get; set; }
            /// <summary>
            /// Written as ddMMyyyyHHmmss in columns 143-156 of a file header, which always gives 14
            /// characters.
            /// </summary>
            public DateTime DataGeracao { get; set; }
            public int NSA { get; set; }
            public string Layout { get; set; }
            public string Densidade { get; set; }
            public string ReservadoBanco { get; set; }
            public string ReservadoEmpresa { get; set; }
            public string Ocorrencias { get; set; }
            public string Filler3 { get; set; }
            public CheckingAccount CheckingAccount { get; set; }
            public Agency Agency { get; set; }
            public AccountCnab AccountCnab { get; set; }
            public string TipoInscricao { get; set; }
            #endregion Local Variables 
            public HeaderControl()
            {
                CheckingAccount = new CheckingAccount();
                Agency = new Agency();
                AccountCnab = new AccountCnab();
            }
            #region Read & Write
            /// <summary>
            /// Fills the fields common to both layouts, then the layout-specific ones. The line
            /// must be at least 240 characters long, since Ocorrencias reads columns 230-239 and
            /// Substring throws otherwise. CodigoBanco must be digits, or Convert.ToInt32 throws
            /// FormatException.
            /// </summary>
            public void Read(string txt)
            {
                CodigoBanco = System.Convert.ToInt32(txt.Substring(0, 3));
                LoteServico = txt.Substring(3, 4);
                TipoRegistro = txt[7].ToString();
                TipoSegmento = txt[13].ToString();
                InscricaoTipo = txt[17].ToString();
                InscricaoNumero = txt.Substring(18, 14);
                Convenio = txt.Substring(32, 20);
                // CheckingAccount.DV and AccountCnab.DV both take column 70, the column WriteType0
                // fills from AccountCnab.DV.
                CheckingAccount.DV = txt[70].ToString();
                Agency.Codigo = txt.Substring(52, 5);
                Agency.DV = txt[57].ToString();
                AccountCnab.Codigo = txt.Substring(58, 12);
                AccountCnab.DV = txt[70].ToString();
                // Trimmed, unlike the other fields; the writers pad it back to 30 columns on the
                // right. A name area of all blanks becomes empty here and later fails
                // ValidHeader0.
                NomeEmpresa = txt.Substring(72, 30).Trim();
                Ocorrencias = txt.Substring(230, 10);


                // Any pair other than 1/0 goes to Header0, but Payment calls Read only for 1/0 or
                // 0/blank.
                if (TipoRegistro == "1" && TipoSegmento == "0")
                {
                    Header10(txt);

                }
                else
                {
                    Header0(txt);
                }
            }
            /// <summary>
            /// The choice here uses TipoSegmento when set, as Read and Cnab.IsHead* do, and
            /// TipoServico otherwise. A header built for writing therefore needs TipoRegistro and
            /// TipoSegmento or TipoServico set to one of the two pairs. Any other pair returns null.
            /// </summary>
            public string Write()
            {
                var tipoServico = TipoSegmento ?? TipoServico;
                if ( TipoRegistro == "0" && tipoServico == " ")
                {
                    return WriteType0();
                }
                else if ( TipoRegistro == "1" && tipoServico == "0")
                {
                    return WriteType10();
                }

                return null;
            }
            #endregion
            #region Methods Private Read & Write
            /// <summary>
            /// Builds the file header. The widths
            /// 3+4+1+9+1+14+20+5+1+12+1+1+30+30+10+1+14+6+3+5+20+20+19+10 add up to 240 and match
            /// the offsets used by Read and Header0. InscricaoTipo and CodigoRemessaRetorno are
            /// only cut, so each must hold one character for the total to stay 240. ValidHeader0
            /// runs first, so nothing is built when NomeEmpresa is missing.
            /// </summary>
            public string WriteType0()
            {
                ValidHeader0();
                var valor = new StringBuilder();
                // Each field is padded to its width and then cut to it, so a short value is filled
                // and a long one keeps its leftmost characters. For example, CodigoBanco 1 gives
                // "001", while "12345" limited to 3 gives "123".
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoBanco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(LoteServico, 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(TipoRegistro, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 9, ' '), 9));
                valor.Append(Cnab240Utils.WriteStringLimit(InscricaoTipo, 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(InscricaoNumero), 14, '0'), 14));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Convenio, 20, '0'), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.DV, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(AccountCnab.Codigo, 12, '0'), 12));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(AccountCnab.DV, 1, ' '), 1));
                // Read does not set AgenciaContaDigito, so a header read from a line writes a
                // blank here unless the caller sets it.
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(AgenciaContaDigito, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadRight(NomeEmpresa, 30, ' '), 30));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadRight(NomeBanco, 30, ' '), 30));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler2, 10, ' '), 10));
                valor.Append(Cnab240Utils.WriteStringLimit(CodigoRemessaRetorno, 1));
                valor.Append(Cnab240Utils.WriteStringLimit(DataGeracao.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture), 14));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(NSA, 6, '0'), 6));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Layout, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Densidade, 5, ' '), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ReservadoBanco, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ReservadoEmpresa, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler3, 19, ' '), 19));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));
                return valor.ToString();
            }
            /// <summary>
            /// Builds the batch header. Its widths also add up to 240 and line up with the offsets
            /// in Read and Header10. The account comes from Conta and ContaDigitoVerificador, which
            /// Read does not set, so a header read from a line needs them assigned before it is
            /// written. LayoutLote and TipoInscricao are only cut, not padded.
            /// </summary>
            public string WriteType10()
            {
                ValidDataHeader10();

                var valor = new StringBuilder();
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoBanco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(LoteServico, 4, '0'), 4));
                // The pad characters stand in for empty values: PadLeft of an empty string to
                // width 1 yields the pad character. So a null TipoRegistro becomes "1", and a null
                // Operacao becomes "C".
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(TipoRegistro, 1, '1'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Operacao, 1, 'C'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(TipoServico, 2, '0'), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(FormaLancamento, 2, '0'), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(LayoutLote, 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(TipoInscricao, 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(InscricaoNumero), 14, '0'), 14));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Convenio, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.DV, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Conta, 12, '0'), 12));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ContaDigitoVerificador, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(AgenciaContaDigito, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadRight(NomeEmpresa, 30, ' '), 30));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Mensagem, 40, ' '), 40));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Logradouro, 30, ' '), 30));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Numero, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Complemento, 15, ' '), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Cidade, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Cep, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CepComplemento, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Estado, 2, ' '), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler2, 8, ' '), 8));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));
                return valor.ToString();
            }
            /// <summary>
            /// Reads the fields found only in the file header. NomeBanco is kept untrimmed, with
            /// its trailing blanks, and Filler1 spans columns 8-16 here, unlike its single column
            /// in the batch header.
            /// </summary>
            public void Header0(string txt)
            {
                Filler1 = txt.Substring(8, 9);
                NomeBanco = txt.Substring(102, 30);
                Filler2 = txt.Substring(132, 10);
                CodigoRemessaRetorno = txt[142].ToString();
                // Falls back to the current local time when the text does not parse, so writing
                // the header back gives that moment instead of the text on the line.
                DataGeracao = DateTime.TryParseExact(txt.Substring(143, 14), "ddMMyyyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtGeracao) ? dtGeracao : DateTime.Now;

                // Non-numeric text gives 0, which WriteType0 writes as "000000".
                NSA = int.TryParse(txt.Substring(157, 6), out var nsa) ? nsa : 0;
                Layout = txt.Substring(163, 3);
                Densidade = txt.Substring(166, 5);
                Filler3 = txt.Substring(211, 19);
            }
            /// <summary>
            /// Reads the fields found only in the batch header. Operacao, TipoServico,
            /// FormaLancamento and LayoutLote cover columns 8-15, the same slots WriteType10 fills,
            /// and the address runs from column 142 to 221.
            /// </summary>
            public void Header10(string txt)
            {
                FormaLancamento = txt.Substring(11, 2);
                LayoutLote = txt.Substring(13, 3);
                TipoServico = txt.Substring(9, 2);
                Operacao = txt[8].ToString();
                Filler1 = txt[16].ToString();
                TipoInscricao = txt[17].ToString();
                Mensagem = txt.Substring(102, 40);
                Logradouro = txt.Substring(142, 30);
                Numero = txt.Substring(172, 5);
                Complemento = txt.Substring(177, 15);
                Cidade = txt.Substring(192, 20);
                Cep = txt.Substring(212, 5);
                CepComplemento = txt.Substring(217, 3);
                Estado = txt.Substring(220, 2);
                Filler2 = txt.Substring(222, 8);
            }
            #endregion
            #region Private Methods
            /// <summary>
            /// Called first by WriteType0, so a missing name stops the write before any output is
            /// built.
            /// </summary>
            private void ValidHeader0()
            {
                if (string.IsNullOrEmpty(NomeEmpresa))
                {
                    throw new ArgumentException("O NomeEmpresa está vazio!");
                }
            }
            /// <summary>
            /// Checked by WriteType10. A value read from a line is an untrimmed 14-character
            /// substring, so it passes even when blank.
            /// </summary>
            private void ValidDataHeader10()
            {
                if (string.IsNullOrEmpty(InscricaoNumero))
                {
                    throw new ArgumentException("O CNPJ da sua empresa está vazio!");
                }
            }
            #endregion Private Methods
        }
        /// <summary>
        /// One detail line in either the A layout (payee bank account and payment) or the B layout
        /// (payee document, address and charges). Read parses the shared first 17 columns and then
        /// hands off by segment. Write renders whichever layout Controle.Registro and
        /// Servico.Segmento name.
        /// </summary>
        public class BodyControl : ICnabReadWrite
        {
            public Control Controle { get; set; }
            public Service Servico { get; set; }
            public AccountCnab AccountCnab { get; set; }
            public Agency Agency { get; set; }
            public Favored Favorecido { get; set; }
            public Credit Credito { get; set; }
            public Currency Moeda { get; set; }
            public AddressCnab Endereco { get; set; }
            public CheckingAccount CheckingAccount { get; set; }
            public string Informacao2 { get; set; }
            public string CodigoFinalidadeDoc { get; set; }
            public string CodigoFinalidadeTED { get; set; }
            public string CodigoFinalidadeComplementar { get; set; }
            public string Filler1 { get; set; }
            public DateTime DataVencimento { get; set; }
            public decimal ValorDocumento { get; set; }
            public decimal ValorAbatimento { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorMora { get; set; }
            public decimal ValorMulta { get; set; }
            public DateTime Horario { get; set; }
            public int CodigoHistoricoCredito { get; set; }
            public string Protocole { get; set; }
            public string Autenticacao { get; set; }
            public string Filler2 { get; set; }
            public int Aviso { get; set; }
            public string Ocorrencias { get; set; }
            public string Filler3 { get; set; }
            public string SPB { get; set; }
            /// <summary>
            /// Every nested object is created up front so the readers and writers can set and read
            /// its fields without null checks.
            /// </summary>
            public BodyControl()
            {
                Controle = new Control();
                Servico = new Service();
                AccountCnab = new AccountCnab();
                Agency = new Agency();
                Favorecido = new Favored();
                Credito = new Credit();
                Endereco = new AddressCnab();
                CheckingAccount = new CheckingAccount();
                Moeda = new Currency();
            }
            /// <summary>
            /// Banco, Lote, Registro and the sequence number must parse as integers, or Read throws
            /// ArgumentNullException with a Portuguese message. The movement type and code are
            /// optional.
            /// </summary>
            public void Read(string txt)
            {
                Controle.Banco = int.TryParse(txt.Substring(0, 3), out var banco) ? banco : throw new ArgumentNullException("O campo Banco está vazio");
                Controle.Lote = int.TryParse(txt.Substring(3, 4), out var lote) ? lote : throw new ArgumentNullException("O campo Lote está vazio");
                Controle.Registro = int.TryParse(txt[7].ToString(), out var registro) ? registro : throw new ArgumentNullException("O campo Registro está vazio");
                Servico.Registro = int.TryParse(txt.Substring(8, 5), out var regServ) ? regServ : throw new ArgumentNullException("O campo Registro está vazio");
                Servico.Segmento = txt[13].ToString();
                // A non-digit gives 0, while an unparsable movement code below keeps the previous
                // value.
                Servico.Movimento.Tipo = int.TryParse(txt[14].ToString(), out var movTipo) ? movTipo : 0;
                if (int.TryParse(txt.Substring(15, 2), out var movCod))
                {
                    Servico.Movimento.Codigo = movCod;
                }
                // Any line that is not 3/A is read as a B segment; Payment calls this only for 3/A
                // or 3/B.
                if (txt[7].ToString() == "3" && txt[13].ToString() == "A")
                {
                    ReadBody3A(txt);
                }
                else
                {
                    ReadBody3B(txt);
                }
            }
            /// <summary>
            /// Returns null for any other pair, for example a fresh BodyControl whose Segmento is
            /// still null.
            /// </summary>
            public string Write()
            {
                if (Controle.Registro == 3 && Servico.Segmento == "A")
                {
                    return WriteBody3A();
                }
                if (Controle.Registro == 3 && Servico.Segmento == "B")
                {
                    return WriteBody3B();
                }
                return null;
            }
            #region Methods Private Read & Write
            /// <summary>
            /// Builds an A segment. The widths add up to 240 and match ReadBody3A's offsets, apart
            /// from CheckingAccount.DV at column 42, which ReadBody3A does not read. Moeda.Tipo is
            /// only cut, so it needs three characters. ValidatData3A runs first.
            /// </summary>
            public string WriteBody3A()
            {
                ValidatData3A();
                var valor = new StringBuilder();
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Banco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Lote, 4, '0'), 4));
                // Controle.Registro is an int, so it formats to at least one character and the '3'
                // pad is not used; 3 is written as "3".
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Registro, 1, '3'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Registro, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Segmento, 1, 'A'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Movimento.Tipo, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Movimento.Codigo, 2, '0'), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(Favorecido.Camara), 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Favorecido.Banco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Agency.DV, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Favorecido.ContaCorrente, 12, '0'), 12));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Favorecido.DV, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CheckingAccount.DV, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadRight(Favorecido.Nome, 30, ' '), 30));

                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(Credito.NroDocumentoCliente), 20, '0'), 20));
                // Formats to exactly eight characters; a DataPagamento never set writes the
                // formatted DateTime.MinValue.
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Credito.DataPagamento.ToString("ddMMyyyy", CultureInfo.InvariantCulture), 8, '0'), 8));                
                valor.Append(Cnab240Utils.WriteStringLimit(Moeda.Tipo, 3));
                // Decimals go through the cents formatting of WriteStringPadLeft, so a Quantidade
                // of 12.5m gives "000000000001250".
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Moeda.Quantidade, 15, '0'), 15));
                // Columns 119-133 come from Moeda.ValorPagamento, which ReadBody3A copies from
                // Credito.ValorPagamento. A record built in code needs Moeda.ValorPagamento set,
                // because Credito.ValorPagamento itself is not written.
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Moeda.ValorPagamento, 15, '0'), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Credito.DocumentoBanco, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Credito.DataReal, 8, '0'), 8));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Credito.ValorReal, 15, '0'), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Informacao2, 40, ' '), 40));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoFinalidadeDoc, 2, ' '), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoFinalidadeTED, 5, ' '), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoFinalidadeComplementar, 2, ' '), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 3, ' '), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Aviso, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));

                return valor.ToString();
            }
            /// <summary>
            /// Builds a B segment. The widths add up to 240 and match ReadBody3B's offsets. Columns
            /// 14-16 come from Filler1, the same property the A layout writes at columns 226-228.
            /// ValidatData3B runs first.
            /// </summary>
            public string WriteBody3B()
            {
                ValidatData3B();
                var valor = new StringBuilder();
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Banco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Lote, 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Controle.Registro, 1, '3'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Registro, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Servico.Segmento, 1, 'B'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 3, ' '), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Favorecido.TipoInscricao, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(Favorecido.CPFCNPJ.ToString()), 14, '0'), 14));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Lograduro, 30, ' '), 30));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Numero, 5, '0'), 5));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Complemento, 15, ' '), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Bairro, 15, ' '), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Cidade, 20, ' '), 20));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Application.OnlyNumbers(Endereco?.CEP), 8, ' '), 8));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Endereco.Estado, 2, ' '), 2));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(DataVencimento.ToString("ddMMyyyy", CultureInfo.InvariantCulture), 8, '0'), 8));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ValorDocumento, 15, ' '), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ValorAbatimento, 15, '0'), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ValorDesconto, 15, '0'), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ValorMora, 15, '0'), 15));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(ValorMulta, 15, '0'), 15));
                // Only the hour and minute are written, so a Horario never set gives "0000".
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Horario.ToString("HHmm", CultureInfo.InvariantCulture), 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler2, 11, ' '), 11));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoHistoricoCredito, 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Aviso, 1, '0'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler3, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(CodigoFinalidadeTED, 1, ' '), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(SPB, 8, ' '), 8));
                return valor.ToString();
            }
            /// <summary>
            /// Reads the A-layout fields by fixed offset. Amount fields must parse as decimals, or
            /// ArgumentNullException is thrown after the earlier fields are already set. Dates and
            /// Aviso that do not parse keep their earlier values.
            /// </summary>
            public void ReadBody3A(string txt)
            {
                Favorecido.Camara = txt.Substring(17, 3);
                Favorecido.Banco = txt.Substring(20, 3);
                Agency.Codigo = txt.Substring(23, 5);
                Favorecido.ContaCorrente = txt.Substring(29, 12);
                Favorecido.DV = txt[41].ToString();
                Agency.DV = txt[28].ToString();
                Favorecido.Nome = txt.Substring(43, 30);

                Credito.NroDocumentoCliente = txt.Substring(73, 20);
                if (DateTime.TryParseExact(txt.Substring(93, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtPagto)) Credito.DataPagamento = dtPagto;
                Moeda.Tipo = txt.Substring(101, 3);
                // decimal.TryParse uses the current culture and reads the 15 digits as a whole
                // number, so "000000000123450" gives 123450. A field of only blanks does not parse
                // and throws.
                Moeda.Quantidade = decimal.TryParse(txt.Substring(104, 15), out var quantidade) ? quantidade : throw new ArgumentNullException("O campo Quantidade está vazio");
                Credito.ValorPagamento = decimal.TryParse(txt.Substring(119, 15), out var vlrPagto) ? vlrPagto : throw new ArgumentNullException("O campo ValorPagamento está vazio");
                // Keeps both holders of the amount in step; WriteBody3A reads the Moeda copy.
                Moeda.ValorPagamento = Credito.ValorPagamento;
                Credito.DocumentoBanco = txt.Substring(134, 20);
                Credito.ValorReal = decimal.TryParse(txt.Substring(162, 15), out var vlrReal) ? vlrReal : throw new ArgumentNullException("O campo ValorReal está vazio");
                // Kept as raw text, so WriteBody3A writes it back unchanged when it has eight
                // characters.
                Credito.DataReal = txt.Substring(154, 8);
                Informacao2 = txt.Substring(177, 40);
                CodigoFinalidadeDoc = txt.Substring(217, 2);
                CodigoFinalidadeTED = txt.Substring(219, 5);
                CodigoFinalidadeComplementar = txt.Substring(224, 2);
                Filler1 = txt.Substring(226, 3);
                if (int.TryParse(txt.Substring(229, 1), out var aviso))
                {
                    Aviso = aviso;
                }
                Ocorrencias = txt.Substring(230, 10);
            }
            /// <summary>
            /// Reads the B-layout fields. Favorecido.TipoInscricao at column 17 and the fields from
            /// column 229 onward are not read, so on write they come from whatever those properties
            /// hold.
            /// </summary>
            public void ReadBody3B(string txt)
            {
                Favorecido.CPFCNPJ = txt.Substring(18, 14).ToString();
                Endereco.Lograduro = txt.Substring(32, 30).ToString();
                Endereco.Numero = txt.Substring(62, 5).ToString();
                Endereco.Complemento = txt.Substring(67, 15).ToString();
                Endereco.Bairro = txt.Substring(82, 15).ToString();
                Endereco.Cidade = txt.Substring(97, 20).ToString();
                Endereco.CEP = txt.Substring(117, 8).ToString();
                Endereco.Estado = txt.Substring(125, 2).ToString();
                if (DateTime.TryParseExact(txt.Substring(127, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime vencimento))
                {
                    DataVencimento = vencimento;
                }
                // Each of the five amounts must parse, or the read stops with
                // ArgumentNullException and leaves the earlier fields already set.
                ValorDocumento = decimal.TryParse(txt.Substring(135, 15), out var valor) ? valor : throw new ArgumentNullException("O campo ValorDocumento está vazio");
                ValorAbatimento = decimal.TryParse(txt.Substring(150, 15), out var valorAbatiment) ? valorAbatiment : throw new ArgumentNullException("O campo ValorAbatimento está vazio");
                ValorDesconto = decimal.TryParse(txt.Substring(165, 15), out var valorDesconto) ? valorDesconto : throw new ArgumentNullException("O campo ValorDesconto está vazio");
                ValorMora = decimal.TryParse(txt.Substring(180, 15), out var valorMora) ? valorMora : throw new ArgumentNullException("O campo ValorMora está vazio");
                ValorMulta = decimal.TryParse(txt.Substring(195, 15), out var valorMulta) ? valorMulta : throw new ArgumentNullException("O campo ValorMulta está vazio");
                // Only the hour and minute matter here, since WriteBody3B writes Horario as HHmm.
                if (DateTime.TryParseExact(txt.Substring(210, 4), "HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime horario))
                {
                    Horario = horario;
                }
                if (int.TryParse(txt.Substring(225, 4), out var histcredito))
                {
                    CodigoHistoricoCredito = histcredito;
                }
            }
            #endregion
            #region Private Methods
            /// <summary>
            /// Checks Nome, NroDocumentoCliente and Camara in that order, and the first empty one
            /// throws. Values read from a line are fixed-length substrings and never empty, so
            /// these checks only stop records built in code.
            /// </summary>
            private void ValidatData3A()
            {
                if (string.IsNullOrEmpty(Favorecido.Nome))
                {
                    throw new ArgumentException("O Nome do cliente está vazio!");
                }
                if (string.IsNullOrEmpty(Credito.NroDocumentoCliente))
                {
                    throw new ArgumentException("O NroDocumentoCliente do cliente está vazio!");
                }
                if (string.IsNullOrEmpty(Favorecido.Camara))
                {
                    throw new ArgumentException("O Camara do cliente está vazio!");
                }
            }
            /// <summary>
            /// Runs before WriteBody3B calls ToString on CPFCNPJ, so a null value ends in this
            /// ArgumentException.
            /// </summary>
            private void ValidatData3B()
            {
                if (string.IsNullOrEmpty(Favorecido.CPFCNPJ))
                {
                    throw new ArgumentException("O CPF/CNPJ do cliente está vazio!");
                }
            }
            #endregion Private Methods
        }
        /// <summary>
        /// Batch trailer, which is only written. The widths 3+4+1+9+6+18+18+6+165+10 add up to 240.
        /// Payment.Write renders it when Registro is "5", and a direct call with a null Registro
        /// writes "5" from the pad character.
        /// </summary>
        public class TrailerLoteControl
        {
            public int Banco { get; set; }
            public string Lote { get; set; }
            public string Registro { get; set; }
            public string Filler1 { get; set; }
            public string QtdRegistros { get; set; }
            public string Valor { get; set; }
            public string QtdMoeda { get; set; }
            public string NumeroAvisoDebito { get; set; }
            public string Filler2 { get; set; }
            public string Ocorrencias { get; set; }
            public string Write()
            {
                var valor = new StringBuilder();
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Banco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Lote, 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Registro, 1, '5'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 9, ' '), 9));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(QtdRegistros, 6, '0'), 6));
                // Valor and QtdMoeda are strings, so they are padded as given, with no cents
                // formatting; "12345" becomes 18 characters ending in 12345.
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Valor, 18, '0'), 18));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(QtdMoeda, 18, '0'), 18));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(NumeroAvisoDebito, 6, '0'), 6));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler2, 165, ' '), 165));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));
                return valor.ToString();
            }
        }
        /// <summary>
        /// File trailer, which is only written. The widths 3+4+1+9+6+6+211 add up to 240, and a
        /// null Registro is written as "9".
        /// </summary>
        public class TrailerFileControl
        {
            public int Banco { get; set; }
            public string Lote { get; set; }
            public string Registro { get; set; }
            public string Filler1 { get; set; }
            public string QtdLotes { get; set; }
            public string QtdRegistros { get; set; }
            public string Filler2 { get; set; }
            public string Write()
            {
                var valor = new StringBuilder();
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Banco, 3, '0'), 3));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Lote, 4, '0'), 4));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Registro, 1, '9'), 1));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler1, 9, ' '), 9));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(QtdLotes, 6, '0'), 6));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(QtdRegistros, 6, '0'), 6));
                valor.Append(Cnab240Utils.WriteStringLimit(Cnab240Utils.WriteStringPadLeft(Filler2, 211, ' '), 211));
                return valor.ToString();
            }
        }
        #endregion
        #region Métodos Exemplo 
        /// <summary>
        /// Métodos auxiliares
        /// </summary>
        public static class Cnab240Utils
        {
            /// <summary>
            /// Side on which StringPadding adds the fill character.
            /// </summary>
            public enum Direction
            {
                Right = 0,
                Left = 1
            }
            /// <summary>
            /// Pads to length, with length first capped at limit, and then cuts the result to
            /// limit. For example, ("ABC", 5, '0', Left, 4) caps length at 4 and gives "0ABC".
            /// ("ABCDEF", 3, ' ', Right, 4) adds no padding and is cut to "ABCD". Null becomes an
            /// empty string, and numbers get no cents formatting here.
            /// </summary>
            public static string StringPadding(object value, int length, char complete, Direction position, int limit)
            {
                string padded = string.Empty;

                if (value == null)
                {
                    value = string.Empty;
                }

                if (length > limit)
                {
                    length = limit;
                }

                switch (position)
                {
                    case Direction.Left:
                        padded = value.ToString().PadLeft(length, complete);
                        break;

                    case Direction.Right:
                        padded = value.ToString().PadRight(length, complete);
                        break;
                }

                return padded.Length > limit ? padded.Substring(0, limit) : padded;
            }
            /// <summary>
            /// Decimal, double and float values are written with exactly two decimal places and no
            /// separator, so the digits are the amount in cents whatever scale the value carries.
            /// For example, 1234.5m and 1234.50m both become "123450", and with length 15 and '0'
            /// "000000000123450"; 10m becomes "1000".
            /// </summary>
            public static string WriteStringPadLeft(object str, int length, char complete)
            {
                if (str == null)
                {
                    str = string.Empty;
                }
                if (str.GetType() == typeof(decimal) || str.GetType() == typeof(double) || str.GetType() == typeof(float))
                {
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", str).Replace(".", "");
                }

                // PadLeft returns text already at or over length unchanged, so callers wrap this
                // in WriteStringLimit to fix the width.
                return str.ToString().PadLeft(length, complete);
            }
            /// <summary>
            /// Same conversion as WriteStringPadLeft, but fills on the right; the writers use it
            /// for names so the text stays left-aligned, as "ANA" to width 5 gives "ANA  ".
            /// </summary>
            public static string WriteStringPadRight(object str, int length, char complete)
            {
                if (str == null)
                {
                    str = string.Empty;
                }
                if (str.GetType() == typeof(decimal) || str.GetType() == typeof(double) || str.GetType() == typeof(float))
                {
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", str).Replace(".", "");
                }

                return str.ToString().PadRight(length, complete);
            }
            /// <summary>
            /// Keeps the first length characters. Null and short values come back without padding,
            /// so a field written with this alone can shorten the line.
            /// </summary>
            public static string WriteStringLimit(object str, int length)
            {
                if (str == null)
                {
                    str = string.Empty;
                }

                return str.ToString().Length <= length ? str.ToString() : str.ToString().Substring(0, length);
            }
        }
        #endregion
    }
}
