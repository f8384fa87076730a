/*
 * Maps the payment gateway's numeric error codes to user-facing Portuguese messages held in
 * DescriptionAttribute, which is why System.ComponentModel is the only import. The enum has no
 * access modifier, so it is internal and visible only inside this assembly. A code received from
 * the gateway can be cast straight to the enum. A number with no member still casts without error,
 * but the result fails Enum.IsDefined, its ToString() gives the digits rather than a name, and it
 * has no Description to read. Members run in ascending code order, grouped by the request field
 * they concern.
 */
using System.ComponentModel;

namespace RalsaZo.Business.Partners.PaymentGateway
{
	/// <summary>
	/// Gateway error codes mapped to the Portuguese message in each DescriptionAttribute; the
	/// numeric value must equal the code the gateway returns, so values cannot be renumbered. Codes
	/// 10000 to 10006 concern card number, date and security fields, and codes from 53004 upward
	/// concern fields of the payment request: buyer, shipping and billing address, card holder,
	/// installments, items and totals. Gaps in the numbering are codes with no entry here. Adding a
	/// code means adding a member with its exact gateway number and a Description; changing a name
	/// is safe as long as the number stays the same.
	/// </summary>
	enum PagSeguroServiceErrors
	{
		/// <summary>
		/// The explicit 10000 matters: without an initializer the first member would be 0, and each
		/// member after it would count up from there, breaking the match with the gateway's codes.
		/// </summary>
		[Description("Bandeira do cartão de crédito inválida.")]
		InvalidCreditCardBrand = 10000,

		[Description("Número do cartão de crédito com comprimento inválido.")]
		InvalidCreditCardNumberLength = 10001,

		[Description("Formato de data inválido.")]
		InvalidDateFormat = 10002,

		[Description("Campo de segurança inválido.")]
		InvalidSecurityField = 10003,

		[Description("Código de segurança do cartão de crédito é obrigatório")]
		RequiredCVV = 10004,

		/// <summary>
		/// 10005 has no member, so (PagSeguroServiceErrors)10005 is an undefined value, and a
		/// Description lookup on it finds nothing.
		/// </summary>
		[Description("Campo de segurança com comprimento inválido")]
		SecurityFieldLength = 10006,

		/// <summary>
		/// This initializer is what makes the jump; a member without one takes the previous value
		/// plus one, so dropping "= 53004" would give this member 10007.
		/// </summary>
		[Description("Quantidade de itens totais inválido.")]
		InvalidItemTotalQuantity = 53004,

		[Description("Moeda é orbigatório.")]
		RequiredCurrency = 53005,

		[Description("Moeda inválida.")]
		InvalidCurrency = 53006,

		[Description("Referência do pedido com comprimento inválido.")]
		InvalidReferenceLength = 53007,

		[Description("URL de notificação com comprimento inválido.")]
		InvalidNotificationUrlLength = 53008,

		[Description("URL de notificação inválida.")]
		InvalidNotificationUrl = 53009,

		[Description("E-mail do comprador é obrigatório.")]
		RequiredSenderEmail = 53010,

		[Description("E-mail do comprador com comprimento inválido.")]
		InvalidSenderEmailLength = 53011,

		[Description("E-mail do comprador com valor inválido.")]
		InvalidSenderEmail = 53012,

		[Description("Nome do comprador é obrigatório.")]
		RequiredSenderName = 53013,

		[Description("Nome do comprador com comprimento inválido.")]
		InvalidSenderNameLength = 53014,

		[Description("Nome do comprador com nome inválido.")]
		InvalidSenderName = 53015,

		/// <summary>
		/// 53016 has no member. The sender codes run as email 53010 to 53012 and name 53013 to
		/// 53015, then document, area code and phone, usually with a "required" code just before
		/// its "invalid" code.
		/// </summary>
		[Description("Documento do comprador com valor inválido.")]
		InvalidSenderDocument = 53017,

		[Description("DDD do comprador é obrigatório.")]
		RequiredSenderAreaCode = 53018,

		[Description("DDD do comprador inválido.")]
		InvalidSenderAreaCode = 53019,

		[Description("Telefone do comprador é obrigatório.")]
		RequiredSenderPhone = 53020,

		[Description("Telefone do comprador com valor inválido.")]
		InvalidSenderPhone = 53021,

