/*
 * Payment-method codes. The values 15, 17 and 18 match EnumPaymentType's BankBillet, Pix and
 * BankTransfer in number, while 20, 23 and 24 have no counterpart there.
 */
using System.ComponentModel;

namespace RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal
{
	public enum EnumTpMeioPgto
	{
		[Description("Boleto")]
		Boleto = 15,
		[Description("Pix QRCode")]
		PixQrCode = 17,
		[Description("TED")]
		Ted = 18,
		[Description("PIX chave ou QRCode estatico")]
		PixChaveOuQrCodeEstatico = 20,
		[Description("Pix automatico")]
		PixAutomatico = 23,
		[Description("TEF / booktransfer")]
		TefBooktransfer = 24
	}
}
