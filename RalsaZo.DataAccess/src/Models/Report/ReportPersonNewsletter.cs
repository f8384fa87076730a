/*
 * A report row with name, email, the Sex text and a required birthday date.
 */
using System;
namespace RalsaZo.Models.Report
{
    public class ReportPersonNewsletter
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Sex { get; set; }
        public DateTime BirthDay { get; set; }
    }
}
