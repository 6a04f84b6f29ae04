/*
 * Handles a close request by closing the shared browser instance.
 */
namespace ZalroZa.CloudService.EventsHandlers
{
    internal class CloseBrowserEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
        }
    }
}
