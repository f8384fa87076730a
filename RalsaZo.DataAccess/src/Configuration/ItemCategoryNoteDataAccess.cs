/*
 * Lists, inserts and deletes notes attached to item categories, and each call goes to a stored
 * procedure with the install's ClientId as installID. Insert reads the new note ID from the
 * procedure's scalar result and stores it on the note that was passed in.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Configuration
{
    public class ItemCategoryNoteDataAccess
    {
        readonly private InstallAttributes installAttributes;
        readonly private ILogger logger;

        public ItemCategoryNoteDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ItemCategoryNote> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<ItemCategoryNote>("ItemCategoryNoteList", parameters, logger);
        }

        public ItemCategoryNote Insert(ItemCategoryNote note)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemCategoryID", note.ItemCategoryID);
            parameters.Add("name", note.Name);

            // The scalar returned by the insert procedure becomes the note's ID, and the same
            // instance is returned instead of being read again.
            note.ItemCategoryNoteID = Database.ExecuteScalar("ItemCategoryNoteInsert", parameters, logger);

            return note;
        }

        public void Delete(int itemCategoryNoteID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemCategoryNoteID", itemCategoryNoteID);

            // No result is read, so the caller gets no indication of whether any row matched the
            // given ID.
            Database.Execute("ItemCategoryNoteDelete", parameters, logger);
        }
    }
}
