/*
 * Data contract holding the account key read from the accounts service response.
 */
namespace SyriLin.Client.Contracts
{
    public class AccountInformation
    {
        public string AccountKey { get; set; }
    }
}
