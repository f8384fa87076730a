/*
 * Keeps the stored item category notes in line with the notes attached to a list of categories.
 * SaveNotes inserts notes whose ID is not stored yet and deletes stored notes that no category in
 * the list references. It then calls ListNotes, which reloads every category's notes from the
 * database. Both methods change the passed categories in place and return the same list.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;

namespace RalsaZo.Business.Configuration
{
    public class ItemCategoryNoteBusiness
    {
        #region Variáveis Privadas

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #endregion

        #region Construtor

        public ItemCategoryNoteBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ItemCategory> SaveNotes(List<ItemCategory> categories)
        {
            ItemCategoryNoteDataAccess itemCategoryNoteDataAccess = new ItemCategoryNoteDataAccess(installAttributes, logger);
            // This snapshot is taken before any insert, and it is what both loops below compare
            // against.
            List<ItemCategoryNote> NoteDatabase = itemCategoryNoteDataAccess.List();

            foreach (ItemCategory category in categories)
            {
                foreach (ItemCategoryNote item in category.ItemCategoryNotes)
                {

                    // Notes are matched only by ItemCategoryNoteID. A note that is already stored
                    // is never updated, even if its other fields differ from the stored copy.
                    ItemCategoryNote itemInserienteDb = (from a in NoteDatabase where a.ItemCategoryNoteID == item.ItemCategoryNoteID select a).FirstOrDefault();
                    if (itemInserienteDb == null)
                    {
                        itemCategoryNoteDataAccess.Insert(item);
                    }
                }
            }
            // Example: stored IDs {1,2,3} and incoming note IDs {1,3,0} lead to note 0 being
            // inserted and note 2 being deleted. A category left out of the input loses all its
            // stored notes.
            foreach (ItemCategoryNote itemDb in NoteDatabase)
            {
                bool segmentDefineAssociacaoItemCategoryNote = categories.Exists(a => a.ItemCategoryNotes.Any(i => i.ItemCategoryNoteID == itemDb.ItemCategoryNoteID));
                if (!segmentDefineAssociacaoItemCategoryNote)
                {
                    itemCategoryNoteDataAccess.Delete(itemDb.ItemCategoryNoteID);
                }
            }

            // The return value is not needed because ListNotes rewrites each category's list in
            // place.
            this.ListNotes(categories);
            return (categories);
        }

        public List<ItemCategory> ListNotes(List<ItemCategory> categories)
        {
            ItemCategoryNoteDataAccess itemCategoryNoteDataAccess = new ItemCategoryNoteDataAccess(installAttributes, logger);
            List<ItemCategoryNote> listDb = itemCategoryNoteDataAccess.List();

            foreach (ItemCategory Category in categories)
            {
                Category.ItemCategoryNotes.Clear();

                categories.ForEach(x =>
                {
                    // Each category ends up with a new list of every stored note whose
                    // ItemCategoryID matches its own; a category with no stored notes gets an
                    // empty list.
                    x.ItemCategoryNotes = listDb.Where(i => i.ItemCategoryID == x.ItemCategoryID).ToList();
                });
            }
            return categories;

        }

        #endregion
    }
}
