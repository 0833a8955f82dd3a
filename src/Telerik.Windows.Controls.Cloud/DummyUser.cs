/*
 * Plain holder of a username, email and password, with no behaviour.
 */
namespace Telerik.Windows.Controls.Cloud
{
    internal class DummyUser
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
