/*
 * Responds to the browser-ready event by telling the shared browser to navigate.
 */
namespace ZalroZa.CloudService.EventsHandlers
{
    internal class BrowserIsReadyEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.NavigateBrowser();
        }
    }
}
