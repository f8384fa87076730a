/*
 * Stores and reads a user's question and phone number, keyed by order, through two stored
 * procedures. QuestionAccountantInsert writes the question. UserQuestionAccountantGet reads it
 * back as a UserEmailInformation, and CheckExistsQuestion reuses that read as a presence test.
 * Every call sends installAttributes.ClientId as installID, so the rows belong to the current
 * install.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Qipu;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Partners
{
    /// <summary>
    /// The question a user of the install leaves for an accountant with an order.
    /// </summary>
    public class QipuDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public QipuDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when the order has no question.
        /// </summary>
        public UserEmailInformation UserQuestionAccountantGet(int orderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("OrderID", orderID);

            return Database.QueryFirstOrDefault<UserEmailInformation>("UserQuestionAccountantGet", parameters, logger);
        }

        /// <summary>
        /// This method does not look for an existing question first. What a second insert for the
        /// same order does is left to UserQuestionAccountantInsert.
        /// </summary>
        public void QuestionAccountantInsert(string question, string phone, int orderID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("OrderID", orderID);
            parameters.Add("UserQuestion", question);
            parameters.Add("UserPhone", phone);

            Database.Execute("UserQuestionAccountantInsert", parameters, logger);
        }

        /// <summary>
        /// Runs the full read and keeps only whether a row came back, so any row for the order
        /// counts as true whatever it contains.
        /// </summary>
        public bool CheckExistsQuestion(int orderID)
        {
            return UserQuestionAccountantGet(orderID) != null;
        }
    }
}
