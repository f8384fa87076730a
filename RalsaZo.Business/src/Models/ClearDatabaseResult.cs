namespace RalsaZo.Library.Models
{
    /// <summary>
    /// Answer to a database clear request: the install it was made for and the address the
    /// confirmation mail went to.
    /// </summary>
    public class ClearDatabaseResult
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public string Email { get; set; }
    }
}
