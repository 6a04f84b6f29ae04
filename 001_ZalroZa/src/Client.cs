/*
 * Holds one duplex WCF connection to a local service whose address ends in the GUID given at
 * startup, sends JSON strings out through SendMessage and receives JSON callbacks from the
 * service. Instance throws until Initialize has run once, and Initialize throws on any later call.
 * Each incoming callback either navigates the main window, optionally passing a script to run, or
 * shuts the application down.
 */
using System.ServiceModel;
using ZalroZa.CoreWCFCommonLib.WCFInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System;
using Serilog;

namespace ZalroZa
{
    public class Client
    {
        private static Client _Instance = null;

        public static Client Instance
        {
            get
            {
                if (_Instance == null)
                {
                    throw new Exception("Client is not initialized.");
                }

                return _Instance;
            }
        }

        private class ClientImplementation : IClient
        {
            public void SendCallbackMessage(string message)
            {
                // Messages are JSON objects whose "event" string picks the action; unknown events
                // fall to the default case and are ignored.
                dynamic jsonObj = JObject.Parse(message);

                switch ((string)jsonObj["event"])
                {
                    case "EVT_NAVIGATE_BROWSER":
                        {
                            string script = null;

                            if ((jsonObj["data"] as JObject).ContainsKey("jsEvent"))
                            {
                                JToken eventToken = jsonObj["data"]["jsEvent"]["event"];
                                JToken dataToken  = jsonObj["data"]["jsEvent"]["data"];

                                // JsonConvert.ToString with a single-quote delimiter escapes the
                                // event name into a JavaScript string literal, and the data is
                                // written as compact JSON. For event login and data {"a":1}, the
                                // script is window.cloudEvents.fire('login', {"a":1});.
                                script = string.Format("window.cloudEvents.fire({0}, {1});",
                                                       JsonConvert.ToString(eventToken?.ToString() ?? string.Empty, '\''),
                                                       dataToken?.ToString(Newtonsoft.Json.Formatting.None) ?? string.Empty);
                            }

                            // script stays null when data has no jsEvent, so only the URL is
                            // passed on.
                            MainWindowInstance.Instance.Navigate((string)jsonObj["data"]["URL"], script);

                            break;
                        }
                    case "EVT_SHUTDOWN":
                        {
                            Application.Current.Shutdown();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        public static void Initialize(string GUID)
        {
            if (_Instance != null)
            {
                Log.Debug("Client already been initialized.");
                throw new Exception("Client already been initialized.");
            }

            _Instance = new Client(GUID);
        }

        private Client(string GUID)
        {
            var context  = new InstanceContext(new ClientImplementation());
            // Message and buffer limits are raised to int.MaxValue, and the infinite
            // ReceiveTimeout keeps the channel from timing out while it is idle between callbacks.
            var binding  = new NetHttpBinding(BasicHttpSecurityMode.None) { MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = 2147483647, ReceiveTimeout = TimeSpan.MaxValue };
            var endpoint = new EndpointAddress("http://localhost:5000/" + GUID + "/");
            var factory  = new DuplexChannelFactory<IService>(context, binding, endpoint);

            try
            {
                _Service = factory.CreateChannel();
                _Service.Connect();
            }
            catch (Exception ex)
            {
                // Connection failures are only logged, so construction still completes and
                // Instance returns this client.
                Log.Debug("Couldn't create connection. " + ex.Message + " , " + ex.StackTrace);
            }
        }

        private IService _Service;

        public void SendMessage(string JSON)
        {
            _Service.SendMessage(JSON);
        }
    }
}
