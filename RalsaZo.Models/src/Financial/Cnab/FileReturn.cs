/*
 * Parses a CNAB return file of fixed-width lines into header values and a list of slips. The
 * constructor reads the stream line by line and hands each 240-character line to
 * ReadFileLineReturnCNAB, which checks the characters at index 7 and index 13 to route the line to
 * the header reader or to the segment A or segment B reader. The header reader overwrites _Name,
 * _Bank and _CheckingAccount, and each segment reader builds a fresh Billet that is appended to
 * _billets in file order. All offsets are zero-based, and a bad digit or date in any converted
 * field throws out of the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RalsaZo.Models.Financial.Cnab
{
    public class FileReturn
    {
        /// <summary>
        /// Header values of this instance's file; a later header line in the same file replaces
        /// them.
        /// </summary>
        public string _Name { get; set; }
        public int _Bank { get; set; }
        public CheckingAccount _CheckingAccount { get; set; }

        /// <summary>
        /// Read-only views over the header properties above, which themselves stay public and
        /// settable.
        /// </summary>
        public string Name => _Name;
        public int Bank => _Bank;
        public CheckingAccount CheckingAccount => _CheckingAccount;
        /// <summary>
        /// The constructor leaves FinancialAccount, Message and BilletErrors at their defaults and
        /// only initializes FinancialEvents, to an empty list; nothing in this class sets them
        /// afterwards.
        /// </summary>
        public FinancialAccount FinancialAccount { get; set; }
        public string Message { get; set; }
        public List<FinancialEvent> FinancialEvents { get; set; }
        public int BilletErrors { get; set; }

        /// <summary>
        /// Slips of this instance's file, filled by the constructor.
        /// </summary>
        private List<Billet> _billets { get; set; }
        /// <summary>
        /// Returns the same list instance, so a caller that adds or removes items changes this
        /// object's slips.
        /// </summary>
        public List<Billet> Billets => _billets;

        /// <summary>
        /// All parsing happens here. Disposing the StreamReader also closes the caller's stream, so
        /// that stream cannot be read again afterwards. Lines are decoded as UTF-8.
        /// </summary>
        public FileReturn(Stream file)
        {
            _billets = new List<Billet>();
            this.FinancialEvents = new List<FinancialEvent>();
            using (StreamReader r = new StreamReader(file, System.Text.Encoding.UTF8))
            {
                while (!r.EndOfStream)
                {
                    string record = r.ReadLine();

                    // Only lines of exactly 240 characters are parsed; blank, shorter or longer
                    // lines are skipped without error. ReadLine strips the line terminator, so
                    // CRLF files still give 240.
                    if (record.Length == 240)
                    {
                        ReadFileLineReturnCNAB(record);
                    }
                }

                // A file that yields no segment A or B line, for example an empty stream or one
                // with only headers, is rejected with a plain Exception.
                if (!_billets.Any())
                {
                    throw new Exception("Arquivo CNAB Inválido");
                }
            }
        }

        private void ReadFileLineReturnCNAB(string record)
        {
            // Every 240-character line has both indexes, so reading them needs no bounds check.
            string registerType = record[7].ToString();
            string detailType = record[13].ToString();

            // Register type 0 with a blank at index 13, or type 1 with '0' there, counts as a
            // header. Any combination not matched below, for example register type 5, is ignored.
            if ((registerType == "1" & detailType == "0") || (registerType == "0" & detailType == " "))
            {
                ReadHeaderReturnCNAB(record);
                return;
            }

            if (registerType == "3" && detailType == "A")
            {
                Billet billet = ReadDetailsReturnCNAB3A(record);
                _billets.Add(billet);
                return;
            }

            // A segment B line becomes its own Billet rather than being merged into the preceding
            // segment A slip, so an A line and the B line after it produce two separate list
            // entries with different fields filled.
            if (registerType == "3" && detailType == "B")
            {
                Billet billet = ReadDetailsReturnCNAB3B(record);
                _billets.Add(billet);
                return;
            }
        }

        private void ReadHeaderReturnCNAB(string record)
        {
            // Name is indexes 72 to 101, trimmed; the bank is indexes 0 to 2, so "001" gives 1
            // because Convert.ToInt32 drops leading zeros.
            _Name = record.Substring(72, 30).Trim();
            _Bank = Convert.ToInt32(record.Substring(0, 3));
            // The agency code is indexes 52 to 56 with its DV at index 57, and the account code is
            // indexes 58 to 69. Int32.Parse and Convert.ToInt64 throw on blanks or letters in
            // those ranges.
            _CheckingAccount = new CheckingAccount
            {
                Agencia = new Agency
                {
                    Codigo = Int32.Parse(record.Substring(52, 5)),
                    DV = record[57].ToString()
                },
                Conta = new Account
                {
                    Codigo = Convert.ToInt64(record.Substring(58, 12)),
                    DV = record.Substring(57, 1)
                },
                DV = record.Substring(57, 1)
            };
        }

        /// <summary>
        /// Each fixed field is cut by offset and converted at once, so a non-numeric character in
        /// any numeric field throws FormatException out of the FileReturn constructor.
        /// </summary>
        private static Billet ReadDetailsReturnCNAB3A(string record)
        {
            Billet billet = new Billet();
            // Banco comes from indexes 0 to 2, Lote from 3 to 6 and Registro from index 7.
            billet.Controle.Banco = Convert.ToInt32(record.Substring(0, 3));
            billet.Controle.Lote = Convert.ToInt32(record.Substring(3, 4));
            billet.Controle.Registro = Convert.ToInt32(record.Substring(7, 1));

            // Servico.Registro is indexes 8 to 12; Movimento.Codigo below takes indexes 15 and 16.
            billet.Servico.Registro = Convert.ToInt32(record.Substring(8, 5));
            // The segment letter sits at column 14 and the movement type at column 15.
            billet.Servico.Segmento = record[13].ToString();
            billet.Servico.Movimento.Tipo = Convert.ToInt32(record.Substring(14, 1));
            billet.Servico.Movimento.Codigo = Convert.ToInt32(record.Substring(15, 2));


            // Camara is indexes 17 to 19 and Banco 20 to 22. The agency code is 23 to 26 with its
            // DV at 28, the account is 29 to 39 with its DV at 41, and a third DV sits at 42. Nome
            // is 43 to 72, kept untrimmed with its padding.
            billet.Favorecido = new Favored
            {
                Camara = Convert.ToInt32(record.Substring(17, 3)),
                Banco = Convert.ToInt32(record.Substring(20, 3)),
                ContaCorrente = new CheckingAccount
                {
                    Agencia = new Agency
                    {
                        Codigo = Convert.ToInt32(record.Substring(23, 4)),
                        DV = record[28].ToString()
                    },
                    Conta = new Account
                    {
                        Codigo = Convert.ToInt64(record.Substring(29, 11)),
                        DV = record[41].ToString()
                    },
                    DV = record[42].ToString()
                },
                Nome = record.Substring(43, 30)
            };

            // Amounts join an integer part and implied decimals with "." and parse with the
            // invariant culture, so the result does not depend on the machine's locale. Quantidade
            // uses 10 + 5 digits: "0000000012" and "34500" give 12.345. ValorPagamento and
            // ValorReal use 13 + 2 digits: "0000000012345" and "67" give 12345.67. SeuNumero and
            // NossoNumero stay untrimmed.
            billet.Credito = new Credit()
            {
                SeuNumero = record.Substring(73, 20),
                DataPagamento = DateTime.ParseExact(record.Substring(93, 8), "ddMMyyyy", CultureInfo.InvariantCulture).Date,
                Moeda = new Currency()
                {
                    Tipo = record.Substring(101, 3),
                    Quantidade = Convert.ToDecimal(record.Substring(104, 10) + "." + record.Substring(114, 5), CultureInfo.InvariantCulture)
                },
                ValorPagamento = Convert.ToDouble(record.Substring(119, 13) + "." + record.Substring(132, 2), CultureInfo.InvariantCulture),
                NossoNumero = record.Substring(134, 20),
                ValorReal = Convert.ToDouble(record.Substring(162, 13) + "." + record.Substring(175, 2), CultureInfo.InvariantCulture)
            };
            // The date at indexes 154 to 161 is parsed only when it is not all zeros; otherwise
            // DataReal keeps DateTime's default. DataPagamento above is always parsed, so an
            // all-zero value there makes ParseExact throw.
            if (record.Substring(154, 8) != "00000000")
            {
                billet.Credito.DataReal = DateTime.ParseExact(record.Substring(154, 8), "ddMMyyyy", CultureInfo.InvariantCulture).Date;
            }
            // The trailing fields at indexes 177 to 239 are copied as raw padded strings; only
            // Aviso, at index 229, is converted to int.
            billet.Informacao2 = record.Substring(177, 40);
            billet.CodigoFinalidadeDoc = record.Substring(217, 2);
            billet.CodigoFinalidadeTED = record.Substring(219, 5);
            billet.CodigoFinalidadeComplementar = record.Substring(224, 2);
            billet.CNAB = record.Substring(226, 3);
            billet.Aviso = Convert.ToInt32(record.Substring(229, 1));
            billet.Ocorrencias = record.Substring(230, 10);

            return billet;
        }

        /// <summary>
        /// Produces a Billet whose Favorecido carries only CPFCNPJ and whose Endereco holds the
        /// address; Credito stays null.
        /// </summary>
        private static Billet ReadDetailsReturnCNAB3B(string record)
        {
            Billet billet = new Billet();
            billet.Controle.Banco = Convert.ToInt32(record.Substring(0, 3));
            billet.Controle.Lote = Convert.ToInt32(record.Substring(3, 4));
            billet.Controle.Registro = Convert.ToInt32(record.Substring(7, 1));

            billet.Servico.Registro = Convert.ToInt32(record.Substring(8, 5));
            billet.Servico.Segmento = record[13].ToString();
            billet.Servico.Movimento.Tipo = Convert.ToInt32(record[13]);

            // CPFCNPJ is indexes 18 to 31 parsed as a long, so leading zeros are lost:
            // "00012345678901" becomes 12345678901.
            billet.Favorecido = new Favored
            {
                CPFCNPJ = Convert.ToInt64(record.Substring(18, 14))
            };

            // Each address field is a raw fixed-width slice kept untrimmed: Lograduro 32 to 61,
            // Numero 62 to 66, Complemento 67 to 81, Bairro 82 to 96, Cidade 97 to 116, CEP 117 to
            // 124 and Estado 125 to 126.
            billet.Endereco = new Address
            {
                Lograduro = record.Substring(32, 30),
                Numero = record.Substring(62, 5),
                Complemento = record.Substring(67, 15),
                Bairro = record.Substring(82, 15),
                Cidade = record.Substring(97, 20),
                CEP = record.Substring(117, 8),
                Estado = record.Substring(125, 2)
            };


            // DataVencimento, at indexes 127 to 134, must be a valid ddMMyyyy date; an all-zero
            // value throws.
            billet.DataVencimento = DateTime.ParseExact(record.Substring(127, 8), "ddMMyyyy", CultureInfo.InvariantCulture).Date;
            // Substring of fixed length is never empty, so the zero branch is never taken; each
            // amount is 13 digits and 2 implied decimal places.
            billet.ValorDocumento = !string.IsNullOrEmpty(record.Substring(135, 13)) ? (float)Convert.ToDecimal(record.Substring(135, 13) + "." + record.Substring(148, 2), CultureInfo.InvariantCulture) : 0;
            billet.ValorAbatimento = !string.IsNullOrEmpty(record.Substring(150, 13)) ? (float)Convert.ToDecimal(record.Substring(150, 13) + "." + record.Substring(163, 2), CultureInfo.InvariantCulture) : 0;
            billet.ValorDesconto = !string.IsNullOrEmpty(record.Substring(165, 13)) ? (float)Convert.ToDecimal(record.Substring(165, 13) + "." + record.Substring(178, 2), CultureInfo.InvariantCulture) : 0;
            billet.ValorMora = !string.IsNullOrEmpty(record.Substring(180, 13)) ? (float)Convert.ToDecimal(record.Substring(180, 13) + "." + record.Substring(193, 2), CultureInfo.InvariantCulture) : 0;
            billet.ValorMulta = !string.IsNullOrEmpty(record.Substring(195, 13)) ? (float)Convert.ToDecimal(record.Substring(195, 13) + "." + record.Substring(208, 2), CultureInfo.InvariantCulture) : 0;
            // Horario is parsed only when indexes 210 to 213 are not "0000". ParseExact with only
            // HHmm fills the date part with the current date, so "1430" yields 14:30 today, while
            // "0000" leaves the default DateTime.
            if (record.Substring(210, 4) != "0000")
            {
                billet.Horario = DateTime.ParseExact(record.Substring(210, 4), "HHmm", CultureInfo.InvariantCulture);
            }
            // CodigoHistoricoCredito, at indexes 225 to 228, stays 0 when the field is four
            // spaces. Convert.ToInt32 accepts surrounding blanks, so "  12" gives 12, but letters
            // throw.
            if (record.Substring(225, 4) != "    ")
            {
                billet.CodigoHistoricoCredito = Convert.ToInt32(record.Substring(225, 4));
            }

            return billet;
        }
    }
}