		/// <summary>
		/// The shipping address block spans 53022 to 53036, and each field gets a required code
		/// followed by an invalid or length code. Complement is the exception: it has only a length
		/// code, 53028.
		/// </summary>
		[Description("Endereço de entrega: CEP - campo obrigatório.")]
		RequiredShippingAddressPostalCode = 53022,

		[Description("Endereço de entrega: CEP - campo com valor inválido.")]
		InvalidShippingAddressPostalCode = 53023,

		[Description("Endereço de entrega: Rua - campo obrigatório.")]
		RequiredShippingAddressStreet = 53024,

		[Description("Endereço de entrega: Rua - campo com comprimento inválido.")]
		InvalidShippingAddressStreetLength = 53025,

		[Description("Endereço de entrega: Número - campo obrigatório.")]
		RequiredShippingAddressNumber = 53026,

		[Description("Endereço de entrega: Número - campo com comprimento inválido.")]
		InvalidShippingAddressNumberLength = 53027,

		[Description("Endereço de entrega: Complemento - campo com comprimento inválido.")]
		InvalidShippingAddressComplementLength = 53028,

		[Description("Endereço de entrega: Bairro - campo obrigatório.")]
		RequiredShippingAddressDistrict = 53029,

		[Description("Endereço de entrega: Bairro - campo com comprimento inválido.")]
		InvalidShippingAddressDistrictLength = 53030,

		[Description("Endereço de entrega: Cidade - campo obrigatório.")]
		RequiredShippingAddressCity = 53031,

		[Description("Endereço de entrega: Cidade - comprimento inválido.")]
		InvalidShippingAddressCityLength = 53032,

		[Description("Endereço de entrega: Estado - campo obrigatório.")]
		RequiredShippingAddressState = 53033,

		[Description("Endereço de entrega: Estado - campo inválido.")]
		InvalidShippingAddressState = 53034,

		[Description("Endereço de entrega: País - campo obrigatório.")]
		RequiredShippingAddressCountry = 53035,

		[Description("Endereço de entrega: País - campo com comprimento inválido.")]
		InvalidShippingAddressCountryLength = 53036,

		/// <summary>
		/// The card token has its required code here, while its invalid code, 53142, is the last
		/// member of the enum.
		/// </summary>
		[Description("Token do cartão de crédito é obrigatório.")]
		RequiredCreditCardToken = 53037,

		/// <summary>
		/// Installment codes come in pairs for quantity and value; a further quantity range code,
		/// 53140, sits far below near the end.
		/// </summary>
		[Description("Quantidade de parcelas é obrigatório.")]
		RequiredInstallmentQuantity = 53038,

		[Description("Quantidade de parcelas têm valor inválido.")]
		InvalidInstallmentQuantity = 53039,

		[Description("Valor da parcela é obrigatório.")]
		RequiredInstallmentValue = 53040,

		[Description("Valor(es) da(s) parcela(s) inválido(s).")]
		InvalidInstallmentValue = 53041,

		/// <summary>
		/// The card holder block, 53042 to 53052, covers name, document, birth date, area code and
		/// phone, in the same required-then-invalid pattern as the sender block.
		/// </summary>
		[Description("Nome do proprietário do cartão de crédito é obrigatório.")]
		RequiredCreditCardHolderName = 53042,

		[Description("Nome do proprietário do cartão de crédito têm comprimento inválido.")]
		InvalidCreditCardHolderNameLength = 53043,

		[Description("Nome do proprietário do cartão de crédito com valor inválido.")]
		InvalidCreditCardHolderName = 53044,

		[Description("Documento do proprietário do cartão de crédito é obrigatório.")]
		RequiredCreditCardHolderDocument = 53045,

		[Description("Documento do proprietário do cartão de crédito têm valor inválido.")]
		InvalidCreditCardHolderDocument = 53046,

		[Description("Data de nascimento do proprietário do cartão de crédito é obrigatório.")]
		RequiredCreditCardHolderBirthDate = 53047,

		[Description("Data de nascimento do proprietário do cartão de crédito têm valor inválido.")]
		InvalidCreditCardHolderBirthDate = 53048,

		[Description("DDD do proprietário do cartão de crédito é obrigatório")]
		RequiredCreditCardHolderAreaCode = 53049,

		[Description("DDD do proprietário do cartão de crédito têm valor inválido.")]
		InvalidCreditCardHolderAreaCode = 53050,

		[Description("Telefone do proprietário do cartão de crédito é obrigatório.")]
		RequiredCreditCardHolderPhone = 53051,

		[Description("Telefone do proprietário do cartão de crédito têm valor inválido.")]
		InvalidCreditCardHolderPhone = 53052,

