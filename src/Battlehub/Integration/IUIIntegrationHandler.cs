/*
 * Declares a delegate type for handlers that take an IntegrationArgs value and return nothing.
 */
namespace Battlehub.Integration
{
    public delegate void IntegrationHandler(IntegrationArgs args);
}
