/*
 * A report row with name, email, phone and a required birthday date.
 */
using System;
namespace RalsaZo.Models.Report
{
    public class ReportPersonBirthday
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime BirthDay { get; set; }
    }
}
