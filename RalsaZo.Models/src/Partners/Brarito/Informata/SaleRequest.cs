/*
 * Builds one batch of sale data to send: SaleRequest carries sistema, assinatura and a list of
 * SaleRequestContent, and each content groups four parallel lists of Sale, Nfce, SaleItem and
 * AnswerData rows. Those four row types each begin with the same five fields: store_key,
 * pos_number, ticket_number, start_time and sale_type. SaleKey holds exactly these five. The
 * nested Response splits the outcome into two parts: Processed entries, keyed by a SaleKey, and
 * Unprocessed entries, which hold the rejected content and lists that describe each problem.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito.Informata
{

    [IgnoreAngularGenerator]
    public class SaleRequest
    {
        public String sistema { get; set; }
        public String assinatura { get; set; }
        public List<SaleRequestContent> lista { get; set; }
        /// <summary>
        /// Fills sistema and assinatura with fixed values and starts lista empty, so callers can
        /// Add content at once without a null check. Any field can still be overwritten afterwards.
        /// </summary>
        public SaleRequest()
        {
            sistema = "23";
            assinatura = "YOUR_SIGNATURE_HERE";
            lista = new List<SaleRequestContent>();
        }

        [IgnoreAngularGenerator]
        public class SaleRequestContent
        {
            /// <summary>
            /// A single content can carry several sales at once. Its rows are told apart only by
            /// the five key fields they share.
            /// </summary>
            public List<Sale> SALE { get; set; }
            public List<Nfce> SALE_NFCE { get; set; }
            public List<SaleItem> SALE_ITEM { get; set; }
            public List<AnswerData> ANSWER_DATA { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Sale
        {
            public Int32 store_key { get; set; }
            public Int32 pos_number { get; set; }
            /// <summary>
            /// ticket_number is Int64 while store_key and pos_number are Int32, so ticket numbers
            /// above 2,147,483,647 fit here and in every row type that repeats this key.
            /// </summary>
            public Int64 ticket_number { get; set; }
            public String start_time { get; set; }
            public Int32 sale_type { get; set; }
            public Int32 voided { get; set; }
            public Int32 customer_key { get; set; }
            /// <summary>
            /// amount_due is a float, while discount, increase and interest in this class are
            /// whole-number Int32 values. SaleItem keeps its own discount and increase as float.
            /// </summary>
            public float amount_due { get; set; }
            public Int32 clerk_key { get; set; }
            public Int32 discount { get; set; }
            public Int32 increase { get; set; }
            public Int32 interest { get; set; }
            public String received_time { get; set; }
            public String pos_start_time { get; set; }
            public String fiscal_date { get; set; }
            public Int32 delivery { get; set; }
            public Int32 promotion { get; set; }
            public String customer_id { get; set; }
            public Int32 customer_id_type { get; set; }
            public Int32 subtotal_discount { get; set; }
            public Int32 cpu_clock_start { get; set; }
            public Int32 cpu_clock_subtotal { get; set; }
            public Int32 cpu_clock_end { get; set; }
            public Int32 cpu_clock_close_drawer { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Nfce
        {
            public Int32 store_key { get; set; }
            public Int32 pos_number { get; set; }
            public Int64 ticket_number { get; set; }
            public String start_time { get; set; }
            public Int32 sale_type { get; set; }
            /// <summary>
            /// Repeats the five sale key fields and adds this row's own number, key, status,
            /// protocol and dates. sefaz_status is a separate integer from nfce_status.
            /// </summary>
            public Int32 nfce_number { get; set; }
            public String nfce_key { get; set; }
            public Int32 nfce_status { get; set; }
            public String nfce_protocol { get; set; }
            public String protocol_date { get; set; }
            public String emit_date { get; set; }
            public Int32 sefaz_status { get; set; }
            public String sefaz_link { get; set; }
        }

        [IgnoreAngularGenerator]
        public class SaleItem
        {
            public Int32 store_key { get; set; }
            public Int32 pos_number { get; set; }
            public Int64 ticket_number { get; set; }
            public String start_time { get; set; }
            public Int32 sale_type { get; set; }
            public Int32 sequence { get; set; }
            public Int32 plu_id { get; set; }
            public String desc_plu { get; set; }
            /// <summary>
            /// quantity is Int32, so a quantity such as 1.5 cannot be expressed, while unit_price,
            /// amount and cost are float.
            /// </summary>
            public Int32 quantity { get; set; }
            public float unit_price { get; set; }
            public float amount { get; set; }
            public float cost { get; set; }
            public Int32 clerk_key { get; set; }
            public float discount { get; set; }
            public float increase { get; set; }
            public String sku_id { get; set; }
            public Int64 cpu_clock { get; set; }
            public String pos_id { get; set; }
            public Int32 tax_percent { get; set; }
            public Int32 pis_cofins { get; set; }
            public Int32 type_price { get; set; }
            public Int32 reason_price { get; set; }
        }

        [IgnoreAngularGenerator]
        public class AnswerData
        {
            public Int32 store_key { get; set; }
            public Int32 pos_number { get; set; }
            public Int64 ticket_number { get; set; }
            public String start_time { get; set; }
            public Int32 sale_type { get; set; }
            public Int32 item_sequence { get; set; }
            public Int32 sequence { get; set; }
            public Int32 data_id { get; set; }
            /// <summary>
            /// Label and value are both strings, so answers of any type travel as text.
            /// </summary>
            public String data_label { get; set; }
            public String data_value { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Response
        {
            /// <summary>
            /// Either list stays null when it is not set, so read both with a null check.
            /// </summary>
            public List<Processed> listaProcessados { get; set; }
            public List<Unprocessed> listaNaoProcessados { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Processed
        {
            /// <summary>
            /// chavesIdentificacao holds the five key fields the sale rows share, so a processed
            /// entry can be matched to a sent Sale by comparing all five. chaveControle is a
            /// separate string.
            /// </summary>
            public SaleKey chavesIdentificacao { get; set; }
            public String chaveControle { get; set; }
        }

        [IgnoreAngularGenerator]
        public class SaleKey
        {
            public Int32 store_key { get; set; }
            public Int32 pos_number { get; set; }
            public Int64 ticket_number { get; set; }
            public String start_time { get; set; }
            public Int32 sale_type { get; set; }
        }

        [IgnoreAngularGenerator]
        public class Unprocessed
        {
            public String mensagem { get; set; }
            /// <summary>
            /// objeto has the same SaleRequestContent shape that is sent in lista, so a rejected
            /// entry carries content alongside its mensagem.
            /// </summary>
            public SaleRequestContent objeto { get; set; }
            /// <summary>
            /// Each problem kind has its own list. An entry may fill any mix of them, and unset
            /// lists stay null.
            /// </summary>
            public List<RequiredField> camposObrigatorios { get; set; }
            public List<ImcompatibleType> tiposIncompativeis { get; set; }
            public List<MaxSizeExceeded> tamanhosMaximoExcedidos { get; set; }
            public List<MinSizeExceeded> tamanhosMinimoExcedidos { get; set; }
            public List<MaxValueExceeded> valoresMaximoExcedidos { get; set; }
            public List<MinValueExceeded> valoresMinimoExcedidos { get; set; }
            public List<UnexpectedValue> valoresNaoEsperados { get; set; }
            public List<InvalidValue> valoresNaoValidos { get; set; }
            public List<ListMaxLengthExceeded> tamanhosListaMaximoExcedidos { get; set; }
            public List<ListMinLengthExceeded> tamanhosListaMinimoExcedidos { get; set; }
            public List<ConditionalValidation> validacaoCondicional { get; set; }
        }

        [IgnoreAngularGenerator]
        public class RequiredField
        {
            public List<String> obrigatorio { get; set; }
            public List<String> falta { get; set; }
        }

        [IgnoreAngularGenerator]
        public class ImcompatibleType
        {
            public String campo { get; set; }
            public String encontrado { get; set; }
            public String esperado { get; set; }
        }

        [IgnoreAngularGenerator]
        public class MaxSizeExceeded
        {
            public String campo { get; set; }
            /// <summary>
            /// Sizes, limits and sent values in these error types are strings, not numbers, so
            /// compare them only after parsing.
            /// </summary>
            public String valorEnviado { get; set; }
            public String tamanhoEnviado { get; set; }
            public String tamanhoMaximo { get; set; }
        }

        [IgnoreAngularGenerator]
        public class MinSizeExceeded
        {
            public String campo { get; set; }
            public String valorEnviado { get; set; }
            public String tamanhoEnviado { get; set; }
            public String tamanhoMinimo { get; set; }
        }

        [IgnoreAngularGenerator]
        public class MaxValueExceeded
        {
            public String campo { get; set; }
            public String valorMaximo { get; set; }
            public String valorEnviado { get; set; }
        }

        [IgnoreAngularGenerator]
        public class MinValueExceeded
        {
            public String campo { get; set; }
            public String valorMinimo { get; set; }
            public String valorEnviado { get; set; }
        }

        [IgnoreAngularGenerator]
        public class UnexpectedValue
        {
            public String campo { get; set; }
            public String valor { get; set; }
            /// <summary>
            /// Here permitido is a list of strings, while InvalidValue.permitido is a single
            /// string, so code reading both must handle each shape.
            /// </summary>
            public List<String> permitido { get; set; }
        }

        [IgnoreAngularGenerator]
        public class InvalidValue
        {
            public String campo { get; set; }
            public String valor { get; set; }
            public String permitido { get; set; }
        }

        [IgnoreAngularGenerator]
        public class ListMaxLengthExceeded
        {
            public String lista { get; set; }
            public String tamanhoEnviadoLista { get; set; }
            public String tamanhoMaximoLista { get; set; }
        }

        [IgnoreAngularGenerator]
        public class ListMinLengthExceeded
        {
            public String lista { get; set; }
            public String tamanhoEnviadoLista { get; set; }
            public String tamanhoMinimoLista { get; set; }
        }

        [IgnoreAngularGenerator]
        public class ConditionalValidation
        {
            /// <summary>
            /// campos is a list, so one conditional rule can name several fields under a single
            /// msgValidacao.
            /// </summary>
            public List<String> campos { get; set; }
            public String msgValidacao { get; set; }
        }
    }
}
