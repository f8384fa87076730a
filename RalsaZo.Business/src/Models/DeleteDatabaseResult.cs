namespace RalsaZo.Library.Models
{
    /// <summary>
    /// Answer to a database delete request: the install it was made for and the address the
    /// confirmation mail went to.
    /// </summary>
    public class DeleteDatabaseResult
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public string Email { get; set; }
    }
}
