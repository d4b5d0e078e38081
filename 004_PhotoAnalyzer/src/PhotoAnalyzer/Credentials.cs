/*
 * Holds a login flag, username and password that change only together through Update, which stores
 * empty strings in place of null names or passwords.
 */
namespace PhotoAnalyzer
{
    public class Credentials
    {
        public bool IsLoggedIn { get; private set; } = false;
        public string Username { get; private set; } = string.Empty;
        public string Password { get; private set; } = string.Empty;

        public void Update(bool loggedIn, string username, string password)
        {
            IsLoggedIn = loggedIn;
            Username = username != null ? username : string.Empty;
            Password = password != null ? password : string.Empty;
        }
    }
}