		/// <summary>
		/// The billing address block, 53053 to 53067, mirrors the shipping block at an offset of
		/// 31. For example, shipping CEP required is 53022 and billing CEP required is 53022 + 31 =
		/// 53053. Billing complement is likewise 53028 + 31 = 53059.
		/// </summary>
		[Description("Endereço de faturamento: CEP - campo obrigatório.")]
		RequiredBillingAddressPostalCode = 53053,

		[Description("Endereço de faturamento: CEP - campo com valor inválido.")]
		InvalidBillingAddressPostalCode = 53054,

		[Description("Endereço de faturamento: Rua - campo obrigatório.")]
		RequiredBillingAddressStreet = 53055,

		[Description("Endereço de faturamento: Rua - campo com comprimento inválido.")]
		InvalidBillingAddressStreetLength = 53056,

		[Description("Endereço de faturamento: Número - campo obrigatório.")]
		RequiredBillingAddressNumber = 53057,

		[Description("Endereço de faturamento: Número - campo com comprimento inválido.")]
		InvalidBillingAddressNumberLength = 53058,

		[Description("Endereço de faturamento: Complemento - campo com comprimento inválido.")]
		InvalidBillingAddressComplementLength = 53059,

		[Description("Endereço de faturamento: Bairro - campo obrigatório.")]
		RequiredBillingAddressDistrict = 53060,

		[Description("Endereço de faturamento: Bairro - campo com comprimento inválido.")]
		InvalidBillingAddressDistrictLength = 53061,

		[Description("Endereço de faturamento: Cidade - campo obrigatório.")]
		RequiredBillingAddressCity = 53062,

		[Description("Endereço de faturamento: Cidade - comprimento inválido.")]
		InvalidBillingAddressCityLength = 53063,

		[Description("Endereço de faturamento: Estado - campo obrigatório.")]
		RequiredBillingAddressState = 53064,

		[Description("Endereço de faturamento: Estado - campo inválido.")]
		InvalidBillingAddressState = 53065,

		[Description("Endereço de faturamento: País - campo obrigatório.")]
		RequiredBillingAddressCountry = 53066,

		[Description("Endereço de faturamento: País - campo com comprimento inválido.")]
		InvalidBillingAddressCountryLength = 53067,

		/// <summary>
		/// The two receiver email codes pair with the sender email codes 53011 and 53012, but they
		/// have no required variant.
		/// </summary>
		[Description("E-mail do recebedor com comprimento inválido.")]
		InvalidReceiverEmailLength = 53068,

		[Description("E-mail do recebedor com valor inválido.")]
		InvalidReceiverEmail = 53069,

		/// <summary>
		/// The item codes, 53070 to 53079, cover id, description, quantity and amount. Quantity and
		/// amount each add a range code, and amount also adds a format code.
		/// </summary>
		[Description("ID do(s) item(ns) é(são) orbrigatório(s).")]
		RequiredItemId = 53070,

		[Description("ID do(s) item(ns) têm comprimento inválido.")]
		InvalidItemIdLength = 53071,

		[Description("Descrição do(s) item(ns) é(são) obrigatório(s).")]
		RequiredItemDescription = 53072,

		[Description("Descrição do(s) item(ns) têm comprimento inválido.")]
		InvalidItemDescriptionLength = 53073,

		[Description("Quantidade do(s) item(ns) é obrigatório.")]
		RequiredItemQuantity = 53074,

		[Description("Quantidade do(s) item(ns) estão fora do intervalo permitido.")]
		InvalidItemQuantityRange = 53075,

		[Description("Quantidade do(s) item(ns) é(são) inválida(s).")]
		InvalidItemQuantity = 53076,

		[Description("Valor do(s) item(ns) é obrigatório.")]
		RequiredItemAmount = 53077,

		[Description("Valor do(s) item(ns) têm formato inválido.")]
		InvalidItemAmountPattern = 53078,

		[Description("Valor do(s) item(ns) fora do intervalo permitido.")]
		InvalidItemAmountRange = 53079,

		/// <summary>
		/// 53080, 53082 and 53083 have no members, so those codes cast to undefined values.
		/// </summary>
		[Description("O comprador não pode ser a mesma pessoa que o recebedor.")]
		SenderIsReceiver = 53081,

		/// <summary>
		/// The message asks the user to contact support instead of naming a field.
		/// </summary>
		[Description("Erro ao realizar transação do PagSeguro. Favor entrar em contato com o atendimento.")]
		InvalidReceiver = 53084,

