/*
 * Reads and writes fixed-width CNAB 240 records, where one text line of 240 characters is one
 * record. Each line becomes a Cnab that wraps a Payment. Payment looks at the record type at index
 * 7 and the segment at index 13, then hands the line to HeaderControl (file header type 0 or batch
 * header type 1) or to BodyControl (detail type 3, segments A and B). Writing goes the other way:
 * Payment.Write picks the first section whose type fields match and asks it for its line. That
 * section joins its fields through Utils, padding each field and then cutting it to its exact
 * width. Amounts carry two implied decimals, so read values are divided by 100 and written values
 * are formatted in cents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace RalsaZo.Models.Financial.Cnab
{
    /// <summary>
    /// Holds the nested record types and helpers and keeps no state of its own.
    /// </summary>
    public class Model240
    {
        /// <summary>
        /// Interface For write cnab
        /// </summary>
        internal interface ICnabReadWrite
        {
            /// <summary>
            /// Fills the object from a single record line, using zero-based character positions.
            /// </summary>
            void Read(string txt);
            /// <summary>
            /// Produces a single record line from the current field values.
            /// </summary>
            string Write();
        }

        /// <summary>
        /// A single record line, held through its Payment. Import and Read fill it, Write turns it
        /// back into text, and the Is* helpers tell which kind of record was read.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class Cnab : ICnabReadWrite
        {
            /// <summary>
            /// The constructor creates this, and every other member reads through it, so setting it
            /// to null makes those members throw NullReferenceException.
            /// </summary>
            public Payment Payment { get; set; }

            public Cnab()
            {
                Payment = new Payment();
            }

            /// <summary>
            /// Method for ReTurn the Cnab With Data
            /// </summary>
            public static Cnab Import(string txt)
            {
                // Parses a single line. The line must be long enough for the positions its record
                // type uses, or Read throws.
                Cnab cnab = new Cnab();
                cnab.Read(txt);
                return cnab;
            }

            /// <summary>
            /// Method for ReTurn the Cnab Filled Empty
            /// </summary>
            public static Cnab Export()
            {
                // Write runs on an object with no fields set, so the type checks in Payment.Write
                // decide what happens, and anything that method throws reaches the caller. The
                // produced string is not kept; the caller gets the Cnab object.
                Cnab cnab = new Cnab();
                cnab.Write();
                return cnab;
            }

            /// <summary>
            /// Method for ReTurn the Cnab With Data
            /// </summary>
            public static List<Cnab> Import(Stream file)
            {
                // Each line of the stream becomes its own Cnab, in file order. The method either
                // returns a non-empty list or throws.
                List<Cnab> listCnab = new List<Cnab>();
                // Disposing this StreamReader at the end of the block also closes the stream
                // passed in.
                using (StreamReader stream = new StreamReader(file, Encoding.UTF8))
                {
                    while (!stream.EndOfStream)
                    {
                        // ReadLine strips the line break, so txt holds the record without CR or
                        // LF. A blank line throws IndexOutOfRangeException at the first index
                        // check in Payment.Read.
                        var txt = stream.ReadLine();
                        var model = new Cnab();
                        // A line whose type and segment match no header or detail pair, such as a
                        // trailer line of type 5 or 9, comes back as a Cnab with default fields.
                        model.Read(txt);

                        listCnab.Add(model);
                    }

                    // Only an empty stream reaches this throw, because any bad line already threw
                    // inside Read.
                    if (!listCnab.Any())
                    {
                        throw new Exception("Arquivo CNAB Inválido");
                    }
                }

                return listCnab;
            }
            /// <summary>
            /// Method for ReTurn the Cnab With Data
            /// </summary>
            public static string CnabExport(Cnab cnab)
            {
                // Same as calling cnab.Write(); a null argument throws NullReferenceException.
                return cnab.Write();
            }

            /// <summary>
            /// The method reads the CNAB file and returns as object
            /// </summary>
            public void Read(string txt)
            {
                // Payment decides from the line's type and segment which section to fill.
                Payment.Read(txt);
            }

            /// <summary>
            /// The method write the cnab file
            /// </summary>
            public string Write()
            {
                // The output is whatever single line Payment.Write chose to produce.
                var stringBuilder = new StringBuilder();
                stringBuilder.Append(Payment.Write());

                return stringBuilder.ToString();
            }
            /// <summary>
            /// Checks the stored TipoRegistro and TipoSegmento, so the answer reflects what Read
            /// captured or what was set in code.
            /// </summary>
            public bool IsHead()
            {
                return IsHead0() || IsHead1();
            }
            public bool IsHead0()
            {
                // A file header has type "0" and a blank at index 13. The blank must be a real
                // space, because an empty string would not match.
                return string.Equals(Payment.HeaderControl.TipoRegistro, "0", StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(Payment.HeaderControl.TipoSegmento, " ", StringComparison.CurrentCultureIgnoreCase);
            }

            public bool IsHead1()
            {
                // For a batch header, the "0" at index 13 is the first character of the
                // three-character LayoutLote field read by Header10.
                return string.Equals(Payment.HeaderControl.TipoRegistro, "1", StringComparison.CurrentCultureIgnoreCase)
                    && string.Equals(Payment.HeaderControl.TipoSegmento, "0", StringComparison.CurrentCultureIgnoreCase);
            }

            public bool IsBody3A()
            {
                // Controle.Registro is the number parsed from index 7. This comparison ignores
                // case, so a lowercase "a" matches here, although Payment.Read accepts only an
                // uppercase A.
                return Payment.BodyControl.Controle.Registro == 3
                    && string.Equals(Payment.BodyControl.Service.Segmento, "A", StringComparison.CurrentCultureIgnoreCase);
            }

            public bool IsBody3B()
            {
                // Same check as IsBody3A, for segment B.
                return Payment.BodyControl.Controle.Registro == 3
                    && string.Equals(Payment.BodyControl.Service.Segmento, "B", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Holds all four sections of a record, but one line fills or produces only one of them at
        /// a time, chosen by its type and segment.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class Payment : ICnabReadWrite
        {
            public HeaderControl HeaderControl { get; set; }
            public BodyControl BodyControl { get; set; }
            public TrailerFileControl TrailerFileControl { get; set; }
            public TrailerLoteControl TrailerLoteControl { get; set; }

            /// <summary>
            /// All four sections exist from construction, so Read and Write can use them on a new
            /// object without null checks.
            /// </summary>
            public Payment()
            {
                HeaderControl = new HeaderControl();
                BodyControl = new BodyControl();
                TrailerFileControl = new TrailerFileControl();
                TrailerLoteControl = new TrailerLoteControl();
            }

            public void Read(string txt)
            {
                // The type and segment are the 8th and 14th characters. A line shorter than 14
                // characters throws IndexOutOfRangeException here.
                string typeRegistro = txt[7].ToString();
                string typeSegment = txt[13].ToString();
                // & binds tighter than ||, so this reads as (type 1 and segment 0) or (type 0 and
                // a blank segment), which are the batch header and the file header.
                if (typeRegistro == "1" & typeSegment == "0" || typeRegistro == "0" & typeSegment == " ")
                {
                    HeaderControl.Read(txt);
                }
                // Only segments A and B of detail type 3 are read. Trailers and any other line
                // leave every section unchanged.
                if ((typeRegistro == "3" && typeSegment == "A") || (typeRegistro == "3" && typeSegment == "B"))
                {
                    BodyControl.Read(txt);
                }
            }

            public string Write()
            {
                var typeRegistroHeader = HeaderControl?.TipoRegistro;
                // TipoSegmento wins whenever it is non-null, and TipoServico is the fallback for
                // headers built in code without a segment. A single blank " " counts as present
                // for IsNullOrEmpty, which the file header depends on.
                var typeServiceHeader = HeaderControl?.TipoSegmento ?? HeaderControl?.TipoServico;
                var headerValid = !string.IsNullOrEmpty(typeRegistroHeader) && !string.IsNullOrEmpty(typeServiceHeader);

                // The ?. lifts Registro to a nullable, so HasValue is false when BodyControl or
                // Controle is null.
                var typeRegistroBody = BodyControl?.Controle?.Registro;
                var typeSegmentBody = BodyControl?.Service?.Segmento;
                var bodyValid = typeRegistroBody.HasValue && !string.IsNullOrEmpty(typeSegmentBody);

                var typeLotTrailer = TrailerLoteControl?.Registro;
                var typeFileTrailer = TrailerFileControl?.Registro;
                // Either trailer having a type is enough to try the trailer branch.
                var trailerValid = !string.IsNullOrEmpty(typeLotTrailer) || !string.IsNullOrEmpty(typeFileTrailer);

                // Sections are tried in a fixed order: header, then detail, then batch trailer,
                // then file trailer. The first match is the only one written, so a Payment with
                // both a header pair and a detail pair set writes only the header.
                if (headerValid)
                {
                    if (typeRegistroHeader == "1" && typeServiceHeader == "0" || (typeRegistroHeader == "0" && typeServiceHeader == " "))
                    {
                        return HeaderControl.Write();
                    }
                }
                if (bodyValid)
                {
                    // A detail whose Registro is not 3, or whose segment is not A or B, falls
                    // through to the trailer checks.
                    if ((typeRegistroBody == 3 && typeSegmentBody == "A") || (typeRegistroBody == 3 && typeSegmentBody == "B"))
                    {
                        return BodyControl.Write();
                    }
                }
                if (trailerValid)
                {
                    // The batch trailer wins, so when both trailers carry a type only the batch
                    // trailer is written. The file trailer is used only when the batch trailer's
                    // Registro is not "5".
                    if (typeLotTrailer == "5")
                    {
                        return TrailerLoteControl.Write();
                    }
                    else if (typeFileTrailer == "9")
                    {
                        return TrailerFileControl.Write();
                    }
                }

                // Reached when every section still has null or unmatched type fields, for example
                // on a Payment whose type fields were never set.
                throw new Exception("Tipo ou o segmento não existe");
            }
        }

        /// <summary>
        /// Serves both header kinds: the type 0 file header and the type 1 batch header. Read fills
        /// the shared fields and then the fields of one kind, and Write picks WriteType0 or
        /// WriteType10 from the same type and segment pair.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class HeaderControl : ICnabReadWrite
        {
            /// <summary>
            /// 001 - 003     
            /// </summary>
            public int CodigoBanco { get; set; }

            /// <summary>
            /// 004 - 007     
            /// </summary>
            public string LoteServico { get; set; }

            /// <summary>
            /// 008 - 008     
            /// </summary>
            public string TipoRegistro { get; set; }

            /// <summary>
            /// 014 - 014     
            /// </summary>
            public string TipoSegmento { get; set; }
            /// <summary>
            /// Batch header only, at index 8. It is written as "C" when null, because "C" is its
            /// pad character.
            /// </summary>
            public string Operacao { get; set; }
            /// <summary>
            /// Batch header, indexes 9-10. Write falls back to it when TipoSegmento is null.
            /// </summary>
            public string TipoServico { get; set; }

            /// <summary>
            /// 12 - 13     
            /// </summary>
            public string FormaLancamento { get; set; }

            /// <summary>
            /// 9 - 17
            /// </summary>
            public string Filler1 { get; set; }

            /// <summary>
            /// Read from index 17 for both headers. WriteType0 writes it without padding, so a null
            /// or empty value leaves the line one character short and shifts every later field.
            /// </summary>
            public string InscricaoTipo { get; set; }

            /// <summary>
            /// On write, it is stripped to digits and left-padded with zeros to 14 characters.
            /// WriteType10 requires it to be non-empty.
            /// </summary>
            public string InscricaoNumero { get; set; }

            /// <summary>
            /// Twenty characters at indexes 32-51. It is padded with zeros in the file header and
            /// with blanks in the batch header.
            /// </summary>
            public string Convenio { get; set; }

            /// <summary>
            /// WriteType10 writes this at indexes 58-69, while Read stores the same positions in
            /// Account.Codigo.
            /// </summary>
            public string Conta { get; set; }

            /// <summary>
            /// WriteType10 writes this at index 70 and uses "0" when it is null.
            /// </summary>
            public string ContaDigitoVerificador { get; set; }
            /// <summary>
            /// 72-72	alfa	Dígito verificador da agência/conta
            /// </summary>
            public string AgenciaContaDigito { get; set; }

            /// <summary>
            /// 73 - 102 ALFA Nome do cliente. Formatação: texto com conteúdo alfanumérico à esquerda e branco à direita)
            /// </summary>
            public string NomeEmpresa { get; set; }

            /// <summary>
            /// 103 - 132 ALFA Este campo é utilizado por alguns bancos para identificar o Banco conveniado, para obter-se maiores detalhes sobre seu preenchimento e validação, entrar em contato com a sua conveniada Febraban.
            /// </summary>
            public string NomeBanco { get; set; }

            /// <summary>
            /// Batch header text at indexes 102-141, forty characters long.
            /// </summary>
            public string Mensagem { get; set; }

            /// <summary>
            /// 143 - 172 ALFA 	Este campo é utilizado pelo cliente para identificar o logradouro para correspondência
            /// </summary>
            public string Logradouro { get; set; }

            /// <summary>
            /// 173 - 177 NUMÉRICO 	Este campo é utilizado pelo cliente para identificar o número para correspondência
            /// </summary>
            public string Numero { get; set; }

            /// <summary>
            /// 178 - 192 ALFA 	Este campo é utilizado pelo cliente para identificar o complemento do endereço para correspondência
            /// </summary>
            public string Complemento { get; set; }

            /// <summary>
            /// 193 - 212 ALFA 	Este campo é utilizado pelo cliente para identificar o nome da cidade para correspondência
            /// </summary>
            public string Cidade { get; set; }

            /// <summary>
            /// 213 - 217 NUMÉRICO 	Este campo é utilizado pelo cliente para identificar o CEP para correspondência
            /// </summary>
            public string Cep { get; set; }

            /// <summary>
            /// 218 - 220 ALFA 	Este campo é utilizado pelo cliente para identificar o complemento do CEP para correspondência
            /// </summary>
            public string CepComplemento { get; set; }

            /// <summary>
            /// 221 - 222 ALFA 	Este campo é utilizado pelo cliente para identificar o estado para correspondência
            /// </summary>
            public string Estado { get; set; }

            /// <summary>
            /// A blank area: ten characters at 132-141 in the file header and eight at 222-229 in
            /// the batch header.
            /// </summary>
            public string Filler2 { get; set; }

            /// <summary>
            /// 143 - 143 (“1” = Remessa) (“2” = Retorno)
            /// </summary>
            public string CodigoRemessaRetorno { get; set; }

            /// <summary>
            /// File header indexes 143-156, in the form ddMMyyyyHHmmss and parsed with the
            /// invariant culture.
            /// </summary>
            public DateTime DataGeracao { get; set; }

            /// <summary>
            /// Six digits at indexes 157-162; it becomes 0 when the text does not parse.
            /// </summary>
            public int NSA { get; set; }

            /// <summary>
            /// Three characters at indexes 163-165, zero-padded on write.
            /// </summary>
            public string Layout { get; set; }

            /// <summary>
            /// File header, indexes 166-170, padded with blanks on the left.
            /// </summary>
            public string Densidade { get; set; }

            /// <summary>
            /// File header, indexes 171-190, written from this value.
            /// </summary>
            public string ReservadoBanco { get; set; }

            /// <summary>
            /// File header, indexes 191-210, written from this value.
            /// </summary>
            public string ReservadoEmpresa { get; set; }

            /// <summary>
            /// The last ten characters, indexes 230-239, in both headers. Read needs a line of at
            /// least 240 characters to reach them.
            /// </summary>
            public string Ocorrencias { get; set; }

            /// <summary>
            /// File header, indexes 211-229.
            /// </summary>
            public string Filler3 { get; set; }

            /// <summary>
            /// Its DV takes the same character as Account.DV, index 70.
            /// </summary>
            public CheckingAccount CheckingAccount { get; set; }

            /// <summary>
            /// The agency code comes from indexes 52-56 and its check digit from index 57.
            /// </summary>
            public Agency Agency { get; set; }

            /// <summary>
            /// The account number comes from indexes 58-69 and its digit from index 70. WriteType0
            /// writes from here, and WriteType10 writes Conta instead.
            /// </summary>
            public Account Account { get; set; }

            /// <summary>
            /// A batch header copy of index 17. Only Header10 fills it, and WriteType10 writes it
            /// without padding.
            /// </summary>
            public string TipoInscricao { get; set; }
            /// <summary>
            /// The batch header layout at indexes 13-15, overwritten by Header10. Its first
            /// character falls on index 13, the segment position, so Payment.Read and IsHead1
            /// recognize a batch header only while this value starts with "0", as the default "031"
            /// does.
            /// </summary>
            public string LayoutLote = "031";

            public HeaderControl()
            {
                // Creating the account objects here lets Read assign their fields without null
                // checks.
                CheckingAccount = new CheckingAccount();
                Agency = new Agency();
                Account = new Account();
            }

            public void Read(string txt)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric bank code, but it
                // accepts leading and trailing blanks.
                CodigoBanco = Convert.ToInt32(txt.Substring(0, 3));
                LoteServico = txt.Substring(3, 4);
                TipoRegistro = txt[7].ToString();
                TipoSegmento = txt[13].ToString();
                InscricaoTipo = txt[17].ToString();
                InscricaoNumero = txt.Substring(18, 14);
                Convenio = txt.Substring(32, 20);
                // CheckingAccount.DV and Account.DV both take their check digit from index 70.
                CheckingAccount.DV = txt[70].ToString();
                // int.Parse and long.Parse throw on blank or non-numeric text, so both header
                // kinds need digits at indexes 52-56 and 58-69.
                Agency.Codigo = int.Parse(txt.Substring(52, 5));
                Agency.DV = txt[57].ToString();
                Account.Codigo = long.Parse(txt.Substring(58, 12));
                Account.DV = txt[70].ToString();
                // Only the company name is trimmed; the other text fields keep their padding.
                NomeEmpresa = txt.Substring(72, 30).Trim();
                Ocorrencias = txt.Substring(230, 10);

                // Any pair other than type 1 with segment 0 goes to Header0. Payment.Read filters
                // lines before calling, but a direct call to Read gets no such check.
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
            /// Uses TipoSegmento when set, as Read does, and TipoServico otherwise. Returns null
            /// when the record type and segment match neither header layout.
            /// </summary>
            public string Write()
            {
                var tipoSegmento = TipoSegmento ?? TipoServico;
                if (TipoRegistro == "0" && tipoSegmento == " ")
                {
                    return WriteType0();
                }
                else if (TipoRegistro == "1" && tipoSegmento == "0")
                {
                    return WriteType10();
                }
                return null;
            }

            public string WriteType0()
            {
                // The check runs before any field is built, so a missing company name throws
                // without producing partial output.
                ValidDataHeader0();

                // Each field is padded to its width and then cut to that width by
                // WriteStringLimit, which keeps the leftmost characters, and the widths add up to
                // 240. A value that is too long loses its rightmost characters, so bank code 1234
                // is written "123". InscricaoTipo and CodigoRemessaRetorno are only cut, not
                // padded. A default DataGeracao writes "01010001000000".
                var builder = new StringBuilder()
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoBanco, 3, '0'), 3))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(LoteServico, 4, '0'), 4))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(TipoRegistro, 1, '0'), 1))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 9, ' '), 9))
                    .Append(Utils.WriteStringLimit(InscricaoTipo, 1))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(InscricaoNumero), 14, '0'), 14))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Convenio, 20, '0'), 20))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.DV, 1, '0'), 1))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Account.Codigo, 12, '0'), 12))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Account.DV, 1, ' '), 1))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(AgenciaContaDigito, 1, ' '), 1))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadRight(NomeEmpresa, 30, ' '), 30))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadRight(NomeBanco, 30, ' '), 30))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler2, 10, ' '), 10))
                    .Append(Utils.WriteStringLimit(CodigoRemessaRetorno, 1))
                    .Append(Utils.WriteStringLimit(DataGeracao.ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture), 14))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(NSA, 6, '0'), 6))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Layout, 3, '0'), 3))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Densidade, 5, ' '), 5))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ReservadoBanco, 20, ' '), 20))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ReservadoEmpresa, 20, ' '), 20))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler3, 19, ' '), 19))
                    .Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));

                // The line is returned without a line break; callers that join records add their
                // own.
                return builder.ToString();
            }

            public string WriteType10()
            {
                // The CNPJ check runs first, so an empty registration number throws before
                // anything is built.
                ValidDataHeader10();

                var builder = new StringBuilder();
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoBanco, 3, '0'), 3)); // 001-003
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(LoteServico, 4, '0'), 4));//004-007
                // A null TipoRegistro is written as "1", its pad character.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(TipoRegistro, 1, '1'), 1));//008-008
                // A null Operacao is written as "C".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Operacao, 1, 'C'), 1));//009-009
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(TipoServico, 2, '0'), 2));//010-011
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(FormaLancamento, 2, '0'), 2));//012-013
                // LayoutLote is cut to three characters but not padded, so a shorter value
                // shortens the line.
                builder.Append(Utils.WriteStringLimit(LayoutLote, 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 1, ' '), 1));// 017-017
                // TipoInscricao is only cut, so when it is null the line is one character short
                // from this point on.
                builder.Append(Utils.WriteStringLimit(TipoInscricao, 1));//018-018
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(InscricaoNumero), 14, '0'), 14));// 019-032
                // Unlike the file header, the batch header pads Convenio with blanks.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Convenio, 20, ' '), 20));//033-052
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5));//053-057
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.DV, 1, ' '), 1));//058-058
                // Conta is written here, not Account.Codigo, so after a Read this field stays as
                // it was unless it is set separately.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Conta, 12, '0'), 12));//059-070
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ContaDigitoVerificador, 1, '0'), 1));//071-071
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(AgenciaContaDigito, 1, ' '), 1));//072-072
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadRight(NomeEmpresa, 30, ' '), 30));//073-102
                // Text fields other than NomeEmpresa are left-padded, so short text ends up
                // right-aligned behind blanks.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Mensagem, 40, ' '), 40));//103-142
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Logradouro, 30, ' '), 30));//143-172
                // The number is zero-padded, so "12" becomes "00012".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Numero, 5, '0'), 5));//173-177
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Complemento, 15, ' '), 15));//178-192
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Cidade, 20, ' '), 20));//193-212
                // The five-digit CEP and its three-digit complement are both zero-padded.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Cep, 5, '0'), 5));//213-217
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CepComplemento, 3, '0'), 3));//218-220
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Estado, 2, ' '), 2));//221-222
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler2, 8, ' '), 8));//223-230
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));//231-240

                return builder.ToString();
            }

            /// <summary>
            /// Reads the fields found only in the file header. Read has already reached index 239
            /// before calling this, so the line is known to be long enough.
            /// </summary>
            public void Header0(string txt)
            {
                Filler1 = txt.Substring(8, 9);
                NomeBanco = txt.Substring(102, 30);
                Filler2 = txt.Substring(132, 10);
                CodigoRemessaRetorno = txt[142].ToString();
                // When the date is missing or invalid, DataGeracao becomes DateTime.Now, so
                // writing the record again emits the current time instead of the original text.
                DataGeracao = DateTime.TryParseExact(txt.Substring(143, 14), "ddMMyyyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var data) ? data : DateTime.Now;
                // An unparsable sequence number becomes 0.
                NSA = int.TryParse(txt.Substring(157, 6), out var nsa) ? nsa : 0;
                Layout = txt.Substring(163, 3);
                Densidade = txt.Substring(166, 5);
                Filler3 = txt.Substring(211, 19);
            }

            /// <summary>
            /// Reads the batch header fields at indexes 8-16 and 102-229. LayoutLote replaces the
            /// default "031" with what the line carries.
            /// </summary>
            public void Header10(string txt)
            {
                // FormaLancamento sits at indexes 11-12, just before LayoutLote.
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

            #region PrivateDefinition

            /// <summary>
            /// Only the company name is checked for the file header.
            /// </summary>
            private void ValidDataHeader0()
            {
                if (string.IsNullOrEmpty(NomeEmpresa))
                {
                    throw new ArgumentException("O NomeEmpresa está vazio!");
                }
            }
            /// <summary>
            /// Checks the raw text, so a value with no digits passes here and is still written as
            /// fourteen zeros after OnlyNumbers.
            /// </summary>
            private void ValidDataHeader10()
            {
                if (string.IsNullOrEmpty(InscricaoNumero))
                {
                    throw new ArgumentException("O CNPJ da sua empresa está vazio!");
                }
            }

            #endregion PrivateDefinition
        }

        /// <summary>
        /// The detail record for segments A and B. Read parses the control fields shared by both
        /// segments and then calls one segment reader, and Write picks the segment writer from
        /// Controle.Registro and Service.Segmento. Fields for both segments live on the same
        /// object, and each writer uses only its own.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class BodyControl : ICnabReadWrite
        {
            public string Informacao2 { get; set; }
            public string CodigoFinalidadeDoc { get; set; }
            public string CodigoFinalidadeTED { get; set; }
            public string CodigoFinalidadeComplementar { get; set; }
            public string Filler1 { get; set; }
            /// <summary>
            /// Segment B, indexes 127-134, in the form ddMMyyyy.
            /// </summary>
            public DateTime DataVencimento { get; set; }
            /// <summary>
            /// Segment B holds five amounts at indexes 135-209, fifteen characters each, with two
            /// implied decimals.
            /// </summary>
            public decimal ValorDocumento { get; set; }
            public decimal ValorAbatimento { get; set; }
            public decimal ValorDesconto { get; set; }
            public decimal ValorMora { get; set; }
            public decimal ValorMulta { get; set; }
            /// <summary>
            /// Only the hour and minute are read and written, so the date part has no effect on the
            /// output.
            /// </summary>
            public DateTime Horario { get; set; }
            /// <summary>
            /// Segment B, indexes 225-228; it keeps its prior value when the text does not parse.
            /// </summary>
            public int CodigoHistoricoCredito { get; set; }
            public string Protocole { get; set; }
            public string Autenticacao { get; set; }
            public string Filler2 { get; set; }
            /// <summary>
            /// A single digit at index 229 in both segments. Only ReadBody3A reads it.
            /// </summary>
            public int Aviso { get; set; }
            public string Ocorrencias { get; set; }
            public string Filler3 { get; set; }
            /// <summary>
            /// The last eight characters of segment B, indexes 232-239.
            /// </summary>
            public string SPB { get; set; }

            public Control Controle { get; set; }
            public Service Service { get; set; }
            public Account Account { get; set; }
            public Agency Agency { get; set; }
            public Favored Favored { get; set; }
            public Credit Credit { get; set; }
            public Currency Currency { get; set; }
            public Address Address { get; set; }
            public CheckingAccount CheckingAccount { get; set; }

            /// <summary>
            /// Every sub-object is created up front, so the writers can dereference them.
            /// Favored.ContaCorrente is the only chain the writers guard with ?.
            /// </summary>
            public BodyControl()
            {
                Controle = new Control();
                Service = new Service();
                Account = new Account();
                Agency = new Agency();
                Favored = new Favored();
                Credit = new Credit();
                Address = new Address();
                CheckingAccount = new CheckingAccount();
                Currency = new Currency();
            }

            public void Read(string txt)
            {
                // Each control field must parse, or Read throws ArgumentNullException with the
                // field name. int.TryParse accepts leading and trailing blanks, so " 12" parses
                // but an all-blank field does not.
                Controle.Banco = int.TryParse(txt.Substring(0, 3), out int banco) ? banco : throw new ArgumentNullException("O campo Banco está vazio");
                Controle.Lote = int.TryParse(txt.Substring(3, 4), out int lote) ? lote : throw new ArgumentNullException("O campo Lote está vazio");
                Controle.Registro = int.TryParse(txt[7].ToString(), out int controleRegistro) ? controleRegistro : throw new ArgumentNullException("O campo Registro está vazio");
                // The five-digit record sequence at indexes 8-12.
                Service.Registro = int.TryParse(txt.Substring(8, 5), out int registro) ? registro : throw new ArgumentNullException("O campo Registro está vazio");
                Service.Segmento = txt[13].ToString();
                // The movement type defaults to 0 when index 14 is not a digit.
                Service.Movimento.Tipo = int.TryParse(txt[14].ToString(), out int movimentotipo) ? movimentotipo : 0;
                // The movement code is set only when indexes 15-16 parse; otherwise it keeps its
                // prior value.
                if (int.TryParse(txt.Substring(15, 2), out int movimentocodigo))
                {
                    Service.Movimento.Codigo = movimentocodigo;
                }

                // Indexes 7 and 13 are checked again here, and any line that is not 3A goes to
                // ReadBody3B.
                if (txt[7].ToString() == "3")
                {
                    if (txt[13].ToString() == "A")
                    {
                        ReadBody3A(txt);
                        return;
                    }
                }
                ReadBody3B(txt);
            }
            /// <summary>
            /// Returns null for any other type or segment. Payment.Write checks the pair before
            /// calling, so it never receives that null.
            /// </summary>
            public string Write()
            {
                if (Controle.Registro == 3 && Service.Segmento == "A")
                {
                    return WriteBody3A();
                }
                else if (Controle.Registro == 3 && Service.Segmento == "B")
                {
                    return WriteBody3B();
                }
                return null;
            }
            public string WriteBody3A()
            {
                // The checks run before the builder is created, so a missing field throws without
                // producing partial output.
                ValidatData3A();
                var builder = new StringBuilder();
                // The widths add up to 240 and match the positions ReadBody3A uses.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Banco, 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Lote, 4, '0'), 4));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Registro, 1, '3'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Registro, 5, '0'), 5));
                // A null Service.Segmento is written as "A", its pad character.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Segmento, 1, 'A'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Movimento.Tipo, 1, '0'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Movimento.Codigo, 2, '0'), 2));
                // Camara is turned into text and stripped to digits, which drops any sign, so 18
                // is written "018".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(Favored.Camara.ToString()), 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Favored.Banco, 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.Codigo, 5, '0'), 5));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Agency.DV, 1, ' '), 1));
                // A missing ContaCorrente or Conta writes twelve zeros instead of throwing.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Favored.ContaCorrente?.Conta?.Codigo, 12, '0'), 12));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Favored.DV, 1, ' '), 1));
                // CheckingAccount.DV fills index 42.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CheckingAccount.DV, 1, ' '), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadRight(Favored.Nome, 30, ' '), 30));
                // Only digits are kept, so "AB-123" is written as seventeen zeros followed by
                // "123".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(Credit.NroDocumentoCliente), 20, '0'), 20));
                // A DataPagamento that was never set or never parsed is the default DateTime and
                // writes "01010001".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Credit.DataPagamento.ToString("ddMMyyyy", CultureInfo.InvariantCulture), 8, '0'), 8));
                // Currency.Tipo is cut to three characters but not padded, so a null or shorter
                // value shortens the line and shifts the remaining fields.
                builder.Append(Utils.WriteStringLimit(Currency.Tipo, 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Currency.Quantidade, 15, '0'), 15));
                // Decimal and floating values are written in cents before padding. For example,
                // 1234.5m becomes "123450" and then "000000000123450", and 10m gives "1000".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Currency.ValorPagamento, 15, '0'), 15));
                // The bank document number is right-aligned behind blanks.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Credit.DocumentoBanco, 20, ' '), 20));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(string.Format(CultureInfo.InvariantCulture, "{0:ddMMyyyy}", Credit.DataReal), 8, '0'), 8));
                // ValorReal also takes the cents path when it is a floating value, so 10.99
                // becomes "1099" before padding.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Credit.ValorReal, 15, '0'), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Informacao2, 40, ' '), 40));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoFinalidadeDoc, 2, ' '), 2));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoFinalidadeTED, 5, ' '), 5));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoFinalidadeComplementar, 2, ' '), 2));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 3, ' '), 3));
                // The single Aviso digit is zero-padded.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Aviso, 1, '0'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));

                return builder.ToString();
            }
            public string WriteBody3B()
            {
                ValidatData3B();
                var builder = new StringBuilder();
                // The widths add up to 240 and match the positions ReadBody3B uses.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Banco, 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Lote, 4, '0'), 4));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Controle.Registro, 1, '3'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Registro, 5, '0'), 5));
                // A null Service.Segmento is written as "B" here.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Service.Segmento, 1, 'B'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 3, ' '), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Favored.TipoInscricao, 1, '0'), 1));
                // CPFCNPJ is turned into text and stripped to digits before it is zero-padded to
                // 14 characters.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(Favored.CPFCNPJ.ToString()), 14, '0'), 14));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Lograduro, 30, ' '), 30));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Numero, 5, '0'), 5));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Complemento, 15, ' '), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Bairro, 15, ' '), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Cidade, 20, ' '), 20));
                // CEP is stripped to digits and padded with blanks rather than zeros, so
                // "12345-678" gives "12345678".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Utils.OnlyNumbers(Address?.CEP), 8, ' '), 8));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Address.Estado, 2, ' '), 2));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(DataVencimento.ToString("ddMMyyyy", CultureInfo.InvariantCulture), 8, '0'), 8));
                // Left-padded with blanks rather than zeros. Written in cents, as the other
                // amounts.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ValorDocumento, 15, ' '), 15));
                // The other four amounts are zero-padded, unlike ValorDocumento above.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ValorAbatimento, 15, '0'), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ValorDesconto, 15, '0'), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ValorMora, 15, '0'), 15));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(ValorMulta, 15, '0'), 15));
                // Only the hour and minute are written, so a default Horario gives "0000".
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Horario.ToString("HHmm", CultureInfo.InvariantCulture), 4, '0'), 4));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler2, 11, ' '), 11));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoHistoricoCredito, 4, '0'), 4));
                // Aviso sits at index 229, the same position it has in segment A.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Aviso, 1, '0'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler3, 1, ' '), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(CodigoFinalidadeTED, 1, ' '), 1));
                // SPB fills the last eight characters, which completes the 240-character line.
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(SPB, 8, ' '), 8));

                return builder.ToString();
            }
            /// <summary>
            /// Reads segment A from indexes 17-239. Camara, bank, agency and account must be
            /// digits, or int.Parse and long.Parse throw. Dates that do not parse keep their prior
            /// values.
            /// </summary>
            public void ReadBody3A(string txt)
            {
                Favored.Camara = int.Parse(txt.Substring(17, 3));
                Favored.Banco = int.Parse(txt.Substring(20, 3));
                Agency.Codigo = int.Parse(txt.Substring(23, 5));
                // Favored may arrive without an account chain, so both levels are created before
                // the account number is stored.
                if (Favored.ContaCorrente == null)
                {
                    Favored.ContaCorrente = new CheckingAccount();
                }
                if (Favored.ContaCorrente.Conta == null)
                {
                    Favored.ContaCorrente.Conta = new Account();
                }
                Favored.ContaCorrente.Conta.Codigo = long.Parse(txt.Substring(29, 12));
                Favored.DV = txt[41].ToString();
                Agency.DV = txt[28].ToString();
                // Favored.Nome keeps its trailing blanks, unlike the header company name, which is
                // trimmed.
                Favored.Nome = txt.Substring(43, 30);
                Credit.NroDocumentoCliente = txt.Substring(73, 20);
                if (DateTime.TryParseExact(txt.Substring(93, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataPag))
                {
                    Credit.DataPagamento = dataPag;
                }
                Currency.Tipo = txt.Substring(101, 3);
                // Quantity and both credit values must parse as numbers; otherwise reading throws.
                // They carry two implied decimal places, as they are written.
                Currency.Quantidade = decimal.TryParse(txt.Substring(104, 15), out decimal Quantidade) ? Quantidade / 100 : throw new ArgumentNullException("O campo Quantidade está vazio");
                // Stored as a double in Credit and copied as a decimal to Currency, which is the
                // value WriteBody3A writes at indexes 119-133. For example, "000000000001099"
                // reads as 10.99.
                Credit.ValorPagamento = double.TryParse(txt.Substring(119, 15), out double valorPagamento) ? valorPagamento / 100 : throw new ArgumentNullException("O campo ValorPagamento está vazio");
                Currency.ValorPagamento = (decimal)Credit.ValorPagamento;
                Credit.DocumentoBanco = txt.Substring(134, 20);
                // ValorReal comes from indexes 162-176, after the date at 154-161.
                Credit.ValorReal = double.TryParse(txt.Substring(162, 15), out double valorReal) ? valorReal / 100 : throw new ArgumentNullException("O campo ValorReal está vazio");
                if (DateTime.TryParseExact(txt.Substring(154, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataReal))
                {
                    Credit.DataReal = dataReal;
                }
                Informacao2 = txt.Substring(177, 40);
                CodigoFinalidadeDoc = txt.Substring(217, 2);
                CodigoFinalidadeTED = txt.Substring(219, 5);
                CodigoFinalidadeComplementar = txt.Substring(224, 2);
                Filler1 = txt.Substring(226, 3);
                // Aviso is set only when index 229 is a digit.
                if (int.TryParse(txt.Substring(229, 1), out int aviso))
                {
                    Aviso = aviso;
                }
                Ocorrencias = txt.Substring(230, 10);
            }
            /// <summary>
            /// Reads segment B. CPFCNPJ at indexes 18-31 must be digits, or long.Parse throws, and
            /// the line must reach index 228 for the last substring.
            /// </summary>
            public void ReadBody3B(string txt)
            {
                // long.Parse accepts leading and trailing blanks but throws on letters or
                // punctuation.
                Favored.CPFCNPJ = long.Parse(txt.Substring(18, 14));
                Address.Lograduro = txt.Substring(32, 30);
                Address.Numero = txt.Substring(62, 5);
                Address.Complemento = txt.Substring(67, 15);
                Address.Bairro = txt.Substring(82, 15);
                Address.Cidade = txt.Substring(97, 20);
                // CEP is stored as read, with its eight characters and any blanks.
                Address.CEP = txt.Substring(117, 8);
                Address.Estado = txt.Substring(125, 2);
                // An unparsable due date, such as all zeros, keeps its prior value. On a new
                // object that is DateTime.MinValue, which writes back as "01010001".
                if (DateTime.TryParseExact(txt.Substring(127, 8), "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dataVenc))
                {
                    DataVencimento = dataVenc;
                }
                // All five amounts must parse as decimals, or reading throws. They carry two
                // implied decimal places, as they are written.
                ValorDocumento = decimal.TryParse(txt.Substring(135, 15), out decimal valorDocumento) ? valorDocumento / 100 : throw new ArgumentNullException("O campo ValorDocumento está vazio");
                ValorAbatimento = decimal.TryParse(txt.Substring(150, 15), out decimal valorAbatimento) ? valorAbatimento / 100 : throw new ArgumentNullException("O campo ValorAbatimento está vazio");
                ValorDesconto = decimal.TryParse(txt.Substring(165, 15), out decimal valorDesconto) ? valorDesconto / 100 : throw new ArgumentNullException("O campo ValorDesconto está vazio");
                ValorMora = decimal.TryParse(txt.Substring(180, 15), out decimal valorMora) ? valorMora / 100 : throw new ArgumentNullException("O campo ValorMora está vazio");
                ValorMulta = decimal.TryParse(txt.Substring(195, 15), out decimal valorMulta) ? valorMulta / 100 : throw new ArgumentNullException("O campo ValorMulta está vazio");
                // A format with only the time makes TryParseExact fill in the current date; only
                // the hour and minute matter, because that is all WriteBody3B writes.
                if (DateTime.TryParseExact(txt.Substring(210, 4), "HHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                {
                    Horario = date;
                }
                // The credit history code keeps its prior value when indexes 225-228 do not parse.
                if (int.TryParse(txt.Substring(225, 4), out int codCredito))
                {
                    CodigoHistoricoCredito = codCredito;
                }
            }

            #region PrivateDefinition

            /// <summary>
            /// Checks the name, then the client document number, then Camara, and throws
            /// ArgumentException for the first one that is empty.
            /// </summary>
            private void ValidatData3A()
            {
                if (string.IsNullOrEmpty(Favored.Nome))
                {
                    throw new ArgumentException("O Nome do cliente está vazio!");
                }
                if (string.IsNullOrEmpty(Credit.NroDocumentoCliente))
                {
                    throw new ArgumentException("O NroDocumentoCliente do cliente está vazio!");
                }
                if (string.IsNullOrEmpty(Favored.Camara.ToString()))
                {
                    throw new ArgumentException("O Camara do cliente está vazio!");
                }
            }
            /// <summary>
            /// Checks only that CPFCNPJ turns into a non-empty string.
            /// </summary>
            private void ValidatData3B()
            {
                if (string.IsNullOrEmpty(Favored.CPFCNPJ.ToString()))
                {
                    throw new ArgumentException("O CPF/CNPJ do cliente está vazio!");
                }
            }

            #endregion PrivateDefinition
        }

        /// <summary>
        /// The batch trailer record, type 5. It has no Read, and Payment.Read never fills it, so
        /// its fields are set in code. Counts and totals are strings and are written as given,
        /// without the cents conversion that decimal amounts get.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class TrailerLoteControl
        {
            /// <summary>
            /// 001 - 003 NUMÉRICO O número correspondente ao código do banco na Câmara de Compensação do SPB. Para os bancos que ainda não efetuaram a adequação é necessário preencher com o Código da Câmara de Compensação.
            /// </summary>
            public int Banco { get; set; }

            /// <summary>
            /// 004 - 007 NUMÉRICO Número seqüencial adotado pela empresa que identifique unicamente cada lote dentro do arquivo.
            /// </summary>
            public string Lote { get; set; }

            /// <summary>
            /// 008 - 008 NUMÉRICO Registro Trailler = “5”.
            /// </summary>
            public string Registro { get; set; }

            /// <summary>
            /// 009 - 017 ALFA Uso Exclusivo FEBRABAN/CNAB
            /// </summary>
            public string Filler1 { get; set; }

            /// <summary>
            /// 018 - 023 Total de registros (linhas) do Lote.
            /// </summary>
            public string QtdRegistros { get; set; }

            /// <summary>
            /// 024 - 041 Total dos valores de (pagamentos, guias, avisos, etc) contidos no lote.
            /// </summary>
            public string Valor { get; set; }

            /// <summary>
            /// 042 - 059 Numérico caso existam votações em moeda diferente da moeda nacional. Caso contrário preencher com zeros.
            /// </summary>
            public string QtdMoeda { get; set; }

            /// <summary>
            /// 060 - 065 Numérico Número de avisos de débito para a empresa contidos no lote. Caso o banco não aceite débito parcial  preencher com zeros.
            /// </summary>
            public string NumeroAvisoDebito { get; set; }

            /// <summary>
            /// 066 - 230 Uso FEBRABAN/CNAB
            /// </summary>
            public string Filler2 { get; set; }

            /// <summary>
            /// 231 - 240 Para as rejeições e/ou ocorrências no trailler do lote.
            /// </summary>
            public string Ocorrencias { get; set; }

            /// <summary>
            /// The widths 3+4+1+9+6+18+18+6+165+10 add up to 240. A null Registro writes "5",
            /// although Payment.Write calls this only when Registro is already "5".
            /// </summary>
            public string Write()
            {
                var builder = new StringBuilder();
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Banco, 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Lote, 4, '0'), 4));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Registro, 1, '5'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 9, ' '), 9));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(QtdRegistros, 6, '0'), 6));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Valor, 18, '0'), 18));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(QtdMoeda, 18, '0'), 18));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(NumeroAvisoDebito, 6, '0'), 6));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler2, 165, ' '), 165));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Ocorrencias, 10, ' '), 10));

                return builder.ToString();
            }
        }

        /// <summary>
        /// The file trailer record, type 9. Like the batch trailer it is only ever written, and
        /// Payment.Write reaches it only when the batch trailer's Registro is not "5".
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public class TrailerFileControl
        {
            public int Banco { get; set; }
            public string Lote { get; set; }
            public string Registro { get; set; }
            public string Filler1 { get; set; }
            public string QtdLotes { get; set; }
            public string QtdRegistros { get; set; }
            public string Filler2 { get; set; }

            /// <summary>
            /// The widths 3+4+1+9+6+6+211 add up to 240, and a null Registro writes "9".
            /// </summary>
            public string Write()
            {
                var builder = new StringBuilder();

                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Banco, 3, '0'), 3));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Lote, 4, '0'), 4));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Registro, 1, '9'), 1));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler1, 9, ' '), 9));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(QtdLotes, 6, '0'), 6));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(QtdRegistros, 6, '0'), 6));
                builder.Append(Utils.WriteStringLimit(Utils.WriteStringPadLeft(Filler2, 211, ' '), 211));

                return builder.ToString();
            }
        }

        /// <summary>
        /// Formatting helpers for the writers. Fields go through WriteStringPadLeft or
        /// WriteStringPadRight, which pad but never cut, and then through WriteStringLimit, which
        /// cuts but never pads. A field therefore comes out at its exact width when the pad length
        /// and the limit are the same number.
        /// </summary>
        [RalsaZo.Models.Common.IgnoreAngularGenerator]
        public static class Utils
        {
            /// <summary>
            /// Chooses which side StringPadding pads on.
            /// </summary>
            public enum Direction { Right, Left }
            /// <summary>
            /// Pads value to length on the chosen side and cuts the result to limit, capping length
            /// at limit first. For example, "ABC" with length 5, '0', Left and limit 4 gives
            /// "0ABC", and "ABCDEF" with limit 4 gives "ABCD". It uses plain ToString, so decimals
            /// get no cents conversion here.
            /// </summary>
            public static string StringPadding(Object value, int length, char complete, Direction position, int limit)
            {
                string text = string.Empty;
                if (value == null)
                {
                    value = string.Empty;
                }

                if (length > limit)
                {
                    // Capping length first means padding never produces more than limit
                    // characters.
                    length = limit;
                }

                switch (position)
                {
                    case Direction.Right:
                        text = value.ToString()
                            .PadRight(length, complete);
                        break;
                    case Direction.Left:
                        text = value.ToString()
                            .PadLeft(length, complete);
                        break;
                }
                // Still needed, because a value longer than limit passes through the padding
                // unchanged.
                if (text.Length > limit)
                {
                    return text.Substring(0, limit);
                }

                return text;
            }
            /// <summary>
            /// Turns null into an empty string, so a null field becomes all pad characters, and
            /// writes decimal, double and float values in cents. It never shortens, so 1234 padded
            /// to 3 stays "1234" until WriteStringLimit cuts it.
            /// </summary>
            public static string WriteStringPadLeft(Object str, int length, char complete)
            {
                if (str == null)
                {
                    str = string.Empty;
                }

                // Decimal, double and float values are written with two decimal places and no
                // separator, so the digits are the amount in cents under any culture and scale.
                if (str.GetType() == typeof(decimal) || str.GetType() == typeof(double) || str.GetType() == typeof(float))
                {
                    // 0.5 gives "0.50" and then "050". A negative value keeps its sign, so -12.5m
                    // becomes "-1250", and left zero padding places the zeros before the minus
                    // sign.
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", str).Replace(".", "");
                }

                return str.ToString().PadLeft(length, complete);
            }
            /// <summary>
            /// Right-padding counterpart of WriteStringPadLeft, used for the company and payee
            /// names so that their text is left-aligned.
            /// </summary>
            public static string WriteStringPadRight(Object str, int length, char complete)
            {
                if (str == null)
                {
                    str = string.Empty;
                }

                // Same two-decimal writing as the left-padded variant.
                if (str.GetType() == typeof(decimal) || str.GetType() == typeof(double) || str.GetType() == typeof(float))
                {
                    str = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", str).Replace(".", "");
                }

                return str.ToString().PadRight(length, complete);
            }
            /// <summary>
            /// Returns the leftmost length characters, or the whole text when it is shorter. It
            /// never pads, so a value that was not padded first comes out short.
            /// </summary>
            public static string WriteStringLimit(Object str, int length)
            {
                if (str == null)
                {
                    str = string.Empty;
                }

                if (str.ToString().Length <= length)
                {
                    return str.ToString();
                }
                else
                {
                    return str.ToString().Substring(0, length);
                }
            }
            /// <summary>
            /// Keeps only characters for which Char.IsDigit is true, so "12.345-6" becomes
            /// "123456". A null input gives an empty string, because new string on a null array
            /// returns empty.
            /// </summary>
            public static string OnlyNumbers(string str)
            {
                return new string(str?.Where(Char.IsDigit).ToArray());
            }
        }
    }

}
