/*
 * Builds a menu tree: Menu holds MenuCategory nodes, each wrapping a Category with its MenuItem
 * list, down through MenuOptionGroup to MenuOption. Every node extends BaseModel, so an error can
 * sit at any level.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class Menu : BaseModel
    {
        /// <summary>
        /// These are public fields, not properties, as are Items, OptionGroups and Options below,
        /// so Type.GetProperties does not return them. ErrorMessage is a second error channel
        /// beside the inherited Error.
        /// </summary>
        public List<MenuCategory> Categories;
        public string ErrorMessage;
    }
    [Common.IgnoreAngularGenerator()]
    public class MenuCategory : BaseModel
    {
        public Category Category { get; set; }
        public List<MenuItem> Items;
    }
    [Common.IgnoreAngularGenerator()]
    public class MenuItem : BaseModel
    {
        public Item Item { get; set; }
        public List<MenuOptionGroup> OptionGroups;
    }
    [Common.IgnoreAngularGenerator()]
    public class MenuOptionGroup : BaseModel
    {
        public OptionGroup OptionGroup { get; set; }
        public List<MenuOption> Options;
    }
    [Common.IgnoreAngularGenerator()]
    public class MenuOption : BaseModel
    {
        public Option Option { get; set; }
    }
}
