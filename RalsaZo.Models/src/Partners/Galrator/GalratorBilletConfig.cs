/*
 * Settings for one billet configuration linked to a FinancialAccountID: agreement, document and
 * payment codes, protest options, station and transmission codes, and dates.
 */
using System;

namespace RalsaZo.Models.Partners.Galrator
{
   public class GalratorBilletConfig
   {
      public string AgreementNumber { get; set; }

      public string DocumentType { get; set; }

      public string BilletPaymentType { get; set; }

      public bool ToProtest { get; set; }

      /// <summary>
      /// Nullable, unlike the bool ToProtest, so a missing day count stays distinct from zero. The
      /// model does not enforce any link between the two.
      /// </summary>
      public int? DaysToProtest { get; set; }
      
      public string StationCode { get; set; }
      
      public string TransmissionCode { get; set; }

      public DateTime CreatedDate { get; set; }
      
      public DateTime EndDate { get; set; }

      /// <summary>
      /// Null until set, while CreatedDate and EndDate read DateTime.MinValue when unset.
      /// </summary>
      public DateTime? SetupCompleteDate { get; set; }

      public bool DisplayedMessage { get; set; }
            
      public int FinancialAccountID { get; set; }
    }
}
