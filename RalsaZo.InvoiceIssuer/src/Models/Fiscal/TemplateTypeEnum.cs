/*
 * Template types with Default at 0, so an unset value reads as Default.
 */
namespace RalsaZo.Models.Fiscal
{
	public enum TemplateTypeEnum
	{
		Default = 0,
		Simple = 1,
		Tipo2 = 2
	}
}
