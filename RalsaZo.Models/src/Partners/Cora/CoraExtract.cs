/*
 * Models a bank statement extract: opening and closing balances with dates, a list of entries, and
 * credit and debit totals. Each entry has an id, type, amount, creation time and a transaction
 * with a category (main and sub), a description and a counterparty. Amounts and balances are int?,
 * so a missing value is null, not 0.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Cora
{
    public class Start
    {
        public DateTime? date { get; set; }
        public int? balance { get; set; }
    }

    public class Category
    {
        public string main { get; set; }
        public string sub { get; set; }
    }

    public class CounterParty
    {
        public string name { get; set; }
        public string identity { get; set; }
    }

    public class Transaction
    {
        public Transaction()
        {
            category = new Category();
            counterParty = new CounterParty();
        }
        public string id { get; set; }
        public string type { get; set; }
        public Category category { get; set; }
        public string description { get; set; }
        public CounterParty counterParty { get; set; }
    }

    public class Entry
    {
        public Entry()
        {
            transaction = new Transaction();
        }
        public string id { get; set; }
        public string type { get; set; }
        public int? amount { get; set; }
        public DateTime? createdAt { get; set; }
        public Transaction transaction { get; set; }
    }

    public class End
    {
        public DateTime? date { get; set; }
        public int? balance { get; set; }
    }

    public class Aggregations
    {
        public int? creditTotal { get; set; }
        public int? debitTotal { get; set; }
    }

    public class CoraExtract
    {
        /// <summary>
        /// Constructors pre-create every nested object and an empty entries list. A new extract,
        /// entry or transaction can be navigated without null checks until something replaces a
        /// nested object with null.
        /// </summary>
        public CoraExtract()
        {
            start = new Start();
            entries = new List<Entry>();
            end = new End();
            aggregations = new Aggregations();
        }

        public Start start { get; set; }
        public List<Entry> entries { get; set; }
        public End end { get; set; }
        public Aggregations aggregations { get; set; }
    }
}
