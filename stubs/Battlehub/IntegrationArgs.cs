// Stand-in for Battlehub's IntegrationArgs: the argument of an IntegrationHandler (no members are read).
namespace Battlehub.Integration
{
    public class IntegrationArgs : System.EventArgs { }
}
