/*
 * Turns the fields returned by a Sitef transaction into the values that the shared TEFData
 * contract asks for, by looking up numeric field codes in one list. Each getter runs its own
 * FirstOrDefault over that list, so the getters share no state besides the list and can be called
 * in any order, any number of times. Merchant, terminal and the two NSU fields come back as stored
 * text. Amount, date, card type, financing type, authorization code, brand and acquirer are
 * reshaped first; the acquirer goes through a private code-to-name table and is then upper-cased.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Library.TEF.Models.Sitef
{
    /// <summary>
    /// Reads a transaction from Sitef returned fields, held as a list where Label is the numeric
    /// field code and Value its content; the first match per code wins.
    /// </summary>
    public class SitefData : TEFData
    {
        /// <summary>
        /// Every field lookup walks this list from the start, so when labels repeat the later
        /// entries are never read. Setting it to null makes each getter that reads a field throw
        /// from LINQ, while GetTEFProvider and GetProductName keep working because they never touch
        /// the list.
        /// </summary>
        public List<TEFSelectOption> SitefParameterList { get; set; }
        /// <summary>
        /// Starting with an empty list means that string getters such as GetNSU return null before
        /// any fields are added.
        /// </summary>
        public SitefData() { this.SitefParameterList = new List<TEFSelectOption>(); }
        /// <summary>
        /// The caller's list is kept by reference, so entries added or removed in it afterwards are
        /// seen by later getter calls; a null argument is stored as it is.
        /// </summary>
        public SitefData(List<TEFSelectOption> parameterList) { this.SitefParameterList = parameterList; }

        /// <summary>
        /// Field 133, the SiTef NSU; the authorization code is field 135.
        /// </summary>
        public override string GetNSU() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "133")?.Value; }
        /// <summary>
        /// Field 131 is mapped to a name before upper-casing, so a missing or unknown code gives an
        /// empty string rather than null.
        /// </summary>
        public override string GetProvider() { return this.GetSitefProvider(this.SitefParameterList.FirstOrDefault(x => x.Label == "131")?.Value).ToUpper(); }
        /// <summary>
        /// Field 134 is returned unchanged, apart from field 133 used by GetNSU; it is null when
        /// absent.
        /// </summary>
        public override string GetNSUHost() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "134")?.Value; }
        /// <summary>
        /// Field 138 is read in cents, so "1050" gives 10.50; missing or invalid input gives 0.
        /// </summary>
        public override decimal GetValue() { return this.ReturnParsedDecimal(this.SitefParameterList.FirstOrDefault(x => x.Label == "138")?.Value) / 100; }
        /// <summary>
        /// Field 105 must be in yyyyMMddHHmmss, for example "20240131153000"; a missing or badly
        /// formatted value throws.
        /// </summary>
        public override System.DateTime GetTransactionDateTime() { return ReturnParsedDateTime(this.SitefParameterList.FirstOrDefault(x => x.Label == "105")?.Value, "yyyyMMddHHmmss"); }

        /// <summary>
        /// Field 157 is returned unchanged, or null when absent.
        /// </summary>
        public override string GetMerchantID() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "157")?.Value; }
        /// <summary>
        /// Only the text before the first space in field 135 is kept, so "123456 X" gives "123456".
        /// An empty value gives an empty string, and an absent field gives null because the
        /// null-conditional operator skips Split.
        /// </summary>
        public override string GetAuthCode() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "135")?.Value?.Split(' ')[0]; }
        /// <summary>
        /// Only the first space-separated token of field 156 is kept.
        /// </summary>
        public override string GetCardBrand() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "156")?.Value?.Split(' ')[0]; }
        /// <summary>
        /// Card type and financing type both come from field 100, but each getter reads it again.
        /// For "0203" this method takes "02" and returns CRÉDITO, while GetFinancingType takes
        /// "03".
        /// </summary>
        public override string GetCardType()
        {
            // The first two characters of field 100 pick the card type; a missing field returns
            // null, and a value shorter than two characters throws.
            switch (this.SitefParameterList.FirstOrDefault(x => x.Label == "100")?.Value?.Substring(0, 2))
            {
                case "00": return "CHEQUE";
                case "01": return "DÉBITO";
                case "02": return "CRÉDITO";
                case "03": return "VOUCHER";
                // No case exists for "04", so that code falls through to default and returns
                // OUTROS.
                case "05": return "FIDELIDADE";
                case "98": return "DINHEIRO";
                // This case must stay: without it, a null from the lookup would reach default and
                // come back as OUTROS instead of null.
                case null: return null;
                // Any other pair, for example "99", is reported as OUTROS.
                default: return "OUTROS";
            }
        }

        /// <summary>
        /// A two-character field 100 such as "02" passes GetCardType but makes Substring(2, 2)
        /// throw here, so the two getters fail on different inputs.
        /// </summary>
        public override string GetFinancingType()
        {
            // Characters three and four of field 100 pick the financing type, so "0203" gives
            // PARC. EMISSOR; a value shorter than four characters throws.
            switch (this.SitefParameterList.FirstOrDefault(x => x.Label == "100")?.Value?.Substring(2, 2))
            {
                // For "0100", this method returns À VISTA, while GetCardType reads the same value
                // as DÉBITO.
                case "00": return "À VISTA";
                case "01": return "PRÉ-DATADO";
                case "02": return "PARC. ESTAB.";
                case "03": return "PARC. EMISSOR";
                // As in GetCardType, this keeps an absent field as null instead of OUTROS.
                case null: return null;
                // Pairs outside 00 to 03, for example "10", give OUTROS.
                default: return "OUTROS";
            }
        }
        /// <summary>
        /// Field 158 is returned unchanged, or null when absent.
        /// </summary>
        public override string GetTerminalID() { return this.SitefParameterList.FirstOrDefault(x => x.Label == "158")?.Value; }

        public override TEFTypeEnum GetTEFProvider()
        {
            // The result is constant and does not depend on the list, so it works even on an empty
            // or null list.
            return TEFTypeEnum.Sitef;
        }

        /// <summary>
        /// This provider supplies no product name.
        /// </summary>
        public override string GetProductName()
        {
            return null;
        }

        /// <summary>
        /// Maps the five-digit acquirer code from field 131 to a name. Codes are matched as exact
        /// strings, so leading zeros are required; unknown and null codes fall to an empty string.
        /// </summary>
        private string GetSitefProvider(string providerCode)
        {
            // The switch compares whole strings exactly and case-sensitively, so a code with
            // surrounding spaces such as " 00005", or a short form such as "5", also falls to the
            // default.
            switch (providerCode)
            {
                // "00000" is a real entry and yields a name, unlike an unknown code. An empty
                // provider from GetProvider therefore means the field was absent or its code had
                // no case, never code 00000.
                case "00000": return "Outra, não definida";
                // Names are returned as written here and are upper-cased only in GetProvider, so
                // "Tecban" reaches callers as "TECBAN", while names already in capitals such as
                // "ITAÚ" come out unchanged.
                case "00001": return "Tecban";
                case "00002": return "ITAÚ";
                case "00003": return "BRADESCO";
                // Through GetProvider this reaches callers as "VISANET - ESPECIFICAÇÃO 200001".
                case "00004": return "Visanet - Especificação 200001";
                case "00005": return "Redecard";
                case "00006": return "Amex";
                case "00007": return "SOLLO";
                case "00008": return "E CAPTURE";
                case "00009": return "Serasa";
                case "00010": return "SPC Brasil";
                case "00011": return "SERASA DETALHADO";
                case "00012": return "TELEDATA";
                case "00013": return "ACSP";
                case "00014": return "ACSP DETALHADO";
                case "00015": return "TECBIZ";
                case "00016": return "CDL DF";
                case "00017": return "Repom";
                case "00018": return "STANDBY";
                case "00019": return "EDMCARD";
                case "00020": return "CREDICESTA";
                case "00021": return "Banrisul";
                case "00022": return "ACC CARD";
                case "00023": return "Clubcard";
                case "00024": return "ACPR";
                case "00025": return "Vidalink";
                case "00026": return "CCC_WEB";
                case "00027": return "Ediguay";
                case "00028": return "Brarito";
                case "00029": return "Softway";
                case "00030": return "Multicheque";
                // ToUpper in GetProvider uses the current culture and keeps accented letters, so
                // this normally becomes "TICKET COMBUSTÍVEL".
                case "00031": return "Ticket combustível";
                case "00032": return "YAMADA";
                case "00033": return "Citibank";
                case "00034": return "Infocard";
                case "00035": return "BESC";
                case "00036": return "EMS";
                case "00037": return "CHEQUE CASH";
                case "00038": return "Central Card";
                case "00039": return "Drogaraia";
                case "00040": return "OUTRO SERVIÇO";
                case "00041": return "Edenred";
                case "00042": return "EPAY GIFT";
                case "00043": return "Parati";
                case "00044": return "TOKORO";
                case "00045": return "Coopercred";
                case "00046": return "SERVCEL";
                case "00047": return "Sorocred";
                case "00048": return "Vital";
                case "00049": return "SAX FINANCEIRA";
                case "00050": return "Formosa";
                case "00051": return "Hipercard";
                case "00052": return "Tricard";
                case "00053": return "CHECK OK";
                case "00054": return "Policard";
                case "00055": return "Cetelem Brarito";
                case "00056": return "LEADER";
                case "00057": return "Consórcio Credicard Venezuela";
                case "00058": return "GAZINCRED";
                case "00059": return "Telenet";
                case "00060": return "Cheque Pré";
                case "00061": return "Brasil Card";
                case "00062": return "Epharma";
                case "00063": return "Total";
                case "00064": return "Consórcio Amex Venezuela";
                case "00065": return "GAX";
                case "00066": return "Peralta";
                case "00067": return "SERVIDOR PAGAMENTO";
                case "00068": return "BANESE";
                case "00069": return "RESOMAQ";
                case "00070": return "Sysdata";
                case "00071": return "CDL POA";
                case "00072": return "BIGCARD";
                case "00073": return "DTRANSFER";
                case "00074": return "VIAVAREJO";
                case "00075": return "CHECK EXPRESS";
                case "00076": return "Givex";
                case "00077": return "Valecard";
                case "00078": return "Portal Card";
                case "00079": return "Banpara";
                case "00080": return "SOFTNEX";
                case "00081": return "SUPERCARD";
                case "00082": return "GetNet";
                case "00083": return "Prevsaude";
                case "00084": return "BANCO POTTENCIAL";
                case "00085": return "SOPHUS";
                case "00086": return "MARISA 2";
                case "00087": return "MAXICRED";
                case "00088": return "BLACKHAWK";
                case "00089": return "EXPANSIVA";
                case "00090": return "SAS NT";
                case "00091": return "LEADER 2";
                case "00092": return "SOMAR";
                case "00093": return "CETELEM AURA";
                case "00094": return "CABAL";
                case "00095": return "CREDSYSTEM";
                case "00096": return "Banco Provincial";
                case "00097": return "CARTESYS";
                case "00098": return "CISA";
                case "00099": return "TRNCENTRE";
                case "00100": return "ACPR D";
                case "00101": return "CARDCO";
                case "00102": return "CHECK CHECK";
                case "00103": return "CADASA";
                case "00104": return "PRIVATE BRADESCO";
                case "00105": return "CREDMAIS";
                case "00106": return "GWCEL";
                case "00107": return "CHECK EXPRESS 2";
                case "00108": return "GETNET PBM";
                case "00109": return "USECRED";
                case "00110": return "SERV VOUCHER";
                case "00111": return "TREDENEXX";
                case "00112": return "Bonus Presente Brarito";
                case "00113": return "CREDISHOP";
                case "00114": return "ESTAPAR";
                case "00115": return "Banco Ibi";
                case "00116": return "WORKERCARD";
                case "00117": return "Telecheque";
                case "00118": return "OBOE";
                case "00119": return "PROTEGE";
                case "00120": return "SERASA CARDS";
                case "00121": return "Hotcard";
                case "00122": return "Banco Panamericano";
                case "00123": return "Banco Mercantil";
                case "00124": return "Sigacred";
                case "00125": return "Visanet – Especificação 4.1";
                case "00126": return "SPTRANS";
                case "00127": return "PRESENTE MARISA";
                case "00128": return "COOPLIFE";
                case "00129": return "BOD";
                case "00130": return "G CARD";
                case "00131": return "TCREDIT";
                case "00132": return "SISCRED";
                case "00133": return "FOXWINCARDS";
                case "00134": return "CONVCARD";
                case "00135": return "Voucher";
                case "00136": return "EXPAND CARDS";
                case "00137": return "Ultragaz";
                case "00138": return "Qualicard";
                case "00139": return "HSBC UK";
                case "00140": return "Wappa";
                case "00141": return "SQCF";
                case "00142": return "INTELLISYS";
                case "00143": return "BOD DÉBITO";
                case "00144": return "ACCREDITO";
                case "00145": return "COMPROCARD";
                case "00146": return "ORGCARD";
                case "00147": return "MINASCRED";
                case "00148": return "Farmácia Popular";
                case "00149": return "Fidelidade Mais";
                case "00150": return "ITAÚ SHOPLINE";
                case "00151": return "CDL RIO";
                case "00152": return "FORTCARD";
                case "00153": return "PAGGO";
                case "00154": return "SMARTNET";
                case "00155": return "INTERFARMACIA";
                case "00156": return "VALECON";
                case "00157": return "CARTÃO EVANGÉLICO";
                case "00158": return "VEGASCARD";
                case "00159": return "SCCARD";
                case "00160": return "ORBITALL";
                case "00161": return "ICARDS";
                case "00162": return "FACILCARD";
                case "00163": return "FIDELIZE";
                case "00164": return "FINAMAX";
                case "00165": return "BANCO GE";
                case "00166": return "UNIK";
                case "00167": return "TIVIT";
                case "00168": return "VALIDATA";
                case "00169": return "BANESCARD";
                case "00170": return "CSU BRARITO";
                case "00171": return "VALESHOP";
                case "00172": return "SOMAR CARD";
                case "00173": return "OMNION";
                case "00174": return "CONDOR";
                case "00175": return "STANDBYDUP";
                case "00176": return "BPAG BOLDCRON";
                case "00177": return "MARISA SAX SYSIN";
                case "00178": return "STARFICHE";
                case "00179": return "ACE SEGUROS";
                case "00180": return "TOP CARD";
                case "00181": return "GETNET LAC";
                case "00182": return "UP SIGHT";
                case "00183": return "MAR";
                case "00184": return "FUNCIONAL CARD";
                case "00185": return "PHARMA SYSTEM";
                case "00186": return "NEUS";
                case "00187": return "SICREDI";
                case "00188": return "ESCALENA";
                case "00189": return "N SERVIÇOS";
                case "00190": return "CSF BRARITO";
                case "00191": return "ATP";
                case "00192": return "AVST";
                case "00193": return "ALGORIX";
                case "00194": return "AMEX EMV";
                case "00195": return "COMPREMAX";
                case "00196": return "LIBERCARD";
                case "00197": return "SEICON";
                case "00198": return "SERASA AUTORIZ CRÉDITO";
                case "00199": return "SMARTN";
                case "00200": return "PLATCO";
                case "00201": return "SMARTNET EMV";
                case "00202": return "PROSA MÉXICO";
                case "00203": return "PEELA";
                case "00204": return "NUTRIK";
                case "00205": return "GOLDENFARMA PBM";
                case "00206": return "GLOBAL PAYMENTS";
                case "00207": return "ELAVON";
                case "00208": return "CTF";
                case "00209": return "BANESTIK";
                case "00210": return "VISA ARG";
                case "00211": return "AMEX ARG";
                case "00212": return "POSNET ARG";
                case "00213": return "AMEX MÉXICO";
                case "00214": return "ELETROZEMA";
                case "00215": return "BARIGUI";
                case "00216": return "SIMEC";
                case "00217": return "SGF";
                case "00218": return "HUG";
                case "00219": return "CARTÃO CONSIGNUM CARTÃO METTACARD";
                case "00220": return "DDTOTAL";
                case "00221": return "CARTÃO QUALIDADE";
                case "00222": return "REDECONV";
                case "00223": return "NUTRICARD";
                case "00224": return "DOTZ";
                case "00225": return "PREMIAÇÕES RAIZEN";
                case "00226": return "TROCO SOLIDÁRIO";
                case "00227": return "AMBEV SÓCIO TORCEDOR";
                case "00228": return "SEMPRE";
                case "00229": return "FIRST DATA";
                case "00230": return "COCIPA";
                case "00231": return "IBI MÉXICO";
                case "00232": return "SIANET";
                case "00233": return "SGCARDS";
                case "00234": return "CIAGROUP";
                case "00235": return "FILLIP";
                case "00236": return "CONDUCTOR";
                case "00237": return "LTM RAIZEN";
                case "00238": return "INCOMM";
                case "00239": return "VISA PASS FIRST";
                case "00240": return "CENCOSUD";
                case "00241": return "HIPERLIFE";
                case "00242": return "SITPOS";
                case "00243": return "AGT";
                case "00244": return "MIRA";
                case "00245": return "AMBEV 2 SÓCIO TORCEDOR";
                case "00246": return "GV";
                case "00247": return "CREDSAT";
                case "00248": return "BRAZILIAN CARD";
                case "00249": return "RIACHUELO";
                case "00250": return "ITS RAIZEN";
                case "00251": return "SIMCRED";
                case "00252": return "BANCRED CARD";
                case "00253": return "CONEKTA";
                case "00254": return "SOFTCARD";
                case "00255": return "ECOPAG";
                case "00256": return "C & A AUTOMAÇÃO IBI";
                case "00257": return "C & A PARCERIAS BRADESCARD";
                case "00258": return "OGLOBA";
                case "00259": return "BANESE VOUCHER";
                case "00260": return "RAPP";
                case "00261": return "Monitora POS";
                case "00262": return "SOLLUS";
                case "00263": return "FITCARD";
                case "00264": return "ADIANTI";
                case "00265": return "STONE";
                case "00266": return "DMCARD";
                case "00267": return "ICATU 2";
                case "00268": return "FARMASEG";
                case "00269": return "BIZ";
                // Codes 00000 through 00270 each have a case. The cases that follow skip 00271 and
                // 00274, which therefore map to an empty string.
                case "00270": return "SEMPARAR RAIZEN";
                case "00272": return "PBM GLOBAL";
                case "00273": return "PAYSMART";
                case "00275": return "ONEBOX";
                case "00276": return "CARTO";
                case "00277": return "WAYUP";
                // This is the only code above 00277 in the table; 00278 through 00300 fall to the
                // default.
                case "00301": return "CTF Frota";
                // Returning an empty string rather than null is what lets GetProvider call ToUpper
                // without a null check; a null here would make it throw NullReferenceException.
                default: return string.Empty;
            }
        }
    }
}