		[Description("Forma de pagamento indisponível.")]
		PaymentMethodUnavailable = 53085,

		/// <summary>
		/// This checks the order total as a whole, while 53079 checks each item's amount against
		/// its allowed range.
		/// </summary>
		[Description("Valor total do pedido fora do intervalo permitido.")]
		InvalidTotalAmountRange = 53086,

		[Description("Dados do cartão de crédito inválidos.")]
		InvalidCreditCardData = 53087,

		/// <summary>
		/// The member name says hash while the message says buyer code; the number 53091 is what
		/// ties them together.
		/// </summary>
		[Description("Código do comprador inválido.")]
		InvalidSenderHash = 53091,

		[Description("Bandeira do cartão não é aceita.")]
		CreditCardBrandNotAccepted = 53092,

		/// <summary>
		/// Three shipping codes come before the others: type pattern and cost pattern, with the
		/// cost range at 53097.
		/// </summary>
		[Description("Tipo de frete com padrão inválido.")]
		InvalidShippingTypePattern = 53095,

		[Description("Custo de frete com padrão inválido.")]
		InvalidShippingCostPattern = 53096,

		[Description("Custo de frete fora do intervalo permitido.")]
		InvalidShippingCostRange = 53097,

		/// <summary>
		/// The order value here is the total being negative, which is separate from the total range
		/// check at 53086.
		/// </summary>
		[Description("Valor do pedido é negativo.")]
		OrderValueNegative = 53098,

		[Description("Valor adicional com padrão inválido.")]
		InvalidExtraAmountPattern = 53099,

		/// <summary>
		/// Like InvalidReceiver, this message sends the user to support instead of naming a field
		/// to correct. It also mentions PaymentMode by name.
		/// </summary>
		[Description("Erro ao realizar transação do PagSeguro, PaymentMode inválido. Favor entrar em contato com o atendimento.")]
		InvalidPaymentMode = 53101,

		[Description("Forma de pagamento inválida.")]
		InvalidPaymentMethod = 53102,

		/// <summary>
		/// This code covers a dependency between fields rather than a single field: once a shipping
		/// cost is given, the shipping address becomes required.
		/// </summary>
		[Description("Valor de frete, ao ser informado, torna obrigatório o preenchimento do endereço de entrega.")]
		InvalidShippingAddress = 53104,

		[Description("E-mail do comprador deve ser informado.")]
		InvalidSenderInformationEmail = 53105,

		[Description("Informações do proprietário do cartão de crédito incompletas.")]
		CreditCardHolderInformationIncomplete = 53106,

		[Description("O e-mail do comprador deve ser informado.")]
		ShippingAddressInformationIncomplete = 53109,

		/// <summary>
		/// The two online debit codes concern the bank name: first that one is given, then that it
		/// is accepted.
		/// </summary>
		[Description("O banco para realizar o débito online é obrigatório.")]
		RequiredBankName = 53110,

		[Description("O banco informado não é aceito pelo PagSeguro.")]
		BankNameNotAccepted = 53111,

		[Description("Data de nascimento do comprador é inválida.")]
		InvalidSenderBornDate = 53115,

		/// <summary>
		/// This check is specific to the CNPJ. Code 53017 covers the sender document in general.
		/// </summary>
		[Description("CNPJ do comprador têm valor inválido.")]
		InvalidSenderCnpj = 53117,

		/// <summary>
		/// Applies only to the gateway's test environment.
		/// </summary>
		[Description("Para utilizar o Sandbox do PagSeguro, o e-mail do comprador deve terminar com @sandbox.pagseguro.com.br.")]
		InvalidSenderEmailDomain = 53122,

		/// <summary>
		/// Installment quantity must be above zero.
		/// </summary>
		[Description("Quantidade de parcelas fora do intervalo permitido. Valor deve ser superior a zero.")]
		InvalidInstallmentQuantityRange = 53140,

		/// <summary>
		/// This code concerns the buyer's standing with the gateway, not any field in the request,
		/// so no change to the submitted data corrects it.
		/// </summary>
		[Description("Comprador está bloqueado dos serviços do PagSeguro.")]
		SenderBlocked = 53141,

		/// <summary>
		/// As the last member, this one has no trailing comma, so appending a new code means adding
		/// a comma here first.
		/// </summary>
		[Description("Token do cartão de crédito inválido.")]
		InvalidCreditCardToken = 53142
	}
}
