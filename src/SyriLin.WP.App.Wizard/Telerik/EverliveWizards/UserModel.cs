/*
 * Carries a user name and password from the login form into the token request.
 */
namespace Telerik.EverliveWizards
{
    class UserModel
    {
        public UserModel(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
        }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
