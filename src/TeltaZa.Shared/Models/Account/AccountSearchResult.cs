namespace TeltaZa.Shared.Models.Account
{
    /// <summary>
    /// One account found by the account search.
    /// </summary>
    public class AccountSearchResult
    {
        public int ID { get; set; }
        public string Login { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Contact { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public bool Disabled { get; set; }
    }
}
