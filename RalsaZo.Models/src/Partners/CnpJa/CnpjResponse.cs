/*
 * Maps a company lookup result. The root holds identity fields, dates, equity, status, address,
 * and lists of phones, emails, activities and members. Small classes with an id and a text or name
 * describe nature, status, country, activity and role.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.CnpJa
{
    public class CnpjResponse
    {
        /// <summary>
        /// updated is a DateTime, while founded and statusDate stay strings, so those two are never
        /// parsed as dates.
        /// </summary>
        public DateTime updated { get; set; }
        public string taxId { get; set; }
        public string name { get; set; }
        public string alias { get; set; }
        public string founded { get; set; }
        /// <summary>
        /// equity is an int, so only whole values within the int range fit.
        /// </summary>
        public int equity { get; set; }
        public bool head { get; set; }
        public Nature nature { get; set; }
        public Size size { get; set; }
        public string statusDate { get; set; }
        public Status status { get; set; }
        public Address address { get; set; }
        public List<Phone> phones { get; set; }
        public List<Email> emails { get; set; }
        public Activity mainActivity { get; set; }
        public List<Activity> sideActivities { get; set; }
        public List<Member> members { get; set; }
    }

    /// <summary>
    /// Nature, Status, Activity and Role have the same id and text shape, but they are separate
    /// classes, so one cannot stand in for another.
    /// </summary>
    public class Nature
    {
        public int id { get; set; }
        public string text { get; set; }
    }

    public class Status
    {
        public int id { get; set; }
        public string text { get; set; }
    }

    public class Country
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    public class Activity
    {
        public int id { get; set; }
        public string text { get; set; }
    }

    public class Phone
    {
        public string area { get; set; }
        public string number { get; set; }
    }

    public class Email
    {
        public string address { get; set; }
        public string domain { get; set; }
    }

    public class Role
    {
        public int id { get; set; }
        public string text { get; set; }
    }
}
