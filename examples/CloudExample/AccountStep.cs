using System;
using CloudBackend;
using SyriLin.Client;

/// <summary>
/// EverliveAccountManager (016) reads account information from the backend
/// stand-in, answering its WRAP challenge through the identity service.
/// </summary>
internal static class AccountStep
{
    public static void Run(string baseAddress)
    {
        // Removing a trailing slash keeps the joined paths free of a double slash.
        string root = baseAddress.TrimEnd('/');
        var manager = new EverliveAccountManager(root + BackendServer.AccountsInfoPath, "CloudExample", root + BackendServer.AccountsIdentityPath);

        var first = manager.GetAccountInfoAsync("alice", "alice-secret", "CloudExample").Result;
        Console.WriteLine("Account information of alice: account key {0}", first.AccountKey);

        var again = manager.GetAccountInfoAsync("alice", "alice-secret", "CloudExample").Result;
        Console.WriteLine("Signed in again, same account key: {0}", again.AccountKey == first.AccountKey);

        try
        {
            manager.GetAccountInfoAsync("alice", "not-her-password", "CloudExample").Wait();
        }
        catch (AggregateException e)
        {
            // The refusal's own type and message sit in InnerException.
            Console.WriteLine("Wrong password refused: {0}: {1}", e.InnerException.GetType().Name, e.InnerException.Message);
        }
    }
}
