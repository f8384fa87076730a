namespace RalsaZo.Models.Person
{
    /// <summary>
    /// Attribute type IDs read as person attributes. OS holds the work order title; its value
    /// is a guess (a number AttributeTypeEnum leaves free).
    /// </summary>
    public enum AttributeIDEnum
    {
        OS = 74
    }
}
